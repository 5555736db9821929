using RevitGeo;

namespace RevitData
{
    // 线段或圆弧（起终点重合的圆弧为整圆）
    public class Hi_DrawCurve
    {
        public int nObjID;          // 对象号，查图层和颜色
        public Mi_Curve Cv;         // Mi_Line 或 Mi_Arc，mm
        public int nWidth;          // 线宽，0.01 mm
    }
}
