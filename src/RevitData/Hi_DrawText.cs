using System.Collections.Generic;

using RevitGeo;

namespace RevitData
{
    // 单行或多行文字
    public class Hi_DrawText
    {
        public int nObjID;              // 对象号，查图层和颜色
        public Mi_XYZ TextPt;           // 插入点，mm
        public string strValue;         // 单行文字；多行时为 null
        public List<string> strMtValue; // 多行文字各行；单行时为 null
        public double dHeight;          // 字高，模型 mm
        public double dAng;             // 旋转角，弧度，逆时针
        public int wdAlign;             // 对齐码，见 EnumTextAlign
    }
}
