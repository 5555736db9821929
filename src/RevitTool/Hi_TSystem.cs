/*
 * Starts a named Revit transaction on a document and returns it for TransEnd, which commits it and
 * does nothing when given null.
 */
using Autodesk.Revit.DB;

namespace RevitTool
{
    // 事务
    public static class Hi_TSystem
    {
        // 新建并开始事务
        public static Transaction TransStart(Document doc, string name)
        {
            Transaction t = new Transaction(doc, name);
            t.Start();
            return t;
        }

        // 提交事务
        public static void TransEnd(Transaction t)
        {
            if (t != null)
                t.Commit();
        }
    }
}
