// Stand-in for Autodesk's Revit API (RevitAPI.dll), written from this project's calls: not Autodesk's code.
// The document: its elements by integer id, transactions, settings and categories, and the collector.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        readonly Dictionary<int, Element> m_Elements = new Dictionary<int, Element>();
        int m_NextId = 1000;
        internal readonly string m_Episode = Guid.NewGuid().ToString();

        internal Document(Autodesk.Revit.ApplicationServices.Application app, bool isFamily)
        {
            Application = app;
            IsFamilyDocument = isFamily;
            Settings = new Settings(this);
            Create = new Autodesk.Revit.Creation.Document(this);
            FamilyCreate = isFamily ? new Autodesk.Revit.Creation.FamilyItemFactory(this) : null;
        }

        internal Autodesk.Revit.ApplicationServices.Application Application { get; private set; }
        internal bool IsFamilyDocument { get; private set; }
        internal string Title { get; set; }
        public Settings Settings { get; private set; }
        public Autodesk.Revit.Creation.Document Create { get; private set; }
        public Autodesk.Revit.Creation.FamilyItemFactory FamilyCreate { get; private set; }
        public View ActiveView { get; internal set; }

        internal IEnumerable<Element> Elements
        {
            get { return m_Elements.Values; }
        }

        public Element GetElement(ElementId id)
        {
            Element e;
            // A null id gives null here, unlike Revit, which throws ArgumentNullException for a
            // null argument.
            if (id == null || !m_Elements.TryGetValue(id.IntegerValue, out e))
                return null;
            return e;
        }

        public ICollection<ElementId> Delete(ElementId elementId)
        {
            // Deleting needs no open transaction in this stub; Revit throws when a document is
            // changed outside a transaction.
            if (GetElement(elementId) == null)
                throw new ArgumentException("The element " + elementId + " does not exist in the document.");
            List<ElementId> deleted = new List<ElementId>();
            DeleteWithDependents(elementId, deleted);
            return deleted;
        }

        void DeleteWithDependents(ElementId id, List<ElementId> deleted)
        {
            if (!m_Elements.Remove(id.IntegerValue))
                return;
            deleted.Add(id);
            // 依附于该图元的图元一并删除(视图专有图元、族类型、实例、洞口等)
            foreach (Element e in m_Elements.Values.Where(x => x.DependsOn(id)).ToList())
                DeleteWithDependents(e.Id, deleted);
        }

        /// <summary>
        /// Does nothing in this stub, whereas Revit regenerates the document's elements.
        /// </summary>
        public void Regenerate()
        {
        }

        internal T AddElement<T>(T e) where T : Element
        {
            if (e.Id == null || e.Id == ElementId.InvalidElementId || m_Elements.ContainsKey(e.Id.IntegerValue))
                e.Id = new ElementId(m_NextId++);
            m_NextId = Math.Max(m_NextId, e.Id.IntegerValue + 1);
            e.Document = this;
            m_Elements[e.Id.IntegerValue] = e;
            return e;
        }
    }

    public partial class Element
    {
        // 图元是否依附于另一图元(删除时一并删除)
        internal virtual bool DependsOn(ElementId id)
        {
            return m_OwnerViewId == id || m_TypeId == id;
        }
    }

    public enum TransactionStatus
    {
        /// <summary>
        /// Revit's enum has more values, such as RolledBack and Error, which this stub lacks.
        /// </summary>
        Uninitialized,
        Started,
        Committed
    }

    public class Transaction : IDisposable
    {
        TransactionStatus m_Status = TransactionStatus.Uninitialized;

        /// <summary>
        /// The document and name are ignored, and transactions here record and undo nothing; Revit
        /// also refuses to start one while another is open on the same document.
        /// </summary>
        public Transaction(Document document, string name)
        {
        }

        public TransactionStatus Start()
        {
            if (m_Status == TransactionStatus.Started)
                throw new InvalidOperationException("The transaction has already been started.");
            m_Status = TransactionStatus.Started;
            return m_Status;
        }

        public TransactionStatus Commit()
        {
            if (m_Status != TransactionStatus.Started)
                throw new InvalidOperationException("The transaction has not been started.");
            m_Status = TransactionStatus.Committed;
            return m_Status;
        }

        /// <summary>
        /// Disposing does nothing here, while Revit rolls back a transaction that was started and
        /// not committed.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class Settings
    {
        internal Settings(Document doc)
        {
            Categories = new Categories(doc);
        }

        public Categories Categories { get; private set; }
    }

    public class Categories : IEnumerable
    {
        readonly Document m_Doc;
        readonly Dictionary<BuiltInCategory, Category> m_Items = new Dictionary<BuiltInCategory, Category>();

        internal Categories(Document doc)
        {
            m_Doc = doc;
            foreach (BuiltInCategory bic in Enum.GetValues(typeof(BuiltInCategory)))
                m_Items[bic] = new Category(doc, new ElementId(bic), BuiltInCategoryNames.Of(bic), null);
        }

        public Category get_Item(BuiltInCategory categoryId)
        {
            return m_Items[categoryId];
        }

        public Category NewSubcategory(Category parentCategory, string name)
        {
            if (!parentCategory.CanAddSubcategory)
                throw new ArgumentException("The category " + parentCategory.Name + " cannot have subcategories.");
            if (parentCategory.SubCategories.Contains(name))
                throw new ArgumentException("The subcategory " + name + " already exists.");
            Category sub = new Category(m_Doc, null, name, parentCategory);
            parentCategory.SubCategories.Add(sub);
            return sub;
        }

        public IEnumerator GetEnumerator()
        {
            return m_Items.Values.GetEnumerator();
        }
    }

    public class Category
    {
        readonly Document m_Doc;
        readonly Dictionary<GraphicsStyleType, GraphicsStyle> m_Styles = new Dictionary<GraphicsStyleType, GraphicsStyle>();
        internal int m_LineWeight = 1;

        internal Category(Document doc, ElementId id, string name, Category parent)
        {
            m_Doc = doc;
            Name = name;
            Parent = parent;
            SubCategories = new CategoryNameMap();
            LineColor = new Color(0, 0, 0);
            // 子类别以其投影线样式图元的 Id 为 Id
            Id = id ?? GetGraphicsStyle(GraphicsStyleType.Projection).Id;
        }

        public string Name { get; private set; }
        public ElementId Id { get; private set; }
        public Category Parent { get; private set; }
        public CategoryNameMap SubCategories { get; private set; }
        public Color LineColor { get; set; }

        public bool CanAddSubcategory
        {
            get { return Parent == null && BuiltInCategoryNames.IsModelOrLines(Id); }
        }

        public bool AllowsBoundParameters
        {
            get { return Parent == null && BuiltInCategoryNames.IsModelOrLines(Id); }
        }

        public void SetLineWeight(int lineWeight, GraphicsStyleType graphicsStyleType)
        {
            if (lineWeight < 1 || lineWeight > 16)
                throw new ArgumentOutOfRangeException("lineWeight", "The line weight must be between 1 and 16.");
            // One weight is kept for every graphics style type here, so projection and cut share
            // it; Revit keeps them apart.
            m_LineWeight = lineWeight;
        }

        public int? GetLineWeight(GraphicsStyleType graphicsStyleType)
        {
            return m_LineWeight;
        }

        public GraphicsStyle GetGraphicsStyle(GraphicsStyleType graphicsStyleType)
        {
            GraphicsStyle style;
            if (!m_Styles.TryGetValue(graphicsStyleType, out style))
            {
                style = m_Doc.AddElement(new GraphicsStyle(this));
                m_Styles[graphicsStyleType] = style;
            }
            return style;
        }
    }

    public class CategoryNameMap : IEnumerable
    {
        readonly ArrayList m_Items = new ArrayList();

        public bool Contains(string key)
        {
            return m_Items.Cast<Category>().Any(c => c.Name == key);
        }

        public Category get_Item(string key)
        {
            Category c = m_Items.Cast<Category>().FirstOrDefault(x => x.Name == key);
            if (c == null)
                throw new KeyNotFoundException("No subcategory named " + key + ".");
            return c;
        }

        internal void Add(Category c)
        {
            m_Items.Add(c);
        }

        public IEnumerator GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }
    }

    public class GraphicsStyle : Element
    {
        internal GraphicsStyle(Category category)
        {
            GraphicsStyleCategory = category;
        }

        public Category GraphicsStyleCategory { get; private set; }

        public override string Name
        {
            get { return GraphicsStyleCategory.Name; }
            set { }
        }
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        IEnumerable<Element> m_Items;

        public FilteredElementCollector(Document document)
        {
            // Iterating with no filter applied works here, while Revit throws until at least one
            // filter has been applied to the collector.
            m_Items = document.Elements.ToList();
        }

        // 视图中可见的图元：该视图专有的图元，以及模型图元
        public FilteredElementCollector(Document document, ElementId viewId)
        {
            // No view visibility, crop or hiding is checked here, unlike Revit's view collector,
            // which returns only the elements visible in that view.
            m_Items = document.Elements.Where(e => e.m_OwnerViewId == viewId
                || (e.m_OwnerViewId == ElementId.InvalidElementId && !(e is ElementType) && !(e is View) && e.Category != null)).ToList();
        }

        public FilteredElementCollector OfClass(Type type)
        {
            m_Items = m_Items.Where(type.IsInstanceOfType);
            return this;
        }

        public FilteredElementCollector OfCategory(BuiltInCategory category)
        {
            m_Items = m_Items.Where(e => e.Category != null && e.Category.Id.IntegerValue == (int)category);
            return this;
        }

        public FilteredElementCollector WhereElementIsElementType()
        {
            m_Items = m_Items.Where(e => e is ElementType);
            return this;
        }

        public FilteredElementCollector WhereElementIsNotElementType()
        {
            m_Items = m_Items.Where(e => !(e is ElementType));
            return this;
        }

        public FilteredElementCollector WherePasses(ElementFilter filter)
        {
            m_Items = m_Items.Where(filter.PassesElement);
            return this;
        }

        public IList<Element> ToElements()
        {
            return m_Items.ToList();
        }

        public ICollection<ElementId> ToElementIds()
        {
            return m_Items.Select(e => e.Id).ToList();
        }

        public IEnumerator<Element> GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public abstract class ElementFilter
    {
        internal abstract bool PassesElement(Element element);
    }

    public class ElementClassFilter : ElementFilter
    {
        readonly Type m_Type;

        public ElementClassFilter(Type type)
        {
            m_Type = type;
        }

        internal override bool PassesElement(Element element)
        {
            return m_Type.IsInstanceOfType(element);
        }
    }
}
