using RevitGeo;

namespace RevitData
{
    // 尺寸标注
    public class Hi_DrawDim
    {
        public int nObjID;          // 对象号，查图层和颜色
        public Mi_XYZ pt1;          // 第一测量点，mm
        public Mi_XYZ pt2;          // 第二测量点，mm
        public Mi_XYZ ptLn;         // 尺寸线上一点，mm
        public string strValue;     // 标注文字，可为空串
        public double offset;       // 界线离测量点的间隙，图纸 mm
        public int module;          // 模数
        public double dDis;         // 测量长度，mm
    }
}
