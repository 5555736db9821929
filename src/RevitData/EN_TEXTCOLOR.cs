/*
 * Three text colours, numbered by default from zero: Black 0, Red 1, Gray 2.
 */
namespace RevitData
{
    // 文字族颜色：黑色、红色、灰色
    public enum EN_TEXTCOLOR
    {
        Black,
        Red,
        Gray
    }
}
