/*
 * Wraps a radian value that is set through the explicit cast from double and can be turned into a
 * unit XY direction.
 */
using System;

namespace RevitGeo
{
    // 角度，弧度制
    public struct Mi_Angle
    {
        /// <summary>
        /// Multiply Value by RTA to get degrees: π/2 × RTA = 90.
        /// </summary>
        public const double RTA = 180.0 / Math.PI;     // 弧度 -> 度

        double m_Rad;

        // 弧度值
        public double Value
        {
            get { return m_Rad; }
        }

        public static explicit operator Mi_Angle(double radians)
        {
            Mi_Angle a = new Mi_Angle();
            a.m_Rad = radians;
            return a;
        }

        // 单位方向向量
        public Mi_XYZ Vector()
        {
            return new Mi_XYZ(Math.Cos(m_Rad), Math.Sin(m_Rad), 0);
        }
    }
}
