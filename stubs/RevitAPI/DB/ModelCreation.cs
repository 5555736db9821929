// Stand-in for Autodesk's Revit API (RevitAPI.dll), written from this project's calls: not Autodesk's code.
// Creation of model elements (openings, family instances, floors) and what a new metric project already holds.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.Creation
{
    public partial class Document
    {
        const double ModelMm = 1 / 304.8;

        // 墙上的矩形洞口：两点投影到墙线上，底、顶取两点的较低、较高者
        public Opening NewOpening(Wall wall, XYZ pntStart, XYZ pntEnd)
        {
            if (wall == null || pntStart == null || pntEnd == null)
                throw new ArgumentNullException(wall == null ? "wall" : "pnt");
            LocationCurve lc = wall.Location as LocationCurve;
            Line wallLine = lc == null ? null : lc.Curve as Line;
            XYZ c0 = wallLine == null ? pntStart : ModelShapes.ProjectXY(pntStart, wallLine);
            XYZ c1 = wallLine == null ? pntEnd : ModelShapes.ProjectXY(pntEnd, wallLine);
            double bottom = Math.Min(pntStart.Z, pntEnd.Z);
            double height = Math.Abs(pntEnd.Z - pntStart.Z);
            if (ModelShapes.WithZ(c0, 0).DistanceTo(ModelShapes.WithZ(c1, 0)) < 1e-6 || height < 1e-6)
                throw new ArgumentException("The rectangle of the opening is degenerate.");
            ElementId levelId = wall.GetId(BuiltInParameter.WALL_BASE_CONSTRAINT);
            Level level = m_Doc.GetElement(levelId) as Level;
            Opening opening = new Opening();
            opening.m_HostId = wall.Id;
            opening.m_Corner0 = ModelShapes.WithZ(c0, 0);
            opening.m_Corner1 = ModelShapes.WithZ(c1, 0);
            opening.Category = m_Doc.Settings.Categories.get_Item(BuiltInCategory.OST_SWallRectOpening);
            double baseOffset = bottom - (level == null ? 0 : level.Elevation);
            Action<object> sync = v => opening.SyncWallHeight();
            opening.AddParameter(BuiltInParameter.WALL_BASE_CONSTRAINT, StorageType.ElementId, levelId).m_OnSet = sync;
            opening.AddParameter(BuiltInParameter.WALL_BASE_OFFSET, StorageType.Double, baseOffset).m_OnSet = sync;
            opening.AddParameter(BuiltInParameter.WALL_HEIGHT_TYPE, StorageType.ElementId, ElementId.InvalidElementId).m_OnSet = sync;
            opening.AddParameter(BuiltInParameter.WALL_TOP_OFFSET, StorageType.Double, 0.0).m_OnSet = sync;
            opening.AddParameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM, StorageType.Double, height);
            return m_Doc.AddElement(opening);
        }

        // 以闭合轮廓在楼板(或其他宿主)上开洞
        public Opening NewOpening(Element hostElement, CurveArray profile, bool bPerpendicularFace)
        {
            // bPerpendicularFace is not read in this stub; in Revit it chooses whether the opening
            // is cut perpendicular to the host's face or vertically.
            if (hostElement == null || profile == null)
                throw new ArgumentNullException(hostElement == null ? "hostElement" : "profile");
            List<Curve> curves = profile.Cast<Curve>().ToList();
            if (curves.Count == 0)
                throw new ArgumentException("The profile of the opening is empty.");
            ModelShapes.ClosedChain(curves);
            Opening opening = new Opening();
            opening.m_HostId = hostElement.Id;
            opening.m_Curves = curves;
            opening.Category = m_Doc.Settings.Categories.get_Item(hostElement is Wall
                ? BuiltInCategory.OST_SWallRectOpening : BuiltInCategory.OST_FloorOpening);
            return m_Doc.AddElement(opening);
        }

        // 点式族实例：结构柱(竖直)或无宿主的构件
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Level level, StructuralType structuralType)
        {
            FamilyInstance fi = StartModelInstance(symbol, level, structuralType);
            fi.Location = new LocationPoint(location, 0);
            if (fi.IsOf(BuiltInCategory.OST_StructuralColumns))
                SetColumnLevels(fi, level, location.Z, location.Z + 3000 * ModelMm);
            else
                SetHostedLevel(fi, level, location);
            return fi;
        }

        // 线式族实例：梁、支撑，或斜柱
        public FamilyInstance NewFamilyInstance(Curve curve, FamilySymbol symbol, Level level, StructuralType structuralType)
        {
            if (curve == null)
                throw new ArgumentNullException("curve");
            FamilyInstance fi = StartModelInstance(symbol, level, structuralType);
            LocationCurve lc = new LocationCurve(curve);
            fi.Location = lc;
            if (fi.IsOf(BuiltInCategory.OST_StructuralColumns))
            {
                // 斜柱：端点驱动，底、顶偏移取两端高程
                fi.get_Parameter(BuiltInParameter.SLANTED_COLUMN_TYPE_PARAM).Set(2);
                double z0 = Math.Min(curve.GetEndPoint(0).Z, curve.GetEndPoint(1).Z);
                double z1 = Math.Max(curve.GetEndPoint(0).Z, curve.GetEndPoint(1).Z);
                SetColumnLevels(fi, level, z0, z1);
            }
            else if (fi.IsOf(BuiltInCategory.OST_StructuralFraming))
            {
                fi.get_Parameter(BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM).Set(level.Id);
                fi.OnCurveChanged(curve);
                lc.m_OnSet = fi.OnCurveChanged;
            }
            return fi;
        }

        // 有宿主的族实例：墙上的门窗
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, Level level, StructuralType structuralType)
        {
            if (host == null)
                throw new ArgumentNullException("host");
            LocationCurve lc = host.Location as LocationCurve;
            Line hostLine = lc == null ? null : lc.Curve as Line;
            XYZ point = hostLine == null ? location : ModelShapes.ProjectXY(location, hostLine);
            FamilyInstance fi = StartModelInstance(symbol, level, structuralType);
            fi.m_HostId = host.Id;
            fi.Location = new LocationPoint(point, 0);
            SetHostedLevel(fi, level, point);
            return fi;
        }

        FamilyInstance StartModelInstance(FamilySymbol symbol, Level level, StructuralType structuralType)
        {
            if (symbol == null)
                throw new ArgumentNullException("symbol");
            if (level == null)
                throw new ArgumentNullException("level");
            if (!symbol.IsActive)
                throw new ArgumentException("The symbol is not active.");
            if (symbol.Document != m_Doc || level.Document != m_Doc)
                throw new ArgumentException("The symbol and the level must belong to this document.");
            FamilyInstance fi = m_Doc.AddElement(new FamilyInstance(symbol));
            fi.StructuralType = structuralType;
            return fi;
        }

        // 柱：底部标高为所给标高，顶部标高为其上一层(没有则同层)
        void SetColumnLevels(FamilyInstance fi, Level level, double bottomZ, double topZ)
        {
            Level top = m_Doc.Elements.OfType<Level>().Where(l => l.Elevation > level.Elevation + 1e-9)
                .OrderBy(l => l.Elevation).FirstOrDefault() ?? level;
            fi.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM).Set(level.Id);
            fi.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM).Set(bottomZ - level.Elevation);
            fi.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM).Set(top.Id);
            // 竖直柱有上层标高时顶部偏移为 0，否则取默认高度；斜柱取上端高程
            double topOffset = fi.Location is LocationCurve || top == level ? topZ - top.Elevation : 0.0;
            fi.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM).Set(topOffset);
        }

        // 门窗：标高、底高度(点高于标高时取其高差，窗在标高上时取类型的默认窗台高度)、顶高度
        void SetHostedLevel(FamilyInstance fi, Level level, XYZ point)
        {
            Parameter levelParam = fi.get_Parameter(BuiltInParameter.FAMILY_LEVEL_PARAM);
            if (levelParam == null)
                return;
            levelParam.Set(level.Id);
            Parameter sill = fi.get_Parameter(BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM);
            if (sill == null)
                return;
            double height = point.Z - level.Elevation;
            if (height < 1e-9)
                height = fi.IsOf(BuiltInCategory.OST_Windows) ? fi.Symbol.Length("默认窗台高度") : 0;
            sill.Set(height);
        }

        // 平楼板：顶面在标高上，自标高的高度偏移为 0
        public Floor NewFloor(CurveArray profile, FloorType floorType, Level level, bool structural, XYZ normal)
        {
            return MakeModelFloor(profile, floorType, level, structural, null, 0);
        }

        // 坡度楼板：自坡度箭头起点沿箭头方向按坡度(高/长)升高
        public Floor NewSlab(CurveArray profile, Level level, Line slopedArrow, double slope, bool isStructural)
        {
            return MakeModelFloor(profile, null, level, isStructural, slopedArrow, slope);
        }

        Floor MakeModelFloor(CurveArray profile, FloorType floorType, Level level, bool structural, Line slopedArrow, double slope)
        {
            // Only the curve count is checked here and the loop is never tested for closure,
            // unlike Revit, which refuses a floor profile that is not a closed loop.
            if (profile == null || profile.Size < 2)
                throw new ArgumentException("The profile of the floor is not a closed loop.");
            if (level == null)
                throw new ArgumentNullException("level");
            // A null floorType takes the non-foundation floor type with the lowest id in this
            // stub, whereas Revit uses the document's default floor type.
            if (floorType == null)
                floorType = m_Doc.Elements.OfType<FloorType>().Where(t => !t.IsFoundationSlab)
                    .OrderBy(t => t.Id.IntegerValue).FirstOrDefault();
            if (floorType == null)
                throw new InvalidOperationException("The document holds no floor type.");
            Floor floor = new Floor(profile.Cast<Curve>(), slopedArrow);
            floor.m_TypeId = floorType.Id;
            floor.Category = m_Doc.Settings.Categories.get_Item(BuiltInCategory.OST_Floors);
            floor.AddParameter(BuiltInParameter.LEVEL_PARAM, StorageType.ElementId, level.Id);
            floor.AddParameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM, StorageType.Double, 0.0);
            floor.AddParameter(BuiltInParameter.FLOOR_PARAM_IS_STRUCTURAL, StorageType.Integer, structural ? 1 : 0);
            floor.AddParameter(BuiltInParameter.ROOF_SLOPE, StorageType.Double, slopedArrow == null ? 0.0 : slope);
            floor.AddComputed(BuiltInParameter.ELEM_TYPE_PARAM, StorageType.ElementId, () => floor.m_TypeId);
            return m_Doc.AddElement(floor);
        }
    }
}

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        const double ModelMm = 1 / 304.8;

        // 新建公制项目文档中已有的模型内容
        partial void SeedModel()
        {
            // A new document always gets this same fixed content in this stub; in Revit what a new
            // project holds comes from the template it is created from.
            Categories cats = Settings.Categories;

            // 视图类型、标高与活动的结构平面
            ViewFamilyType structuralPlan = AddElement(new ViewFamilyType(ViewFamily.StructuralPlan) { Name = "结构平面" });
            AddElement(new ViewFamilyType(ViewFamily.FloorPlan) { Name = "楼层平面" });
            ViewFamilyType threeD = AddElement(new ViewFamilyType(ViewFamily.ThreeDimensional) { Name = "三维视图" });
            Level level1 = Level.Create(this, 0);
            Level level2 = Level.Create(this, 3000 * ModelMm);
            level1.get_Parameter(BuiltInParameter.LEVEL_IS_STRUCTURAL).Set(1);
            level2.get_Parameter(BuiltInParameter.LEVEL_IS_STRUCTURAL).Set(1);
            ActiveView = ViewPlan.Create(this, structuralPlan.Id, level1.Id);
            View3D view3D = new View3D { Name = "{三维}" };
            view3D.m_TypeId = threeD.Id;
            view3D.Category = cats.get_Item(BuiltInCategory.OST_Views);
            AddElement(view3D);

            // 墙类型：基本墙(0 号层为结构层；另有一种两侧带面层)与幕墙
            Category walls = cats.get_Item(BuiltInCategory.OST_Walls);
            AddElement(new WallType(WallKind.Basic, new CompoundStructure(new[]
            {
                new CompoundStructureLayer(200 * ModelMm, MaterialFunctionAssignment.Structure),
            })) { Name = "常规 - 200mm", Category = walls });
            AddElement(new WallType(WallKind.Basic, new CompoundStructure(new[]
            {
                new CompoundStructureLayer(300 * ModelMm, MaterialFunctionAssignment.Structure),
            })) { Name = "常规 - 300mm", Category = walls });
            AddElement(new WallType(WallKind.Basic, new CompoundStructure(new[]
            {
                new CompoundStructureLayer(20 * ModelMm, MaterialFunctionAssignment.Finish1),
                new CompoundStructureLayer(200 * ModelMm, MaterialFunctionAssignment.Structure),
                new CompoundStructureLayer(20 * ModelMm, MaterialFunctionAssignment.Finish2),
            })) { Name = "外墙 - 饰面 240mm", Category = walls });
            AddElement(new WallType(WallKind.Curtain, null) { Name = "幕墙", Category = walls });

            // 楼板类型与轴网类型
            Category floors = cats.get_Item(BuiltInCategory.OST_Floors);
            AddElement(new FloorType(150 * ModelMm, false) { Name = "常规 - 150mm", Category = floors });
            AddElement(new FloorType(500 * ModelMm, true) { Name = "基础底板 - 500mm", Category = floors });
            AddElement(new GridType { Name = "6.5mm 编号", Category = cats.get_Item(BuiltInCategory.OST_Grids) });

            // 荷载工况子类别与荷载类型(不含名为恒载、活载的荷载性质)
            Category loadCases = cats.get_Item(BuiltInCategory.OST_LoadCases);
            cats.NewSubcategory(loadCases, "恒荷载");
            cats.NewSubcategory(loadCases, "活荷载");
            AddElement(new AreaLoadType { Name = "面荷载 1", Category = cats.get_Item(BuiltInCategory.OST_AreaLoads) });
            AddElement(new LineLoadType { Name = "线荷载 1", Category = cats.get_Item(BuiltInCategory.OST_LineLoads) });
            AddElement(new PointLoadType { Name = "点荷载 1", Category = cats.get_Item(BuiltInCategory.OST_PointLoads) });

            // 填充图案
            AddElement(new FillPatternElement("混凝土"));
            AddElement(new FillPatternElement("钢"));
            AddElement(new FillPatternElement("实体填充"));

            // 族与族类型(尺寸为类型参数，英尺)
            SeedModelFamily(BuiltInCategory.OST_StructuralColumns, "混凝土-矩形-柱", new[] { "b", "h" },
                new[] { "400 x 400mm", "500 x 500mm" }, new[] { new[] { 400.0, 400.0 }, new[] { 500.0, 500.0 } });
            SeedModelFamily(BuiltInCategory.OST_StructuralFraming, "混凝土-矩形梁", new[] { "b", "h" },
                new[] { "300 x 600mm", "200 x 400mm" }, new[] { new[] { 300.0, 600.0 }, new[] { 200.0, 400.0 } });
            SeedModelFamily(BuiltInCategory.OST_Doors, "单扇-与墙齐", new[] { "宽度", "高度" },
                new[] { "900 x 2100mm", "800 x 2100mm" }, new[] { new[] { 900.0, 2100.0 }, new[] { 800.0, 2100.0 } });
            SeedModelFamily(BuiltInCategory.OST_Windows, "固定", new[] { "宽度", "高度", "默认窗台高度" },
                new[] { "1200 x 1500mm" }, new[] { new[] { 1200.0, 1500.0, 900.0 } });

            // 楼梯类型
            Category stairs = cats.get_Item(BuiltInCategory.OST_Stairs);
            AddElement(new StairsType(180 * ModelMm, 280 * ModelMm, 1000 * ModelMm) { Name = "现场浇注楼梯", Category = stairs });
        }

        void SeedModelFamily(BuiltInCategory bic, string name, string[] lengths, string[] types, double[][] valuesMm)
        {
            Family family = AddElement(new Family(name, Settings.Categories.get_Item(bic)));
            foreach (string p in lengths)
                family.m_ParamDefs.Add(new FamilyParamDef { Name = p, Type = StorageType.Double, IsInstance = false });
            for (int i = 0; i < types.Length; i++)
            {
                FamilySymbol symbol = AddElement(new FamilySymbol(family, types[i]));
                for (int j = 0; j < lengths.Length; j++)
                    symbol.LookupParameter(lengths[j]).Set(valuesMm[i][j] * ModelMm);
            }
        }
    }
}
