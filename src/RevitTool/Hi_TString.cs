namespace RevitTool
{
    // 文字处理
    public static class Hi_TString
    {
        // CAD 钢筋等级代码换成纯文本的等级字母（结构软件纯文本输出的通行写法）：
        // %%130 一级 HPB300 -> A，%%131 二级 HRB335 -> B，%%132 三级 HRB400 -> C，%%133 四级 HRB500/RRB400 -> D
        // 文字族用普通字体，显示不了 CAD 专用字体里的钢筋符号。text 可为 null
        public static void SwitchRebarGradeText(ref string text)
        {
            if (text == null)
                return;
            text = text.Replace("%%130", "A")
                .Replace("%%131", "B")
                .Replace("%%132", "C")
                .Replace("%%133", "D");
        }
    }
}
