/*
 * Wraps the ExternalCommandData handed to a Revit external command and captures, once at
 * construction, the active UI document, its Document, the UIApplication and the Application,
 * exposing each through a read-only property.
 */
using RevitTool;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace RevitElment
{
    public class Hi_RcCommandData
    {
        #region 采集RevitApi数据

        /// <summary>
        /// Revit数据
        /// </summary>
        private  Hi_RcCommandData() { }
        /// <summary>
        /// All references are read from the active UI document at construction and never
        /// reassigned, so they reflect whichever document was active when the command started.
        /// </summary>
        public Hi_RcCommandData(ExternalCommandData cmdData)
        {
            m_commandData = cmdData;
            m_uiDoc = m_commandData.Application.ActiveUIDocument;
            m_Doc = m_commandData.Application.ActiveUIDocument.Document;
            m_uiApc = m_commandData.Application;
            m_Apc = m_commandData.Application.Application;
        }
        #endregion

        #region Revit Api 属性
        private ExternalCommandData m_commandData;
        public ExternalCommandData commandData
        {
            get { return m_commandData; }
        }

        private UIDocument m_uiDoc;
        public UIDocument uiDoc
        {
            get { return m_uiDoc; }
        }

        private Document m_Doc;
        public Document Doc
        {
            get { return m_Doc; }
        }

        private UIApplication m_uiApc;
        public UIApplication uiApc
        {
            get { return m_uiApc; }
        }

        private Autodesk.Revit.ApplicationServices.Application m_Apc;
        public Autodesk.Revit.ApplicationServices.Application Apc
        {
            get { return m_Apc; }
        }
        #endregion
    }
}
