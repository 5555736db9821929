/*
 * Mutable text settings whose defaults are set in the constructor; the rotation starts as a
 * zero-radian Mi_Angle made through the explicit cast.
 */
using RevitGeo;

namespace RevitTool
{
    // 文字样式：字高、旋转角、对齐方式
    public class Hi_TDwTextStyle
    {
        // 默认 2.5mm、不旋转、左下对齐（CAD 单行文字的默认对齐）
        public Hi_TDwTextStyle()
        {
            Size = EN_TEXTSIZE.EN_TEXT_MM2_5;
            Rotate = (Mi_Angle)0.0;
            Align = EN_TEXTALIGN.EN_ALIGN_BL;
        }

        public EN_TEXTSIZE Size { get; set; }

        public Mi_Angle Rotate { get; set; }

        public EN_TEXTALIGN Align { get; set; }
    }
}
