/*
 * A combined code splits as code / 16 for horizontal (1–3, left to right) and code % 16 for
 * vertical (0–2, top to bottom), so RightMid = 3·16 + 1 = 49.
 */
namespace RevitData
{
    // 文字对齐码（Hi_DrawText.wdAlign）：0-5 为 DXF 水平方式，其余为 水平*16 + 竖直
    public enum EnumTextAlign
    {
        LeftBase = 0,
        MidBase = 1,
        RightBase = 2,
        Aligned = 3,
        Middle = 4,
        Fit = 5,
        LeftTop = 16,
        LeftMid = 17,
        LeftBottom = 18,
        MidTop = 32,
        MidMid = 33,
        MidBottom = 34,
        RightTop = 48,
        RightMid = 49,
        RightBottom = 50,
        None = 255
    }
}
