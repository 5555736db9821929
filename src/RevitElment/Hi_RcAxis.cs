/*
 * Wraps a Revit grid line for the modelling commands, either creating one from an Mi_Curve or
 * adopting an existing Grid. The curve constructors convert the curve through Hi_TGeo.TransCv,
 * create a line or arc grid, and stretch it vertically across the structural levels; the Grid
 * constructor skips all of that. Name and Curve read from the grid whenever one exists and
 * otherwise fall back to cached values. SetBubble edits the grid's type, so it affects every grid
 * sharing that type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using RevitTool;
using RevitGeo;

namespace RevitElment
{
    public class Hi_RcAxis: Hi_RcCommandData
    {
        Grid				m_rvtGrid;
        string				m_Name = "";
        Mi_Curve			m_Curve = new Mi_Curve();

        public Hi_RcAxis(ExternalCommandData cmdData, Mi_Curve Curve) : base(cmdData)
        {
            m_Curve = Curve;
            OnLoad();
        }

        public Hi_RcAxis(ExternalCommandData cmdData, string Name, Mi_Curve Curve) : base(cmdData)
        {
            m_Curve = Curve;
            // OnLoad must run before the name is assigned, so that the setter has a grid to rename
            // as well as the cached field.
            OnLoad();
            this.Name = Name;
        }

        public Hi_RcAxis(ExternalCommandData cmdData, Grid grid) : base(cmdData)
        {
            m_rvtGrid = grid;
        }

        /// <summary>
        /// Returns false if any step throws; the constructors ignore the result, so a failed load
        /// can leave m_rvtGrid null.
        /// </summary>
        bool OnLoad()
        {
            try
            {
                Autodesk.Revit.DB.Curve curve = Hi_TGeo.TransCv(m_Curve.Copy());//变换后会复制一份
                // A cyclic curve becomes a grid only when it is an Arc, and an open one only when
                // it is a Line; any other curve leaves the grid unset, and the extents call below
                // then throws into the catch.
                if (curve.IsCyclic)
                {
                    Arc arc = curve as Arc;
                    if (arc != null)
                    {
                        m_rvtGrid = Grid.Create(Doc, arc);
                    }
                }
                else
                {
                    Line line = curve as Line;
                    if (line != null)
                    {
                        m_rvtGrid = Grid.Create(Doc, line);
                    }
                }

                // 修改为轴网标高与实体绑定
                List<Level> levels = Hi_TLevel.FindStructLevel(Doc);
                if (levels.Count != 0)
                {
                    // The extents run from the first to the last level in the list from
                    // Hi_TLevel.FindStructLevel, so the grid spans that range; with no levels the
                    // grid keeps the extents Revit gave it.
                    m_rvtGrid.SetVerticalExtents(levels.First().Elevation, levels.Last().Elevation);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        public Mi_Curve Curve
        {
            get
            {
                if (m_rvtGrid == null)
                {
                    return null;
                }
                // Reads the live grid curve on every call and converts it back to an Mi_Curve, so
                // changes made in Revit show up here.
                return Hi_TGeo.TransCv(m_rvtGrid.Curve);
            }
        }

        public string Name
        {
            get
            {
                if(m_rvtGrid !=null)
                {
                    m_Name = m_rvtGrid.Name;
                }
                return m_Name;
            }
            set
            {
                m_Name = value;
                if (m_rvtGrid != null)
                {
                    m_rvtGrid.Name = value;
                }
            }
        }

        public Grid rvtGrid
        {
            get
            {
                return m_rvtGrid;
            }
        }

        public void SetBubble(int nEnd0, int nEnd1)
        {
            // nEnd0 and nEnd1 go to the bubble parameters of the grid's GridType rather than the
            // grid itself, so every grid of that type changes; m_rvtGrid must be set.
            ElementId eid = m_rvtGrid.GetTypeId();
            GridType gridType = Doc.GetElement(eid) as GridType;
            if (gridType != null)
            {
                Hi_TPara.SetParaValue<int>(gridType, BuiltInParameter.GRID_BUBBLE_END_0, nEnd0);
                Hi_TPara.SetParaValue<int>(gridType, BuiltInParameter.GRID_BUBBLE_END_1, nEnd1);
            }
        }
    }
}
