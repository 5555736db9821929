/*
 * Mutable point in millimetres. Mi_Line and Mi_Arc copy the points they are given because a shared
 * instance would change with every SetX, SetY or SetZ. The operators and Ecc return new points and
 * leave their operands alone.
 */
using System;

namespace RevitGeo
{
    // 点或向量，单位 mm；可变引用类型
    public class Mi_XYZ
    {
        double m_X;
        double m_Y;
        double m_Z;

        public Mi_XYZ(double x, double y, double z)
        {
            m_X = x;
            m_Y = y;
            m_Z = z;
        }

        public double X
        {
            get { return m_X; }
        }

        public double Y
        {
            get { return m_Y; }
        }

        public double Z
        {
            get { return m_Z; }
        }

        public void SetX(double x)
        {
            m_X = x;
        }

        public void SetY(double y)
        {
            m_Y = y;
        }

        public void SetZ(double z)
        {
            m_Z = z;
        }

        /// <summary>
        /// Independent copy, used wherever a point must not be shared.
        /// </summary>
        public Mi_XYZ Copy()
        {
            return new Mi_XYZ(m_X, m_Y, m_Z);
        }

        /// <summary>
        /// Ignores Z; Distance3D includes it.
        /// </summary>
        public double Distance2D(Mi_XYZ p)
        {
            double dx = p.m_X - m_X, dy = p.m_Y - m_Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        public double Distance3D(Mi_XYZ p)
        {
            double dx = p.m_X - m_X, dy = p.m_Y - m_Y, dz = p.m_Z - m_Z;
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        // XY 平面内重合（容差 mm）
        public bool Equal2D(Mi_XYZ p, double tol = 1.0)
        {
            // The default tolerance is 1 mm; Mi_Arc passes its own EPS instead.
            return Distance2D(p) <= tol;
        }

        // 偏移：(dx, dy) 按 ang（弧度，逆时针）旋转后加到本点，返回新点
        public Mi_XYZ Ecc(double dx, double dy, double ang)
        {
            // Standard 2D rotation of the offset: dx = 100, dy = 0 at ang = π/2 moves the point
            // 100 mm along +Y, and Z is unchanged.
            double c = Math.Cos(ang), s = Math.Sin(ang);
            return new Mi_XYZ(m_X + dx * c - dy * s, m_Y + dx * s + dy * c, m_Z);
        }

        public static Mi_XYZ operator +(Mi_XYZ a, Mi_XYZ b)
        {
            return new Mi_XYZ(a.m_X + b.m_X, a.m_Y + b.m_Y, a.m_Z + b.m_Z);
        }

        public static Mi_XYZ operator -(Mi_XYZ a, Mi_XYZ b)
        {
            return new Mi_XYZ(a.m_X - b.m_X, a.m_Y - b.m_Y, a.m_Z - b.m_Z);
        }
    }
}
