/*
 * Plain record pairing an object number with a polyline of straight segments and its width list.
 */
using System.Collections.Generic;

using RevitGeo;

namespace RevitData
{
    // 多段线
    public class Hi_DrawPolyCurve
    {
        public int nObjID;          // 对象号，查图层和颜色
        public Mi_PolyCurve Pc;     // 各段为直线，mm
        public List<double> dWidthS;    // 线宽，0.01 mm，至少一个，首个为准
    }
}
