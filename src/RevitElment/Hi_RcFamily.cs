/*
 * Holds a Revit Family alongside the command data passed to the Hi_RcCommandData base, and exposes
 * the family through a read-only property.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace RevitElment
{
    public class Hi_RcFamily: Hi_RcCommandData
    {
        Family          m_rvtFamily;

        public Hi_RcFamily(ExternalCommandData cmdData, Family family) : base(cmdData)
        {
            m_rvtFamily = family;
        }

        public Family family
        {
            get
            {
                return m_rvtFamily;
            }
        }
    }
}
