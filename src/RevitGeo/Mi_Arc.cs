/*
 * Stores a counterclockwise arc as copies of its start, end and centre, deriving the radius from
 * centre to start and the sweep from the two endpoint angles. Length, OffsetBy, Mi_Area and
 * Hi_TGeo.ArcPoint all rely on Sweep's (0, 2π] range, in which coinciding endpoints mean a full
 * turn.
 */
using System;

namespace RevitGeo
{
    // 圆弧：绕 +Z 逆时针从 EndPoint1 到 EndPoint2；两端重合为整圆
    public class Mi_Arc : Mi_Curve
    {
        Mi_XYZ m_PtC;

        public Mi_Arc(Mi_XYZ start, Mi_XYZ end, Mi_XYZ center)
        {
            m_Pt1 = start.Copy();
            m_Pt2 = end.Copy();
            m_PtC = center.Copy();
        }

        public override bool IsArc
        {
            get { return true; }
        }

        // 圆心
        public Mi_XYZ EndPointC
        {
            get { return m_PtC; }
        }

        /// <summary>
        /// Measured in XY from the centre to the start only; the end point is not checked against
        /// it.
        /// </summary>
        public double Radius
        {
            get { return m_PtC.Distance2D(m_Pt1); }
        }

        public override Mi_Curve Copy()
        {
            Mi_Arc arc = (Mi_Arc)base.Copy();
            arc.m_PtC = m_PtC.Copy();
            return arc;
        }

        public override double Length()
        {
            return Radius * Sweep();
        }

        // 逆时针行进时左侧为圆心方向，半径变为 r - d
        public override Mi_Curve OffsetBy(double d)
        {
            Mi_Arc arc = (Mi_Arc)Copy();
            double r = Radius;
            if (r < EPS)
                return arc;
            // Scales both endpoints about the centre in XY: r = 1000 and d = 200 give k = 0.8 and
            // a radius of 800, while Z is kept.
            double k = (r - d) / r;
            foreach (Mi_XYZ p in new Mi_XYZ[] { arc.m_Pt1, arc.m_Pt2 })
            {
                p.SetX(m_PtC.X + (p.X - m_PtC.X) * k);
                p.SetY(m_PtC.Y + (p.Y - m_PtC.Y) * k);
            }
            return arc;
        }

        protected override Mi_XYZ[] Points()
        {
            return new Mi_XYZ[] { m_Pt1, m_Pt2, m_PtC };
        }

        // 起点角
        internal double StartAngle()
        {
            return Math.Atan2(m_Pt1.Y - m_PtC.Y, m_Pt1.X - m_PtC.X);
        }

        // 逆时针扫过的角度 (0, 2π]
        internal double Sweep()
        {
            if (m_Pt1.Equal2D(m_Pt2, EPS))
                return 2 * Math.PI;
            // Example: start angle 0 and end angle −π/2 give −π/2, which is lifted by 2π to 3π/2,
            // the counterclockwise three-quarter turn.
            double a = Math.Atan2(m_Pt2.Y - m_PtC.Y, m_Pt2.X - m_PtC.X) - StartAngle();
            while (a <= 0)
                a += 2 * Math.PI;
            while (a > 2 * Math.PI)
                a -= 2 * Math.PI;
            return a;
        }
    }
}
