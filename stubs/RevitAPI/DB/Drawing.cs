// Stand-in for Autodesk's Revit API (RevitAPI.dll), written from this project's calls: not Autodesk's code.
// 2-D drawing in a view: sketch planes, detail curves, filled regions, dimensions, text notes, view-specific instances.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class SketchPlane : Element
    {
        internal Plane m_Plane;

        internal SketchPlane(Plane plane)
        {
            m_Plane = plane;
        }

        public static SketchPlane Create(Document document, Plane plane)
        {
            if (document == null)
                throw new ArgumentNullException("document");
            if (plane == null)
                throw new ArgumentNullException("plane");
            return document.AddElement(new SketchPlane(plane));
        }
    }

    public class DetailCurve : Element
    {
        GraphicsStyle m_LineStyle;

        internal DetailCurve(Curve curve, GraphicsStyle lineStyle)
        {
            // 图元持有曲线的副本，曲线的端点引用指向本图元
            curve.Owner = this;
            GeometryCurve = curve;
            m_LineStyle = lineStyle;
        }

        public Curve GeometryCurve { get; private set; }

        // 线样式：线类别或其子类别的投影样式
        public Element LineStyle
        {
            get { return m_LineStyle; }
            set
            {
                GraphicsStyle style = value as GraphicsStyle;
                Category c = style == null ? null : style.GraphicsStyleCategory;
                Category root = c == null ? null : (c.Parent ?? c);
                if (root == null || root.Id.IntegerValue != (int)BuiltInCategory.OST_Lines)
                    throw new ArgumentException("The element is not a line style.", "value");
                m_LineStyle = style;
            }
        }
    }

    public class DetailCurveArray : IEnumerable
    {
        readonly List<DetailCurve> m_Items = new List<DetailCurve>();

        public void Append(DetailCurve detailCurve)
        {
            m_Items.Add(detailCurve);
        }

        public IEnumerator GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }
    }

    public class FilledRegionType : ElementType
    {
        internal FilledRegionType()
        {
        }

        public Color ForegroundPatternColor { get; set; }
    }

    public class FilledRegion : Element
    {
        internal FilledRegion()
        {
        }

        /// <summary>
        /// The boundary loops are only checked for closure and are not kept on the region, whereas
        /// a Revit filled region keeps its boundaries and returns them from GetBoundaries.
        /// </summary>
        public static FilledRegion Create(Document document, ElementId typeId, ElementId viewId, IList<CurveLoop> boundaries)
        {
            if (document == null)
                throw new ArgumentNullException("document");
            if (!(document.GetElement(typeId) is FilledRegionType))
                throw new ArgumentException("The id is not a filled region type.", "typeId");
            View view = DetailRules.DrawingView(document, viewId);
            if (boundaries == null || boundaries.Count == 0)
                throw new ArgumentException("The boundaries are empty.", "boundaries");
            foreach (CurveLoop loop in boundaries)
            {
                if (!DetailRules.IsClosed(loop))
                    throw new ArgumentException("A boundary loop is not closed.", "boundaries");
            }
            FilledRegion region = new FilledRegion();
            region.m_TypeId = typeId;
            region.m_OwnerViewId = view.Id;
            region.Category = document.Settings.Categories.get_Item(BuiltInCategory.OST_DetailComponents);
            return document.AddElement(region);
        }
    }

    public class ReferenceArray : IEnumerable
    {
        readonly List<Reference> m_Items = new List<Reference>();

        internal int Size
        {
            get { return m_Items.Count; }
        }

        public void Append(Reference reference)
        {
            m_Items.Add(reference);
        }

        public IEnumerator GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }
    }

    public class DimensionType : ElementType
    {
        internal DimensionType()
        {
        }
    }

    public class Dimension : Element
    {
        string m_ValueOverride = "";

        internal Dimension()
        {
        }

        public bool IsLocked { get; set; }

        public string ValueOverride
        {
            get { return m_ValueOverride; }
            set { m_ValueOverride = value ?? ""; }
        }
    }

    public class TextNoteType : ElementType
    {
        internal TextNoteType()
        {
        }
    }

    public enum HorizontalTextAlignment
    {
        Left,
        Center,
        Right
    }

    public enum VerticalTextAlignment
    {
        Top,
        Middle,
        Bottom
    }

    public class TextNoteOptions
    {
        public TextNoteOptions(ElementId typeId)
        {
            TypeId = typeId;
        }

        internal ElementId TypeId { get; private set; }
        public HorizontalTextAlignment HorizontalAlignment { get; set; }
        public VerticalTextAlignment VerticalAlignment { get; set; }
        public double Rotation { get; set; }
    }

    public class TextNote : Element
    {
        string m_Text;

        internal TextNote()
        {
        }

        public string Text
        {
            get { return m_Text; }
            // In this stub the setter is internal, so callers cannot change the text after
            // creation, whereas Revit lets a note's Text be set.
            internal set
            {
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentException("The text is empty.", "value");
                m_Text = value;
            }
        }

        public XYZ Coord { get; internal set; }

        public static TextNote Create(Document document, ElementId viewId, XYZ position, string text, TextNoteOptions options)
        {
            if (document == null)
                throw new ArgumentNullException("document");
            if (position == null)
                throw new ArgumentNullException("position");
            if (options == null)
                throw new ArgumentNullException("options");
            View view = DetailRules.DrawingView(document, viewId);
            if (!(document.GetElement(options.TypeId) is TextNoteType))
                throw new ArgumentException("The options do not name a text note type.", "options");
            // The alignment and rotation in the options are not applied to the note in this stub,
            // unlike Revit, which places the text with them.
            TextNote note = new TextNote();
            note.Text = text;
            note.Coord = position;
            note.m_TypeId = options.TypeId;
            note.m_OwnerViewId = view.Id;
            note.Category = document.Settings.Categories.get_Item(BuiltInCategory.OST_TextNotes);
            return document.AddElement(note);
        }
    }

    // 绘图共用的检查与取值
    static class DetailRules
    {
        // 可在其中绘制二维图元的视图(非三维视图)
        internal static View DrawingView(Document doc, ElementId viewId)
        {
            View view = doc.GetElement(viewId) as View;
            if (view == null)
                throw new ArgumentException("The id is not a view.", "viewId");
            if (view is View3D)
                throw new ArgumentException("Detail elements cannot be drawn in a 3D view.", "viewId");
            return view;
        }

        internal static View DrawingView(Document doc, View view)
        {
            if (view == null)
                throw new ArgumentNullException("view");
            return DrawingView(doc, view.Id);
        }

        // 闭合的曲线环
        internal static bool IsClosed(CurveLoop loop)
        {
            return loop != null && loop.NumberOfCurves() > 0 && !loop.IsOpen();
        }

        // 平面视图中的曲线须水平
        internal static void CheckInViewPlane(View view, Curve curve)
        {
            if (!(view is ViewPlan))
                return;
            double z = curve.GetEndPoint(0).Z;
            Arc arc = curve as Arc;
            bool flat = Math.Abs(curve.GetEndPoint(1).Z - z) < 1e-6
                && (arc == null || Math.Abs(Math.Abs(arc.Normal.Z) - 1) < 1e-6);
            if (!flat)
                throw new ArgumentException("The curve is not in the plane of the view.", "geometryCurve");
        }

        // 标注的参照不可为空(不属于任何图元的几何没有参照)
        internal static void CheckReference(Reference reference, string name)
        {
            if (reference == null)
                throw new ArgumentNullException(name);
        }
    }

    public partial class Document
    {
        // 项目样板中已有的注释类型与样式
        partial void SeedDrawing()
        {
            double mm = 1 / 304.8;
            TextNoteType text = new TextNoteType();
            text.Name = "仿宋_3.5mm";
            text.Category = Settings.Categories.get_Item(BuiltInCategory.OST_TextNotes);
            text.AddParameter(BuiltInParameter.TEXT_SIZE, StorageType.Double, 3.5 * mm);
            AddElement(text);

            DimensionType dim = new DimensionType();
            dim.Name = "线性尺寸标注样式";
            dim.Category = Settings.Categories.get_Item(BuiltInCategory.OST_Dimensions);
            dim.AddParameter(BuiltInParameter.LINE_COLOR, StorageType.Integer, 0);
            dim.AddParameter(BuiltInParameter.TEXT_FONT, StorageType.String, "仿宋");
            dim.AddParameter(BuiltInParameter.TEXT_SIZE, StorageType.Double, 3.5 * mm);
            dim.AddParameter(BuiltInParameter.TEXT_WIDTH_SCALE, StorageType.Double, 0.7);
            AddElement(dim);

            FilledRegionType region = new FilledRegionType();
            region.Name = "实体填充 - 黑色";
            region.Category = Settings.Categories.get_Item(BuiltInCategory.OST_DetailComponents);
            region.ForegroundPatternColor = new Color(0, 0, 0);
            AddElement(region);

            Settings.Categories.get_Item(BuiltInCategory.OST_GenericModel).GetGraphicsStyle(GraphicsStyleType.Projection);
            Settings.Categories.get_Item(BuiltInCategory.OST_Lines).GetGraphicsStyle(GraphicsStyleType.Projection);
        }
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public partial class Document
    {
        public DetailCurve NewDetailCurve(View view, Curve geometryCurve)
        {
            DetailRules.DrawingView(m_Doc, view);
            if (geometryCurve == null)
                throw new ArgumentNullException("geometryCurve");
            DetailRules.CheckInViewPlane(view, geometryCurve);
            Category lines = m_Doc.Settings.Categories.get_Item(BuiltInCategory.OST_Lines);
            DetailCurve curve = new DetailCurve(geometryCurve.Clone(), lines.GetGraphicsStyle(GraphicsStyleType.Projection));
            curve.Category = lines;
            curve.m_OwnerViewId = view.Id;
            return m_Doc.AddElement(curve);
        }

        // 视图专有的点式族实例(详图项目、注释)
        public FamilyInstance NewFamilyInstance(XYZ origin, FamilySymbol symbol, View specView)
        {
            if (origin == null)
                throw new ArgumentNullException("origin");
            FamilyInstance fi = NewViewInstance(symbol, specView);
            fi.Location = new LocationPoint(origin, 0);
            return m_Doc.AddElement(fi);
        }

        // 视图专有的线式族实例：定位为 LocationCurve
        public FamilyInstance NewFamilyInstance(Line line, FamilySymbol symbol, View specView)
        {
            if (line == null)
                throw new ArgumentNullException("line");
            FamilyInstance fi = NewViewInstance(symbol, specView);
            DetailRules.CheckInViewPlane(specView, line);
            fi.Location = new LocationCurve(line);
            return m_Doc.AddElement(fi);
        }

        FamilyInstance NewViewInstance(FamilySymbol symbol, View specView)
        {
            if (symbol == null)
                throw new ArgumentNullException("symbol");
            DetailRules.DrawingView(m_Doc, specView);
            if (symbol.Document != m_Doc)
                throw new ArgumentException("The symbol does not belong to this document.", "symbol");
            if (!symbol.IsActive)
                throw new ArgumentException("The symbol is not active.", "symbol");
            // Only the detail component category is accepted here, whereas Revit also places
            // annotation symbol families in a view with these overloads.
            if (symbol.Category == null || symbol.Category.Id.IntegerValue != (int)BuiltInCategory.OST_DetailComponents)
                throw new ArgumentException("The family is not view-specific (a detail or annotation family).", "symbol");
            FamilyInstance fi = new FamilyInstance(symbol);
            fi.m_OwnerViewId = specView.Id;
            return fi;
        }

        public Dimension NewDimension(View view, Line line, ReferenceArray references, DimensionType dimensionType)
        {
            DetailRules.DrawingView(m_Doc, view);
            if (line == null)
                throw new ArgumentNullException("line");
            if (references == null || references.Size < 2)
                throw new ArgumentException("A dimension needs at least two references.", "references");
            // The dimension line and references are only validated and not stored, so the stub's
            // dimension has no references or measured value, unlike a Revit dimension.
            Dimension dim = new Dimension();
            foreach (Reference r in references)
                DetailRules.CheckReference(r, "references");
            if (dimensionType != null)
                dim.m_TypeId = dimensionType.Id;
            dim.m_OwnerViewId = view.Id;
            dim.Category = m_Doc.Settings.Categories.get_Item(BuiltInCategory.OST_Dimensions);
            return m_Doc.AddElement(dim);
        }
    }
}
