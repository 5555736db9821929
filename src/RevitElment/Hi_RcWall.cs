/*
 * Wraps a Revit Wall with command data; Type creates a new Hi_RcWallType from the wall's WallType
 * on each read, sharing the same command data.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace RevitElment
{
    public class Hi_RcWall: Hi_RcCommandData
    {
        Wall            m_rvtWall;

        public Hi_RcWall(ExternalCommandData cmdData, Wall wall) : base(cmdData)
        {
            m_rvtWall = wall;
        }

        // 墙类型
        public Hi_RcWallType Type
        {
            get
            {
                // Makes a new wrapper per call, so two reads give different objects for the same
                // wall type.
                return new Hi_RcWallType(commandData, m_rvtWall.WallType);
            }
        }

        public Wall wall
        {
            get
            {
                return m_rvtWall;
            }
        }
    }
}
