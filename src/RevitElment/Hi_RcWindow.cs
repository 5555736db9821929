/*
 * Wraps a Revit window FamilyInstance and exposes its level, sill and head heights, type, host
 * wall and location point through the project's wrapper types. Getters read parameters by
 * localized name and scale lengths by 304.8 from feet to millimetres. Setters pass values through
 * British() and write by BuiltInParameter id. Host and Point dereference the instance without a
 * null check, so they need a non-null window.
 */
using System.Linq.Expressions;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;


using RevitData;
using RevitTool;
using RevitGeo;

namespace RevitElment
{
    public class Hi_RcWindow : Hi_RcCommandData
    {
        private Autodesk.Revit.DB.FamilyInstance m_rvtWindow;

        public Hi_RcWindow(Autodesk.Revit.UI.ExternalCommandData cmdData, Autodesk.Revit.DB.FamilyInstance window)
            : base(cmdData)
        {
            m_rvtWindow = window;
        }

        public Autodesk.Revit.DB.FamilyInstance Instance
        {
            get { return m_rvtWindow; }
        }


        /// <summary>
        /// The getter resolves the level id read by parameter name and wraps the result, which may
        /// be null. The setter writes FAMILY_LEVEL_PARAM and needs value.rvtLevel to be non-null.
        /// </summary>
        public RevitElment.Hi_RcLevel Level
        {
            get
            {
                Autodesk.Revit.DB.Level level = null;
                if (m_rvtWindow != null)
                {
                    Autodesk.Revit.DB.ElementId levelid = m_rvtWindow.GetParaValue<Autodesk.Revit.DB.ElementId>("标高");
                    level = Doc.GetElement(levelid) as Autodesk.Revit.DB.Level;
                }
                return new Hi_RcLevel(commandData, level);
            }
            set
            {
                if (m_rvtWindow != null)
                {
                    m_rvtWindow.SetParaValue(BuiltInParameter.FAMILY_LEVEL_PARAM, value.rvtLevel.Id);
                }
            }
        }

        /// <summary>
        /// The sill height comes back in millimetres (feet * 304.8), and 0 when there is no window.
        /// The setter passes the value through British() and writes INSTANCE_SILL_HEIGHT_PARAM.
        /// </summary>
        public double BtnOffset
        {
            get
            {
                double ret = 0;
                if (m_rvtWindow != null)
                {
                    ret = m_rvtWindow.GetParaValue<double>("底高度");
                    ret *= 304.8;
                }
                return ret;
            }
            set
            {
                if (m_rvtWindow != null)
                {
                    double dv = value.British();
                    m_rvtWindow.SetParaValue(BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM, dv);
                }
            }
        }
        /// <summary>
        /// Same scheme as BtnOffset, for the head height and INSTANCE_HEAD_HEIGHT_PARAM.
        /// </summary>
        public double TopOffset
        {
            get
            {
                double ret = 0;
                if (m_rvtWindow != null)
                {
                    ret = m_rvtWindow.GetParaValue<double>("顶高度");
                    ret *= 304.8;
                }
                return ret;
            }
            set
            {
                if (m_rvtWindow != null)
                {
                    double dv = value.British();
                    m_rvtWindow.SetParaValue(BuiltInParameter.INSTANCE_HEAD_HEIGHT_PARAM, dv);
                }
            }
        }

        /// <summary>
        /// The getter wraps a null symbol when there is no window. The setter assigns value.Symbol
        /// directly, which changes the instance's type.
        /// </summary>
        public RevitElment.Hi_RcFamilySymbol Symbol
        {
            get
            {
                FamilySymbol symbol = null;
                if (m_rvtWindow != null)
                {
                    symbol = m_rvtWindow.Symbol;
                }
                return new Hi_RcFamilySymbol(commandData, symbol);
            }
            set
            {
                if (m_rvtWindow != null)
                {
                    m_rvtWindow.Symbol = value.Symbol;
                }
            }
        }

        /// <summary>
        /// Returns null both when the window has no host and when the host is not a Wall.
        /// </summary>
        public RevitElment.Hi_RcWall Host
        {
            get
            {
                Autodesk.Revit.DB.Element host = m_rvtWindow.Host;
                if (host == null)
                {
                    return null;
                }
                Autodesk.Revit.DB.Wall wall = host as Autodesk.Revit.DB.Wall;
                if (wall == null)
                {
                    return null;
                }
                return new Hi_RcWall(commandData, wall);
            }
        }

        /// <summary>
        /// Returns null when the location is not a LocationPoint or has no point. The getter
        /// converts with TransPt.
        /// </summary>
        public Mi_XYZ Point
        {
            get
            {
                Autodesk.Revit.DB.LocationPoint location = m_rvtWindow.Location as Autodesk.Revit.DB.LocationPoint;
                if (location == null)
                {
                    return null;
                }
                Autodesk.Revit.DB.XYZ pt = location.Point;
                if (pt == null)
                {
                    return null;
                }
                return pt.TransPt();
            }
            set
            {
                Autodesk.Revit.DB.LocationPoint location = m_rvtWindow.Location as Autodesk.Revit.DB.LocationPoint;
                if (location == null)
                {
                    return;
                }
                // Setting a window that isn't point-located returns silently. Otherwise the
                // incoming point is passed through Copy() and TransPt before it is assigned.
                location.Point = value.Copy().TransPt();
            }
        }
    }
}
