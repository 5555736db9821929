/*
 * Converts between millimetre geometry in Mi_XYZ and Mi_Curve and Revit's internal feet by scaling
 * every coordinate by 304.8. Lines and counterclockwise arcs are mapped to Revit curves and back.
 * Arcs go to Revit through a mid-sweep point from ArcPoint, and come back with their endpoints
 * swapped when Revit stores them clockwise.
 */
using System;

using Autodesk.Revit.DB;
using RevitGeo;

namespace RevitTool
{
    // 项目几何 (mm) 与 Revit 几何 (英尺) 的互相转换；总是返回新对象，不修改参数
    public static class Hi_TGeo
    {
        const double MM_PER_FOOT = 304.8;

        // mm -> 英尺
        public static double British(this double mm)
        {
            // Example: 6000 mm / 304.8 ≈ 19.685 ft.
            return mm / MM_PER_FOOT;
        }

        // 英尺 -> mm
        public static double Metric(double feet)
        {
            return feet * MM_PER_FOOT;
        }

        // mm 点 -> Revit 点
        public static XYZ TransPt(this Mi_XYZ p)
        {
            return new XYZ(British(p.X), British(p.Y), British(p.Z));
        }

        // Revit 点 -> mm 点
        public static Mi_XYZ TransPt(this XYZ p)
        {
            return new Mi_XYZ(Metric(p.X), Metric(p.Y), Metric(p.Z));
        }

        // Mi_Line -> Line，Mi_Arc -> Arc（端点不能重合）
        public static Curve TransCv(Mi_Curve c)
        {
            if (c == null)
                return null;
            Mi_Arc arc = c as Mi_Arc;
            if (arc != null)
                return Arc.Create(TransPt(arc.EndPoint1), TransPt(arc.EndPoint2), ArcPoint(arc, 0.5));
            return Line.CreateBound(TransPt(c.EndPoint1), TransPt(c.EndPoint2));
        }

        // Line -> Mi_Line，Arc -> Mi_Arc（保持逆时针）；其他曲线返回 null
        public static Mi_Curve TransCv(Curve c)
        {
            Arc arc = c as Arc;
            if (arc != null)
            {
                Mi_XYZ p1 = TransPt(arc.GetEndPoint(0));
                Mi_XYZ p2 = TransPt(arc.GetEndPoint(1));
                // 顺时针（法向朝下）的圆弧交换端点
                if (arc.Normal.Z < 0)
                    return new Mi_Arc(p2, p1, TransPt(arc.Center));
                return new Mi_Arc(p1, p2, TransPt(arc.Center));
            }
            if (c is Line)
                return new Mi_Line(TransPt(c.GetEndPoint(0)), TransPt(c.GetEndPoint(1)));
            return null;
        }

        // 圆弧上扫过比例 t (0..1) 处的点（英尺），由圆心、半径和起点角、扫角求得；Z 在两端点间插值
        internal static XYZ ArcPoint(Mi_Arc arc, double t)
        {
            Mi_XYZ c = arc.EndPointC;
            // Example: centre at the origin, r = 1000, start 0, sweep π/2 and t = 0.5 give (707.1,
            // 707.1) mm before conversion to feet.
            double r = arc.Radius, a = arc.StartAngle() + arc.Sweep() * t;
            double z = arc.EndPoint1.Z + (arc.EndPoint2.Z - arc.EndPoint1.Z) * t;
            return TransPt(new Mi_XYZ(c.X + r * Math.Cos(a), c.Y + r * Math.Sin(a), z));
        }
    }
}
