/*
 * Straight segment whose endpoints are copied on construction. GetFoot projects a point onto the
 * infinite line through them and reports the signed offset and the position along it.
 */
using System;

namespace RevitGeo
{
    // 直线段
    public class Mi_Line : Mi_Curve
    {
        public Mi_Line(Mi_XYZ p1, Mi_XYZ p2)
        {
            m_Pt1 = p1.Copy();
            m_Pt2 = p2.Copy();
        }

        // 垂足（无限长直线，XY 平面内计算，Z 沿线插值）
        public Mi_XYZ GetFoot(Mi_XYZ pt)
        {
            double dOffset = 0, dPara = 0;
            return GetFoot(pt, ref dOffset, ref dPara);
        }

        // dOffset：点到直线的有符号距离，左侧为正；dPara：垂足距 EndPoint1 的距离（沿线方向为正）
        public Mi_XYZ GetFoot(Mi_XYZ pt, ref double dOffset, ref double dPara)
        {
            double dx = m_Pt2.X - m_Pt1.X, dy = m_Pt2.Y - m_Pt1.Y;
            double len = Math.Sqrt(dx * dx + dy * dy);
            double px = pt.X - m_Pt1.X, py = pt.Y - m_Pt1.Y;
            if (len < 1e-9)
            {
                dOffset = Math.Sqrt(px * px + py * py);
                dPara = 0;
                return m_Pt1.Copy();
            }
            // Uses cross and dot products divided by length. For (0,0)→(10,0) and the point (3,4),
            // dOffset = 4, dPara = 3, t = 0.3 and the foot is (3,0); dPara may be negative or
            // longer than the segment.
            dOffset = (dx * py - dy * px) / len;
            dPara = (dx * px + dy * py) / len;
            double t = dPara / len;
            return new Mi_XYZ(m_Pt1.X + dx * t, m_Pt1.Y + dy * t, m_Pt1.Z + (m_Pt2.Z - m_Pt1.Z) * t);
        }

        // 方向角（直线各处相同）
        public Mi_Angle DirectionAt(double t)
        {
            return (Mi_Angle)Math.Atan2(m_Pt2.Y - m_Pt1.Y, m_Pt2.X - m_Pt1.X);
        }
    }
}
