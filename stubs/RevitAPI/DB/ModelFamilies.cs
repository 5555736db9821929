// Stand-in for Autodesk's Revit API (RevitAPI.dll), written from this project's calls: not Autodesk's code.
// Families, family symbols and instances (columns, beams, doors, windows), locations, materials, fill patterns, direct shapes.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    // 族参数的定义：载入族时由族文件给出，类型参数加在族类型上，实例参数加在族实例上
    internal class FamilyParamDef
    {
        public string Name;
        public StorageType Type;
        public bool IsInstance;

        internal static object Default(StorageType type)
        {
            switch (type)
            {
                case StorageType.Integer:
                    return 0;
                case StorageType.Double:
                    return 0.0;
                case StorageType.ElementId:
                    return ElementId.InvalidElementId;
                default:
                    return "";
            }
        }
    }

    public class Family : Element
    {
        internal List<FamilyParamDef> m_ParamDefs = new List<FamilyParamDef>();
        internal readonly List<FamilySymbol> m_Symbols = new List<FamilySymbol>();

        // 族本身没有类别(Category 为 null)，其类型与实例取 FamilyCategory
        internal Family(string name, Category category)
        {
            Name = name;
            FamilyCategory = category;
        }

        internal Category FamilyCategory { get; private set; }

        public ISet<ElementId> GetFamilySymbolIds()
        {
            return new HashSet<ElementId>(m_Symbols.Where(s => s.Document != null && s.Document.GetElement(s.Id) == s).Select(s => s.Id));
        }
    }

    public class FamilySymbol : ElementType
    {
        Family m_Family;

        // 带上族的类型参数并登记到族中；由调用者加入族所在的文档(AddElement)
        internal FamilySymbol(Family family, string name)
        {
            m_Family = family;
            Name = name;
            Category = family.FamilyCategory;
            foreach (FamilyParamDef def in family.m_ParamDefs.Where(d => !d.IsInstance))
                AddParameter(def.Name, def.Type, FamilyParamDef.Default(def.Type));
            family.m_Symbols.Add(this);
        }

        public Family Family
        {
            get { return m_Family; }
        }

        public string FamilyName
        {
            get { return m_Family.Name; }
        }

        public bool IsActive { get; private set; }

        public void Activate()
        {
            IsActive = true;
        }

        // 类型参数的长度值(英尺)，无此参数时为 0
        internal double Length(string name)
        {
            Parameter p = LookupParameter(name);
            return p == null ? 0 : p.AsDouble();
        }

        internal override void CopyFrom(Element source)
        {
            IsActive = false;
            m_Family.m_Symbols.Add(this);
        }

        internal override bool DependsOn(ElementId id)
        {
            return base.DependsOn(id) || m_Family.Id == id;
        }
    }

    public class FamilyInstance : Element
    {
        internal ElementId m_HostId = ElementId.InvalidElementId;
        bool m_Syncing;

        // 带上族的实例参数与本类别的实例参数(值为默认值，由创建方法填写)；由调用者加入文档(AddElement)
        internal FamilyInstance(FamilySymbol symbol)
        {
            m_TypeId = symbol.Id;
            Category = symbol.Category;
            StructuralType = StructuralType.NonStructural;
            foreach (FamilyParamDef def in symbol.Family.m_ParamDefs.Where(d => d.IsInstance))
                AddParameter(def.Name, def.Type, FamilyParamDef.Default(def.Type));
            AddComputed(BuiltInParameter.ELEM_TYPE_PARAM, StorageType.ElementId, () => m_TypeId);
            AddCategoryParameters();
        }

        public FamilySymbol Symbol
        {
            get { return Document.GetElement(m_TypeId) as FamilySymbol; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                m_TypeId = value.Id;
                SyncHead();
            }
        }

        public Element Host
        {
            get { return Document.GetElement(m_HostId); }
        }

        public StructuralType StructuralType { get; internal set; }

        // 实例名称即类型名称
        public override string Name
        {
            get
            {
                FamilySymbol s = Document == null ? null : Symbol;
                return s == null ? base.Name : s.Name;
            }
            set { base.Name = value; }
        }

        internal bool IsOf(BuiltInCategory bic)
        {
            return Category != null && Category.Id.IntegerValue == (int)bic;
        }

        void AddCategoryParameters()
        {
            if (IsOf(BuiltInCategory.OST_StructuralColumns))
            {
                AddParameter(BuiltInParameter.SLANTED_COLUMN_TYPE_PARAM, StorageType.Integer, 0);
                AddParameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM, StorageType.ElementId, ElementId.InvalidElementId);
                AddParameter(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM, StorageType.Double, 0.0);
                AddParameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM, StorageType.ElementId, ElementId.InvalidElementId);
                AddParameter(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM, StorageType.Double, 0.0);
                AddParameter(BuiltInParameter.STRUCTURAL_BEND_DIR_ANGLE, StorageType.Double, 0.0);
            }
            else if (IsOf(BuiltInCategory.OST_StructuralFraming))
            {
                Action<object> move = v => MoveBeamEnds();
                AddParameter(BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM, StorageType.ElementId, ElementId.InvalidElementId).m_OnSet = move;
                AddParameter(BuiltInParameter.STRUCTURAL_BEAM_END0_ELEVATION, StorageType.Double, 0.0).m_OnSet = move;
                AddParameter(BuiltInParameter.STRUCTURAL_BEAM_END1_ELEVATION, StorageType.Double, 0.0).m_OnSet = move;
                AddParameter(BuiltInParameter.START_EXTENSION, StorageType.Double, 0.0);
                AddParameter(BuiltInParameter.END_EXTENSION, StorageType.Double, 0.0);
                AddParameter(BuiltInParameter.START_JOIN_CUTBACK, StorageType.Double, 0.0);
                AddParameter(BuiltInParameter.END_JOIN_CUTBACK, StorageType.Double, 0.0);
                AddParameter(BuiltInParameter.YZ_JUSTIFICATION, StorageType.Integer, 0);
                // Y 对正：左 0、中心 1、原点 2、右 3；Z 对正：顶 0、中心 1、原点 2、底 3
                AddParameter(BuiltInParameter.Y_JUSTIFICATION, StorageType.Integer, 2);
                AddParameter(BuiltInParameter.Y_OFFSET_VALUE, StorageType.Double, 0.0);
                AddParameter(BuiltInParameter.Z_JUSTIFICATION, StorageType.Integer, 0);
                AddParameter(BuiltInParameter.Z_OFFSET_VALUE, StorageType.Double, 0.0);
                AddParameter(BuiltInParameter.START_Y_JUSTIFICATION, StorageType.Integer, 2);
                AddParameter(BuiltInParameter.END_Y_JUSTIFICATION, StorageType.Integer, 2);
                AddParameter(BuiltInParameter.START_Y_OFFSET_VALUE, StorageType.Double, 0.0);
                AddParameter(BuiltInParameter.END_Y_OFFSET_VALUE, StorageType.Double, 0.0);
                AddParameter(BuiltInParameter.START_Z_JUSTIFICATION, StorageType.Integer, 0);
                AddParameter(BuiltInParameter.END_Z_JUSTIFICATION, StorageType.Integer, 0);
                AddParameter(BuiltInParameter.START_Z_OFFSET_VALUE, StorageType.Double, 0.0);
                AddParameter(BuiltInParameter.END_Z_OFFSET_VALUE, StorageType.Double, 0.0);
                AddParameter(BuiltInParameter.STRUCTURAL_BEND_DIR_ANGLE, StorageType.Double, 0.0);
                AddParameter(BuiltInParameter.STRUCTURAL_ATTACHMENT_START_LEVEL_REFERENCE, StorageType.ElementId, ElementId.InvalidElementId);
                AddParameter(BuiltInParameter.STRUCTURAL_ATTACHMENT_START_VALUE_ELEVATION, StorageType.Double, 0.0);
                AddParameter(BuiltInParameter.STRUCTURAL_ATTACHMENT_END_LEVEL_REFERENCE, StorageType.ElementId, ElementId.InvalidElementId);
                AddParameter(BuiltInParameter.STRUCTURAL_ATTACHMENT_END_VALUE_ELEVATION, StorageType.Double, 0.0);
                AddComputed(BuiltInParameter.STRUCTURAL_ELEVATION_AT_TOP, StorageType.Double, () => BeamTops().Max());
                AddComputed(BuiltInParameter.STRUCTURAL_ELEVATION_AT_BOTTOM, StorageType.Double,
                    () => BeamTops().Min() - Symbol.Length("h"));
            }
            else if (IsOf(BuiltInCategory.OST_Doors) || IsOf(BuiltInCategory.OST_Windows))
            {
                AddParameter(BuiltInParameter.FAMILY_LEVEL_PARAM, StorageType.ElementId, ElementId.InvalidElementId);
                AddParameter(BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM, StorageType.Double, 0.0).m_OnSet = v => SyncHead();
                AddParameter(BuiltInParameter.INSTANCE_HEAD_HEIGHT_PARAM, StorageType.Double, 0.0).m_OnSet = v => SyncSill();
            }
        }

        double LevelElevation(BuiltInParameter bip)
        {
            Level level = Document == null ? null : Document.GetElement(GetId(bip)) as Level;
            return level == null ? 0 : level.Elevation;
        }

        // 梁两端的顶面高程：参照标高 + 端点偏移 + Z 偏移，再按 Z 对正由定位线换到顶面
        double[] BeamTops()
        {
            double h = Symbol == null ? 0 : Symbol.Length("h");
            double baseZ = LevelElevation(BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM);
            bool perEnd = get_Parameter(BuiltInParameter.YZ_JUSTIFICATION).AsInteger() == 1;
            double[] tops = new double[2];
            for (int i = 0; i < 2; i++)
            {
                double z = baseZ + GetDouble(i == 0
                    ? BuiltInParameter.STRUCTURAL_BEAM_END0_ELEVATION : BuiltInParameter.STRUCTURAL_BEAM_END1_ELEVATION);
                int just;
                if (perEnd)
                {
                    z += GetDouble(i == 0 ? BuiltInParameter.START_Z_OFFSET_VALUE : BuiltInParameter.END_Z_OFFSET_VALUE);
                    just = get_Parameter(i == 0 ? BuiltInParameter.START_Z_JUSTIFICATION : BuiltInParameter.END_Z_JUSTIFICATION).AsInteger();
                }
                else
                {
                    z += GetDouble(BuiltInParameter.Z_OFFSET_VALUE);
                    just = get_Parameter(BuiltInParameter.Z_JUSTIFICATION).AsInteger();
                }
                if (just == 1)
                    z += h / 2;
                else if (just == 3)
                    z += h;
                tops[i] = z;
            }
            return tops;
        }

        // 梁的定位线端点随参照标高与端点偏移而动
        void MoveBeamEnds()
        {
            LocationCurve lc = Location as LocationCurve;
            if (m_Syncing || lc == null || !(lc.Curve is Line))
                return;
            double baseZ = LevelElevation(BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM);
            XYZ p0 = ModelShapes.WithZ(lc.Curve.GetEndPoint(0), baseZ + GetDouble(BuiltInParameter.STRUCTURAL_BEAM_END0_ELEVATION));
            XYZ p1 = ModelShapes.WithZ(lc.Curve.GetEndPoint(1), baseZ + GetDouble(BuiltInParameter.STRUCTURAL_BEAM_END1_ELEVATION));
            if (p0.DistanceTo(p1) < 1e-9)
                return;
            m_Syncing = true;
            lc.Curve = Line.CreateBound(p0, p1);
            m_Syncing = false;
        }

        // 定位线改变时，梁的端点偏移随之改变
        internal void OnCurveChanged(Curve curve)
        {
            if (m_Syncing || !IsOf(BuiltInCategory.OST_StructuralFraming))
                return;
            double baseZ = LevelElevation(BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM);
            m_Syncing = true;
            get_Parameter(BuiltInParameter.STRUCTURAL_BEAM_END0_ELEVATION).Set(curve.GetEndPoint(0).Z - baseZ);
            get_Parameter(BuiltInParameter.STRUCTURAL_BEAM_END1_ELEVATION).Set(curve.GetEndPoint(1).Z - baseZ);
            m_Syncing = false;
        }

        // 门窗：顶高度 = 底高度 + 类型高度；定位点在底高度处
        void SyncHead()
        {
            Parameter sill = get_Parameter(BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM);
            if (m_Syncing || sill == null || Document == null || Symbol == null)
                return;
            m_Syncing = true;
            get_Parameter(BuiltInParameter.INSTANCE_HEAD_HEIGHT_PARAM).Set(sill.AsDouble() + Symbol.Length("高度"));
            MovePointToSill();
            m_Syncing = false;
        }

        void SyncSill()
        {
            if (m_Syncing || Document == null || Symbol == null)
                return;
            m_Syncing = true;
            double head = GetDouble(BuiltInParameter.INSTANCE_HEAD_HEIGHT_PARAM);
            get_Parameter(BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM).Set(head - Symbol.Length("高度"));
            MovePointToSill();
            m_Syncing = false;
        }

        void MovePointToSill()
        {
            LocationPoint lp = Location as LocationPoint;
            double sill = GetDouble(BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM);
            if (lp != null)
                lp.Point = ModelShapes.WithZ(lp.Point, LevelElevation(BuiltInParameter.FAMILY_LEVEL_PARAM) + sill);
        }

        // 删除宿主时实例一并删除
        internal override bool DependsOn(ElementId id)
        {
            return base.DependsOn(id) || m_HostId == id;
        }
    }

    public class Location
    {
        internal Location()
        {
        }
    }

    public class LocationPoint : Location
    {
        internal LocationPoint(XYZ point, double rotation)
        {
            Point = point;
            Rotation = rotation;
        }

        public XYZ Point { get; set; }

        // 绕竖轴的转角(弧度)
        public double Rotation { get; internal set; }
    }

    public class LocationCurve : Location
    {
        Curve m_Curve;
        internal Action<Curve> m_OnSet;

        internal LocationCurve(Curve curve)
        {
            m_Curve = curve;
        }

        public Curve Curve
        {
            get { return m_Curve; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                m_Curve = value;
                if (m_OnSet != null)
                    m_OnSet(value);
            }
        }
    }

    public class Material : Element
    {
        internal Material()
        {
            // 颜色按 r + g*256 + b*65536 存放，默认灰色
            AddParameter(BuiltInParameter.MATERIAL_COLOR, StorageType.Integer, 128 + 128 * 256 + 128 * 65536);
            AddParameter(BuiltInParameter.MATERIAL_TRANSPARENCY, StorageType.Integer, 0);
        }

        public static ElementId Create(Document document, string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("The name of a material cannot be empty.");
            Material material = new Material();
            material.Category = document.Settings.Categories.get_Item(BuiltInCategory.OST_Materials);
            material.Name = name;
            if (document.Elements.OfType<Material>().Any(m => m.Name == name))
                throw new ArgumentException("The name " + name + " is already in use by another material.");
            return document.AddElement(material).Id;
        }

        public override string Name
        {
            get { return base.Name; }
            set
            {
                if (Document != null && Document.Elements.OfType<Material>().Any(m => m != this && m.Name == value))
                    throw new ArgumentException("The name " + value + " is already in use by another material.");
                base.Name = value;
            }
        }
    }

    public class FillPatternElement : Element
    {
        internal FillPatternElement(string name)
        {
            Name = name;
        }
    }

    public class DirectShape : Element
    {
        List<GeometryObject> m_Shape = new List<GeometryObject>();

        internal DirectShape()
        {
        }

        public static DirectShape CreateElement(Document document, ElementId categoryId)
        {
            // Any defined BuiltInCategory passes this check. Revit only accepts categories for
            // which DirectShape.IsValidCategoryId is true, so a category this stub allows can
            // still be rejected by Revit.
            if (categoryId == null || !Enum.IsDefined(typeof(BuiltInCategory), categoryId.IntegerValue)
                || categoryId == ElementId.InvalidElementId)
                throw new ArgumentException("The category is not valid for a direct shape.");
            DirectShape shape = new DirectShape();
            shape.Category = document.Settings.Categories.get_Item((BuiltInCategory)categoryId.IntegerValue);
            return document.AddElement(shape);
        }

        public string ApplicationId { get; set; }
        public string ApplicationDataId { get; set; }

        public void SetShape(IList<GeometryObject> shape)
        {
            if (shape == null)
                throw new ArgumentNullException("shape");
            // The list is stored without any check of its content. Revit's SetShape throws for
            // geometry that DirectShape.IsValidShape rejects.
            m_Shape = shape.ToList();
            foreach (Solid solid in m_Shape.OfType<Solid>())
                solid.SetOwner(this);
        }

        public override GeometryElement get_Geometry(Options options)
        {
            return new GeometryElement(m_Shape);
        }
    }

    public static class ElementTransformUtils
    {
        // 定位点绕轴旋转(竖轴时转角随之增加)，定位线整体绕轴旋转
        public static void RotateElement(Document document, ElementId elementToRotate, Line axis, double angle)
        {
            Element e = document.GetElement(elementToRotate);
            if (e == null)
                throw new ArgumentException("The element does not exist in the document.");
            XYZ origin = axis.GetEndPoint(0);
            XYZ dir = axis.GetEndPoint(1).Subtract(origin).Normalize();
            LocationPoint lp = e.Location as LocationPoint;
            LocationCurve lc = e.Location as LocationCurve;
            if (lp != null)
            {
                lp.Point = ModelShapes.RotateAbout(lp.Point, origin, dir, angle);
                if (Math.Abs(Math.Abs(dir.Z) - 1) < 1e-9)
                    lp.Rotation += dir.Z > 0 ? angle : -angle;
            }
            else if (lc != null)
            {
                lc.Curve = ModelShapes.Map(lc.Curve, p => ModelShapes.RotateAbout(p, origin, dir, angle));
            }
            else
            {
                throw new InvalidOperationException("The element cannot be rotated.");
            }
        }
    }
}
