// Stand-in for Autodesk's Revit API (RevitAPI.dll), written from this project's calls: not Autodesk's code.
// Points, vectors, curves (Line, Arc), planes, curve loops and curve arrays, and references; lengths in feet, angles in radians.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// A point or a vector, in feet. Immutable.
    /// </summary>
    public class XYZ
    {
        // Revit 的顶点容差(约 0.16 mm)，判断曲线首尾相接时使用
        internal const double VertexTolerance = 0.0005233832795;
        // 一般数值比较的容差
        internal const double Tolerance = 1.0e-9;

        readonly double m_X;
        readonly double m_Y;
        readonly double m_Z;

        public XYZ(double x, double y, double z)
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

        /// <summary>
        /// BasisX and BasisY are internal here, whereas Revit's XYZ exposes them publicly. The same
        /// goes for Subtract, Negate, DotProduct, CrossProduct, GetLength, IsZeroLength, Normalize
        /// and DistanceTo, which this stub also keeps internal.
        /// </summary>
        internal static XYZ BasisX
        {
            get { return new XYZ(1, 0, 0); }
        }

        internal static XYZ BasisY
        {
            get { return new XYZ(0, 1, 0); }
        }

        public static XYZ BasisZ
        {
            get { return new XYZ(0, 0, 1); }
        }

        public static XYZ Zero
        {
            get { return new XYZ(0, 0, 0); }
        }

        public bool IsAlmostEqualTo(XYZ source)
        {
            return IsAlmostEqualTo(source, Tolerance);
        }

        internal bool IsAlmostEqualTo(XYZ source, double tolerance)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            return DistanceTo(source) <= tolerance;
        }

        public static XYZ operator +(XYZ left, XYZ right)
        {
            return new XYZ(left.m_X + right.m_X, left.m_Y + right.m_Y, left.m_Z + right.m_Z);
        }

        public static XYZ operator *(XYZ left, double value)
        {
            return new XYZ(left.m_X * value, left.m_Y * value, left.m_Z * value);
        }

        internal XYZ Subtract(XYZ source)
        {
            return new XYZ(m_X - source.m_X, m_Y - source.m_Y, m_Z - source.m_Z);
        }

        internal XYZ Negate()
        {
            return new XYZ(-m_X, -m_Y, -m_Z);
        }

        internal double DotProduct(XYZ source)
        {
            return m_X * source.m_X + m_Y * source.m_Y + m_Z * source.m_Z;
        }

        internal XYZ CrossProduct(XYZ source)
        {
            return new XYZ(m_Y * source.m_Z - m_Z * source.m_Y,
                           m_Z * source.m_X - m_X * source.m_Z,
                           m_X * source.m_Y - m_Y * source.m_X);
        }

        internal double GetLength()
        {
            return Math.Sqrt(DotProduct(this));
        }

        internal bool IsZeroLength()
        {
            return GetLength() <= Tolerance;
        }

        // 单位向量；零向量返回零向量(与 Revit 相同)
        internal XYZ Normalize()
        {
            double len = GetLength();
            return len <= 0 ? Zero : new XYZ(m_X / len, m_Y / len, m_Z / len);
        }

        internal double DistanceTo(XYZ source)
        {
            return Subtract(source).GetLength();
        }
    }

    /// <summary>
    /// A 2-D parameter pair on a surface.
    /// </summary>
    public class UV
    {
        /// <summary>
        /// Only U is stored. Revit's UV also has V and a public UV(u, v) constructor, and its
        /// parameterless constructor gives zero for both.
        /// </summary>
        readonly double m_U;

        public UV()
            : this(0)
        {
        }

        internal UV(double u)
        {
            m_U = u;
        }

        internal double U
        {
            get { return m_U; }
        }
    }

    /// <summary>
    /// A rigid transform (rotation + translation), used inside the stand-in to move curves and loops.
    /// </summary>
    internal class Transform
    {
        /// <summary>
        /// Transform is internal in this stub, while Revit's Transform is public with settable
        /// Origin and basis vectors, and its Identity, CreateTranslation, OfPoint and OfVector are
        /// public too.
        /// </summary>
        internal Transform(XYZ origin, XYZ basisX, XYZ basisY, XYZ basisZ)
        {
            Origin = origin;
            BasisX = basisX;
            BasisY = basisY;
            BasisZ = basisZ;
        }

        internal XYZ Origin { get; private set; }
        internal XYZ BasisX { get; private set; }
        internal XYZ BasisY { get; private set; }
        internal XYZ BasisZ { get; private set; }

        internal static Transform Identity
        {
            get { return new Transform(XYZ.Zero, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ); }
        }

        internal static Transform CreateTranslation(XYZ vector)
        {
            return new Transform(vector, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);
        }

        internal XYZ OfVector(XYZ v)
        {
            return BasisX * v.X + BasisY * v.Y + BasisZ * v.Z;
        }

        internal XYZ OfPoint(XYZ p)
        {
            return Origin + OfVector(p);
        }
    }

    /// <summary>
    /// A bound curve. Curves are immutable; Owner (set on the stand-in's own copies) is the element whose references they give.
    /// </summary>
    public abstract class Curve : GeometryObject
    {
        internal Curve()
        {
        }

        // 曲线所属的图元(由持有该曲线的图元在自己的副本上设置)
        internal Element Owner { get; set; }

        public abstract bool IsCyclic { get; }

        public abstract double Length { get; }

        public abstract XYZ GetEndPoint(int index);

        public Reference GetEndPointReference(int index)
        {
            CheckEndIndex(index);
            return Owner == null ? null : new Reference(Owner);
        }

        internal static void CheckEndIndex(int index)
        {
            if (index != 0 && index != 1)
                throw new ArgumentOutOfRangeException("index", "The end index must be 0 or 1.");
        }

        // 折线化：首尾为端点
        internal abstract IList<XYZ> Tessellate();

        // 规一化参数 0..1 处的点
        internal abstract XYZ Evaluate(double normalizedParameter);

        // 规一化参数处沿曲线前进方向的单位切向
        internal abstract XYZ ComputeTangent(double normalizedParameter);

        internal abstract Curve CreateTransformed(Transform transform);

        internal abstract Curve CreateReversed();

        // 不带所属图元的副本
        internal Curve Clone()
        {
            return CreateTransformed(Transform.Identity);
        }
    }

    public class Line : Curve
    {
        // Revit 的最短曲线长度(ShortCurveTolerance)
        internal const double ShortCurveTolerance = 0.00256026455729167;

        readonly XYZ m_End0;
        readonly XYZ m_End1;

        // 不检查长度(内部构造用)
        internal Line(XYZ end0, XYZ end1)
        {
            m_End0 = end0;
            m_End1 = end1;
        }

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            if (endpoint1 == null)
                throw new ArgumentNullException("endpoint1");
            if (endpoint2 == null)
                throw new ArgumentNullException("endpoint2");
            if (endpoint1.DistanceTo(endpoint2) < ShortCurveTolerance)
                throw new ArgumentException("Curve length is too small for Revit's tolerance.");
            return new Line(endpoint1, endpoint2);
        }

        internal XYZ Direction
        {
            get { return m_End1.Subtract(m_End0).Normalize(); }
        }

        public override bool IsCyclic
        {
            get { return false; }
        }

        public override double Length
        {
            get { return m_End0.DistanceTo(m_End1); }
        }

        public override XYZ GetEndPoint(int index)
        {
            CheckEndIndex(index);
            return index == 0 ? m_End0 : m_End1;
        }

        internal override IList<XYZ> Tessellate()
        {
            return new List<XYZ> { m_End0, m_End1 };
        }

        internal override XYZ Evaluate(double normalizedParameter)
        {
            return m_End0 + m_End1.Subtract(m_End0) * normalizedParameter;
        }

        internal override XYZ ComputeTangent(double normalizedParameter)
        {
            return Direction;
        }

        internal override Curve CreateTransformed(Transform transform)
        {
            return new Line(transform.OfPoint(m_End0), transform.OfPoint(m_End1));
        }

        internal override Curve CreateReversed()
        {
            return new Line(m_End1, m_End0);
        }
    }

    /// <summary>
    /// A bound circular arc. It runs counter-clockwise about Normal from end 0 to end 1:
    /// point(a) = Center + Radius·(cos a·XDirection + sin a·YDirection), a from 0 to Sweep.
    /// </summary>
    public class Arc : Curve
    {
        // 折线化的最大步角
        const double TessellationStep = Math.PI / 72;

        readonly XYZ m_End0;
        readonly XYZ m_End1;
        readonly XYZ m_Center;
        readonly XYZ m_XDir;
        readonly XYZ m_YDir;
        readonly double m_Radius;
        readonly double m_Sweep;

        internal Arc(XYZ center, double radius, XYZ xDirection, XYZ yDirection, double sweep, XYZ end0, XYZ end1)
        {
            m_Center = center;
            m_Radius = radius;
            m_XDir = xDirection;
            m_YDir = yDirection;
            m_Sweep = sweep;
            m_End0 = end0;
            m_End1 = end1;
        }

        // 过三点的圆弧：起点 end0，终点 end1，中间经过 pointOnArc
        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            if (end0 == null)
                throw new ArgumentNullException("end0");
            if (end1 == null)
                throw new ArgumentNullException("end1");
            if (pointOnArc == null)
                throw new ArgumentNullException("pointOnArc");
            // 行进方向 end0 → pointOnArc → end1 左转所绕的轴即法向(俯视逆时针时为 +Z)
            XYZ a = pointOnArc.Subtract(end0);
            XYZ b = end1.Subtract(pointOnArc);
            XYZ cross = a.CrossProduct(b);
            double scale = Math.Max(a.GetLength(), b.GetLength());
            if (scale < Line.ShortCurveTolerance || cross.GetLength() <= 1.0e-12 * scale * scale
                || end0.DistanceTo(end1) < Line.ShortCurveTolerance)
                throw new ArgumentException("The three points are coincident or collinear: no arc passes through them.");
            XYZ normal = cross.Normalize();

            // 外接圆圆心：C + ((|u|² v - |v|² u) × (u × v)) / (2 |u × v|²)，u = end0 - C，v = end1 - C，C = pointOnArc
            XYZ u = end0.Subtract(pointOnArc);
            XYZ v = end1.Subtract(pointOnArc);
            XYZ uxv = u.CrossProduct(v);
            XYZ num = (v * u.DotProduct(u) + u * -v.DotProduct(v)).CrossProduct(uxv);
            XYZ center = pointOnArc + num * (1.0 / (2 * uxv.DotProduct(uxv)));
            double radius = (end0.DistanceTo(center) + end1.DistanceTo(center) + pointOnArc.DistanceTo(center)) / 3;

            XYZ xDir = end0.Subtract(center).Normalize();
            XYZ yDir = normal.CrossProduct(xDir);
            XYZ r1 = end1.Subtract(center);
            double sweep = Math.Atan2(r1.DotProduct(yDir), r1.DotProduct(xDir));
            if (sweep <= 0)
                sweep += 2 * Math.PI;
            return new Arc(center, radius, xDir, yDir, sweep, end0, end1);
        }

        public XYZ Center
        {
            get { return m_Center; }
        }

        public double Radius
        {
            get { return m_Radius; }
        }

        public XYZ Normal
        {
            get { return m_XDir.CrossProduct(m_YDir); }
        }

        public override bool IsCyclic
        {
            get { return true; }
        }

        public override double Length
        {
            get { return m_Radius * m_Sweep; }
        }

        public override XYZ GetEndPoint(int index)
        {
            CheckEndIndex(index);
            return index == 0 ? m_End0 : m_End1;
        }

        internal override IList<XYZ> Tessellate()
        {
            int n = Math.Max(2, (int)Math.Ceiling(m_Sweep / TessellationStep));
            List<XYZ> pts = new List<XYZ>(n + 1);
            pts.Add(m_End0);
            for (int i = 1; i < n; i++)
                pts.Add(Evaluate((double)i / n));
            pts.Add(m_End1);
            return pts;
        }

        internal override XYZ Evaluate(double normalizedParameter)
        {
            double a = m_Sweep * normalizedParameter;
            return m_Center + (m_XDir * Math.Cos(a) + m_YDir * Math.Sin(a)) * m_Radius;
        }

        internal override XYZ ComputeTangent(double normalizedParameter)
        {
            double a = m_Sweep * normalizedParameter;
            return m_XDir * -Math.Sin(a) + m_YDir * Math.Cos(a);
        }

        // 弓形面积：弦与弧之间
        internal double SegmentArea
        {
            get { return m_Radius * m_Radius / 2 * (m_Sweep - Math.Sin(m_Sweep)); }
        }

        internal override Curve CreateTransformed(Transform transform)
        {
            return new Arc(transform.OfPoint(m_Center), m_Radius, transform.OfVector(m_XDir), transform.OfVector(m_YDir),
                           m_Sweep, transform.OfPoint(m_End0), transform.OfPoint(m_End1));
        }

        internal override Curve CreateReversed()
        {
            // 反向：绕相反法向从 end1 走到 end0
            XYZ xDir = m_End1.Subtract(m_Center).Normalize();
            XYZ yDir = m_XDir.CrossProduct(m_YDir).Negate().CrossProduct(xDir);
            return new Arc(m_Center, m_Radius, xDir, yDir, m_Sweep, m_End1, m_End0);
        }
    }

    /// <summary>
    /// A plane: Origin, and the orthonormal XVec, YVec with Normal = XVec × YVec.
    /// </summary>
    public class Plane
    {
        internal Plane(XYZ origin, XYZ xVec, XYZ yVec)
        {
            Origin = origin;
            XVec = xVec;
            YVec = yVec;
        }

        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin)
        {
            if (normal == null)
                throw new ArgumentNullException("normal");
            if (origin == null)
                throw new ArgumentNullException("origin");
            if (normal.IsZeroLength())
                throw new ArgumentException("The normal is a zero-length vector.");
            XYZ n = normal.Normalize();
            // 法向为 ±Z 时 XVec 取 X 轴，否则取 Z × n(水平方向)
            XYZ x = Math.Abs(n.Z) > 1 - 1.0e-9 ? XYZ.BasisX : XYZ.BasisZ.CrossProduct(n).Normalize();
            return new Plane(origin, x, n.CrossProduct(x));
        }

        /// <summary>
        /// Origin, XVec, YVec and Normal are internal here but public properties of Revit's Plane.
        /// </summary>
        internal XYZ Origin { get; private set; }
        internal XYZ XVec { get; private set; }
        internal XYZ YVec { get; private set; }

        internal XYZ Normal
        {
            get { return XVec.CrossProduct(YVec); }
        }

        // 点到平面的有向距离(沿法向为正)
        internal double SignedDistanceTo(XYZ point)
        {
            return point.Subtract(Origin).DotProduct(Normal);
        }
    }

    /// <summary>
    /// Curves joined end to start (open or closed).
    /// </summary>
    public class CurveLoop : IEnumerable<Curve>
    {
        // 平面性、直角判断的容差
        const double PlanarTolerance = 1.0e-6;

        readonly List<Curve> m_Curves = new List<Curve>();

        /// <summary>
        /// The constructor is internal here. Revit's CurveLoop has a public parameterless
        /// constructor and public Append, NumberOfCurves and IsOpen, all of which this stub keeps
        /// internal.
        /// </summary>
        internal CurveLoop()
        {
        }

        public static CurveLoop Create(IList<Curve> curves)
        {
            if (curves == null)
                throw new ArgumentNullException("curves");
            CurveLoop loop = new CurveLoop();
            foreach (Curve c in curves)
                loop.Append(c);
            return loop;
        }

        internal void Append(Curve curve)
        {
            if (curve == null)
                throw new ArgumentNullException("curve");
            if (m_Curves.Count > 0)
            {
                if (!IsOpen())
                    throw new ArgumentException("The curve loop is already closed.");
                XYZ end = m_Curves[m_Curves.Count - 1].GetEndPoint(1);
                if (!end.IsAlmostEqualTo(curve.GetEndPoint(0), XYZ.VertexTolerance))
                    throw new ArgumentException("The curve is not contiguous with the curve loop.");
            }
            m_Curves.Add(curve);
        }

        public IEnumerator<Curve> GetEnumerator()
        {
            return m_Curves.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        // 回路所在平面：法向由 Newell 法求得(俯视逆时针的回路为 +Z)，原点为第一段起点，
        // XVec 沿第一条边(起点指向终点)，YVec = Normal × XVec
        public Plane GetPlane()
        {
            if (m_Curves.Count == 0)
                throw new InvalidOperationException("The curve loop is empty.");
            IList<XYZ> pts = TessellatePoints();
            XYZ normal = NewellVector(pts);
            double size = Extent(pts);
            if (normal.GetLength() <= 1.0e-12 * Math.Max(size * size, 1.0))
                throw new InvalidOperationException("The curve loop does not define a plane.");
            normal = normal.Normalize();
            XYZ origin = m_Curves[0].GetEndPoint(0);
            XYZ first = m_Curves[0].GetEndPoint(1).Subtract(origin);
            XYZ xVec = first.Subtract(normal * first.DotProduct(normal)).Normalize();
            if (xVec.IsZeroLength())
                throw new InvalidOperationException("The curve loop does not define a plane.");
            Plane plane = new Plane(origin, xVec, normal.CrossProduct(xVec));
            if (pts.Any(p => Math.Abs(plane.SignedDistanceTo(p)) > PlanarTolerance * Math.Max(size, 1.0)))
                throw new InvalidOperationException("The curve loop is not planar.");
            return plane;
        }

        // 四条直线、闭合、位于平面内且相邻边互相垂直
        public bool IsRectangular(Plane plane)
        {
            if (plane == null)
                throw new ArgumentNullException("plane");
            if (m_Curves.Count != 4 || IsOpen() || m_Curves.Any(c => !(c is Line)))
                return false;
            foreach (Curve c in m_Curves)
            {
                if (Math.Abs(plane.SignedDistanceTo(c.GetEndPoint(0))) > PlanarTolerance
                    || Math.Abs(plane.SignedDistanceTo(c.GetEndPoint(1))) > PlanarTolerance)
                    return false;
            }
            for (int i = 0; i < 4; i++)
            {
                XYZ d0 = ((Line)m_Curves[i]).Direction;
                XYZ d1 = ((Line)m_Curves[(i + 1) % 4]).Direction;
                if (Math.Abs(d0.DotProduct(d1)) > PlanarTolerance)
                    return false;
            }
            return true;
        }

        // 宽度：与平面 XVec 最接近平行的那条边的长度。用 GetPlane() 的平面时 XVec 沿第一条边，
        // 所以宽度 = 第一条边长，高度 = 第二条边长。
        public double GetRectangularWidth(Plane plane)
        {
            return RectangularSide(plane, plane == null ? null : plane.XVec);
        }

        // 高度：与平面 YVec 最接近平行的那条边的长度(见 GetRectangularWidth)
        public double GetRectangularHeight(Plane plane)
        {
            return RectangularSide(plane, plane == null ? null : plane.YVec);
        }

        double RectangularSide(Plane plane, XYZ axis)
        {
            if (!IsRectangular(plane))
                throw new InvalidOperationException("The curve loop is not rectangular in the plane.");
            Curve best = m_Curves[0];
            double bestDot = -1;
            foreach (Curve c in m_Curves)
            {
                double dot = Math.Abs(((Line)c).Direction.DotProduct(axis));
                if (dot > bestDot + 1.0e-12)
                {
                    best = c;
                    bestDot = dot;
                }
            }
            return best.Length;
        }

        internal int NumberOfCurves()
        {
            return m_Curves.Count;
        }

        internal Curve this[int index]
        {
            get { return m_Curves[index]; }
        }

        internal bool IsOpen()
        {
            if (m_Curves.Count == 0)
                return true;
            return !m_Curves[m_Curves.Count - 1].GetEndPoint(1).IsAlmostEqualTo(m_Curves[0].GetEndPoint(0), XYZ.VertexTolerance);
        }

        // 折线化后的顶点(闭合回路不重复首点)
        internal IList<XYZ> TessellatePoints()
        {
            List<XYZ> pts = new List<XYZ>();
            foreach (Curve c in m_Curves)
            {
                IList<XYZ> cp = c.Tessellate();
                for (int i = 0; i < cp.Count - 1; i++)
                    pts.Add(cp[i]);
            }
            if (m_Curves.Count > 0 && IsOpen())
                pts.Add(m_Curves[m_Curves.Count - 1].GetEndPoint(1));
            return pts;
        }

        // 闭合回路的面积向量：方向为回路逆时针所绕的法向，长度为所围面积。
        // 弦多边形用 Newell 法，圆弧再加上弓形面积(沿圆弧法向)，圆弧部分是精确值。
        internal XYZ GetAreaVector()
        {
            List<XYZ> chord = m_Curves.Select(c => c.GetEndPoint(0)).ToList();
            XYZ v = NewellVector(chord);
            foreach (Arc arc in m_Curves.OfType<Arc>())
                v = v + arc.Normal * arc.SegmentArea;
            return v;
        }

        internal CurveLoop CreateTransformed(Transform transform)
        {
            CurveLoop loop = new CurveLoop();
            foreach (Curve c in m_Curves)
                loop.m_Curves.Add(c.CreateTransformed(transform));
            return loop;
        }

        // 面积向量：½ Σ (Pi - P0) × (Pi+1 - P0)，多边形自动闭合
        internal static XYZ NewellVector(IList<XYZ> pts)
        {
            XYZ sum = XYZ.Zero;
            if (pts.Count < 3)
                return sum;
            XYZ p0 = pts[0];
            for (int i = 1; i < pts.Count - 1; i++)
                sum = sum + pts[i].Subtract(p0).CrossProduct(pts[i + 1].Subtract(p0));
            return sum * 0.5;
        }

        static double Extent(IList<XYZ> pts)
        {
            double d = 0;
            foreach (XYZ p in pts)
                d = Math.Max(d, p.DistanceTo(pts[0]));
            return d;
        }
    }

    public class CurveArray : IEnumerable
    {
        readonly List<Curve> m_Items = new List<Curve>();

        public CurveArray()
        {
        }

        /// <summary>
        /// Size is internal here but public in Revit's CurveArray.
        /// </summary>
        internal int Size
        {
            get { return m_Items.Count; }
        }

        public Curve this[int index]
        {
            get { return m_Items[index]; }
        }

        public void Append(Curve curve)
        {
            if (curve == null)
                throw new ArgumentNullException("curve");
            m_Items.Add(curve);
        }

        public IEnumerator GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }
    }

    public class CurveArrArray : IEnumerable
    {
        readonly List<CurveArray> m_Items = new List<CurveArray>();

        public CurveArrArray()
        {
        }

        /// <summary>
        /// Size is internal here but public in Revit's CurveArrArray.
        /// </summary>
        internal int Size
        {
            get { return m_Items.Count; }
        }

        public void Append(CurveArray curveArray)
        {
            if (curveArray == null)
                throw new ArgumentNullException("curveArray");
            m_Items.Add(curveArray);
        }

        public IEnumerator GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }
    }

    /// <summary>
    /// A reference to an element, or to a piece of its geometry (a face, or one end of a curve).
    /// Geometry that belongs to no element gives no reference (null), as in Revit.
    /// </summary>
    public class Reference
    {
        /// <summary>
        /// The element is only checked for null and is not stored, so this stub's Reference carries
        /// none of the data Revit's Reference exposes, such as ElementId.
        /// </summary>
        public Reference(Element element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
        }
    }
}
