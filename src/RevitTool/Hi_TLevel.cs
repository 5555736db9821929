/*
 * Collects Level elements, keeps those whose structural flag parameter exists and equals 1, and
 * sorts them by elevation in Revit's internal units.
 */
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

namespace RevitTool
{
    // 标高
    public static class Hi_TLevel
    {
        // 结构标高（LEVEL_IS_STRUCTURAL 为 1），按高程从低到高；可能为空
        public static List<Level> FindStructLevel(Document doc)
        {
            return new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>()
                .Where(IsStructural)
                .OrderBy(l => l.Elevation)
                .ToList();
        }

        static bool IsStructural(Level level)
        {
            Parameter p = level.get_Parameter(BuiltInParameter.LEVEL_IS_STRUCTURAL);
            // A level that lacks this parameter counts as non-structural.
            return p != null && p.AsInteger() == 1;
        }
    }
}
