/*
 * Wraps a Revit Stairs element, its StairsType and an element id, and exposes the stairs' levels,
 * offsets, overall counts and per-run and per-landing measures. Level and offset getters read
 * parameters by their localized names. Their setters write through BuiltInParameter ids instead.
 * Offsets come back multiplied by 304.8, which turns Revit's internal feet into millimetres.
 * Whole-stairs measures and the by-id lookups first call Stairs.IsByComponent with the stored id,
 * and return 0 or null when the stairs is not built from components. Per-index helpers take the
 * Nth run or landing id and return 0 or null when that position is absent; the landing widths
 * reuse the run-width helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Collections;
using Autodesk.Revit.DB.Architecture;

using RevitData;
using RevitTool;
using RevitGeo;

namespace RevitElment
{
    /// <summary>
    /// The component checks use m_stairsId rather than the element's own Id, so both constructors
    /// must set it.
    /// </summary>
    public class Hi_RcStair : RevitElment.Hi_RcCommandData
    {
        private Autodesk.Revit.DB.Architecture.Stairs m_rvtStairs;
        /// <summary>
        /// Resolved from the element's type id in the first constructor and taken from a
        /// Hi_RcStairType in the second.
        /// </summary>
        private Autodesk.Revit.DB.Architecture.StairsType m_rvtStairType;
        /// <summary>
        /// Id passed to every IsByComponent check; it comes from the element in the first
        /// constructor and from the caller in the second.
        /// </summary>
        private Autodesk.Revit.DB.ElementId m_stairsId;

        public Autodesk.Revit.DB.Architecture.Stairs rvtStairs
        {
            get { return m_rvtStairs; }
            set { m_rvtStairs = value; }
        }
        public Autodesk.Revit.DB.Architecture.StairsType rvtStairsType
        {
            get { return m_rvtStairType; }
            set { m_rvtStairType = value; }
        }

        /// <summary>
        /// The getter looks up the base level id by parameter name and resolves it in Doc. It
        /// returns a wrapper even when there is no stairs or the id doesn't resolve to a Level, and
        /// that wrapper then holds null. The setter does nothing without a stairs element;
        /// otherwise it dereferences value.rvtLevel, so the wrapper passed in must hold a level.
        /// </summary>
        public Hi_RcLevel BtnLevel
        {
            get
            {
                Autodesk.Revit.DB.Level level = null;
                if (m_rvtStairs != null)
                {
                    Autodesk.Revit.DB.ElementId levelid = m_rvtStairs.GetParaValue<Autodesk.Revit.DB.ElementId>("底部标高");
                    level = Doc.GetElement(levelid) as Autodesk.Revit.DB.Level;
                }
                return new Hi_RcLevel(commandData, level);
            }
            set
            {
                if (m_rvtStairs != null)
                {
                    m_rvtStairs.SetParaValue(BuiltInParameter.STAIRS_BASE_LEVEL_PARAM, value.rvtLevel.Id);
                }
            }
        }
        /// <summary>
        /// Same pattern as BtnLevel, reading the top level parameter by name and writing
        /// STAIRS_TOP_LEVEL_PARAM.
        /// </summary>
        public Hi_RcLevel TopLevel
        {
            get
            {
                Autodesk.Revit.DB.Level level = null;
                if (m_rvtStairs != null)
                {
                    Autodesk.Revit.DB.ElementId levelid = m_rvtStairs.GetParaValue<Autodesk.Revit.DB.ElementId>("顶部标高");
                    level = Doc.GetElement(levelid) as Autodesk.Revit.DB.Level;
                }
                return new Hi_RcLevel(commandData, level);
            }
            set
            {
                if (m_rvtStairs != null)
                {
                    m_rvtStairs.SetParaValue(BuiltInParameter.STAIRS_TOP_LEVEL_PARAM, value.rvtLevel.Id);
                }
            }
        }

        /// <summary>
        /// The getter scales the internal value to millimetres, e.g. 1.0 ft * 304.8 = 304.8, and
        /// returns 0 when there is no stairs. The setter passes the value through the British()
        /// extension before writing STAIRS_BASE_OFFSET.
        /// </summary>
        public double BaseOffset
        {
            get
            {
                double ret = 0;
                if (m_rvtStairs != null)
                {
                    ret = m_rvtStairs.GetParaValue<double>("底部偏移") * 304.8;
                }
                return ret;
            }
            set
            {
                if (m_rvtStairs != null)
                {
                    double dv = value.British();
                    m_rvtStairs.SetParaValue(BuiltInParameter.STAIRS_BASE_OFFSET, dv);
                }
            }
        }
        /// <summary>
        /// Same pattern as BaseOffset for the top offset parameter and STAIRS_TOP_OFFSET.
        /// </summary>
        public double TopOffset
        {
            get
            {
                double ret = 0;
                if (m_rvtStairs != null)
                {
                    ret = m_rvtStairs.GetParaValue<double>("顶部偏移") * 304.8;
                }
                return ret;
            }
            set
            {
                if (m_rvtStairs != null)
                {
                    double dv = value.British();
                    m_rvtStairs.SetParaValue(BuiltInParameter.STAIRS_TOP_OFFSET, dv);
                }
            }
        }

        /// <summary>
        /// stairs must be non-null because it is dereferenced at once. Its type is looked up by
        /// type id in the active UI document.
        /// </summary>
        public Hi_RcStair(Autodesk.Revit.UI.ExternalCommandData cmdData, Autodesk.Revit.DB.Architecture.Stairs stairs) : base(cmdData)
        {
            m_rvtStairs = stairs;
            Document doc = cmdData.Application.ActiveUIDocument.Document;
            m_rvtStairType = doc.GetElement(stairs.GetTypeId()) as Autodesk.Revit.DB.Architecture.StairsType;
            m_stairsId = m_rvtStairs.Id;
        }
        /// <summary>
        /// Takes the type from the wrapper instead of looking it up, and stores stairsId as given.
        /// For the component checks to describe the same element, stairsId should be the Id of
        /// stairs.
        /// </summary>
        public Hi_RcStair(Autodesk.Revit.UI.ExternalCommandData cmdData,
            Autodesk.Revit.DB.Architecture.Stairs stairs, Hi_RcStairType stairType, ElementId stairsId) : base(cmdData)
        {
            rvtStairs = stairs;
            rvtStairsType = stairType.stairsType;
            m_stairsId = stairsId;
        }

        /// <summary>
        /// Like the other whole-stairs measures below, returns 0 without touching the element when
        /// IsByComponent is false. Values are in Revit internal units and are not scaled by 304.8,
        /// unlike the offsets.
        /// </summary>
        public double actualRiserHeight
        {
            get
            {
                if (Autodesk.Revit.DB.Architecture.Stairs.IsByComponent(Doc, m_stairsId) == true)
                    return m_rvtStairs.ActualRiserHeight;
                return 0;
            }
        }

        public int actualRisersNumber
        {
            get
            {
                if (Autodesk.Revit.DB.Architecture.Stairs.IsByComponent(Doc, m_stairsId) == true)
                    return m_rvtStairs.ActualRisersNumber;
                return 0;
            }
        }

        /// <summary>
        /// Both accessors depend on IsByComponent; on other stairs the setter drops the value
        /// without any signal.
        /// </summary>
        public double actualTreadDepth
        {
            get
            {
                if (Autodesk.Revit.DB.Architecture.Stairs.IsByComponent(Doc, m_stairsId) == true)
                    return m_rvtStairs.ActualTreadDepth;
                return 0;
            }
            set
            {
                if (Autodesk.Revit.DB.Architecture.Stairs.IsByComponent(Doc, m_stairsId) == true)
                    m_rvtStairs.ActualTreadDepth = value;
            }
        }

        public int actualTreadsNumber
        {
            get
            {
                if (Autodesk.Revit.DB.Architecture.Stairs.IsByComponent(Doc, m_stairsId) == true)
                    return m_rvtStairs.ActualTreadsNumber;
                return 0;
            }
        }

        public double BaseElevation
        {
            get
            {
                if (Autodesk.Revit.DB.Architecture.Stairs.IsByComponent(Doc, m_stairsId) == true)
                    return m_rvtStairs.BaseElevation;
                return 0;
            }
        }

        /// <summary>
        /// The setter is ignored on stairs that are not by component, just as the getter reports 0.
        /// </summary>
        public int desiredRisersNumber
        {
            get
            {
                if (Autodesk.Revit.DB.Architecture.Stairs.IsByComponent(Doc, m_stairsId) == true)
                    return m_rvtStairs.DesiredRisersNumber;
                return 0;
            }
            set
            {
                if (Autodesk.Revit.DB.Architecture.Stairs.IsByComponent(Doc, m_stairsId) == true)
                    m_rvtStairs.DesiredRisersNumber = value;
            }
        }

        /// <summary>
        /// Height is read and written in internal units; a write is skipped unless the stairs is by
        /// component.
        /// </summary>
        public double height
        {
            get
            {
                if (Autodesk.Revit.DB.Architecture.Stairs.IsByComponent(Doc, m_stairsId) == true)
                    return m_rvtStairs.Height;
                return 0;
            }
            set
            {
                if (Autodesk.Revit.DB.Architecture.Stairs.IsByComponent(Doc, m_stairsId) == true)
                    m_rvtStairs.Height = value;
            }
        }

        public int numberOfStories
        {
            get
            {
                if (Autodesk.Revit.DB.Architecture.Stairs.IsByComponent(Doc, m_stairsId) == true)
                    return m_rvtStairs.NumberOfStories;
                return 0;
            }
        }

        public double topElevation
        {
            get
            {
                if (Autodesk.Revit.DB.Architecture.Stairs.IsByComponent(Doc, m_stairsId) == true)
                    return m_rvtStairs.TopElevation;
                return 0;
            }
        }
        /// <summary>
        /// Returns null in two cases: when the stairs is not by component, and when the id doesn't
        /// resolve to a StairsRun in the stairs' own document.
        /// </summary>
        public Autodesk.Revit.DB.Architecture.StairsRun getRunById(Autodesk.Revit.DB.ElementId runId)
        {
            if (Autodesk.Revit.DB.Architecture.Stairs.IsByComponent(Doc, m_stairsId) == true)
            {
                Autodesk.Revit.DB.Architecture.StairsRun run = m_rvtStairs.Document.GetElement(runId) as Autodesk.Revit.DB.Architecture.StairsRun;
                if (run != null)
                    return run;
            }
            return null;
        }

        /// <summary>
        /// Same as getRunById, but casts to StairsLanding, so a run id or an unknown id yields
        /// null.
        /// </summary>
        public Autodesk.Revit.DB.Architecture.StairsLanding getLandingById(Autodesk.Revit.DB.ElementId landingId)
        {
            if (Autodesk.Revit.DB.Architecture.Stairs.IsByComponent(Doc, m_stairsId) == true)
            {
                Autodesk.Revit.DB.Architecture.StairsLanding landing = m_rvtStairs.Document.GetElement(landingId) as Autodesk.Revit.DB.Architecture.StairsLanding;
                if (landing != null)
                    return landing;
            }
            return null;
        }

        /// <summary>
        /// Classifies by run count only: 1 gives SingleStair, 2 gives DoubleStair, and any other
        /// count, including 0 or 3, gives Unknown. The landing count plays no part in the result.
        /// Unlike the instance members, this runs no IsByComponent check.
        /// </summary>
        public static NORRATROStairsType GetStairType(Autodesk.Revit.DB.Architecture.Stairs stair)
        {
            List<Autodesk.Revit.DB.Architecture.StairsRun> m_runList = new List<Autodesk.Revit.DB.Architecture.StairsRun>();
            List<Autodesk.Revit.DB.Architecture.StairsLanding> m_landingList = new List<Autodesk.Revit.DB.Architecture.StairsLanding>();

            int runNumber = stair.GetStairsRuns().Count;
            int landingNumber = stair.GetStairsLandings().Count;

            foreach (Autodesk.Revit.DB.ElementId id in stair.GetStairsRuns())
            {
                Autodesk.Revit.DB.Architecture.StairsRun run = stair.Document.GetElement(id) as Autodesk.Revit.DB.Architecture.StairsRun;
                if (run != null)
                    m_runList.Add(run);
            }

            foreach (Autodesk.Revit.DB.ElementId id in stair.GetStairsLandings())
            {
                Autodesk.Revit.DB.Architecture.StairsLanding landing = stair.Document.GetElement(id) as Autodesk.Revit.DB.Architecture.StairsLanding;
                if (landing != null)
                    m_landingList.Add(landing);
            }

            switch (runNumber)
            {
                case 1:
                    return NORRATROStairsType.SingleStair;
                case 2:
                    return NORRATROStairsType.DoubleStair;
                default:
                    return NORRATROStairsType.Unknown;
            }
        }

        /// <summary>
        /// Counts runs directly, without the IsByComponent check that the whole-stairs properties
        /// use.
        /// </summary>
        public int GetStairRunNumber()
        {
            return m_rvtStairs.GetStairsRuns().Count;
        }

        /// <summary>
        /// Takes index 0 in the order GetStairsRuns enumerates. ElementAtOrDefault yields null past
        /// the end, so a stairs with no runs gives 0. The landing-width methods call this helper.
        /// </summary>
        public double GetFirstStairRunWidth()
        {
            ICollection<ElementId> runIds = m_rvtStairs.GetStairsRuns();
            ElementId runId = runIds.ElementAtOrDefault(0);
            if (runId != null)
            {
                Autodesk.Revit.DB.Architecture.StairsRun stairRun = m_rvtStairs.Document.GetElement(runId) as Autodesk.Revit.DB.Architecture.StairsRun;
                if (stairRun != null)
                    return stairRun.ActualRunWidth;
            }
            return 0;
        }

        /// <summary>
        /// Same lookup at index 1; a single-run stairs gives 0.
        /// </summary>
        public double GetSecondStairRunWidth()
        {
            ICollection<ElementId> runIds = m_rvtStairs.GetStairsRuns();
            ElementId runId = runIds.ElementAtOrDefault(1);
            if (runId != null)
            {
                Autodesk.Revit.DB.Architecture.StairsRun stairRun = m_rvtStairs.Document.GetElement(runId) as Autodesk.Revit.DB.Architecture.StairsRun;
                if (stairRun != null)
                    return stairRun.ActualRunWidth;
            }
            return 0;
        }

        /// <summary>
        /// Same lookup at index 2; returns 0 when fewer than three runs exist.
        /// </summary>
        public double GetThirdStairRunWidth()
        {
            ICollection<ElementId> runIds = m_rvtStairs.GetStairsRuns();
            ElementId runId = runIds.ElementAtOrDefault(2);
            if (runId != null)
            {
                Autodesk.Revit.DB.Architecture.StairsRun stairRun = m_rvtStairs.Document.GetElement(runId) as Autodesk.Revit.DB.Architecture.StairsRun;
                if (stairRun != null)
                    return stairRun.ActualRunWidth;
            }
            return 0;
        }

        /// <summary>
        /// Same lookup at index 3; returns 0 when fewer than four runs exist.
        /// </summary>
        public double GetFourthStairRunWidth()
        {
            ICollection<ElementId> runIds = m_rvtStairs.GetStairsRuns();
            ElementId runId = runIds.ElementAtOrDefault(3);
            if (runId != null)
            {
                Autodesk.Revit.DB.Architecture.StairsRun stairRun = m_rvtStairs.Document.GetElement(runId) as Autodesk.Revit.DB.Architecture.StairsRun;
                if (stairRun != null)
                    return stairRun.ActualRunWidth;
            }
            return 0;
        }

        /// <summary>
        /// Uses the same index-0 lookup as the width helpers but reads ActualTreadsNumber; returns
        /// 0 when the run is absent.
        /// </summary>
        public int GetFirstStairRunTreadsNumber()
        {
            ICollection<ElementId> runIds = m_rvtStairs.GetStairsRuns();
            ElementId runId = runIds.ElementAtOrDefault(0);
            if (runId != null)
            {
                Autodesk.Revit.DB.Architecture.StairsRun stairRun = m_rvtStairs.Document.GetElement(runId) as Autodesk.Revit.DB.Architecture.StairsRun;
                if (stairRun != null)
                    return stairRun.ActualTreadsNumber;
            }
            return 0;
        }

        /// <summary>
        /// Index 1 variant of the tread count.
        /// </summary>
        public int GetSecondStairRunTreadsNumber()
        {
            ICollection<ElementId> runIds = m_rvtStairs.GetStairsRuns();
            ElementId runId = runIds.ElementAtOrDefault(1);
            if (runId != null)
            {
                Autodesk.Revit.DB.Architecture.StairsRun stairRun = m_rvtStairs.Document.GetElement(runId) as Autodesk.Revit.DB.Architecture.StairsRun;
                if (stairRun != null)
                    return stairRun.ActualTreadsNumber;
            }
            return 0;
        }

        /// <summary>
        /// Index 2 variant of the tread count.
        /// </summary>
        public int GetThirdStairRunTreadsNumber()
        {
            ICollection<ElementId> runIds = m_rvtStairs.GetStairsRuns();
            ElementId runId = runIds.ElementAtOrDefault(2);
            if (runId != null)
            {
                Autodesk.Revit.DB.Architecture.StairsRun stairRun = m_rvtStairs.Document.GetElement(runId) as Autodesk.Revit.DB.Architecture.StairsRun;
                if (stairRun != null)
                    return stairRun.ActualTreadsNumber;
            }
            return 0;
        }

        /// <summary>
        /// Index 3 variant of the tread count.
        /// </summary>
        public int GetFourthStairRunTreadsNumber()
        {
            ICollection<ElementId> runIds = m_rvtStairs.GetStairsRuns();
            ElementId runId = runIds.ElementAtOrDefault(3);
            if (runId != null)
            {
                Autodesk.Revit.DB.Architecture.StairsRun stairRun = m_rvtStairs.Document.GetElement(runId) as Autodesk.Revit.DB.Architecture.StairsRun;
                if (stairRun != null)
                    return stairRun.ActualTreadsNumber;
            }
            return 0;
        }

        /// <summary>
        /// Returns the run's Height in internal units, or 0 when index 0 is absent or isn't a
        /// StairsRun.
        /// </summary>
        public double GetFirstStairRunHeight()
        {
            ICollection<ElementId> runIds = m_rvtStairs.GetStairsRuns();
            ElementId runId = runIds.ElementAtOrDefault(0);
            if (runId != null)
            {
                Autodesk.Revit.DB.Architecture.StairsRun stairRun = m_rvtStairs.Document.GetElement(runId) as Autodesk.Revit.DB.Architecture.StairsRun;
                if (stairRun != null)
                    return stairRun.Height;
            }
            return 0;
        }

        /// <summary>
        /// Index 1 variant of the run height.
        /// </summary>
        public double GetSecondStairRunHeight()
        {
            ICollection<ElementId> runIds = m_rvtStairs.GetStairsRuns();
            ElementId runId = runIds.ElementAtOrDefault(1);
            if (runId != null)
            {
                Autodesk.Revit.DB.Architecture.StairsRun stairRun = m_rvtStairs.Document.GetElement(runId) as Autodesk.Revit.DB.Architecture.StairsRun;
                if (stairRun != null)
                    return stairRun.Height;
            }
            return 0;
        }

        /// <summary>
        /// Index 2 variant of the run height.
        /// </summary>
        public double GetThirdStairRunHeight()
        {
            ICollection<ElementId> runIds = m_rvtStairs.GetStairsRuns();
            ElementId runId = runIds.ElementAtOrDefault(2);
            if (runId != null)
            {
                Autodesk.Revit.DB.Architecture.StairsRun stairRun = m_rvtStairs.Document.GetElement(runId) as Autodesk.Revit.DB.Architecture.StairsRun;
                if (stairRun != null)
                    return stairRun.Height;
            }
            return 0;
        }

        /// <summary>
        /// Index 3 variant of the run height.
        /// </summary>
        public double GetFourthStairRunHeight()
        {
            ICollection<ElementId> runIds = m_rvtStairs.GetStairsRuns();
            ElementId runId = runIds.ElementAtOrDefault(3);
            if (runId != null)
            {
                Autodesk.Revit.DB.Architecture.StairsRun stairRun = m_rvtStairs.Document.GetElement(runId) as Autodesk.Revit.DB.Architecture.StairsRun;
                if (stairRun != null)
                    return stairRun.Height;
            }
            return 0;
        }

        /// <summary>
        /// Returns the path curve loop of run 0, or null instead of 0 when the run is missing.
        /// </summary>
        public Autodesk.Revit.DB.CurveLoop GetFirstRunPath()
        {
            ICollection<ElementId> runIds = m_rvtStairs.GetStairsRuns();
            ElementId runId = runIds.ElementAtOrDefault(0);
            if (runId != null)
            {
                Autodesk.Revit.DB.Architecture.StairsRun stairRun = m_rvtStairs.Document.GetElement(runId) as Autodesk.Revit.DB.Architecture.StairsRun;
                if (stairRun != null)
                    return stairRun.GetStairsPath();
            }
            return null;
        }

        /// <summary>
        /// Index 1 variant; a single-run stairs gives null.
        /// </summary>
        public Autodesk.Revit.DB.CurveLoop GetSecondRunPath()
        {
            ICollection<ElementId> runIds = m_rvtStairs.GetStairsRuns();
            ElementId runId = runIds.ElementAtOrDefault(1);
            if (runId != null)
            {
                Autodesk.Revit.DB.Architecture.StairsRun stairRun = m_rvtStairs.Document.GetElement(runId) as Autodesk.Revit.DB.Architecture.StairsRun;
                if (stairRun != null)
                    return stairRun.GetStairsPath();
            }
            return null;
        }

        /// <summary>
        /// Counts landings directly, with no component check.
        /// </summary>
        public int GetStairLandingNumber()
        {
            return m_rvtStairs.GetStairsLandings().Count;
        }

        /// <summary>
        /// Measures landing 0 against runs 0 and 1, since the landing is compared with the combined
        /// width of the runs at indices 0 and 1. The result is 0 when the landing is missing or its
        /// footprint isn't rectangular.
        /// </summary>
        public double GetFirstLandingWidth()
        {
            ICollection<ElementId> landingIds = m_rvtStairs.GetStairsLandings();
            ElementId landingId = landingIds.ElementAtOrDefault(0);
            if (landingId != null)
            {
                Autodesk.Revit.DB.Architecture.StairsLanding stairLanding = m_rvtStairs.Document.GetElement(landingId) as Autodesk.Revit.DB.Architecture.StairsLanding;
                if (stairLanding != null)
                {
                    Autodesk.Revit.DB.CurveLoop footprint = stairLanding.GetFootprintBoundary();
                    Autodesk.Revit.DB.Plane pl = footprint.GetPlane();

                    // Only rectangular footprints are measured; any other shape falls through to
                    // return 0.
                    if (footprint.IsRectangular(pl))
                    {
                        double height = footprint.GetRectangularHeight(pl);
                        double width = footprint.GetRectangularWidth(pl);

                        // Returns whichever side differs more from the sum of the two run widths.
                        // For example, with height 10, width 4 and runs 4.5 + 4.5 = 9: |10-9| = 1
                        // and |4-9| = 5. Since 1 > 5 is false, the result is the width, 4. When
                        // the differences are equal, the width is returned.
                        if (Math.Abs(height - GetFirstStairRunWidth() - GetSecondStairRunWidth()) > Math.Abs(width - GetFirstStairRunWidth() - GetSecondStairRunWidth()))
                            return height;
                        else
                            return width;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Same rectangular test and comparison as the first landing, but against the runs at
        /// indices 1 and 2.
        /// </summary>
        public double GetSecondLandingWidth()
        {
            ICollection<ElementId> landingIds = m_rvtStairs.GetStairsLandings();
            ElementId landingId = landingIds.ElementAtOrDefault(1);
            if (landingId != null)
            {
                Autodesk.Revit.DB.Architecture.StairsLanding stairLanding = m_rvtStairs.Document.GetElement(landingId) as Autodesk.Revit.DB.Architecture.StairsLanding;
                if (stairLanding != null)
                {
                    Autodesk.Revit.DB.CurveLoop footprint = stairLanding.GetFootprintBoundary();
                    Autodesk.Revit.DB.Plane pl = footprint.GetPlane();

                    if (footprint.IsRectangular(pl))
                    {
                        double height = footprint.GetRectangularHeight(pl);
                        double width = footprint.GetRectangularWidth(pl);

                        if (Math.Abs(height - GetSecondStairRunWidth() - GetThirdStairRunWidth()) > Math.Abs(width - GetSecondStairRunWidth() - GetThirdStairRunWidth()))
                            return height;
                        else
                            return width;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Same comparison, this time against the runs at indices 2 and 3; a missing fourth run
        /// counts as width 0.
        /// </summary>
        public double GetThirdLandingWidth()
        {
            ICollection<ElementId> landingIds = m_rvtStairs.GetStairsLandings();
            ElementId landingId = landingIds.ElementAtOrDefault(2);
            if (landingId != null)
            {
                Autodesk.Revit.DB.Architecture.StairsLanding stairLanding = m_rvtStairs.Document.GetElement(landingId) as Autodesk.Revit.DB.Architecture.StairsLanding;
                if (stairLanding != null)
                {
                    Autodesk.Revit.DB.CurveLoop footprint = stairLanding.GetFootprintBoundary();
                    Autodesk.Revit.DB.Plane pl = footprint.GetPlane();

                    if (footprint.IsRectangular(pl))
                    {
                        double height = footprint.GetRectangularHeight(pl);
                        double width = footprint.GetRectangularWidth(pl);

                        if (Math.Abs(height - GetThirdStairRunWidth() - GetFourthStairRunWidth()) > Math.Abs(width - GetThirdStairRunWidth() - GetFourthStairRunWidth()))
                            return height;
                        else
                            return width;
                    }
                }
            }
            return 0;
        }
    }
}
