// Stand-in for Autodesk's Revit API (RevitAPI.dll and RevitAPIUI.dll), written from this project's calls: not Autodesk's code.
// The host's part a caller needs to start: the application, a new project document, and the command data Revit hands a command.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application
    {
        internal readonly List<Document> m_Documents = new List<Document>();

        public Application()
        {
            Create = new Autodesk.Revit.Creation.Application();
        }

        public Autodesk.Revit.Creation.Application Create { get; private set; }

        // 新建项目文档，内含样板中已有的内容
        public Document NewProjectDocument(UnitSystem unitSystem)
        {
            // unitSystem is ignored in this stub, unlike Revit, which builds the new project from
            // the default template for that unit system.
            Document doc = new Document(this, false);
            doc.Title = "项目" + (m_Documents.Count(d => !d.IsFamilyDocument) + 1);
            doc.SeedProject();
            m_Documents.Add(doc);
            return doc;
        }
    }
}

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        internal void SeedProject()
        {
            SeedModel();
            SeedDrawing();
        }

        partial void SeedModel();
        partial void SeedDrawing();
    }

    public class Color
    {
        public Color(byte red, byte green, byte blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        public byte Red { get; private set; }
        public byte Green { get; private set; }
        public byte Blue { get; private set; }
    }
}

namespace Autodesk.Revit.Creation
{
    public partial class Document
    {
        readonly Autodesk.Revit.DB.Document m_Doc;

        internal Document(Autodesk.Revit.DB.Document doc)
        {
            m_Doc = doc;
        }
    }
}

namespace Autodesk.Revit.UI
{
    public class UIApplication
    {
        public UIApplication(Autodesk.Revit.ApplicationServices.Application application)
        {
            Application = application;
        }

        public Autodesk.Revit.ApplicationServices.Application Application { get; private set; }

        // 活动文档：最近打开的项目文档
        public UIDocument ActiveUIDocument
        {
            get
            {
                Document doc = Application.m_Documents.LastOrDefault(d => !d.IsFamilyDocument);
                return doc == null ? null : new UIDocument(doc);
            }
        }
    }

    public class UIDocument
    {
        internal UIDocument(Document document)
        {
            Document = document;
        }

        public Document Document { get; private set; }
    }

    public class ExternalCommandData
    {
        // Revit 交给外部命令的数据；替身中由调用者以 UIApplication 构建
        public ExternalCommandData(UIApplication application)
        {
            Application = application;
        }

        public UIApplication Application { get; private set; }
    }
}
