/*
 * Finds or creates Revit wall types by name and wall thickness in millimetres, and reads their
 * layer structure. The two creating constructors choose a template wall type and hand it to
 * OnLoad, which reuses a type that already has the wanted name or else duplicates the template and
 * sets its structural layer width. Thick sums the structural layers, Width reads the type's
 * overall thickness parameter, and the layer counts inspect the compound structure of basic walls
 * only.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using RevitTool;
using RevitGeo;

namespace RevitElment
{
    public class Hi_RcWallType: Hi_RcCommandData
    {
        WallType			m_rvtWallType;
        string				m_Name = "";
        int					m_Thick = 200;

        public Hi_RcWallType(ExternalCommandData cmdData,
                             Hi_RcWallType wtTemp,
                             string Name,
                             int Thick) : base(cmdData)
        {
            m_Name = Name;
            m_Thick = Thick;
            // wtTemp must wrap a wall type, since its wallType is the template passed to OnLoad.
            OnLoad(wtTemp.wallType);
        }

        public Hi_RcWallType(ExternalCommandData cmdData,
                             int Thick,
                             string Name = "NULL") : base(cmdData)
        {
            if(Name != "NULL")
            {
                m_Name = Name;
            }
            else
            {
                // Without a name, one is built from the thickness, so 200 gives "常规 - 200mm".
                m_Name = "常规 - " + Thick + "mm";
            }
            m_Thick = Thick;
            Hi_RcTravelElement rcTravel = new Hi_RcTravelElement(cmdData);
            // Prefers a wall type whose structural thickness matches its total width within 1 mm
            // and exceeds 1 mm; otherwise the first type listed by Hi_RcTravelElement is the
            // template.
            Hi_RcWallType wtTemp = rcTravel.ReturnWallType().Find(e => Math.Abs(e.Thick - e.Width) < 1 && Math.Abs(e.Thick) > 1);
            if (wtTemp == null)
            {
                wtTemp = rcTravel.ReturnWallType()[0];
            }
            
            OnLoad(wtTemp.wallType);
        }

        public Hi_RcWallType(ExternalCommandData cmdData, WallType wallType) : base(cmdData)
        {
            m_rvtWallType = wallType;
        }

        /// <summary>
        /// An existing type with the same name is returned as is, without checking or changing its
        /// thickness.
        /// </summary>
        bool OnLoad(WallType wtTemp)
        {
            // 直接利用族名称查找，找不到再复制新族类型
            FilteredElementCollector collector = new FilteredElementCollector(Doc);
            ICollection<Element> wallTypes = collector.OfClass(typeof(WallType)).ToElements();
            foreach (Element ele in wallTypes)
            {
                WallType tempType = ele as WallType;
                if (tempType != null && tempType.Name == m_Name)
                {
                    m_rvtWallType = tempType;
                    return true;
                }
            }

            // 复制并修改厚度
            try
            {
                m_rvtWallType = wtTemp.Duplicate(m_Name) as WallType;
                CompoundStructure compStructure = m_rvtWallType.GetCompoundStructure();
                // Only the first structural layer gets the new width; with no structural layer the
                // index is -1 and the call below throws into the catch, returning false.
                int index = compStructure.GetLayers().ToList().FindIndex(e => e.Function == MaterialFunctionAssignment.Structure);
                compStructure.SetLayerWidth(index, Hi_TGeo.British(m_Thick));
                // 更新墙构造
                m_rvtWallType.SetCompoundStructure(compStructure);
                return true;
            }
            catch
            {
                return false;
            }

        }

        public string Name
        {
            get
            {
                if (m_rvtWallType != null)
                {
                    m_Name = m_rvtWallType.Name;
                }
                return m_Name;
            }
            set
            {
                m_Name = value;
                if (m_rvtWallType != null)
                {
                    m_rvtWallType.Name = value;
                }
            }
        }

        public int Thick
        {
            get
            {
                // For basic walls the getter sums every structural layer, converting feet to
                // millimetres with 304.8 and rounding each layer, so a 0.65617 ft layer adds 200;
                // other kinds return the cached value.
                if (m_rvtWallType != null)
                {
                    CompoundStructure compStructure = m_rvtWallType.GetCompoundStructure();
                    if (m_rvtWallType.Kind == WallKind.Basic)
                    {
                        m_Thick = 0;
                        foreach (CompoundStructureLayer layer in compStructure.GetLayers())
                        {
                            if (layer.Function == MaterialFunctionAssignment.Structure)
                            {
                                m_Thick += (int)Math.Round((layer.Width * 304.8));
                            }
                        }
                    }
                }
                return m_Thick;
            }
            set
            {
                // Changes only the first structural layer and needs m_rvtWallType; non-basic walls
                // are left unchanged, and the cache is not touched because the getter re-reads the
                // layers.
                CompoundStructure compStructure = m_rvtWallType.GetCompoundStructure();
                if (m_rvtWallType.Kind == WallKind.Basic)
                {
                    int index = 0;
                    foreach (CompoundStructureLayer layer in compStructure.GetLayers())
                    {
                        if (layer.Function == MaterialFunctionAssignment.Structure)
                        {
                            compStructure.SetLayerWidth(index, Hi_TGeo.British(value));
                            break;
                        }
                        ++index;
                    }
                    // 更新墙构造
                    m_rvtWallType.SetCompoundStructure(compStructure);
                }
            }
        }
        
        public int Width
        {
            get
            {
                double doubleWidth = 0;
                if (m_rvtWallType != null)
                {
                    // Reads the type's thickness parameter by display name, in feet, and converts
                    // it to whole millimetres; with no wall type it returns 0.
                    doubleWidth = Hi_TPara.GetParaValue<double>(m_rvtWallType, "厚度") * 304.8;
                }
                return Convert.ToInt32(Math.Round(doubleWidth));
            }
        }
        
        public int LayNumber
        {
            get
            {
                CompoundStructure compStructure = m_rvtWallType.GetCompoundStructure();
                int iCount = 0;
                // Counts every layer of a basic wall; other wall kinds give 0.
                if (m_rvtWallType.Kind == WallKind.Basic)
                {
                    foreach (CompoundStructureLayer layer in compStructure.GetLayers())
                    {
                        ++iCount;
                    }
                }
                return iCount;
            }
        }

        public int StructureLayNumber
        {
            get
            {
                CompoundStructure compStructure = m_rvtWallType.GetCompoundStructure();
                int iCount = 0;
                // Counts structural layers only, so a value above 1 means Thick adds several
                // layers while the Thick setter changes just the first.
                if (m_rvtWallType.Kind == WallKind.Basic)
                {
                    foreach (CompoundStructureLayer layer in compStructure.GetLayers())
                    {
                        if(layer.Function == MaterialFunctionAssignment.Structure)
                        {
                            ++iCount;
                        }
                    }
                }
                return iCount;
            }
        }

        public WallType wallType
        {
            get 
            { 
                return m_rvtWallType; 
            }
        }
    }
}
