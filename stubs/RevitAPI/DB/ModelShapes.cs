// Stand-in for Autodesk's Revit API (RevitAPI.dll), written from this project's calls: not Autodesk's code.
// Plain curve and point helpers the model elements use (moving, chaining and rotating curves); internal only.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    internal static class ModelShapes
    {
        const double Tol = 1e-6;

        // 圆弧中点：自起点绕法向逆时针转过一半圆心角
        internal static XYZ ArcMid(Arc arc)
        {
            XYZ c = arc.Center;
            XYZ n = arc.Normal.Normalize();
            XYZ u0 = arc.GetEndPoint(0).Subtract(c);
            XYZ u1 = arc.GetEndPoint(1).Subtract(c);
            double sweep = Math.Atan2(n.DotProduct(u0.CrossProduct(u1)), u0.DotProduct(u1));
            if (sweep <= Tol)
                sweep += 2 * Math.PI;
            return c + Rotate(u0, n, sweep / 2);
        }

        // 向量绕单位轴 n 旋转 angle (Rodrigues)
        internal static XYZ Rotate(XYZ v, XYZ n, double angle)
        {
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);
            return v * cos + n.CrossProduct(v) * sin + n * (n.DotProduct(v) * (1 - cos));
        }

        // 点绕轴线旋转
        internal static XYZ RotateAbout(XYZ p, XYZ origin, XYZ axis, double angle)
        {
            return origin + Rotate(p.Subtract(origin), axis.Normalize(), angle);
        }

        // 对曲线的定义点逐点变换，得到同类曲线
        internal static Curve Map(Curve curve, Func<XYZ, XYZ> f)
        {
            Line line = curve as Line;
            if (line != null)
                return Line.CreateBound(f(line.GetEndPoint(0)), f(line.GetEndPoint(1)));
            Arc arc = curve as Arc;
            if (arc != null)
                return Arc.Create(f(arc.GetEndPoint(0)), f(arc.GetEndPoint(1)), f(ArcMid(arc)));
            throw new NotSupportedException("Only lines and arcs are supported here.");
        }

        internal static Curve Reverse(Curve curve)
        {
            Line line = curve as Line;
            if (line != null)
                return Line.CreateBound(line.GetEndPoint(1), line.GetEndPoint(0));
            Arc arc = curve as Arc;
            return Arc.Create(arc.GetEndPoint(1), arc.GetEndPoint(0), ArcMid(arc));
        }

        internal static XYZ WithZ(XYZ p, double z)
        {
            return new XYZ(p.X, p.Y, z);
        }

        internal static Curve WithZ(Curve curve, double z)
        {
            return Map(curve, p => WithZ(p, z));
        }

        static bool SameXY(XYZ a, XYZ b)
        {
            return Math.Abs(a.X - b.X) < 1e-4 && Math.Abs(a.Y - b.Y) < 1e-4;
        }

        // 把首尾相接(方向可能不一)的曲线排成一个连续的环
        internal static List<Curve> Chain(IEnumerable<Curve> curves)
        {
            List<Curve> rest = curves.ToList();
            List<Curve> chain = new List<Curve>();
            if (rest.Count == 0)
                return chain;
            chain.Add(rest[0]);
            rest.RemoveAt(0);
            while (rest.Count > 0)
            {
                XYZ end = chain[chain.Count - 1].GetEndPoint(1);
                int i = rest.FindIndex(c => SameXY(c.GetEndPoint(0), end));
                if (i >= 0)
                {
                    chain.Add(rest[i]);
                }
                else
                {
                    i = rest.FindIndex(c => SameXY(c.GetEndPoint(1), end));
                    if (i < 0)
                        throw new ArgumentException("The curves do not form a closed loop.");
                    chain.Add(Reverse(rest[i]));
                }
                rest.RemoveAt(i);
            }
            return chain;
        }

        // 排成环并要求首尾闭合
        internal static List<Curve> ClosedChain(IEnumerable<Curve> curves)
        {
            List<Curve> chain = Chain(curves);
            if (chain.Count == 0 || !SameXY(chain[chain.Count - 1].GetEndPoint(1), chain[0].GetEndPoint(0)))
                throw new ArgumentException("The curves do not form a closed loop.");
            return chain;
        }

        // 环上的采样点：各段起点，圆弧另加中点
        internal static List<XYZ> Samples(IEnumerable<Curve> loop)
        {
            List<XYZ> pts = new List<XYZ>();
            foreach (Curve c in loop)
            {
                pts.Add(c.GetEndPoint(0));
                Arc arc = c as Arc;
                if (arc != null)
                    pts.Add(ArcMid(arc));
            }
            return pts;
        }

        // 多边形法向(Newell)，未归一化时其长度为投影面积的两倍
        internal static XYZ Newell(IList<XYZ> pts)
        {
            double x = 0, y = 0, z = 0;
            for (int i = 0; i < pts.Count; i++)
            {
                XYZ a = pts[i];
                XYZ b = pts[(i + 1) % pts.Count];
                x += (a.Y - b.Y) * (a.Z + b.Z);
                y += (a.Z - b.Z) * (a.X + b.X);
                z += (a.X - b.X) * (a.Y + b.Y);
            }
            return new XYZ(x, y, z);
        }

        // 点在直线(XY)上的垂足，Z 保持
        internal static XYZ ProjectXY(XYZ p, Line line)
        {
            XYZ o = WithZ(line.GetEndPoint(0), 0);
            XYZ d = WithZ(line.GetEndPoint(1), 0).Subtract(o);
            double len2 = d.DotProduct(d);
            if (len2 < Tol)
                return p;
            double t = WithZ(p, 0).Subtract(o).DotProduct(d) / len2;
            XYZ foot = o + d * t;
            return new XYZ(foot.X, foot.Y, p.Z);
        }

        internal static CurveLoop Loop(IEnumerable<Curve> curves)
        {
            return CurveLoop.Create(curves.ToList());
        }
    }
}
