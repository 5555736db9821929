// Stand-in for Autodesk's Revit API (RevitAPI.dll), written from this project's calls: not Autodesk's code.
// Family documents: the plain-text .rft/.rfa reader, the family manager, family forms, and loading families into a project.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application
    {
        int m_FamilyDocCount;

        // 以族样板新建族文档，标题为 族1、族2 ……
        public Document NewFamilyDocument(string templateFileName)
        {
            // Templates and family files are parsed as tab-separated text records here, whereas
            // real .rft and .rfa files are binary.
            FamilyFile template = FamilyFile.Read(templateFileName);
            if (!string.Equals(Path.GetExtension(template.Path), ".rft", StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("The file " + templateFileName + " is not a family template.", "templateFileName");
            Document doc = new Document(this, true);
            doc.Title = "族" + (++m_FamilyDocCount).ToString(CultureInfo.InvariantCulture);
            doc.SeedFamily(template);
            m_Documents.Add(doc);
            return doc;
        }
    }
}

namespace Autodesk.Revit.DB
{
    // 族文件(文本格式)的内容
    internal class FamilyFile
    {
        internal class Item
        {
            public int Id;
            public string Name;
            public double Value;
        }

        internal string Path;
        internal BuiltInCategory Category = BuiltInCategory.INVALID;
        internal readonly List<FamilyParamDef> Parameters = new List<FamilyParamDef>();
        internal readonly Dictionary<string, ParameterType> ParameterTypes = new Dictionary<string, ParameterType>();
        internal readonly List<string> Types = new List<string>();
        internal readonly List<Item> Levels = new List<Item>();
        internal readonly List<Item> SketchPlanes = new List<Item>();
        internal readonly List<Item> Views = new List<Item>();
        internal readonly List<Item> Elements = new List<Item>();

        // 族名取文件名(不含扩展名)
        internal string FamilyName
        {
            get { return System.IO.Path.GetFileNameWithoutExtension(Path); }
        }

        // 路径中的 '\' 按 Windows 习惯作分隔符
        internal static string LocalPath(string path)
        {
            return path.Replace('\\', System.IO.Path.DirectorySeparatorChar);
        }

        internal static FamilyFile Read(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentException("The file name is empty.", "path");
            string local = LocalPath(path);
            if (!File.Exists(local))
                throw new FileNotFoundException("The file " + path + " does not exist.", path);
            FamilyFile file = new FamilyFile();
            file.Path = local;
            string[] lines = File.ReadAllLines(local, new UTF8Encoding(false));
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].TrimEnd('\r');
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#", StringComparison.Ordinal))
                    continue;
                try
                {
                    file.ReadRecord(line.Split('\t'));
                }
                catch (FormatException e)
                {
                    throw new InvalidDataException(path + ":" + (i + 1) + ": " + e.Message, e);
                }
            }
            if (file.Category == BuiltInCategory.INVALID)
                throw new InvalidDataException(path + ": no Category record.");
            return file;
        }

        void ReadRecord(string[] f)
        {
            switch (f[0])
            {
                case "Category":
                    Expect(f, 2);
                    BuiltInCategory bic;
                    if (!Enum.TryParse(f[1], out bic) || bic == BuiltInCategory.INVALID)
                        throw new FormatException("unknown category " + f[1]);
                    Category = bic;
                    break;
                case "Parameter":
                    Expect(f, 4);
                    ParameterType type = ParseParameterType(f[2]);
                    if (f[3] != "Instance" && f[3] != "Type")
                        throw new FormatException("expected Instance or Type, not " + f[3]);
                    if (ParameterTypes.ContainsKey(f[1]))
                        throw new FormatException("parameter " + f[1] + " given twice");
                    ParameterTypes[f[1]] = type;
                    Parameters.Add(new FamilyParamDef { Name = f[1], Type = FamilyParameter.StorageOf(type), IsInstance = f[3] == "Instance" });
                    break;
                case "Type":
                    Expect(f, 2);
                    if (Types.Contains(f[1]))
                        throw new FormatException("type " + f[1] + " given twice");
                    Types.Add(f[1]);
                    break;
                case "Level":
                    Expect(f, 4);
                    Levels.Add(new Item { Id = ParseId(f[1]), Name = f[2], Value = ParseNumber(f[3]) });
                    break;
                case "SketchPlane":
                    Expect(f, 4);
                    SketchPlanes.Add(new Item { Id = ParseId(f[1]), Name = f[2], Value = ParseNumber(f[3]) });
                    break;
                case "View":
                    Expect(f, 3);
                    Views.Add(new Item { Id = ParseId(f[1]), Name = f[2] });
                    break;
                case "Element":
                    Expect(f, 3);
                    Elements.Add(new Item { Id = ParseId(f[1]), Name = f[2] });
                    break;
                default:
                    throw new FormatException("unknown record " + f[0]);
            }
        }

        static void Expect(string[] fields, int count)
        {
            if (fields.Length != count || fields.Any(x => x.Length == 0))
                throw new FormatException(fields[0] + " takes " + (count - 1) + " tab-separated fields");
        }

        static ParameterType ParseParameterType(string s)
        {
            switch (s)
            {
                case "Text": return ParameterType.Text;
                case "Length": return ParameterType.Length;
                case "Angle": return ParameterType.Angle;
                case "Integer": return ParameterType.Integer;
                case "YesNo": return ParameterType.YesNo;
                case "Material": return ParameterType.Material;
                default: throw new FormatException("unknown parameter type " + s);
            }
        }

        static int ParseId(string s)
        {
            int id;
            if (!int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out id) || id <= 0)
                throw new FormatException("bad id " + s);
            return id;
        }

        static double ParseNumber(string s)
        {
            double v;
            if (!double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                throw new FormatException("bad number " + s);
            return v;
        }
    }

    public class FamilyParameter
    {
        internal FamilyParameter(string name, ParameterType type, bool isInstance)
        {
            Definition = new Definition(name);
            ParameterType = type;
            IsInstance = isInstance;
        }

        internal Definition Definition { get; private set; }
        internal ParameterType ParameterType { get; private set; }
        internal bool IsInstance { get; private set; }

        internal StorageType StorageType
        {
            get { return StorageOf(ParameterType); }
        }

        internal static StorageType StorageOf(ParameterType type)
        {
            switch (type)
            {
                case ParameterType.Text: return StorageType.String;
                case ParameterType.Integer:
                case ParameterType.YesNo: return StorageType.Integer;
                case ParameterType.Material: return StorageType.ElementId;
                default: return StorageType.Double;
            }
        }
    }

    public class FamilyManager
    {
        internal readonly List<FamilyParameter> m_Parameters = new List<FamilyParameter>();

        internal FamilyManager()
        {
        }

        /// <summary>
        /// The parameter group argument is ignored and not recorded, whereas Revit files the new
        /// parameter under that group.
        /// </summary>
        public FamilyParameter AddParameter(string parameterName, BuiltInParameterGroup parameterGroup, ParameterType parameterType, bool isInstance)
        {
            if (string.IsNullOrEmpty(parameterName))
                throw new ArgumentException("The parameter name is empty.", "parameterName");
            if (m_Parameters.Any(x => x.Definition.Name == parameterName))
                throw new ArgumentException("The family parameter " + parameterName + " already exists.", "parameterName");
            if (parameterType == ParameterType.Invalid)
                throw new ArgumentException("The parameter type is not valid.", "parameterType");
            FamilyParameter p = new FamilyParameter(parameterName, parameterType, isInstance);
            m_Parameters.Add(p);
            return p;
        }

        // 图元参数由族参数驱动：替身只检查二者能否关联(关联无处读取)
        public void AssociateElementParameterToFamilyParameter(Parameter elementParameter, FamilyParameter familyParameter)
        {
            if (elementParameter == null)
                throw new ArgumentNullException("elementParameter");
            if (familyParameter != null && !m_Parameters.Contains(familyParameter))
                throw new ArgumentException("The family parameter does not belong to this family.", "familyParameter");
            if (elementParameter.IsReadOnly)
                throw new ArgumentException("The element parameter " + elementParameter.Definition.Name + " is read-only.", "elementParameter");
            if (familyParameter != null && familyParameter.StorageType != elementParameter.StorageType)
                throw new ArgumentException("The family parameter " + familyParameter.Definition.Name + " (" + familyParameter.StorageType
                    + ") cannot drive the element parameter " + elementParameter.Definition.Name + " (" + elementParameter.StorageType + ").");
        }
    }

    public class SweepProfile
    {
        internal SweepProfile()
        {
        }
    }

    public class CurveLoopsProfile : SweepProfile
    {
        internal CurveLoopsProfile()
        {
        }
    }

    // 族中的实心/空心拉伸
    public class Extrusion : Element
    {
        internal Extrusion(List<CurveLoop> loops, SketchPlane sketchPlane, double end)
        {
            m_Loops = loops;
            m_SketchPlane = sketchPlane;
            m_End = end;
            AddParameter(BuiltInParameter.MATERIAL_ID_PARAM, StorageType.ElementId, ElementId.InvalidElementId);
        }

        internal List<CurveLoop> m_Loops;
        internal SketchPlane m_SketchPlane;
        internal double m_End;

        // 自草图平面沿其法向拉伸至 end
        public override GeometryElement get_Geometry(Options options)
        {
            double height = m_End * Math.Sign(m_SketchPlane.m_Plane.Normal.Z);
            Solid solid = Solid.CreatePrism(m_Loops, height);
            if (options != null && options.ComputeReferences)
                solid.SetOwner(this);
            return new GeometryElement(new List<GeometryObject> { solid });
        }
    }

    // 族中的放样
    public class Sweep : Element
    {
        internal Sweep()
        {
            AddParameter(BuiltInParameter.MATERIAL_ID_PARAM, StorageType.ElementId, ElementId.InvalidElementId);
        }
    }

    public partial class Document
    {
        internal BuiltInCategory m_FamilyCategory = BuiltInCategory.INVALID;
        internal List<string> m_FamilyTypes = new List<string>();
        FamilyManager m_FamilyManager;
        bool m_Closed;

        // 族文档的族管理器；项目文档为 null
        public FamilyManager FamilyManager
        {
            get { return m_FamilyManager; }
        }

        // 以样板的内容充实新族文档：标高、草图平面、视图、图元(保留其 Id)与族参数
        internal void SeedFamily(FamilyFile template)
        {
            m_FamilyCategory = template.Category;
            m_FamilyManager = new FamilyManager();
            foreach (FamilyParamDef def in template.Parameters)
                m_FamilyManager.AddParameter(def.Name, BuiltInParameterGroup.INVALID, template.ParameterTypes[def.Name], def.IsInstance);
            m_FamilyTypes.AddRange(template.Types);
            Category category = Settings.Categories.get_Item(template.Category);
            foreach (FamilyFile.Item item in template.Levels)
            {
                Level level = WithId(item.Id, () => Level.Create(this, item.Value / 304.8));
                level.Name = item.Name;
            }
            foreach (FamilyFile.Item item in template.SketchPlanes)
            {
                Plane plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, item.Value / 304.8));
                SketchPlane sp = new SketchPlane(plane);
                sp.Id = new ElementId(item.Id);
                sp.Name = item.Name;
                CheckId(AddElement(sp), item.Id);
            }
            foreach (FamilyFile.Item item in template.Views)
            {
                View view = WithId(item.Id, () => View.CreateTemplateView(this));
                view.Name = item.Name;
                if (ActiveView == null)
                    ActiveView = view;
            }
            foreach (FamilyFile.Item item in template.Elements)
            {
                Element e = new Element();
                e.Id = new ElementId(item.Id);
                e.Name = item.Name;
                e.Category = category;
                CheckId(AddElement(e), item.Id);
            }
        }

        // 以指定 Id 创建图元(样板中的 Id 保持不变)
        T WithId<T>(int id, Func<T> create) where T : Element
        {
            if (GetElement(new ElementId(id)) != null)
                throw new InvalidDataException("The id " + id + " is used twice in the template.");
            int next = m_NextId;
            m_NextId = id;
            T e = create();
            m_NextId = Math.Max(next, m_NextId);
            CheckId(e, id);
            return e;
        }

        static void CheckId(Element e, int id)
        {
            if (e.Id.IntegerValue != id)
                throw new InvalidDataException("The id " + id + " of the template could not be kept.");
        }

        // 将本族文档载入目标文档：族以本文档标题命名，带样板的类别、类型与族参数
        public Family LoadFamily(Document targetDocument)
        {
            if (!IsFamilyDocument)
                throw new InvalidOperationException("The document is not a family document.");
            if (targetDocument == null)
                throw new ArgumentNullException("targetDocument");
            if (targetDocument == this)
                throw new ArgumentException("A family cannot be loaded into itself.", "targetDocument");
            List<FamilyParamDef> defs = m_FamilyManager.m_Parameters
                .Select(p => new FamilyParamDef { Name = p.Definition.Name, Type = p.StorageType, IsInstance = p.IsInstance }).ToList();
            List<string> types = m_FamilyTypes.Count > 0 ? m_FamilyTypes : new List<string> { Title };
            Family existing = targetDocument.Elements.OfType<Family>().FirstOrDefault(f => f.Name == Title);
            if (existing != null)
            {
                // 重新载入：更新族参数，缺少的类型补上
                existing.m_ParamDefs.Clear();
                existing.m_ParamDefs.AddRange(defs);
                HashSet<string> names = new HashSet<string>(existing.GetFamilySymbolIds().Select(id => targetDocument.GetElement(id).Name));
                foreach (string type in types.Where(t => !names.Contains(t)))
                    targetDocument.AddElement(new FamilySymbol(existing, type));
                return existing;
            }
            return targetDocument.CreateFamily(Title, m_FamilyCategory, defs, types);
        }

        // 由 .rfa 文件载入族；同名族已在文档中时返回 false，family 为 null
        public bool LoadFamily(string filename, out Family family)
        {
            FamilyFile file = FamilyFile.Read(filename);
            family = null;
            string name = file.FamilyName;
            if (Elements.OfType<Family>().Any(f => f.Name == name))
                return false;
            List<string> types = file.Types.Count > 0 ? file.Types : new List<string> { name };
            family = CreateFamily(name, file.Category, file.Parameters, types);
            return true;
        }

        Family CreateFamily(string name, BuiltInCategory category, List<FamilyParamDef> defs, List<string> types)
        {
            Family family = new Family(name, Settings.Categories.get_Item(category));
            family.m_ParamDefs.AddRange(defs);
            AddElement(family);
            foreach (string type in types)
                AddElement(new FamilySymbol(family, type));
            return family;
        }

        public bool Close(bool saveModified)
        {
            if (m_Closed)
                throw new InvalidOperationException("The document is already closed.");
            // Nothing is written to disk whatever saveModified is, whereas Revit saves a modified
            // document when it is true.
            m_Closed = true;
            Application.m_Documents.Remove(this);
            return true;
        }
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public class Application
    {
        internal Application()
        {
        }

        public CurveLoopsProfile NewCurveLoopsProfile(CurveArrArray curveLoops)
        {
            if (curveLoops == null)
                throw new ArgumentNullException("curveLoops");
            if (curveLoops.Size == 0)
                throw new ArgumentException("The profile holds no loop.", "curveLoops");
            // The curve loops are checked and then discarded, so the returned profile is empty,
            // whereas a Revit profile carries the curves.
            return new CurveLoopsProfile();
        }
    }

    public class FamilyItemFactory
    {
        readonly Autodesk.Revit.DB.Document m_Doc;

        internal FamilyItemFactory(Autodesk.Revit.DB.Document doc)
        {
            m_Doc = doc;
        }

        // 轮廓须位于草图平面(水平)内；外轮廓排在最前
        public Extrusion NewExtrusion(bool isSolid, CurveArrArray profile, SketchPlane sketchPlane, double end)
        {
            if (profile == null)
                throw new ArgumentNullException("profile");
            if (sketchPlane == null)
                throw new ArgumentNullException("sketchPlane");
            Plane plane = sketchPlane.m_Plane;
            if (Math.Abs(Math.Abs(plane.Normal.Z) - 1) > 1e-9)
                throw new NotSupportedException("The stand-in extrudes from horizontal sketch planes only.");
            if (Math.Abs(end) < 1e-9)
                throw new ArgumentException("The extrusion has no depth.", "end");
            List<CurveLoop> loops = new List<CurveLoop>();
            foreach (CurveArray arr in profile)
            {
                List<Curve> curves = new List<Curve>();
                foreach (Curve c in arr)
                {
                    if (Math.Abs(c.GetEndPoint(0).Z - plane.Origin.Z) > 1e-6 || Math.Abs(c.GetEndPoint(1).Z - plane.Origin.Z) > 1e-6)
                        throw new ArgumentException("The profile does not lie in the sketch plane.", "profile");
                    curves.Add(c);
                }
                CurveLoop loop = CurveLoop.Create(curves);
                if (!DetailRules.IsClosed(loop))
                    throw new ArgumentException("A profile loop is not closed.", "profile");
                loops.Add(loop);
            }
            if (loops.Count == 0)
                throw new ArgumentException("The profile holds no loop.", "profile");
            loops = loops.OrderByDescending(Extent).ToList();
            Extrusion extrusion = new Extrusion(loops, sketchPlane, end);
            extrusion.Category = FamilyCategory();
            return m_Doc.AddElement(extrusion);
        }

        public Sweep NewSweep(bool isSolid, CurveArray path, SketchPlane pathPlane, SweepProfile profile, int profileLocationCurveIndex,
            ProfilePlaneLocation profilePlaneLocation)
        {
            if (path == null)
                throw new ArgumentNullException("path");
            if (pathPlane == null)
                throw new ArgumentNullException("pathPlane");
            if (profile == null)
                throw new ArgumentNullException("profile");
            if (path.Size == 0)
                throw new ArgumentException("The path is empty.", "path");
            if (profileLocationCurveIndex < 0 || profileLocationCurveIndex >= path.Size)
                throw new ArgumentOutOfRangeException("profileLocationCurveIndex");
            // The path, path plane and profile are only checked and no geometry is kept, and
            // isSolid is ignored, unlike Revit, which builds the swept form.
            Sweep sweep = new Sweep();
            sweep.Category = FamilyCategory();
            return m_Doc.AddElement(sweep);
        }

        // 对齐约束：以标注表示，可锁定
        public Dimension NewAlignment(View view, Reference reference1, Reference reference2)
        {
            if (view == null)
                throw new ArgumentNullException("view");
            DetailRules.CheckReference(reference1, "reference1");
            DetailRules.CheckReference(reference2, "reference2");
            // The two references are only null-checked and are not stored on the returned
            // dimension, whereas Revit keeps them on the alignment constraint.
            Dimension dim = new Dimension();
            dim.m_OwnerViewId = view.Id;
            dim.Category = m_Doc.Settings.Categories.get_Item(BuiltInCategory.OST_Dimensions);
            return m_Doc.AddElement(dim);
        }

        Category FamilyCategory()
        {
            return m_Doc.m_FamilyCategory == BuiltInCategory.INVALID ? null : m_Doc.Settings.Categories.get_Item(m_Doc.m_FamilyCategory);
        }

        // 环的平面包围范围(对角线长)，用以把外轮廓排在孔之前
        static double Extent(CurveLoop loop)
        {
            List<XYZ> pts = new List<XYZ>();
            foreach (Curve c in loop)
            {
                pts.Add(c.GetEndPoint(0));
                Arc arc = c as Arc;
                if (arc != null)
                {
                    pts.Add(arc.Center + new XYZ(arc.Radius, arc.Radius, 0));
                    pts.Add(arc.Center + new XYZ(-arc.Radius, -arc.Radius, 0));
                }
            }
            double dx = pts.Max(p => p.X) - pts.Min(p => p.X);
            double dy = pts.Max(p => p.Y) - pts.Min(p => p.Y);
            return Math.Sqrt(dx * dx + dy * dy);
        }
    }
}
