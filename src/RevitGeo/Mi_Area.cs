/*
 * Holds one closed ring of lines and arcs, reorders it into a connected chain when built, and
 * computes area, centroid and point containment in XY. Walking directions are never stored:
 * Reversed rebuilds them from how neighbouring segments meet each time they are needed. Square
 * uses those flags with exact arc terms, while BaryCenter and PtIn work on Vertices, a polygon
 * with a point every 2° of arc.
 */
using System;
using System.Collections.Generic;

namespace RevitGeo
{
    // 封闭区域（单个环）
    // 构造时把各段首尾相接排序；直线反向时换成端点对调的复制。
    // 圆弧总是逆时针，无法反向表示，故保持原样，只排顺序：
    // 走向与环相反的圆弧在计算面积等时按反向走。环的走向取反向圆弧最少的一个。
    public class Mi_Area : Mi_PolyCurve
    {
        const double STEP = Math.PI / 90;   // 圆弧离散步长 2°

        /// <summary>
        /// Chain runs after the base constructor has copied the list, so the caller's list keeps
        /// its order.
        /// </summary>
        public Mi_Area(List<Mi_Curve> curves) : base(curves)
        {
            Chain();
        }

        // 面积 mm²（非负），圆弧按精确弓形计算
        public double Square()
        {
            // Each segment adds its x·dy − y·dx integral, negated when it is walked backwards. For
            // the rectangle (0,0)–(6000,6000) the line terms are 0, 36e6, 36e6 and 0, so s = 72e6
            // and the area is 36e6 mm².
            bool[] rev = Reversed();
            double s = 0;
            for (int i = 0; i < m_Curves.Count; i++)
            {
                Mi_Curve cv = m_Curves[i];
                double a;
                Mi_Arc arc = cv as Mi_Arc;
                if (arc != null)
                {
                    // This is the integral of x·dy − y·dx along the arc with x = cx + r·cos a and
                    // y = cy + r·sin a, which gives r²·Δa plus the centre terms, so no
                    // discretisation is needed.
                    double r = arc.Radius, a0 = arc.StartAngle(), a1 = a0 + arc.Sweep();
                    Mi_XYZ c = arc.EndPointC;
                    a = r * r * (a1 - a0) + r * (c.X * (Math.Sin(a1) - Math.Sin(a0)) - c.Y * (Math.Cos(a1) - Math.Cos(a0)));
                }
                else
                {
                    a = cv.EndPoint1.X * cv.EndPoint2.Y - cv.EndPoint2.X * cv.EndPoint1.Y;
                }
                s += rev[i] ? -a : a;
            }
            return Math.Abs(s / 2);
        }

        // 形心（圆弧离散后的多边形形心）
        public Mi_XYZ BaryCenter()
        {
            // Applies the polygon centroid formula to the discretised ring. s is twice the signed
            // area, so dividing the weighted sums by 3·s gives the centre whichever way the ring
            // runs. A ring of near-zero area falls back to the vertex average, and Z is always
            // that average.
            List<Mi_XYZ> pts = Vertices();
            if (pts.Count == 0)
                return new Mi_XYZ(0, 0, 0);
            double s = 0, cx = 0, cy = 0, sx = 0, sy = 0, sz = 0;
            for (int i = 0; i < pts.Count; i++)
            {
                Mi_XYZ p = pts[i], q = pts[(i + 1) % pts.Count];
                double f = p.X * q.Y - q.X * p.Y;
                s += f;
                cx += (p.X + q.X) * f;
                cy += (p.Y + q.Y) * f;
                sx += p.X;
                sy += p.Y;
                sz += p.Z;
            }
            int n = pts.Count;
            if (Math.Abs(s) < 1e-9)
                return new Mi_XYZ(sx / n, sy / n, sz / n);
            return new Mi_XYZ(cx / (3 * s), cy / (3 * s), sz / n);
        }

        // 点在区域内（XY），或距边界不超过 tol mm
        public bool PtIn(Mi_XYZ pt, double tol)
        {
            // The boundary is checked first, so points on or near an edge count as inside whatever
            // the ray test would say.
            foreach (Mi_Curve cv in m_Curves)
            {
                if (Distance2D(cv, pt) <= tol)
                    return true;
            }
            // 射线法
            List<Mi_XYZ> pts = Vertices();
            bool bIn = false;
            for (int i = 0, j = pts.Count - 1; i < pts.Count; j = i++)
            {
                Mi_XYZ p = pts[i], q = pts[j];
                // The straddle test guarantees that p.Y ≠ q.Y, so the division is defined; arcs
                // are tested through their 2° chords.
                if ((p.Y > pt.Y) != (q.Y > pt.Y) &&
                    pt.X < (q.X - p.X) * (pt.Y - p.Y) / (q.Y - p.Y) + p.X)
                    bIn = !bIn;
            }
            return bIn;
        }

        // 首尾相接排序（贪心取最近端点）
        void Chain()
        {
            if (m_Curves.Count < 2)
                return;
            List<Mi_Curve> src = new List<Mi_Curve>(m_Curves);
            List<Mi_Curve> res = new List<Mi_Curve>();
            // FindIndex returns −1 when there is no arc, and Max turns that into 0; starting on an
            // arc lets that arc be taken forwards.
            int k = Math.Max(src.FindIndex(cv => cv.IsArc), 0);    // 有圆弧则从圆弧开始
            Mi_Curve cur = src[k];
            int nArcRev = 0, nArc = cur.IsArc ? 1 : 0;
            src.RemoveAt(k);
            res.Add(cur);
            Mi_XYZ tail = cur.EndPoint2;
            while (src.Count > 0)
            {
                int best = 0;
                bool bRev = false;
                double dMin = double.MaxValue;
                for (int i = 0; i < src.Count; i++)
                {
                    // Picks the remaining segment whose nearer end is closest in 3D to the current
                    // tail; on a tie the earlier segment wins, and for one segment its start end
                    // wins.
                    double d1 = tail.Distance3D(src[i].EndPoint1), d2 = tail.Distance3D(src[i].EndPoint2);
                    if (d1 < dMin)
                    {
                        dMin = d1;
                        best = i;
                        bRev = false;
                    }
                    if (d2 < dMin)
                    {
                        dMin = d2;
                        best = i;
                        bRev = true;
                    }
                }
                cur = src[best];
                src.RemoveAt(best);
                // An arc matched by its end stays as stored, so the chain continues from its start
                // point; a line matched the same way is replaced by a flipped copy.
                if (cur.IsArc)
                {
                    nArc++;
                    if (bRev)
                        nArcRev++;
                }
                else if (bRev)
                {
                    cur = Reverse(cur);
                }
                res.Add(cur);
                tail = cur.IsArc && bRev ? cur.EndPoint1 : cur.EndPoint2;
            }
            // Example: three arcs with two walked backwards give 4 > 3, so the order is reversed
            // and the lines flipped, which leaves one arc backwards.
            if (nArcRev * 2 > nArc)     // 反向圆弧过半：整环反向
            {
                res.Reverse();
                for (int i = 0; i < res.Count; i++)
                {
                    if (!res[i].IsArc)
                        res[i] = Reverse(res[i]);
                }
            }
            m_Curves = res;
        }

        static Mi_Curve Reverse(Mi_Curve cv)
        {
            Mi_Curve r = cv.Copy();
            r.EndPoint1 = cv.EndPoint2.Copy();
            r.EndPoint2 = cv.EndPoint1.Copy();
            return r;
        }

        // 各段是否逆向行走（按几何相接关系判断）
        bool[] Reversed()
        {
            int n = m_Curves.Count;
            bool[] rev = new bool[n];
            if (n < 2)
                return rev;
            Mi_Curve c0 = m_Curves[0], c1 = m_Curves[1];
            // Segment 0's direction comes from which of its ends lies nearer to segment 1; every
            // later segment continues from the running tail.
            rev[0] = MinDis(c0.EndPoint1, c1) < MinDis(c0.EndPoint2, c1);
            Mi_XYZ tail = rev[0] ? c0.EndPoint1 : c0.EndPoint2;
            for (int i = 1; i < n; i++)
            {
                Mi_Curve cv = m_Curves[i];
                rev[i] = tail.Distance3D(cv.EndPoint2) < tail.Distance3D(cv.EndPoint1);
                tail = rev[i] ? cv.EndPoint1 : cv.EndPoint2;
            }
            return rev;
        }

        static double MinDis(Mi_XYZ p, Mi_Curve cv)
        {
            return Math.Min(p.Distance3D(cv.EndPoint1), p.Distance3D(cv.EndPoint2));
        }

        // 按行走顺序的顶点，圆弧离散
        List<Mi_XYZ> Vertices()
        {
            bool[] rev = Reversed();
            List<Mi_XYZ> pts = new List<Mi_XYZ>();
            for (int i = 0; i < m_Curves.Count; i++)
            {
                Mi_Curve cv = m_Curves[i];
                Mi_Arc arc = cv as Mi_Arc;
                if (arc == null)
                {
                    pts.Add(rev[i] ? cv.EndPoint2 : cv.EndPoint1);
                    continue;
                }
                double r = arc.Radius, a0 = arc.StartAngle(), sw = arc.Sweep();
                // Each arc gets at least one point and contributes its start but not its end,
                // which is the next segment's first point. A 3° sweep gives ceil(1.5) = 2 points,
                // at 0° and 1.5° from the start.
                int m = Math.Max((int)Math.Ceiling(sw / STEP), 1);
                for (int j = 0; j < m; j++)
                {
                    // Arcs walked backwards are sampled from the end angle downwards, so the
                    // points follow the ring's walking order.
                    double a = rev[i] ? a0 + sw - sw * j / m : a0 + sw * j / m;
                    pts.Add(new Mi_XYZ(arc.EndPointC.X + r * Math.Cos(a), arc.EndPointC.Y + r * Math.Sin(a), arc.EndPointC.Z));
                }
            }
            return pts;
        }

        // 点到曲线的 XY 距离
        static double Distance2D(Mi_Curve cv, Mi_XYZ pt)
        {
            Mi_Arc arc = cv as Mi_Arc;
            if (arc != null)
            {
                Mi_XYZ c = arc.EndPointC;
                // The angle from the start is normalised to [0, 2π). Inside the sweep the distance
                // is radial; otherwise it is the distance to the nearer endpoint.
                double a = Math.Atan2(pt.Y - c.Y, pt.X - c.X) - arc.StartAngle();
                while (a < 0)
                    a += 2 * Math.PI;
                if (a <= arc.Sweep())
                    return Math.Abs(c.Distance2D(pt) - arc.Radius);
                return Math.Min(pt.Distance2D(cv.EndPoint1), pt.Distance2D(cv.EndPoint2));
            }
            Mi_XYZ p1 = cv.EndPoint1, p2 = cv.EndPoint2;
            double dx = p2.X - p1.X, dy = p2.Y - p1.Y, l2 = dx * dx + dy * dy;
            // Projects onto the segment and clamps t to [0, 1]; a degenerate segment uses t = 0,
            // which is the distance to EndPoint1.
            double t = l2 < 1e-12 ? 0 : ((pt.X - p1.X) * dx + (pt.Y - p1.Y) * dy) / l2;
            t = Math.Max(0, Math.Min(1, t));
            return pt.Distance2D(new Mi_XYZ(p1.X + dx * t, p1.Y + dy * t, 0));
        }
    }
}
