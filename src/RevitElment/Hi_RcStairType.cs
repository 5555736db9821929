/*
 * Wraps an existing Revit StairsType so its name can be read and changed, with a cached name used
 * when no type is held.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Architecture;
using RevitTool;
using RevitGeo;

namespace RevitElment
{
    public class Hi_RcStairType: Hi_RcCommandData
    {
        StairsType      m_rvtStairsType;
        string          m_Name = "";

        public Hi_RcStairType(ExternalCommandData cmdData, StairsType stairsType) : base(cmdData)
        {
            m_rvtStairsType = stairsType;
        }

        /// <summary>
        /// The getter refreshes the cache from the type, and the setter renames the type only if
        /// one is held.
        /// </summary>
        public string Name
        {
            get
            {
                if (m_rvtStairsType != null)
                {
                    m_Name = m_rvtStairsType.Name;
                }
                return m_Name;
            }
            set
            {
                m_Name = value;
                if (m_rvtStairsType != null)
                {
                    m_rvtStairsType.Name = value;
                }
            }
        }
        public StairsType stairsType
        {
            get 
            { 
                return m_rvtStairsType; 
            }
        }
    }
}
