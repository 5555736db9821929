// Stand-in for Autodesk's Revit API (RevitAPI.dll), written from this project's calls: not Autodesk's code.
// Host elements: walls and wall types with their compound structures, floors and floor types, slab shape editing, openings.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class CompoundStructureLayer
    {
        internal CompoundStructureLayer(double width, MaterialFunctionAssignment function)
        {
            Width = width;
            Function = function;
        }

        public MaterialFunctionAssignment Function { get; internal set; }
        public double Width { get; internal set; }

        internal CompoundStructureLayer Copy()
        {
            return new CompoundStructureLayer(Width, Function);
        }
    }

    public class CompoundStructure
    {
        readonly List<CompoundStructureLayer> m_Layers;

        internal CompoundStructure(IEnumerable<CompoundStructureLayer> layers)
        {
            m_Layers = layers.Select(l => l.Copy()).ToList();
        }

        // 返回各层的副本，修改须经 SetLayerWidth
        public IList<CompoundStructureLayer> GetLayers()
        {
            return m_Layers.Select(l => l.Copy()).ToList();
        }

        public void SetLayerWidth(int layerIdx, double width)
        {
            if (layerIdx < 0 || layerIdx >= m_Layers.Count)
                throw new ArgumentOutOfRangeException("layerIdx");
            if (width < 0)
                throw new ArgumentException("The width of a layer cannot be negative.");
            m_Layers[layerIdx].Width = width;
        }

        // 总厚度(英尺)
        internal double Width
        {
            get { return m_Layers.Sum(l => l.Width); }
        }

        internal CompoundStructure Copy()
        {
            return new CompoundStructure(m_Layers);
        }
    }

    public class WallType : ElementType
    {
        CompoundStructure m_Structure;

        internal WallType(WallKind kind, CompoundStructure structure)
        {
            Kind = kind;
            m_Structure = structure;
            AddParameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM, StorageType.Double, null);
            Hook();
        }

        public WallKind Kind { get; private set; }

        // 厚度由构造层计算，只读
        void Hook()
        {
            get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM).m_Compute = () => m_Structure == null ? 0.0 : m_Structure.Width;
        }

        public CompoundStructure GetCompoundStructure()
        {
            return m_Structure == null ? null : m_Structure.Copy();
        }

        public void SetCompoundStructure(CompoundStructure structure)
        {
            if (Kind != WallKind.Basic)
                throw new InvalidOperationException("Only basic wall types have a compound structure.");
            if (structure == null)
                throw new ArgumentNullException("structure");
            m_Structure = structure.Copy();
        }

        internal override void CopyFrom(Element source)
        {
            WallType src = (WallType)source;
            m_Structure = src.m_Structure == null ? null : src.m_Structure.Copy();
            Hook();
        }
    }

    public class Wall : Element
    {
        internal Wall()
        {
        }

        // 以默认(第一个)基本墙类型建墙：底部约束为该标高，顶部未连接，无连接高度 3000 mm
        public static Wall Create(Document document, Curve curve, ElementId levelId, bool structural)
        {
            if (curve == null)
                throw new ArgumentNullException("curve");
            if (!(document.GetElement(levelId) is Level))
                throw new ArgumentException("The level does not exist in the document.");
            // Revit's Wall.Create uses the document's default wall type. This stub instead takes
            // the basic wall type with the smallest id, and throws only when no basic type exists.
            WallType type = document.Elements.OfType<WallType>().Where(t => t.Kind == WallKind.Basic)
                .OrderBy(t => t.Id.IntegerValue).FirstOrDefault();
            if (type == null)
                throw new InvalidOperationException("The document holds no basic wall type.");
            // The structural argument is ignored here. In Revit it decides whether the new wall is
            // created as structural; this stub adds no parameter that records it.
            Wall wall = new Wall();
            wall.m_TypeId = type.Id;
            wall.Category = document.Settings.Categories.get_Item(BuiltInCategory.OST_Walls);
            wall.Location = new LocationCurve(curve);
            wall.AddParameter(BuiltInParameter.WALL_BASE_CONSTRAINT, StorageType.ElementId, levelId);
            wall.AddParameter(BuiltInParameter.WALL_BASE_OFFSET, StorageType.Double, 0.0);
            wall.AddParameter(BuiltInParameter.WALL_HEIGHT_TYPE, StorageType.ElementId, ElementId.InvalidElementId);
            wall.AddParameter(BuiltInParameter.WALL_TOP_OFFSET, StorageType.Double, 0.0);
            wall.AddParameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM, StorageType.Double, 3000 / 304.8);
            wall.AddComputed(BuiltInParameter.ELEM_TYPE_PARAM, StorageType.ElementId, () => wall.m_TypeId);
            return document.AddElement(wall);
        }

        public WallType WallType
        {
            get { return Document.GetElement(m_TypeId) as WallType; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                m_TypeId = value.Id;
            }
        }

        // 实例名称即类型名称
        public override string Name
        {
            get
            {
                WallType t = Document == null ? null : WallType;
                return t == null ? base.Name : t.Name;
            }
            set { base.Name = value; }
        }
    }

    public class FloorType : ElementType
    {
        internal FloorType(double thickness, bool isFoundationSlab)
        {
            Thickness = thickness;
            IsFoundationSlab = isFoundationSlab;
        }

        public bool IsFoundationSlab { get; private set; }

        // 板厚(英尺)
        internal double Thickness { get; private set; }
    }

    public class Floor : Element
    {
        readonly List<Curve> m_Profile;
        readonly Line m_SlopeArrow;
        SlabShapeEditor m_Editor;

        internal Floor(IEnumerable<Curve> profile, Line slopeArrow)
        {
            // 边界存于 Z = 0 平面，顶面高程由标高、偏移、坡度与形状编辑决定
            m_Profile = ModelShapes.ClosedChain(profile.Select(c => ModelShapes.WithZ(c, 0)));
            m_SlopeArrow = slopeArrow;
            m_Editor = new SlabShapeEditor(this);
        }

        public FloorType FloorType
        {
            get { return Document.GetElement(m_TypeId) as FloorType; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                m_TypeId = value.Id;
            }
        }

        public double SpanDirectionAngle { get; set; }

        public SlabShapeEditor SlabShapeEditor
        {
            get { return m_Editor; }
        }

        public override string Name
        {
            get
            {
                FloorType t = Document == null ? null : FloorType;
                return t == null ? base.Name : t.Name;
            }
            set { base.Name = value; }
        }

        internal IList<Curve> Profile
        {
            get { return m_Profile; }
        }

        internal double Thickness
        {
            get
            {
                FloorType t = FloorType;
                return t == null ? 0 : t.Thickness;
            }
        }

        bool IsSloped
        {
            get { return m_SlopeArrow != null && Math.Abs(GetDouble(BuiltInParameter.ROOF_SLOPE)) > 1e-12; }
        }

        // 未经形状编辑时，平面点 p 处的顶面高程(英尺)
        internal double TopZ(XYZ p)
        {
            Level level = Document.GetElement(GetId(BuiltInParameter.LEVEL_PARAM)) as Level;
            double z = (level == null ? 0 : level.Elevation) + GetDouble(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM);
            if (IsSloped)
            {
                // 沿坡度箭头方向，自箭头起点按坡度(高/长)升高
                XYZ o = m_SlopeArrow.GetEndPoint(0);
                XYZ d = ModelShapes.WithZ(m_SlopeArrow.GetEndPoint(1).Subtract(o), 0).Normalize();
                z += GetDouble(BuiltInParameter.ROOF_SLOPE) * ((p.X - o.X) * d.X + (p.Y - o.Y) * d.Y);
            }
            return z;
        }

        // 本板上的洞口边界
        internal List<List<Curve>> Holes()
        {
            return Document.Elements.OfType<Opening>().Where(o => o.m_HostId == Id && o.m_Curves != null)
                .OrderBy(o => o.Id.IntegerValue)
                .Select(o => ModelShapes.Chain(o.m_Curves.Select(c => ModelShapes.WithZ(c, 0)))).ToList();
        }

        // 板的实体：顶面(法向 +Z)含外轮廓与洞口，底面向下一个板厚，侧面
        public override GeometryElement get_Geometry(Options options)
        {
            List<List<Curve>> loops = new List<List<Curve>> { m_Profile };
            loops.AddRange(Holes());
            Solid solid;
            if (!IsSloped && !m_Editor.IsModified)
            {
                double z = TopZ(XYZ.Zero);
                solid = Solid.CreatePrism(loops.Select(l => ModelShapes.Loop(l.Select(c => ModelShapes.WithZ(c, z)))).ToList(), -Thickness);
            }
            else
            {
                solid = Solid.CreateFromFaces(TiltedFaces(loops));
            }
            solid.SetOwner(this);
            return new GeometryElement(new List<GeometryObject> { solid });
        }

        // 倾斜或形状编辑后的板：各点抬至顶面高程，底面为顶面下移一个板厚
        List<Face> TiltedFaces(List<List<Curve>> loops)
        {
            Func<XYZ, XYZ> top = p => ModelShapes.WithZ(p, TopZ(p) + m_Editor.OffsetAt(p));
            double t = Thickness;
            Func<XYZ, XYZ> bottom = p => ModelShapes.WithZ(p, TopZ(p) + m_Editor.OffsetAt(p) - t);
            List<List<Curve>> tops = loops.Select(l => l.Select(c => ModelShapes.Map(c, top)).ToList()).ToList();
            List<List<Curve>> bottoms = loops.Select(l => l.Select(c => ModelShapes.Map(c, bottom)).ToList()).ToList();
            XYZ up = ModelShapes.Newell(ModelShapes.Samples(tops[0]));
            if (up.Z < 0)
                up = up * -1;
            up = up.Normalize();
            List<Face> faces = new List<Face>();
            faces.Add(new PlanarFace(up, tops.Select(ModelShapes.Loop).ToList()));
            faces.Add(new PlanarFace(up * -1, bottoms.Select(ModelShapes.Loop).ToList()));
            for (int i = 0; i < tops.Count; i++)
            {
                for (int j = 0; j < tops[i].Count; j++)
                {
                    Curve a = tops[i][j];
                    Curve b = bottoms[i][j];
                    List<Curve> side = new List<Curve>
                    {
                        ModelShapes.Reverse(a),
                        Line.CreateBound(a.GetEndPoint(0), b.GetEndPoint(0)),
                        b,
                        Line.CreateBound(b.GetEndPoint(1), a.GetEndPoint(1)),
                    };
                    XYZ along = a.GetEndPoint(1).Subtract(a.GetEndPoint(0));
                    XYZ normal = new XYZ(along.Y, -along.X, 0).Normalize();
                    faces.Add(new PlanarFace(normal, new List<CurveLoop> { ModelShapes.Loop(side) }));
                }
            }
            return faces;
        }
    }

    public class SlabShapeEditor
    {
        readonly Floor m_Floor;
        readonly List<SlabShapeVertex> m_Vertices = new List<SlabShapeVertex>();

        internal SlabShapeEditor(Floor floor)
        {
            m_Floor = floor;
        }

        internal bool IsEnabled { get; private set; }

        // 启用后外轮廓的每个角点成为可编辑的顶点
        public void Enable()
        {
            if (IsEnabled)
                return;
            IsEnabled = true;
            foreach (Curve c in m_Floor.Profile)
                m_Vertices.Add(new SlabShapeVertex(this, c.GetEndPoint(0)));
        }

        public SlabShapeVertexArray SlabShapeVertices
        {
            get { return new SlabShapeVertexArray(m_Vertices); }
        }

        // offset：相对原顶面的高差(英尺)
        public void ModifySubElement(SlabShapeVertex vertex, double offset)
        {
            if (!IsEnabled || !m_Vertices.Contains(vertex))
                throw new ArgumentException("The vertex does not belong to this slab shape editor.");
            vertex.m_Offset = offset;
        }

        internal bool IsModified
        {
            get { return m_Vertices.Any(v => Math.Abs(v.m_Offset) > 1e-12); }
        }

        // 平面点处的形状偏移：在顶点处取其值，其余处按距离反比插值
        internal double OffsetAt(XYZ p)
        {
            // Revit splits an edited slab top into triangles between its points and crease lines.
            // This stub instead blends every vertex offset by inverse squared plan distance, so
            // between vertices the surface is curved rather than flat. Example: at the midpoint of
            // two vertices with offsets 0 and 2 (no others), both weights are equal, giving 1.
            if (!IsModified)
                return 0;
            double sw = 0, sv = 0;
            foreach (SlabShapeVertex v in m_Vertices)
            {
                double d = Math.Sqrt((p.X - v.m_Plan.X) * (p.X - v.m_Plan.X) + (p.Y - v.m_Plan.Y) * (p.Y - v.m_Plan.Y));
                if (d < 1e-6)
                    return v.m_Offset;
                sw += 1 / (d * d);
                sv += v.m_Offset / (d * d);
            }
            return sv / sw;
        }

        internal double TopZ(XYZ plan)
        {
            return m_Floor.TopZ(plan);
        }
    }

    public class SlabShapeVertexArray
    {
        readonly List<SlabShapeVertex> m_Items;

        internal SlabShapeVertexArray(IEnumerable<SlabShapeVertex> items)
        {
            m_Items = items.ToList();
        }

        public int Size
        {
            get { return m_Items.Count; }
        }

        public SlabShapeVertex this[int index]
        {
            get { return m_Items[index]; }
        }
    }

    public class SlabShapeVertex
    {
        readonly SlabShapeEditor m_Editor;
        internal readonly XYZ m_Plan;
        internal double m_Offset;

        internal SlabShapeVertex(SlabShapeEditor editor, XYZ plan)
        {
            m_Editor = editor;
            m_Plan = ModelShapes.WithZ(plan, 0);
        }

        // 顶点在顶面上的位置(含形状偏移)
        public XYZ Position
        {
            get { return ModelShapes.WithZ(m_Plan, m_Editor.TopZ(m_Plan) + m_Offset); }
        }
    }

    public class Opening : Element
    {
        internal ElementId m_HostId = ElementId.InvalidElementId;
        // 墙洞：两角点在墙线上的平面位置；楼板洞：边界曲线
        internal XYZ m_Corner0;
        internal XYZ m_Corner1;
        internal List<Curve> m_Curves;

        internal Opening()
        {
        }

        public Element Host
        {
            get { return Document.GetElement(m_HostId); }
        }

        // 墙洞的底、顶高程由其约束与偏移决定
        double WallBottom()
        {
            Level level = Document.GetElement(GetId(BuiltInParameter.WALL_BASE_CONSTRAINT)) as Level;
            return (level == null ? 0 : level.Elevation) + GetDouble(BuiltInParameter.WALL_BASE_OFFSET);
        }

        double WallTop()
        {
            Level top = Document.GetElement(GetId(BuiltInParameter.WALL_HEIGHT_TYPE)) as Level;
            if (top != null)
                return top.Elevation + GetDouble(BuiltInParameter.WALL_TOP_OFFSET);
            return WallBottom() + GetDouble(BuiltInParameter.WALL_USER_HEIGHT_PARAM);
        }

        // 墙洞：[0] 起点侧底角，[1] 终点侧顶角；楼板洞：边界的包围盒两角
        public IList<XYZ> BoundaryRect
        {
            get
            {
                if (m_Curves == null)
                {
                    return new List<XYZ>
                    {
                        ModelShapes.WithZ(m_Corner0, WallBottom()),
                        ModelShapes.WithZ(m_Corner1, WallTop()),
                    };
                }
                List<XYZ> pts = ModelShapes.Samples(m_Curves);
                return new List<XYZ>
                {
                    new XYZ(pts.Min(p => p.X), pts.Min(p => p.Y), pts.Min(p => p.Z)),
                    new XYZ(pts.Max(p => p.X), pts.Max(p => p.Y), pts.Max(p => p.Z)),
                };
            }
        }

        // 楼板洞：创建时的边界；墙洞：矩形的四条边
        public CurveArray BoundaryCurves
        {
            get
            {
                CurveArray array = new CurveArray();
                if (m_Curves != null)
                {
                    foreach (Curve c in m_Curves)
                        array.Append(c);
                    return array;
                }
                double z0 = WallBottom();
                double z1 = WallTop();
                XYZ a = ModelShapes.WithZ(m_Corner0, z0);
                XYZ b = ModelShapes.WithZ(m_Corner1, z0);
                XYZ c1 = ModelShapes.WithZ(m_Corner1, z1);
                XYZ d = ModelShapes.WithZ(m_Corner0, z1);
                array.Append(Line.CreateBound(a, b));
                array.Append(Line.CreateBound(b, c1));
                array.Append(Line.CreateBound(c1, d));
                array.Append(Line.CreateBound(d, a));
                return array;
            }
        }

        // 删除宿主时洞口一并删除
        internal override bool DependsOn(ElementId id)
        {
            return base.DependsOn(id) || m_HostId == id;
        }

        // 顶部约束到标高时，无连接高度随之计算
        internal void SyncWallHeight()
        {
            Level top = Document == null ? null : Document.GetElement(GetId(BuiltInParameter.WALL_HEIGHT_TYPE)) as Level;
            if (top != null)
                get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).Set(WallTop() - WallBottom());
        }
    }
}
