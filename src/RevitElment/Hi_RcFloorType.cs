/*
 * Pairs a Revit FloorType with command data and returns it unchanged through floorType, so a null
 * passed in comes back as null.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace RevitElment
{
    public class Hi_RcFloorType: Hi_RcCommandData
    {
        FloorType       m_rvtFloorType;

        // 楼板类型可为空，由调用者判断
        public Hi_RcFloorType(ExternalCommandData cmdData, FloorType floorType) : base(cmdData)
        {
            m_rvtFloorType = floorType;
        }

        public FloorType floorType
        {
            get
            {
                return m_rvtFloorType;
            }
        }
    }
}
