/*
 * Creates 2D Revit annotation from millimetre geometry: line styles, detail lines and polylines,
 * filled regions and their types, dimension types and linear dimensions. Points, curves and
 * lengths go through Hi_TGeo, and curves shorter than SHORT_CURVE are dropped before Revit sees
 * them. Types are found by name and reused, or else created by duplicating the first type of the
 * same class through FindOrDuplicateType, which Hi_TDwTextInstance also uses. CreateHatch relies
 * on LoopCurves to turn an area's segments, in any direction, into one closed chain. Every method
 * that creates elements needs an open Revit transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using RevitGeo;

namespace RevitTool
{
    // 二维绘图：线样式、详图线、填充区域、尺寸标注类型与尺寸标注
    public static class Hi_TDwBase
    {
        /// <summary>
        /// Equals 1.190625 mm.
        /// </summary>
        const double SHORT_CURVE = 304.8 / 256;     // Revit 能建的最短曲线 1/256 英尺，mm

        // 线样式（“线”类别的子类别）：已有则复用，返回其投影线样式
        public static GraphicsStyle CreateGraphicsStyle(Document doc, string name)
        {
            Categories cats = doc.Settings.Categories;
            Category lines = cats.get_Item(BuiltInCategory.OST_Lines);
            // Reuses a subcategory of Lines with exactly this name, so repeated calls with the
            // same name return the same style instead of calling NewSubcategory again.
            Category sub = lines.SubCategories.Contains(name)
                ? lines.SubCategories.get_Item(name)
                : cats.NewSubcategory(lines, name);
            return sub.GetGraphicsStyle(GraphicsStyleType.Projection);
        }

        // 详图线：直线或不闭合的圆弧 (mm)
        public static DetailCurve CreateLine(Document doc, Mi_Curve cv, View view)
        {
            return doc.Create.NewDetailCurve(view, Hi_TGeo.TransCv(cv));
        }

        // 多段线：每段一条详图线，跳过 Revit 建不了的过短段
        public static DetailCurveArray CreatePolyCurve(Document doc, Mi_PolyCurve pc, View view)
        {
            DetailCurveArray arr = new DetailCurveArray();
            // Segments are drawn in polycurve order, one element each; the result is empty when
            // every segment is too short.
            for (int i = 0; i < pc.SegNum; i++)
            {
                Mi_Curve cv = pc.GetSegCurve(i);
                if (cv.Length() < SHORT_CURVE)
                    continue;
                arr.Append(CreateLine(doc, cv, view));
            }
            return arr;
        }

        // 填充区域类型：名称为 "NULL" 时按颜色命名；同名的复用，否则复制已有类型并设前景颜色
        public static FilledRegionType CreateFilledRegionType(Document doc, Color color, string name)
        {
            // Example: colour (255, 0, 0) with a null name gives "填充_255_0_0", so equal colours
            // share one type.
            if (string.IsNullOrEmpty(name) || name == "NULL")
                name = "填充_" + color.Red + "_" + color.Green + "_" + color.Blue;
            bool created;
            FilledRegionType type = FindOrDuplicateType<FilledRegionType>(doc, name, out created);
            // The colour is set only on a new type; a reused type of that name keeps whatever
            // colour it already has.
            if (created)
                type.ForegroundPatternColor = color;
            return type;
        }

        // 填充区域：区域的各段首尾相接成一个环
        public static FilledRegion CreateHatch(Document doc, Mi_Area area, FilledRegionType type, View view)
        {
            // Builds exactly one boundary loop; CurveLoop.Create needs the curves joined end to
            // end, which LoopCurves provides.
            CurveLoop loop = CurveLoop.Create(LoopCurves(area));
            return FilledRegion.Create(doc, type.Id, view.Id, new List<CurveLoop> { loop });
        }

        // 尺寸标注类型：同名的复用，否则复制已有类型；再设颜色、字体、字高（图纸 mm）、宽度系数
        public static DimensionType CreateDimensionType(Document doc, string name, Color color, string font, double textSize, double widthFactor)
        {
            bool created;
            DimensionType type = FindOrDuplicateType<DimensionType>(doc, name, out created);
            // Unlike the filled-region type, these four parameters are written every time, so a
            // reused type is overwritten with the new colour, font, size and width factor.
            Hi_TPara.SetParaValue(type, BuiltInParameter.LINE_COLOR, Hi_TDwPublic.RGBToInt(color.Red, color.Green, color.Blue));
            Hi_TPara.SetParaValue(type, BuiltInParameter.TEXT_FONT, font);
            Hi_TPara.SetParaValue(type, BuiltInParameter.TEXT_SIZE, Hi_TGeo.British(textSize));
            Hi_TPara.SetParaValue(type, BuiltInParameter.TEXT_WIDTH_SCALE, widthFactor);
            return type;
        }

        // 同名的类型复用，否则复制文档中第一个同类类型并改名
        internal static T FindOrDuplicateType<T>(Document doc, string name, out bool created) where T : ElementType
        {
            // Names compare exactly and case-sensitively; when none matches, the template is the
            // first type the collector returns.
            List<T> types = new FilteredElementCollector(doc).OfClass(typeof(T)).Cast<T>().ToList();
            T type = types.FirstOrDefault(t => t.Name == name);
            created = type == null;
            if (type != null)
                return type;
            if (types.Count == 0)
                throw new InvalidOperationException("文档中没有 " + typeof(T).Name + " 类型可复制。");
            // Duplicate adds the new type to the document under the requested name.
            return (T)types[0].Duplicate(name);
        }

        // 活动视图中 p1-p2 (mm) 的线性尺寸标注，显示 text；参照取自沿标注线画的详图线的两端
        public static Dimension CreateDimension(Document doc, Mi_XYZ p1, Mi_XYZ p2, string text, DimensionType type)
        {
            Line line = Line.CreateBound(Hi_TGeo.TransPt(p1), Hi_TGeo.TransPt(p2));
            // The detail line drawn along p1-p2 stays in the active view as reference geometry,
            // and its two end references are what the dimension measures.
            Curve refCurve = doc.Create.NewDetailCurve(doc.ActiveView, line).GeometryCurve;
            ReferenceArray refs = new ReferenceArray();
            refs.Append(refCurve.GetEndPointReference(0));
            refs.Append(refCurve.GetEndPointReference(1));
            Dimension dim = doc.Create.NewDimension(doc.ActiveView, line, refs, type);
            // ValueOverride shows text in place of the measured value.
            dim.ValueOverride = text;
            return dim;
        }

        // 区域各段按行走顺序转成首尾相接的 Revit 曲线（英尺）
        // Mi_Area 的圆弧总是逆时针，逆向行走的圆弧建成从终点到起点的圆弧，整圆分成两半；
        // 略去过短的直线段（如重复的闭合点），每段起点取上一段终点、末段终点取首段起点，使环闭合
        static List<Curve> LoopCurves(Mi_Area area)
        {
            List<Mi_Curve> cvs = area.Curves;
            int n = cvs.Count;
            bool[] rev = new bool[n];
            if (n >= 2)
            {
                // The first curve's direction comes from which of its ends lies nearer the second
                // curve. E.g. first (0,0)->(10,0), second (0,5)->(0,0): EndPoint1 is 0 away and
                // EndPoint2 is 10, so the first is walked backwards and the tail is (0,0).
                rev[0] = MinDis(cvs[0].EndPoint1, cvs[1]) < MinDis(cvs[0].EndPoint2, cvs[1]);
                Mi_XYZ tail = rev[0] ? cvs[0].EndPoint1 : cvs[0].EndPoint2;
                for (int i = 1; i < n; i++)
                {
                    // Each later curve is reversed when its EndPoint2 is nearer the running tail.
                    // In the example the second curve ends at (0,0), so it is reversed and the
                    // tail moves to (0,5).
                    rev[i] = tail.Distance3D(cvs[i].EndPoint2) < tail.Distance3D(cvs[i].EndPoint1);
                    tail = rev[i] ? cvs[i].EndPoint1 : cvs[i].EndPoint2;
                }
            }

            // Arcs are always kept, even short ones; only straight pieces under SHORT_CURVE are
            // left out, and the gaps they leave are closed by the snapping below.
            List<int> keep = Enumerable.Range(0, n).Where(i => cvs[i].IsArc || cvs[i].Length() >= SHORT_CURVE).ToList();
            List<Curve> res = new List<Curve>();
            XYZ first = null, prev = null;
            for (int k = 0; k < keep.Count; k++)
            {
                Mi_Curve cv = cvs[keep[k]];
                bool r = rev[keep[k]];
                // Reusing the previous end as this start removes small gaps between neighbours,
                // including those left by dropped pieces.
                XYZ start = prev ?? Hi_TGeo.TransPt(r ? cv.EndPoint2 : cv.EndPoint1);
                // The last piece ends exactly at the first start so the loop closes. With a single
                // kept piece, first is still null here, so that piece's own end is used.
                XYZ end = k == keep.Count - 1 && first != null ? first : Hi_TGeo.TransPt(r ? cv.EndPoint1 : cv.EndPoint2);
                Mi_Arc arc = cv as Mi_Arc;
                if (arc != null && arc.Sweep() >= 2 * Math.PI - 1e-9)
                {
                    // 整圆分成两个半圆
                    XYZ half = Hi_TGeo.ArcPoint(arc, 0.5);
                    // Each half needs a point on its own side: walking forward the halves pass
                    // through the 0.25 and 0.75 points, walking backward through 0.75 and then
                    // 0.25.
                    res.Add(Arc.Create(start, half, Hi_TGeo.ArcPoint(arc, r ? 0.75 : 0.25)));
                    res.Add(Arc.Create(half, end, Hi_TGeo.ArcPoint(arc, r ? 0.25 : 0.75)));
                }
                else if (arc != null)
                {
                    // The 0.5 point fixes which side the arc bulges to, so the new arc follows the
                    // original even when start and end are swapped for a reverse walk.
                    res.Add(Arc.Create(start, end, Hi_TGeo.ArcPoint(arc, 0.5)));
                }
                else
                {
                    res.Add(Line.CreateBound(start, end));
                }
                if (first == null)
                    first = start;
                prev = end;
            }
            return res;
        }

        /// <summary>
        /// Distance from p to the nearer end of cv.
        /// </summary>
        static double MinDis(Mi_XYZ p, Mi_Curve cv)
        {
            return Math.Min(p.Distance3D(cv.EndPoint1), p.Distance3D(cv.EndPoint2));
        }
    }
}
