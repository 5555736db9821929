/*
 * Base curve type that treats its two endpoints as a straight segment and supports copying,
 * length, sideways offset, in-place scaling and Z flattening, translation and direction
 * normalising. Derived curves hook in by overriding IsArc, Copy, Length, OffsetBy and Points.
 * ZoomRatio, ZtoZero and TranslateBy go through Points, so they reach every defining point.
 */
using System;

namespace RevitGeo
{
    // 曲线基类，按 EndPoint1 -> EndPoint2 的直线段处理；单位 mm
    public class Mi_Curve
    {
        internal const double EPS = 1e-3;   // 长度容差 mm

        protected Mi_XYZ m_Pt1 = new Mi_XYZ(0, 0, 0);
        protected Mi_XYZ m_Pt2 = new Mi_XYZ(0, 0, 0);

        public Mi_Curve()
        {
        }

        public virtual bool IsArc
        {
            get { return false; }
        }

        // 返回存储的点对象，修改它即修改曲线
        public Mi_XYZ EndPoint1
        {
            get { return m_Pt1; }
            set { m_Pt1 = value; }
        }

        public Mi_XYZ EndPoint2
        {
            get { return m_Pt2; }
            set { m_Pt2 = value; }
        }

        // 深复制，保持运行时类型
        public virtual Mi_Curve Copy()
        {
            // MemberwiseClone keeps the runtime type; the two endpoints are then replaced with
            // copies so the clone shares no endpoint objects with the source.
            Mi_Curve cv = (Mi_Curve)MemberwiseClone();
            cv.m_Pt1 = m_Pt1.Copy();
            cv.m_Pt2 = m_Pt2.Copy();
            return cv;
        }

        public virtual double Length()
        {
            return m_Pt1.Distance3D(m_Pt2);
        }

        // XY 平面内侧移，d > 0 向 EndPoint1->EndPoint2 的左侧；返回新曲线
        public virtual Mi_Curve OffsetBy(double d)
        {
            double dx = m_Pt2.X - m_Pt1.X, dy = m_Pt2.Y - m_Pt1.Y;
            double len = Math.Sqrt(dx * dx + dy * dy);
            if (len < EPS)
                return Copy();
            // (-dy, dx)/len is the unit left normal; e.g. (0,0)->(10,0) with d = 5 moves both
            // points by (0, 5). A segment shorter than EPS in XY has no direction and comes back
            // as an unmoved copy.
            return TranslateBy(new Mi_XYZ(-dy / len * d, dx / len * d, 0));
        }

        // 以原点为中心缩放 X、Y（Z 不变），原地修改
        public void ZoomRatio(double r)
        {
            Mi_XYZ[] pts = Points();
            for (int i = 0; i < pts.Length; i++)
            {
                // Array.IndexOf finds an earlier matching entry, so a point listed twice is scaled
                // only once. With r = 2, (3, 4, 7) becomes (6, 8, 7).
                if (Array.IndexOf(pts, pts[i]) < i)
                    continue;   // 同一对象只处理一次
                pts[i].SetX(pts[i].X * r);
                pts[i].SetY(pts[i].Y * r);
            }
        }

        // Z 置零，原地修改
        public void ZtoZero()
        {
            foreach (Mi_XYZ p in Points())
                p.SetZ(0);
        }

        // 平移后的复制，保持运行时类型
        public Mi_Curve TranslateBy(Mi_XYZ v)
        {
            // Works on a copy, so the original curve is untouched.
            Mi_Curve cv = Copy();
            foreach (Mi_XYZ p in cv.Points())
            {
                p.SetX(p.X + v.X);
                p.SetY(p.Y + v.Y);
                p.SetZ(p.Z + v.Z);
            }
            return cv;
        }

        // 端点是否为正向（左->右，竖直时下->上）；bAdjust 为 true 时反向则交换端点（圆弧不交换）
        public bool AdjustTerminal(bool bAdjust)
        {
            double dx = m_Pt2.X - m_Pt1.X, dy = m_Pt2.Y - m_Pt1.Y;
            // Within EPS of vertical the Y direction decides, and a dy down to -EPS still counts
            // as forward. For example, dx = 0.0005 and dy = -5 give false.
            bool bOk = Math.Abs(dx) > EPS ? dx > 0 : dy >= -EPS;
            if (!bOk && bAdjust && !IsArc)
            {
                // Only the references are swapped. The return value is the direction found before
                // any swap, so false means the curve was reversed, or left alone if it is an arc.
                Mi_XYZ p = m_Pt1;
                m_Pt1 = m_Pt2;
                m_Pt2 = p;
            }
            return bOk;
        }

        // 定义曲线的全部点（复制后各点为独立对象）
        protected virtual Mi_XYZ[] Points()
        {
            return new Mi_XYZ[] { m_Pt1, m_Pt2 };
        }
    }
}
