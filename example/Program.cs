/*
 * Builds a small structural model in a new metric project, then imports a drawing file into the
 * same document and prints a summary. Level, plan view, grid line, column, beam, floor and floor
 * opening are created inside one transaction; the column, beam and floor each take the first type
 * their lookup returns, so the project must offer at least one of each. After Commit the drawing
 * is read from sample.dwy in the assembly's folder. Last, elements are counted by class and the
 * created objects report their sizes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitElment;
using RevitGeo;
using RevitTool;

namespace Example
{
    // 如同一个 Revit 外部命令：在替身 Revit 的新项目中建模，再导入 sample.dwy 衬图
    class Program
    {
        static void Main()
        {
            Autodesk.Revit.ApplicationServices.Application app = new Autodesk.Revit.ApplicationServices.Application();
            Document doc = app.NewProjectDocument(UnitSystem.Metric);
            ExternalCommandData cmd = new ExternalCommandData(new UIApplication(app));

            // Revit rejects document changes outside an open transaction, so all model creation
            // sits between Start and Commit.
            Transaction trans = new Transaction(doc, "Example");
            trans.Start();
            Hi_RcLevel level = new Hi_RcLevel(cmd, 6000, "标高 3");
            level.CreateViewPlan();
            Hi_RcAxis axis = new Hi_RcAxis(cmd, "A", new Mi_Line(new Mi_XYZ(0, -1000, 0), new Mi_XYZ(0, 7000, 0)));
            Hi_RcTravelElement travel = new Hi_RcTravelElement(cmd);
            Hi_RcColumn column = new Hi_RcColumn(cmd, travel.ReturnStructColumnSymbol()[0], new Mi_XYZ(0, 0, 6000), level);
            Hi_RcFraming beam = new Hi_RcFraming(cmd, travel.ReturnStructFramingSymbol()[0],
                new Mi_Line(new Mi_XYZ(0, 0, 6000), new Mi_XYZ(6000, 0, 6000)), level);
            Hi_RcFloor floor = new Hi_RcFloor(cmd, travel.ReturnFloorType()[0], Rectangle(0, 0, 6000, 6000), level);
            Hi_RcOpening opening = new Hi_RcOpening(cmd, floor, Rectangle(2000, 2000, 3000, 3500));
            trans.Commit();

            Hi_RcCreateDwy dwy = new Hi_RcCreateDwy(doc, Path.Combine(Hi_TFilePath.ReturnProgramPath(), "sample.dwy"));
            dwy.IsProgressBarShow(true);
            dwy.SetFlagString("衬图");
            dwy.SetRatio(1);
            dwy.DrawLinerPic();

            Console.WriteLine("文档内容:");
            // Counts non-type elements that have a category, grouped by runtime class name and
            // sorted by that name.
            foreach (var g in new FilteredElementCollector(doc).WhereElementIsNotElementType()
                .Where(e => e.Category != null).GroupBy(e => e.GetType().Name).OrderBy(g => g.Key))
                Console.WriteLine("  {0,-16} {1}", g.Key, g.Count());
            Console.WriteLine("标高 {0}: {1} mm, 结构平面 {2}", level.Name, level.Elevation, level.rvtLevel != null);
            Console.WriteLine("轴网 {0}: 长 {1} mm", axis.Name, axis.Curve.Length());
            Console.WriteLine("柱 {0}: 底部偏移 {1} mm, 顶部偏移 {2} mm", column.Symbol.Symbol.Name, column.BaseOffset, column.TopOffset);
            Console.WriteLine("梁 {0}: 长 {1} mm", beam.Symbol.Symbol.Name, beam.Curve.Length());
            List<Mi_Area> plans = new List<Mi_Area>(), holes = new List<Mi_Area>();
            floor.PlateInfo(ref plans, ref holes);
            // Areas come back in mm² and are divided by 1e6 for m², so the 6000 × 6000 outline
            // gives 36e6 / 1e6 = 36.
            Console.WriteLine("楼板: 外轮廓 {0} m², 洞口 {1} 个, 洞口面积 {2} m²", plans.Sum(p => p.Square()) / 1e6, holes.Count,
                opening.SlabHolePoly.Square() / 1e6);
        }

        /// <summary>
        /// Closed rectangle at Z = 0 made of four lines a→b→c→d→a; with x0 &lt; x1 and y0 &lt; y1
        /// it runs counterclockwise, and each segment starts where the previous one ends.
        /// </summary>
        static Mi_PolyCurve Rectangle(double x0, double y0, double x1, double y1)
        {
            Mi_XYZ a = new Mi_XYZ(x0, y0, 0), b = new Mi_XYZ(x1, y0, 0), c = new Mi_XYZ(x1, y1, 0), d = new Mi_XYZ(x0, y1, 0);
            return new Mi_PolyCurve(new List<Mi_Curve> { new Mi_Line(a, b), new Mi_Line(b, c), new Mi_Line(c, d), new Mi_Line(d, a) });
        }
    }
}
