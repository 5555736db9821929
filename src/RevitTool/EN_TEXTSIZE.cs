/*
 * Sizes are declared in ascending order, so the underlying values run from 0 to 5.
 */
namespace RevitTool
{
    // 文字高度（图纸 mm）：2、2.5、4、5、7、10
    public enum EN_TEXTSIZE
    {
        EN_TEXT_MM2,
        EN_TEXT_MM2_5,
        EN_TEXT_MM4,
        EN_TEXT_MM5,
        EN_TEXT_MM7,
        EN_TEXT_MM10
    }
}
