/*
 * Keeps an ordered list of curves. The constructor copies the list but shares the curve objects,
 * and Curves and GetSegCurve hand out the stored list and objects, so edits made through them
 * change this polyline.
 */
using System.Collections.Generic;

namespace RevitGeo
{
    // 多段线，按顺序保存各段曲线
    public class Mi_PolyCurve
    {
        protected List<Mi_Curve> m_Curves;

        public Mi_PolyCurve(List<Mi_Curve> curves)
        {
            m_Curves = new List<Mi_Curve>(curves);
        }

        public int SegNum
        {
            get { return m_Curves.Count; }
        }

        public List<Mi_Curve> Curves
        {
            get { return m_Curves; }
        }

        // 第 i 段（0 起），返回存储的对象
        public Mi_Curve GetSegCurve(int i)
        {
            return m_Curves[i];
        }

        // 删除零长度段（即重复顶点），原地修改
        public void Purge()
        {
            // Removed segments are not bridged, so the neighbouring segments keep their old
            // endpoints.
            m_Curves.RemoveAll(cv => cv.Length() < Mi_Curve.EPS);
        }

        // 深复制，保持运行时类型（Mi_Area 复制后仍为 Mi_Area）
        public virtual Mi_PolyCurve Copy()
        {
            // MemberwiseClone skips constructors, so a copied Mi_Area is not chained again.
            Mi_PolyCurve pc = (Mi_PolyCurve)MemberwiseClone();
            pc.m_Curves = m_Curves.ConvertAll(cv => cv.Copy());
            return pc;
        }

        // 以原点为中心缩放 X、Y，原地修改
        public void ZoomRatio(double r)
        {
            foreach (Mi_Curve cv in m_Curves)
                cv.ZoomRatio(r);
        }
    }
}
