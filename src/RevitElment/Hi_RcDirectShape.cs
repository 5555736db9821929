/*
 * Creates a DirectShape element in the active document from tessellated faces, in one of two ways.
 * The first constructor extrudes one Mi_PolyCurve between a bottom and a top elevation, making a
 * side quad for each segment plus top and bottom caps. The second turns each Mi_Area in a list
 * into one polygonal face. Both paths look up a GraphicsStyle by m_GraphicsStyle, build with
 * TessellatedShapeBuilder, create the element in category m_biCate, and set its application ids
 * and Name to strGsName. Each constructor runs OnLoad immediately and ignores its bool result, so
 * when construction fails dirShape may be null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitTool;
using RevitGeo;

namespace RevitElment
{
    /*
    Hi_RcDirectShape;
    目的:用以绘制几何形体，生成DirectShape图元;
    */
    public class Hi_RcDirectShape:Hi_RcCommandData
    {
        // 写类型与名称
        private BuiltInCategory m_biCate = BuiltInCategory.OST_GenericModel;      
        /*
        btCategory;内建类型；
        */
        public BuiltInCategory btCategory
        {
            get { return m_biCate; }
            set { m_biCate = value; }
        }
        /// <summary>
        /// Only OnLoad reads this name, and OnLoad runs inside the constructor. Setting
        /// GraphicsStyle afterwards therefore does not change an already built shape; the build
        /// always uses this initial value. btCategory behaves the same way.
        /// </summary>
        private string m_GraphicsStyle = "常规模型";
        /// <summary>
        /// 几何图元颜色类型
        /// </summary>
        public string GraphicsStyle
        {
            get { return m_GraphicsStyle; }
            set { m_GraphicsStyle = value; }
        }
        private DirectShape m_dirShape;
        /* 
        dirShape;返回DirectShape对象；
        */
        public DirectShape dirShape
        { 
            get {return m_dirShape;  }
        }
        /*
        Hi_RcDirectShape;建立dirShape构造函数
        param;
        cmdData :外部命令数据；
        area : Mi_PolyCurve几何数据
        dBtnEve ；底高度；
        dTopEve；顶高度；
        strGsName：形体样式名称；
        btCat：内建类型；
        */
        public Hi_RcDirectShape(ExternalCommandData cmdData,Mi_PolyCurve area,
            double dBtnEve,double dTopEve,string strGsName, BuiltInCategory btCat = BuiltInCategory.OST_GenericModel):base(cmdData)
        {
            // The category has to be stored before OnLoad, because OnLoad reads m_biCate when it
            // creates the element.
            m_biCate = btCat;
            // The success flag is discarded, so callers must check dirShape rather than rely on an
            // exception.
            OnLoad(area,dBtnEve,dTopEve,strGsName);
        }
        /*
        Hi_RcDirectShape;建立dirShape重载构造函数；Mi_Area列表构造函数
        param：
        cmdData:外部命令数据
        MiAreas ： Mi_Area几何数据
        strGsName；软件样式
        */
        public Hi_RcDirectShape(ExternalCommandData cmdData,List<Mi_Area> MiAreas,string strGsName, BuiltInCategory btCat = BuiltInCategory.OST_GenericModel)
            : base(cmdData)
        {
            m_biCate = btCat;
            OnLoad(MiAreas, strGsName);
        }
        /* 
        OnLoad;以面列表进行自定义图形绘制 
        */
        private bool OnLoad(List<Mi_Area> MiAreas,string strGsName)
        {
            try
            {
                // 首先要得到图元类型为图元类型
                FilteredElementCollector selGsCollector = new FilteredElementCollector(Doc).OfClass(typeof(GraphicsStyle));
                // When no style has this name, gsId stays InvalidElementId and the shape is built
                // without a specific graphics style.
                GraphicsStyle gs = selGsCollector.Cast<GraphicsStyle>().FirstOrDefault(gs1 => gs1.Name.Equals(m_GraphicsStyle));
                ElementId gsId = ElementId.InvalidElementId;
                if (gs != null)
                {
                    gsId = gs.Id;
                }
                // 创建自定义类型
                TessellatedShapeBuilder builder = new TessellatedShapeBuilder();
                // Passing false means the faces need not enclose a closed solid, so open or
                // separate faces from the list are accepted.
                builder.OpenConnectedFaceSet(false);
                List<List<XYZ>> vertices = new List<List<XYZ>>();
                foreach (Mi_Area area in MiAreas)
                {
                    List<XYZ> ptsface = new List<XYZ>();
                    Mi_PolyCurve areaV = area.Copy();
                    // 形成当前点
                    for (int i = 0; i < areaV.SegNum; i++)
                    {
                        Mi_Curve ccur = areaV.GetSegCurve(i);
                        // Only the start point of each segment is used, so every face is the
                        // straight-edged polygon through those points. An arc segment becomes a
                        // single chord.
                        XYZ pt =Hi_TGeo.TransPt(ccur.EndPoint1.Copy());
                        ptsface.Add(pt);
                    }
                    vertices.Add(ptsface);
                    // 绘制
                    builder.AddFace(new TessellatedFace(ptsface, ElementId.InvalidElementId));
                }
                builder.CloseConnectedFaceSet();
                TessellatedShapeBuilderResult result = null;
                try
                {
                    builder.GraphicsStyleId = gsId;
                    // Build can throw on faces it cannot use. That returns false before any
                    // element is created, so m_dirShape stays unset.
                    builder.Build();
                    result = builder.GetBuildResult();
                }
                catch
                {
                    return false;
                }
                // 类型设置
                ElementId catid = new ElementId(m_biCate);

                // 创建形状对象
                this.m_dirShape = DirectShape.CreateElement(Doc, catid);     
                // 记录类型名称
                this.m_dirShape.ApplicationDataId = strGsName;
                // Both application ids are set to the same style name, which also becomes the
                // element Name below.
                this.m_dirShape.ApplicationId = strGsName;                
                // 设置形状，创建实体         
                this.m_dirShape.SetShape(result.GetGeometricalObjects());           
                m_dirShape.Name = strGsName;
                return true;
            }
            catch
            {
                // Any exception, including ones from CreateElement, SetShape or the Name setter,
                // is turned into false.
                return false;
            }
        }
        /*
        OnLoad；进行自定义图形绘制;整体绘制
        */
        private bool OnLoad(Mi_PolyCurve area, double dBtnEve, double dTopEve, string strGsName)
        {
            try
            {
                // 首先要得到图元类型为图元类型
                FilteredElementCollector selGsCollector = new FilteredElementCollector(Doc).OfClass(typeof(GraphicsStyle));
                GraphicsStyle gs = selGsCollector.Cast<GraphicsStyle>().FirstOrDefault(gs1 => gs1.Name.Equals(m_GraphicsStyle));
                ElementId gsId = ElementId.InvalidElementId;
                if (gs != null)
                {
                    gsId = gs.Id;
                }
                // 创建自定义类型
                TessellatedShapeBuilder builder = new TessellatedShapeBuilder();
                builder.OpenConnectedFaceSet(false);
                List<XYZ> ptsBtn = new List<XYZ>();
                List<XYZ> ptsTop = new List<XYZ>();
                // 挤出体
                for(int i=0;i<area.SegNum;i++)
                {
                    // 获得当前曲线段
                    Mi_Curve cur = area.GetSegCurve(i);
                    // 获得起始点
                    XYZ ptBtn1 = Hi_TGeo.TransPt(cur.EndPoint1.Copy());
                    // 设置当前点坐标为底高度
                    ptBtn1 = new XYZ(ptBtn1.X, ptBtn1.Y, dBtnEve.British());
                    // The bottom ring uses each segment's start point with its Z replaced. British
                    // is the metric-to-imperial helper; for example, dBtnEve 0 and dTopEve 3000
                    // give Z values of 0 ft and about 9.84 ft.
                    ptsBtn.Add(ptBtn1);
                    // The top point shares X and Y with the bottom point, so every side wall is
                    // vertical.
                    XYZ ptTop1 = new XYZ(ptBtn1.X, ptBtn1.Y, dTopEve.British());
                    ptsTop.Add(ptTop1);

                    // 终点坐标
                    XYZ ptBtn2 =Hi_TGeo.TransPt( cur.EndPoint2.Copy());
                    // 设置当前点坐标为底高度
                    ptBtn2 = new XYZ(ptBtn2.X, ptBtn2.Y, dBtnEve.British());
                    XYZ ptTop2 = new XYZ(ptBtn2.X, ptBtn2.Y, dTopEve.British());
                    List<XYZ> ptsTmp = new List<XYZ>();
                    ptsTmp.Add(ptBtn1);
                    ptsTmp.Add(ptBtn2);
                    ptsTmp.Add(ptTop2);
                    // The order bottom-start, bottom-end, top-end, top-start runs around the quad,
                    // giving a rectangle rather than a crossed bow-tie.
                    ptsTmp.Add(ptTop1);
                    builder.AddFace(new TessellatedFace(ptsTmp, ElementId.InvalidElementId));                    
                }
                builder.AddFace(new TessellatedFace(ptsTop, ElementId.InvalidElementId));
                // Both caps reuse the segment start points collected above, so they close the
                // prism only when consecutive segments meet end to end.
                builder.AddFace(new TessellatedFace(ptsBtn, ElementId.InvalidElementId));
                builder.CloseConnectedFaceSet();
                TessellatedShapeBuilderResult result = null;
                try
                {
                    builder.GraphicsStyleId = gsId;
                    builder.Build();
                    result = builder.GetBuildResult();
                }
                catch
                {
                    return false;
                }
                // 类型设置
                ElementId catid = new ElementId(m_biCate);

                // 创建形状对象
                this.m_dirShape = DirectShape.CreateElement(Doc, catid);
                // 记录类型名称
                this.m_dirShape.ApplicationDataId = strGsName;
                this.m_dirShape.ApplicationId = strGsName;
                // 设置形状，创建实体         
                this.m_dirShape.SetShape(result.GetGeometricalObjects());
                m_dirShape.Name = strGsName;
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
