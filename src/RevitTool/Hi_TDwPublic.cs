/*
 * Packs byte-sized channels into one int and back. r 255, g 128, b 0 give 255 + 128·256 = 33023,
 * which IntToRGB splits back into the same three values.
 */
namespace RevitTool
{
    // 颜色整数：Revit 的 MATERIAL_COLOR 等按 r + g·256 + b·65536 存储
    public static class Hi_TDwPublic
    {
        public static void IntToRGB(int color, ref int r, ref int g, ref int b)
        {
            r = color & 0xFF;
            g = (color >> 8) & 0xFF;
            b = (color >> 16) & 0xFF;
        }

        public static int RGBToInt(int r, int g, int b)
        {
            return r + g * 256 + b * 65536;
        }
    }
}
