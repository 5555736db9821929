// Stand-in for Autodesk's Revit API (RevitAPI.dll), written from this project's calls: not Autodesk's code.
// Structural loads: load natures, load cases, area/line/point load types and the loads themselves.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Structure
{
    public class LoadNature : Element
    {
        internal LoadNature()
        {
        }

        // 同名的荷载性质已存在时抛出 ArgumentException
        public static LoadNature Create(Document document, string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("The name of a load nature cannot be empty.");
            if (document.Elements.OfType<LoadNature>().Any(n => n.Name == name))
                throw new ArgumentException("The name " + name + " is already in use by another load nature.");
            return document.AddElement(new LoadNature { Name = name });
        }
    }

    public class LoadCase : Element
    {
        internal LoadCase()
        {
        }

        // 同名的荷载工况已存在时返回 null(本项目代码随后按名称查找已有的工况)
        public static LoadCase Create(Document document, string name, ElementId natureId, LoadCaseCategory loadCaseCategory)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("The name of a load case cannot be empty.");
            if (!(document.GetElement(natureId) is LoadNature))
                throw new ArgumentException("The load nature does not exist in the document.");
            if (document.Elements.OfType<LoadCase>().Any(c => c.Name == name))
                return null;
            // In this stub, natureId is only checked and loadCaseCategory is ignored, so the new
            // case keeps neither, unlike Revit, where a load case records its load nature.
            LoadCase loadCase = new LoadCase { Name = name };
            loadCase.Category = document.Settings.Categories.get_Item(BuiltInCategory.OST_LoadCases);
            return document.AddElement(loadCase);
        }
    }

    public class AreaLoadType : ElementType
    {
        internal AreaLoadType()
        {
        }
    }

    public class LineLoadType : ElementType
    {
        internal LineLoadType()
        {
        }
    }

    public class PointLoadType : ElementType
    {
        internal PointLoadType()
        {
        }
    }

    public class AreaLoad : Element
    {
        List<CurveLoop> m_Loops;

        internal AreaLoad()
        {
        }

        public static AreaLoad Create(Document document, IList<CurveLoop> loops, XYZ forceVector, AreaLoadType symbol)
        {
            if (loops == null || loops.Count == 0)
                throw new ArgumentException("An area load needs at least one loop.");
            if (symbol == null)
                throw new ArgumentNullException("symbol");
            AreaLoad load = new AreaLoad();
            load.m_Loops = loops.ToList();
            load.m_TypeId = symbol.Id;
            load.Category = document.Settings.Categories.get_Item(BuiltInCategory.OST_AreaLoads);
            load.AddParameter(BuiltInParameter.LOAD_CASE_ID, StorageType.ElementId, ElementId.InvalidElementId);
            // Only the Z component of forceVector is stored in this stub, unlike Revit, where an
            // area load also keeps the X and Y components of its force.
            load.AddParameter(BuiltInParameter.LOAD_AREA_FORCE_FZ1, StorageType.Double, forceVector.Z);
            return document.AddElement(load);
        }

        public IList<CurveLoop> GetLoops()
        {
            return m_Loops.ToList();
        }
    }

    public class LineLoad : Element
    {
        internal LineLoad()
        {
        }

        public static LineLoad Create(Document document, XYZ startPoint, XYZ endPoint, XYZ forceVector, XYZ momentVector,
            LineLoadType symbol, SketchPlane plane)
        {
            if (startPoint == null || endPoint == null || startPoint.DistanceTo(endPoint) < 1e-9)
                throw new ArgumentException("The line of a line load is degenerate.");
            if (symbol == null)
                throw new ArgumentNullException("symbol");
            LineLoad load = new LineLoad();
            load.StartPoint = startPoint;
            load.EndPoint = endPoint;
            load.m_TypeId = symbol.Id;
            load.Category = document.Settings.Categories.get_Item(BuiltInCategory.OST_LineLoads);
            load.AddParameter(BuiltInParameter.LOAD_CASE_ID, StorageType.ElementId, ElementId.InvalidElementId);
            load.AddParameter(BuiltInParameter.LOAD_USE_LOCAL_COORDINATE_SYSTEM, StorageType.Integer, 0);
            // 两端的力与弯矩取所给向量(均布)
            load.AddParameter(BuiltInParameter.LOAD_LINEAR_FORCE_FX1, StorageType.Double, forceVector.X);
            load.AddParameter(BuiltInParameter.LOAD_LINEAR_FORCE_FY1, StorageType.Double, forceVector.Y);
            load.AddParameter(BuiltInParameter.LOAD_LINEAR_FORCE_FZ1, StorageType.Double, forceVector.Z);
            load.AddParameter(BuiltInParameter.LOAD_LINEAR_FORCE_FX2, StorageType.Double, forceVector.X);
            load.AddParameter(BuiltInParameter.LOAD_LINEAR_FORCE_FY2, StorageType.Double, forceVector.Y);
            load.AddParameter(BuiltInParameter.LOAD_LINEAR_FORCE_FZ2, StorageType.Double, forceVector.Z);
            load.AddParameter(BuiltInParameter.LOAD_LINEAR_MOMENT_MX1, StorageType.Double, momentVector.X);
            load.AddParameter(BuiltInParameter.LOAD_LINEAR_MOMENT_MY1, StorageType.Double, momentVector.Y);
            load.AddParameter(BuiltInParameter.LOAD_LINEAR_MOMENT_MZ1, StorageType.Double, momentVector.Z);
            load.AddParameter(BuiltInParameter.LOAD_LINEAR_MOMENT_MX2, StorageType.Double, momentVector.X);
            load.AddParameter(BuiltInParameter.LOAD_LINEAR_MOMENT_MY2, StorageType.Double, momentVector.Y);
            load.AddParameter(BuiltInParameter.LOAD_LINEAR_MOMENT_MZ2, StorageType.Double, momentVector.Z);
            return document.AddElement(load);
        }

        public XYZ StartPoint { get; private set; }
        public XYZ EndPoint { get; private set; }
    }

    public class PointLoad : Element
    {
        internal PointLoad()
        {
        }

        public static PointLoad Create(Document document, XYZ point, XYZ forceVector, XYZ momentVector,
            PointLoadType symbol, SketchPlane plane)
        {
            if (point == null)
                throw new ArgumentNullException("point");
            if (symbol == null)
                throw new ArgumentNullException("symbol");
            PointLoad load = new PointLoad();
            load.Point = point;
            load.m_TypeId = symbol.Id;
            load.Category = document.Settings.Categories.get_Item(BuiltInCategory.OST_PointLoads);
            load.AddParameter(BuiltInParameter.LOAD_CASE_ID, StorageType.ElementId, ElementId.InvalidElementId);
            load.AddParameter(BuiltInParameter.LOAD_FORCE_FX, StorageType.Double, forceVector.X);
            load.AddParameter(BuiltInParameter.LOAD_FORCE_FY, StorageType.Double, forceVector.Y);
            load.AddParameter(BuiltInParameter.LOAD_FORCE_FZ, StorageType.Double, forceVector.Z);
            load.AddParameter(BuiltInParameter.LOAD_MOMENT_MX, StorageType.Double, momentVector.X);
            load.AddParameter(BuiltInParameter.LOAD_MOMENT_MY, StorageType.Double, momentVector.Y);
            load.AddParameter(BuiltInParameter.LOAD_MOMENT_MZ, StorageType.Double, momentVector.Z);
            return document.AddElement(load);
        }

        public XYZ Point { get; private set; }
    }
}
