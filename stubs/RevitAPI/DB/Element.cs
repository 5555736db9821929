// Stand-in for Autodesk's Revit API (RevitAPI.dll), written from this project's calls: not Autodesk's code.
// Elements, ids, element types and parameters, held in memory by their Document.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ElementId
    {
        int m_Value;

        public ElementId(int id)
        {
            m_Value = id;
        }

        public ElementId(BuiltInCategory id)
        {
            m_Value = (int)id;
        }

        public static ElementId InvalidElementId
        {
            get { return new ElementId(-1); }
        }

        public int IntegerValue
        {
            get { return m_Value; }
        }

        public override bool Equals(object obj)
        {
            ElementId other = obj as ElementId;
            return !ReferenceEquals(other, null) && other.m_Value == m_Value;
        }

        public override int GetHashCode()
        {
            return m_Value;
        }

        public override string ToString()
        {
            return m_Value.ToString(CultureInfo.InvariantCulture);
        }

        public static bool operator ==(ElementId a, ElementId b)
        {
            if (ReferenceEquals(a, null))
                return ReferenceEquals(b, null);
            return a.Equals(b);
        }

        public static bool operator !=(ElementId a, ElementId b)
        {
            return !(a == b);
        }
    }

    public enum StorageType
    {
        Integer,
        Double,
        String,
        ElementId
    }

    public class Definition
    {
        internal Definition(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>
    /// A parameter: a stored value, or a value computed from its element's own data (read-only).
    /// </summary>
    public class Parameter
    {
        object m_Value;
        internal Func<object> m_Compute;
        internal Action<object> m_OnSet;

        internal Parameter(Element owner, BuiltInParameter bip, string name, StorageType type, object value)
        {
            Element = owner;
            Id = bip;
            Definition = new Definition(name);
            StorageType = type;
            m_Value = value;
        }

        internal Element Element { get; set; }
        internal BuiltInParameter Id { get; private set; }
        public Definition Definition { get; private set; }
        public StorageType StorageType { get; private set; }

        internal bool IsReadOnly
        {
            get { return m_Compute != null; }
        }

        internal object Value
        {
            get { return m_Compute != null ? m_Compute() : m_Value; }
        }

        public double AsDouble()
        {
            return StorageType == StorageType.Integer ? AsInteger() : Convert.ToDouble(Value ?? 0.0, CultureInfo.InvariantCulture);
        }

        public int AsInteger()
        {
            return StorageType == StorageType.Integer ? Convert.ToInt32(Value ?? 0, CultureInfo.InvariantCulture) : 0;
        }

        public string AsString()
        {
            return StorageType == StorageType.String ? Value as string : null;
        }

        public ElementId AsElementId()
        {
            return (Value as ElementId) ?? ElementId.InvalidElementId;
        }

        public string AsValueString()
        {
            switch (StorageType)
            {
                case StorageType.ElementId:
                    Element e = Element.Document == null ? null : Element.Document.GetElement(AsElementId());
                    return e == null ? null : e.Name;
                case StorageType.Double:
                    // Doubles come out as the raw number in internal units here, while Revit
                    // formats them with the project's units.
                    return AsDouble().ToString(CultureInfo.InvariantCulture);
                case StorageType.Integer:
                    // Integers print as bare numbers, so a Yes/No parameter shows 0 or 1 here,
                    // where Revit shows its yes or no label.
                    return AsInteger().ToString(CultureInfo.InvariantCulture);
                default:
                    return AsString();
            }
        }

        public bool Set(double value)
        {
            return Store(StorageType.Double, value);
        }

        public bool Set(int value)
        {
            return Store(StorageType.Integer, value);
        }

        public bool Set(string value)
        {
            return Store(StorageType.String, value);
        }

        public bool Set(ElementId value)
        {
            return Store(StorageType.ElementId, value);
        }

        bool Store(StorageType type, object value)
        {
            // No open transaction is needed to set a value here; Revit throws when a parameter is
            // set outside a transaction.
            if (IsReadOnly)
                throw new InvalidOperationException("The parameter " + Definition.Name + " is read-only.");
            if (type != StorageType && !(type == StorageType.Integer && StorageType == StorageType.Double))
                throw new ArgumentException("The parameter " + Definition.Name + " holds " + StorageType + ", not " + type + ".");
            m_Value = type == StorageType.Integer && StorageType == StorageType.Double ? (object)Convert.ToDouble(value) : value;
            if (m_OnSet != null)
                m_OnSet(m_Value);
            return true;
        }

        internal Parameter Clone(Element owner)
        {
            Parameter p = (Parameter)MemberwiseClone();
            p.Element = owner;
            return p;
        }
    }

    public class ParameterSet : IEnumerable
    {
        List<Parameter> m_Items;

        internal ParameterSet(List<Parameter> items)
        {
            m_Items = items;
        }

        public IEnumerator GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }
    }

    public partial class Element
    {
        internal List<Parameter> m_Params = new List<Parameter>();
        internal Dictionary<Guid, ExtensibleStorage.Entity> m_Entities = new Dictionary<Guid, ExtensibleStorage.Entity>();
        internal ElementId m_TypeId = ElementId.InvalidElementId;
        internal ElementId m_OwnerViewId = ElementId.InvalidElementId;
        string m_Name = "";

        public Document Document { get; internal set; }
        public ElementId Id { get; internal set; }
        public Category Category { get; internal set; }
        public Location Location { get; internal set; }

        public virtual string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public string UniqueId
        {
            get { return Document.m_Episode + "-" + Id.IntegerValue.ToString("x8", CultureInfo.InvariantCulture); }
        }

        public ParameterSet Parameters
        {
            get { return new ParameterSet(m_Params); }
        }

        public virtual ElementId GetTypeId()
        {
            return m_TypeId;
        }

        public Parameter get_Parameter(BuiltInParameter parameterId)
        {
            return m_Params.FirstOrDefault(p => p.Id == parameterId && p.Id != BuiltInParameter.INVALID);
        }

        public Parameter LookupParameter(string name)
        {
            return m_Params.FirstOrDefault(p => p.Definition.Name == name);
        }

        public virtual GeometryElement get_Geometry(Options options)
        {
            // Always null in this stub, while Revit returns the element's geometry when it has
            // any.
            return null;
        }

        public void SetEntity(ExtensibleStorage.Entity entity)
        {
            m_Entities[entity.Schema.GUID] = entity;
        }

        public ExtensibleStorage.Entity GetEntity(ExtensibleStorage.Schema schema)
        {
            ExtensibleStorage.Entity entity;
            return m_Entities.TryGetValue(schema.GUID, out entity) ? entity : new ExtensibleStorage.Entity();
        }

        // 以内置参数加入参数，显示名取自 LabelUtils
        internal Parameter AddParameter(BuiltInParameter bip, StorageType type, object value)
        {
            Parameter p = new Parameter(this, bip, LabelUtils.GetLabelFor(bip), type, value);
            m_Params.Add(p);
            return p;
        }

        // 只有名称的参数(族参数)
        internal Parameter AddParameter(string name, StorageType type, object value)
        {
            Parameter p = new Parameter(this, BuiltInParameter.INVALID, name, type, value);
            m_Params.Add(p);
            return p;
        }

        // 由元素自身数据计算的只读参数
        internal Parameter AddComputed(BuiltInParameter bip, StorageType type, Func<object> compute)
        {
            Parameter p = AddParameter(bip, type, null);
            p.m_Compute = compute;
            return p;
        }

        internal double GetDouble(BuiltInParameter bip)
        {
            return get_Parameter(bip).AsDouble();
        }

        internal ElementId GetId(BuiltInParameter bip)
        {
            return get_Parameter(bip).AsElementId();
        }

        // Duplicate 之后复制引用类型的数据
        internal virtual void CopyFrom(Element source)
        {
        }

        internal Element CloneInto(Document doc)
        {
            Element e = (Element)MemberwiseClone();
            e.m_Params = m_Params.Select(p => p.Clone(e)).ToList();
            e.m_Entities = new Dictionary<Guid, ExtensibleStorage.Entity>(m_Entities);
            e.CopyFrom(this);
            doc.AddElement(e);
            return e;
        }
    }

    public class ElementType : Element
    {
        public ElementType Duplicate(string name)
        {
            // Duplicating needs no open transaction here, unlike Revit.
            if (Document.Elements.OfType<ElementType>().Any(t => t.GetType() == GetType() && t.Name == name))
                throw new ArgumentException("The name " + name + " is already in use.");
            ElementType copy = (ElementType)CloneInto(Document);
            copy.Name = name;
            return copy;
        }
    }

    public static class LabelUtils
    {
        public static string GetLabelFor(BuiltInParameter builtInParam)
        {
            string name;
            // A parameter missing from the table gets its enum name here, while Revit returns the
            // label in the current interface language.
            return Labels.TryGetValue(builtInParam, out name) ? name : builtInParam.ToString();
        }

        // 中文界面中内置参数的显示名
        static readonly Dictionary<BuiltInParameter, string> Labels = new Dictionary<BuiltInParameter, string>
        {
            { BuiltInParameter.ELEM_TYPE_PARAM, "类型" },
            { BuiltInParameter.LEVEL_IS_STRUCTURAL, "结构" },
            { BuiltInParameter.LEVEL_IS_BUILDING_STORY, "建筑楼层" },
            { BuiltInParameter.LEVEL_ELEV, "立面" },
            { BuiltInParameter.MATERIAL_COLOR, "颜色" },
            { BuiltInParameter.MATERIAL_TRANSPARENCY, "透明度" },
            { BuiltInParameter.MATERIAL_ID_PARAM, "材质" },
            { BuiltInParameter.GRID_BUBBLE_END_0, "平面视图轴号端点 1 (默认)" },
            { BuiltInParameter.GRID_BUBBLE_END_1, "平面视图轴号端点 2 (默认)" },
            { BuiltInParameter.FAMILY_LEVEL_PARAM, "标高" },
            { BuiltInParameter.LEVEL_PARAM, "标高" },
            { BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM, "底高度" },
            { BuiltInParameter.INSTANCE_HEAD_HEIGHT_PARAM, "顶高度" },
            { BuiltInParameter.FAMILY_BASE_LEVEL_PARAM, "底部标高" },
            { BuiltInParameter.FAMILY_TOP_LEVEL_PARAM, "顶部标高" },
            { BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM, "底部偏移" },
            { BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM, "顶部偏移" },
            { BuiltInParameter.SLANTED_COLUMN_TYPE_PARAM, "柱样式" },
            { BuiltInParameter.STRUCTURAL_BEND_DIR_ANGLE, "横截面旋转" },
            { BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM, "参照标高" },
            { BuiltInParameter.STRUCTURAL_BEAM_END0_ELEVATION, "起点标高偏移" },
            { BuiltInParameter.STRUCTURAL_BEAM_END1_ELEVATION, "终点标高偏移" },
            { BuiltInParameter.Y_OFFSET_VALUE, "Y 轴偏移值" },
            { BuiltInParameter.Y_JUSTIFICATION, "Y 轴对正" },
            { BuiltInParameter.YZ_JUSTIFICATION, "YZ 轴对正" },
            { BuiltInParameter.Z_OFFSET_VALUE, "Z 轴偏移值" },
            { BuiltInParameter.Z_JUSTIFICATION, "Z 轴对正" },
            { BuiltInParameter.START_EXTENSION, "开始延伸" },
            { BuiltInParameter.END_EXTENSION, "端点延伸" },
            { BuiltInParameter.START_JOIN_CUTBACK, "起点连接缩进" },
            { BuiltInParameter.END_JOIN_CUTBACK, "端点连接缩进" },
            { BuiltInParameter.STRUCTURAL_ELEVATION_AT_TOP, "顶部高程" },
            { BuiltInParameter.STRUCTURAL_ELEVATION_AT_BOTTOM, "底部高程" },
            { BuiltInParameter.STRUCTURAL_ATTACHMENT_START_LEVEL_REFERENCE, "起点附着标高参照" },
            { BuiltInParameter.STRUCTURAL_ATTACHMENT_END_LEVEL_REFERENCE, "终点附着标高参照" },
            { BuiltInParameter.STRUCTURAL_ATTACHMENT_START_VALUE_ELEVATION, "起点附着高程" },
            { BuiltInParameter.STRUCTURAL_ATTACHMENT_END_VALUE_ELEVATION, "终点附着高程" },
            { BuiltInParameter.START_Y_JUSTIFICATION, "起点 Y 轴对正" },
            { BuiltInParameter.END_Y_JUSTIFICATION, "终点 Y 轴对正" },
            { BuiltInParameter.START_Y_OFFSET_VALUE, "起点 Y 轴偏移值" },
            { BuiltInParameter.END_Y_OFFSET_VALUE, "终点 Y 轴偏移值" },
            { BuiltInParameter.START_Z_JUSTIFICATION, "起点 Z 轴对正" },
            { BuiltInParameter.END_Z_JUSTIFICATION, "终点 Z 轴对正" },
            { BuiltInParameter.START_Z_OFFSET_VALUE, "起点 Z 轴偏移值" },
            { BuiltInParameter.END_Z_OFFSET_VALUE, "终点 Z 轴偏移值" },
            { BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM, "自标高的高度偏移" },
            { BuiltInParameter.FLOOR_PARAM_IS_STRUCTURAL, "结构" },
            { BuiltInParameter.ROOF_SLOPE, "坡度" },
            { BuiltInParameter.WALL_USER_HEIGHT_PARAM, "无连接高度" },
            { BuiltInParameter.WALL_BASE_OFFSET, "底部偏移" },
            { BuiltInParameter.WALL_TOP_OFFSET, "顶部偏移" },
            { BuiltInParameter.WALL_BASE_CONSTRAINT, "底部约束" },
            { BuiltInParameter.WALL_HEIGHT_TYPE, "顶部约束" },
            { BuiltInParameter.WALL_ATTR_WIDTH_PARAM, "厚度" },
            { BuiltInParameter.STAIRS_BASE_LEVEL_PARAM, "底部标高" },
            { BuiltInParameter.STAIRS_TOP_LEVEL_PARAM, "顶部标高" },
            { BuiltInParameter.STAIRS_BASE_OFFSET, "底部偏移" },
            { BuiltInParameter.STAIRS_TOP_OFFSET, "顶部偏移" },
            { BuiltInParameter.LOAD_CASE_ID, "荷载工况" },
            { BuiltInParameter.LINE_COLOR, "颜色" },
            { BuiltInParameter.TEXT_FONT, "文字字体" },
            { BuiltInParameter.TEXT_SIZE, "文字大小" },
            { BuiltInParameter.TEXT_WIDTH_SCALE, "宽度系数" },
        };
    }
}
