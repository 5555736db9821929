// Stand-in for Autodesk's Revit API (RevitAPI.dll), written from this project's calls: not Autodesk's code.
// Component stairs: stairs, stairs types, straight runs, sketched landings, and the edit scope that creates them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Architecture
{
    public enum StairsRunJustification
    {
        Left,
        Center,
        Right,
        LeftExterior,
        RightExterior,
    }

    public class StairsType : ElementType
    {
        // 最大踢面高度、最小踏板深度、最小梯段宽度(英尺)
        internal StairsType(double maxRiserHeight, double minTreadDepth, double minRunWidth)
        {
            MaxRiserHeight = maxRiserHeight;
            MinTreadDepth = minTreadDepth;
            MinRunWidth = minRunWidth;
        }

        /// <summary>
        /// These three are internal and read-only in this stub, while Revit's StairsType exposes
        /// them as public properties that callers can also set.
        /// </summary>
        internal double MaxRiserHeight { get; private set; }
        internal double MinTreadDepth { get; private set; }
        internal double MinRunWidth { get; private set; }
    }

    public class Stairs : Element
    {
        readonly List<ElementId> m_Runs = new List<ElementId>();
        readonly List<ElementId> m_Landings = new List<ElementId>();
        double m_Height;
        int m_DesiredRisers;

        internal Stairs()
        {
        }

        // 由 StairsEditScope.Start 建立：底、顶标高，所需踢面数按类型的最大踢面高度取整
        internal static Stairs Create(Document document, ElementId baseLevelId, ElementId topLevelId)
        {
            Level baseLevel = document.GetElement(baseLevelId) as Level;
            Level topLevel = document.GetElement(topLevelId) as Level;
            if (baseLevel == null || topLevel == null || topLevel.Elevation <= baseLevel.Elevation)
                throw new ArgumentException("The top level must be above the base level.");
            // New stairs get the stairs type with the lowest id here, whereas Revit gives new
            // stairs the document's default stairs type.
            StairsType type = document.Elements.OfType<StairsType>().OrderBy(t => t.Id.IntegerValue).FirstOrDefault();
            if (type == null)
                throw new InvalidOperationException("The document holds no stairs type.");
            Stairs stairs = new Stairs();
            stairs.m_TypeId = type.Id;
            stairs.Category = document.Settings.Categories.get_Item(BuiltInCategory.OST_Stairs);
            stairs.AddParameter(BuiltInParameter.STAIRS_BASE_LEVEL_PARAM, StorageType.ElementId, baseLevelId);
            stairs.AddParameter(BuiltInParameter.STAIRS_BASE_OFFSET, StorageType.Double, 0.0);
            stairs.AddParameter(BuiltInParameter.STAIRS_TOP_LEVEL_PARAM, StorageType.ElementId, topLevelId);
            stairs.AddParameter(BuiltInParameter.STAIRS_TOP_OFFSET, StorageType.Double, 0.0);
            stairs.AddComputed(BuiltInParameter.ELEM_TYPE_PARAM, StorageType.ElementId, () => stairs.m_TypeId);
            document.AddElement(stairs);
            stairs.m_DesiredRisers = Math.Max(1, (int)Math.Ceiling(stairs.Height / type.MaxRiserHeight - 1e-9));
            stairs.ActualTreadDepth = type.MinTreadDepth;
            return stairs;
        }

        public static bool IsByComponent(Document document, ElementId stairsId)
        {
            return document.GetElement(stairsId) is Stairs;
        }

        internal StairsType StairsType
        {
            get { return Document.GetElement(m_TypeId) as StairsType; }
        }

        public override string Name
        {
            get
            {
                StairsType t = Document == null ? null : StairsType;
                return t == null ? base.Name : t.Name;
            }
            set { base.Name = value; }
        }

        public ICollection<ElementId> GetStairsRuns()
        {
            return m_Runs.Where(id => Document.GetElement(id) is StairsRun).ToList();
        }

        public ICollection<ElementId> GetStairsLandings()
        {
            return m_Landings.Where(id => Document.GetElement(id) is StairsLanding).ToList();
        }

        internal void AddRun(StairsRun run)
        {
            m_Runs.Add(run.Id);
        }

        internal void AddLanding(StairsLanding landing)
        {
            m_Landings.Add(landing.Id);
        }

        IEnumerable<StairsRun> Runs
        {
            get { return GetStairsRuns().Select(id => (StairsRun)Document.GetElement(id)); }
        }

        Level LevelOf(BuiltInParameter bip)
        {
            return Document.GetElement(GetId(bip)) as Level;
        }

        public double BaseElevation
        {
            get
            {
                Level level = LevelOf(BuiltInParameter.STAIRS_BASE_LEVEL_PARAM);
                return (level == null ? 0 : level.Elevation) + GetDouble(BuiltInParameter.STAIRS_BASE_OFFSET);
            }
        }

        // 有顶部标高时为其高程加顶部偏移，否则为底部高程加所设高度
        public double TopElevation
        {
            get
            {
                Level level = LevelOf(BuiltInParameter.STAIRS_TOP_LEVEL_PARAM);
                if (level == null)
                    return BaseElevation + m_Height;
                return level.Elevation + GetDouble(BuiltInParameter.STAIRS_TOP_OFFSET);
            }
        }

        // 设高度：有顶部标高时改顶部偏移
        public double Height
        {
            get { return TopElevation - BaseElevation; }
            set
            {
                if (value <= 0)
                    throw new ArgumentOutOfRangeException("value", "The height of the stairs must be positive.");
                Level level = LevelOf(BuiltInParameter.STAIRS_TOP_LEVEL_PARAM);
                if (level == null)
                    m_Height = value;
                else
                    get_Parameter(BuiltInParameter.STAIRS_TOP_OFFSET).Set(BaseElevation + value - level.Elevation);
            }
        }

        public int DesiredRisersNumber
        {
            get { return m_DesiredRisers; }
            set
            {
                if (value < 1)
                    throw new ArgumentOutOfRangeException("value", "The number of risers must be positive.");
                m_DesiredRisers = value;
            }
        }

        // 实际踢面高度 = 楼梯高度 / 所需踢面数
        public double ActualRiserHeight
        {
            get { return Height / m_DesiredRisers; }
        }

        public double ActualTreadDepth { get; set; }

        public int ActualRisersNumber
        {
            get { return Runs.Sum(r => r.ActualRisersNumber); }
        }

        public int ActualTreadsNumber
        {
            get { return Runs.Sum(r => r.ActualTreadsNumber); }
        }

        public int NumberOfStories
        {
            // Always 1 in this stub, while Revit counts the stories that multistory stairs span.
            get { return 1; }
        }
    }

    public class StairsRun : Element
    {
        ElementId m_StairsId;
        Line m_Location;
        StairsRunJustification m_Justification;
        int m_Treads;

        internal StairsRun()
        {
        }

        // 直梯段：踏板数 = 定位线长度 / 楼梯实际踏板深度(取整)，踢面数 = 踏板数 + 1；
        // 定位线的 Z 为梯段底部相对楼梯底部的高度
        public static StairsRun CreateStraightRun(Document document, ElementId stairsId, Line locationPath, StairsRunJustification justification)
        {
            // Nothing here requires an active stairs edit scope, while Revit refuses to create
            // runs outside stairs edit mode.
            Stairs stairs = document.GetElement(stairsId) as Stairs;
            if (stairs == null)
                throw new ArgumentException("The stairs do not exist in the document.");
            if (locationPath == null)
                throw new ArgumentNullException("locationPath");
            XYZ p0 = ModelShapes.WithZ(locationPath.GetEndPoint(0), 0);
            XYZ p1 = ModelShapes.WithZ(locationPath.GetEndPoint(1), 0);
            int treads = (int)Math.Round(p0.DistanceTo(p1) / stairs.ActualTreadDepth);
            if (treads < 1)
                throw new ArgumentException("The location path is shorter than one tread.");
            StairsRun run = new StairsRun();
            run.m_StairsId = stairsId;
            run.m_Location = locationPath;
            run.m_Justification = justification;
            run.m_Treads = treads;
            run.ActualRunWidth = stairs.StairsType.MinRunWidth;
            run.Category = document.Settings.Categories.get_Item(BuiltInCategory.OST_StairsRuns);
            document.AddElement(run);
            stairs.AddRun(run);
            return run;
        }

        Stairs Stairs
        {
            get { return Document.GetElement(m_StairsId) as Stairs; }
        }

        /// <summary>
        /// Only settable internally in this stub, unlike Revit, where callers can set a run's
        /// actual width.
        /// </summary>
        public double ActualRunWidth { get; internal set; }

        public int ActualTreadsNumber
        {
            get { return m_Treads; }
        }

        internal int ActualRisersNumber
        {
            get { return m_Treads + 1; }
        }

        public double Height
        {
            get { return ActualRisersNumber * Stairs.ActualRiserHeight; }
        }

        // 行走路径：梯段中线(定位线按对正方式平移)，位于梯段底部高度
        public CurveLoop GetStairsPath()
        {
            XYZ p0 = m_Location.GetEndPoint(0);
            XYZ p1 = m_Location.GetEndPoint(1);
            XYZ d = ModelShapes.WithZ(p1.Subtract(p0), 0).Normalize();
            XYZ right = new XYZ(d.Y, -d.X, 0);
            double shift = 0;
            if (m_Justification == StairsRunJustification.Left || m_Justification == StairsRunJustification.LeftExterior)
                shift = ActualRunWidth / 2;
            else if (m_Justification == StairsRunJustification.Right || m_Justification == StairsRunJustification.RightExterior)
                shift = -ActualRunWidth / 2;
            XYZ v = right * shift;
            return CurveLoop.Create(new List<Curve> { Line.CreateBound(p0 + v, p1 + v) });
        }

        internal override bool DependsOn(ElementId id)
        {
            return base.DependsOn(id) || m_StairsId == id;
        }
    }

    public class StairsLanding : Element
    {
        ElementId m_StairsId;
        List<Curve> m_Boundary;

        internal StairsLanding()
        {
        }

        // 草图平台：边界为所给闭合环，baseElevation 为平台相对楼梯底部的高度
        public static StairsLanding CreateSketchedLanding(Document document, ElementId stairsId, CurveLoop curveLoop, double baseElevation)
        {
            // As with runs, no active stairs edit scope is required here, unlike Revit.
            Stairs stairs = document.GetElement(stairsId) as Stairs;
            if (stairs == null)
                throw new ArgumentException("The stairs do not exist in the document.");
            if (curveLoop == null)
                throw new ArgumentNullException("curveLoop");
            StairsLanding landing = new StairsLanding();
            landing.m_StairsId = stairsId;
            landing.m_Boundary = curveLoop.Select(c => ModelShapes.WithZ(c, baseElevation)).ToList();
            landing.Category = document.Settings.Categories.get_Item(BuiltInCategory.OST_StairsLandings);
            document.AddElement(landing);
            stairs.AddLanding(landing);
            return landing;
        }

        public CurveLoop GetFootprintBoundary()
        {
            return CurveLoop.Create(m_Boundary.ToList());
        }

        internal override bool DependsOn(ElementId id)
        {
            return base.DependsOn(id) || m_StairsId == id;
        }
    }
}

namespace Autodesk.Revit.DB
{
    // 失败处理接口：本替身不产生失败，只作 Commit 的参数类型
    public interface IFailuresPreprocessor
    {
    }

    // 楼梯编辑范围：Start 新建楼梯，Commit 结束
    public class StairsEditScope : IDisposable
    {
        readonly Document m_Doc;
        ElementId m_StairsId = ElementId.InvalidElementId;

        public StairsEditScope(Document document, string transactionName)
        {
            // The transaction name is ignored in this stub, while Revit uses it to name the edit
            // scope's transaction.
            m_Doc = document;
        }

        internal bool IsActive { get; private set; }

        public ElementId Start(ElementId baseLevelId, ElementId topLevelId)
        {
            if (IsActive)
                throw new InvalidOperationException("The stairs edit scope has already been started.");
            m_StairsId = Architecture.Stairs.Create(m_Doc, baseLevelId, topLevelId).Id;
            IsActive = true;
            return m_StairsId;
        }

        public ElementId Commit(IFailuresPreprocessor failuresPreprocessor)
        {
            if (!IsActive)
                throw new InvalidOperationException("The stairs edit scope has not been started.");
            IsActive = false;
            return m_StairsId;
        }

        public void Dispose()
        {
            // Disposing only marks the scope inactive here, so stairs made by Start stay in the
            // document; Revit cancels a scope that is disposed without Commit.
            IsActive = false;
        }
    }
}
