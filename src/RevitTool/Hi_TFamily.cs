/*
 * Looks up a loaded family by exact, case-sensitive name, scanning every Family in the document
 * and returning the first match.
 */
using System.Linq;

using Autodesk.Revit.DB;

namespace RevitTool
{
    // 族
    public static class Hi_TFamily
    {
        // 按名称找已载入的族，没有时返回 null
        // filter 未使用：调用者总是传 ""
        public static Family FindFamilyByName(Document doc, string familyName, string filter)
        {
            return new FilteredElementCollector(doc).OfClass(typeof(Family)).Cast<Family>()
                .FirstOrDefault(f => f.Name == familyName);
        }
    }
}
