// Stand-in for Autodesk's Revit API (RevitAPI.dll), written from this project's calls: not Autodesk's code.
// Levels, views (plan and 3D), view family types, grids and grid types.
using System;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Level : Element
    {
        internal Level(double elevation)
        {
            AddParameter(BuiltInParameter.LEVEL_ELEV, StorageType.Double, elevation);
            AddParameter(BuiltInParameter.LEVEL_IS_STRUCTURAL, StorageType.Integer, 0);
            AddParameter(BuiltInParameter.LEVEL_IS_BUILDING_STORY, StorageType.Integer, 1);
        }

        // 新标高按“标高 N”自动命名
        public static Level Create(Document document, double elevation)
        {
            Level level = new Level(elevation);
            level.Category = document.Settings.Categories.get_Item(BuiltInCategory.OST_Levels);
            document.AddElement(level);
            int n = 1;
            while (document.Elements.OfType<Level>().Any(l => l.Name == "标高 " + n))
                ++n;
            level.Name = "标高 " + n.ToString(CultureInfo.InvariantCulture);
            return level;
        }

        public double Elevation
        {
            get { return GetDouble(BuiltInParameter.LEVEL_ELEV); }
            set { get_Parameter(BuiltInParameter.LEVEL_ELEV).Set(value); }
        }

        // 项目基点高程为 0：项目高程即标高高程
        public double ProjectElevation
        {
            get { return Elevation; }
        }

        // 标高名称在文档内唯一
        public override string Name
        {
            get { return base.Name; }
            set
            {
                if (Document != null && Document.Elements.OfType<Level>().Any(l => l != this && l.Name == value))
                    throw new ArgumentException("The name " + value + " is already in use by another level.");
                base.Name = value;
            }
        }
    }

    public class View : Element
    {
        internal View()
        {
            Scale = 100;
        }

        /// <summary>
        /// Scale is fixed at 100 in this stub and has no public setter, unlike Revit, where
        /// View.Scale can be read and set on a view.
        /// </summary>
        public int Scale { get; private set; }

        internal ViewFamily m_ViewFamily = ViewFamily.Invalid;

        // 族样板中的视图(如立面“前”)：不属于任何标高
        internal static View CreateTemplateView(Document document)
        {
            View view = new View();
            view.m_ViewFamily = ViewFamily.Elevation;
            view.Category = document.Settings.Categories.get_Item(BuiltInCategory.OST_Views);
            return document.AddElement(view);
        }
    }

    public class ViewPlan : View
    {
        internal ElementId m_LevelId = ElementId.InvalidElementId;

        internal ViewPlan()
        {
        }

        // 平面视图以标高命名，重名时加序号
        public static ViewPlan Create(Document document, ElementId viewFamilyTypeId, ElementId levelId)
        {
            ViewFamilyType vft = document.GetElement(viewFamilyTypeId) as ViewFamilyType;
            // This stub accepts only floor plan and structural plan types, unlike Revit, where
            // ViewPlan.Create also makes ceiling plans from a ceiling plan view family type.
            if (vft == null || (vft.ViewFamily != ViewFamily.FloorPlan && vft.ViewFamily != ViewFamily.StructuralPlan))
                throw new ArgumentException("The view family type is not a floor plan or structural plan type.");
            Level level = document.GetElement(levelId) as Level;
            if (level == null)
                throw new ArgumentException("The level does not exist in the document.");
            ViewPlan plan = new ViewPlan();
            plan.m_LevelId = levelId;
            plan.m_ViewFamily = vft.ViewFamily;
            plan.m_TypeId = vft.Id;
            plan.Category = document.Settings.Categories.get_Item(BuiltInCategory.OST_Views);
            document.AddElement(plan);
            string name = level.Name;
            for (int i = 1; document.Elements.OfType<ViewPlan>().Any(v => v != plan && v.m_ViewFamily == plan.m_ViewFamily && v.Name == name); ++i)
                name = level.Name + "(" + i.ToString(CultureInfo.InvariantCulture) + ")";
            plan.Name = name;
            return plan;
        }

        public Level GenLevel
        {
            get { return Document.GetElement(m_LevelId) as Level; }
        }

        // 删除标高时其平面视图一并删除
        internal override bool DependsOn(ElementId id)
        {
            return base.DependsOn(id) || m_LevelId == id;
        }
    }

    public class View3D : View
    {
        internal View3D()
        {
            m_ViewFamily = ViewFamily.ThreeDimensional;
        }
    }

    public class ViewFamilyType : ElementType
    {
        internal ViewFamilyType(ViewFamily viewFamily)
        {
            ViewFamily = viewFamily;
        }

        public ViewFamily ViewFamily { get; private set; }
    }

    public class Grid : Element
    {
        Curve m_Curve;

        internal Grid(Curve curve)
        {
            m_Curve = curve;
        }

        public static Grid Create(Document document, Line line)
        {
            return Place(document, line);
        }

        public static Grid Create(Document document, Arc arc)
        {
            return Place(document, arc);
        }

        // 轴网按 1、2、3…自动编号，类型取文档中的第一个轴网类型
        static Grid Place(Document document, Curve curve)
        {
            if (curve == null)
                throw new ArgumentNullException("curve");
            GridType type = document.Elements.OfType<GridType>().OrderBy(t => t.Id.IntegerValue).FirstOrDefault();
            Grid grid = new Grid(curve);
            grid.m_TypeId = type == null ? ElementId.InvalidElementId : type.Id;
            grid.Category = document.Settings.Categories.get_Item(BuiltInCategory.OST_Grids);
            grid.Bottom = 0;
            grid.Top = 10;
            document.AddElement(grid);
            int n = 1;
            while (document.Elements.OfType<Grid>().Any(g => g.Name == n.ToString(CultureInfo.InvariantCulture)))
                ++n;
            grid.Name = n.ToString(CultureInfo.InvariantCulture);
            return grid;
        }

        public Curve Curve
        {
            get { return m_Curve; }
        }

        // 竖向范围(英尺)
        internal double Bottom { get; private set; }
        internal double Top { get; private set; }

        public void SetVerticalExtents(double bottom, double top)
        {
            if (bottom >= top)
                throw new ArgumentException("The bottom of the extents must be lower than the top.");
            Bottom = bottom;
            Top = top;
        }

        // 轴网名称在文档内唯一
        public override string Name
        {
            get { return base.Name; }
            set
            {
                if (Document != null && Document.Elements.OfType<Grid>().Any(g => g != this && g.Name == value))
                    throw new ArgumentException("The name " + value + " is already in use by another grid.");
                base.Name = value;
            }
        }
    }

    public class GridType : ElementType
    {
        internal GridType()
        {
            AddParameter(BuiltInParameter.GRID_BUBBLE_END_0, StorageType.Integer, 0);
            AddParameter(BuiltInParameter.GRID_BUBBLE_END_1, StorageType.Integer, 1);
        }
    }
}
