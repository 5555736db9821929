/*
 * Wraps a family type with command data; the Family property builds a fresh Hi_RcFamily around the
 * symbol's family on every read, passing on the same command data.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace RevitElment
{
    public class Hi_RcFamilySymbol: Hi_RcCommandData
    {
        FamilySymbol    m_rvtSymbol;

        // 族类型可为空(无实例时)
        public Hi_RcFamilySymbol(ExternalCommandData cmdData, FamilySymbol symbol) : base(cmdData)
        {
            m_rvtSymbol = symbol;
        }

        // 所属族
        public Hi_RcFamily Family
        {
            // Reading this dereferences m_rvtSymbol, so it needs a non-null symbol.
            get
            {
                return new Hi_RcFamily(commandData, m_rvtSymbol.Family);
            }
        }

        public FamilySymbol Symbol
        {
            get
            {
                return m_rvtSymbol;
            }
        }
    }
}
