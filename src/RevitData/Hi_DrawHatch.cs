/*
 * Plain record pairing an object number with a closed boundary to fill.
 */
using RevitGeo;

namespace RevitData
{
    // 填充
    public class Hi_DrawHatch
    {
        public int nObjID;          // 对象号，查图层和颜色
        public Mi_Area Area;        // 闭合边界，mm
    }
}
