/*
 * Wraps a Revit structural column instance, either placed new at a point or along a line on a
 * level, or taken from an existing instance. After every creation or edit, InitData re-reads the
 * type, location, style, levels and offsets from the element into cached fields. The getters
 * return those cached copies, while each setter writes the Revit parameter first and then
 * re-reads. Lengths read from parameters are multiplied by 304.8, turning Revit's internal feet
 * into millimetres. The location is kept as a point or as a line, depending on the kind of
 * location the element has.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Structure;

using RevitTool;
using RevitGeo;
namespace RevitElment
{
    public class Hi_RcColumn : Hi_RcCommandData
    {
        #region 字段——外部
        /// <summary>
        /// Underlying Revit column; InitData and most setters do nothing while it is null.
        /// </summary>
        FamilyInstance m_rvtColumn;

        Hi_RcFamilySymbol m_Symbol;//族类型
        Hi_RcLevel m_BaseLevel;
        Hi_RcLevel m_TopLevel;
        double m_BaseOffset;
        double m_TopOffset;

        /// <summary>
        /// Raw integer value of the column style parameter; Rotate treats 0 as a column placed by
        /// point and anything else as one driven by the bend-direction angle parameter.
        /// </summary>
        int m_SlantedType;
        /// <summary>
        /// Radians: taken from LocationPoint.Rotation for point-placed columns, or from the
        /// cross-section rotation parameter for line-placed ones.
        /// </summary>
        double m_Rotate;

        //以下两个根据构件类型确定，是其中一个变量。
        Mi_Line m_Curve;
        /// <summary>
        /// InitLocation fills only one of m_Curve and m_Point, matching the element's location
        /// kind; it leaves the other field untouched.
        /// </summary>
        Mi_XYZ m_Point;
        #endregion

        #region 构造函数
        public Hi_RcColumn(
            ExternalCommandData cmdData, Hi_RcFamilySymbol familySymbol,
            Mi_XYZ pt, Hi_RcLevel lev):base(cmdData)
        {
            this.OnLoad(familySymbol.Symbol, pt, lev.rvtLevel);
            this.InitData();
        }
        public Hi_RcColumn(
            ExternalCommandData cmdData, Hi_RcFamilySymbol familySymbol,
            Mi_Curve Ln, Hi_RcLevel lev) :base(cmdData)
        {
            this.OnLoad(familySymbol.Symbol, Ln, lev.rvtLevel);
            this.InitData();
        }
        public Hi_RcColumn(
            ExternalCommandData cmdData, FamilyInstance rvtColumn):base(cmdData)
        {
            m_rvtColumn = rvtColumn;
            this.InitData();
        }
        /// <summary>
        /// Revit requires the symbol to be active before NewFamilyInstance, so it is activated
        /// here. Regenerate makes the new element's location and parameters readable before
        /// InitData runs. Like any document change, this needs an open transaction on Doc.
        /// </summary>
        bool OnLoad(FamilySymbol familySymbol,Mi_XYZ pt, Level lev)
        {
            XYZ actualPt = Hi_TGeo.TransPt(pt.Copy());
            if (familySymbol.IsActive == false)
            {
                familySymbol.Activate();
            }
            m_rvtColumn = Doc.Create.NewFamilyInstance(
                actualPt, familySymbol,
                 lev, StructuralType.Column);
            Doc.Regenerate();
            return true;
        }
        /// <summary>
        /// Same steps as the point overload, but places the column along a curve instead of at a
        /// point.
        /// </summary>
        bool OnLoad(FamilySymbol familySymbol, Mi_Curve ln, Level lev)
        {
            Curve actualLn = Hi_TGeo.TransCv(ln.Copy());
            if (familySymbol.IsActive == false)
            {
                familySymbol.Activate();
            }
            m_rvtColumn = Doc.Create.NewFamilyInstance(
                actualLn, familySymbol, lev, 
                StructuralType.Column);
            Doc.Regenerate();
            return true;
        }
        /// <summary>
        /// Called after construction and after each setter, so the cached fields mirror the
        /// element. Offsets come back in feet and are scaled to millimetres, e.g. 0.5 ft becomes
        /// 152.4 mm. Levels are resolved from their element ids; if the cast to Level fails, the
        /// wrapper holds null.
        /// </summary>
        void InitData()
        {
            if(m_rvtColumn==null)
            {
                return;
            }
            m_Symbol = new Hi_RcFamilySymbol(commandData, m_rvtColumn.Symbol);
            this.InitLocation();
            m_SlantedType = Hi_TPara.GetParaValue<int>(m_rvtColumn, "柱样式");
            m_TopOffset = Hi_TPara.GetParaValue<double>(m_rvtColumn, "顶部偏移")*304.8;
            m_BaseOffset = Hi_TPara.GetParaValue<double>(m_rvtColumn, "底部偏移")*304.8;
            var topLevelId = Hi_TPara.GetParaValue<ElementId>(m_rvtColumn, "顶部标高");
            Level topLev = Doc.GetElement(topLevelId) as Level;
            m_TopLevel = new Hi_RcLevel(commandData, topLev);
            var baseLevelId = Hi_TPara.GetParaValue<ElementId>(m_rvtColumn, "底部标高");
            Level baseLev = Doc.GetElement(baseLevelId) as Level;
            m_BaseLevel = new Hi_RcLevel(commandData, baseLev);

        }
        /// <summary>
        /// Point-placed columns fill m_Point and take m_Rotate from the location. Curve-placed
        /// columns fill m_Curve only when the curve is a straight Line, and read the angle from the
        /// cross-section rotation parameter. Any other location leaves the fields unchanged.
        /// </summary>
        void InitLocation()
        {
            LocationPoint lp = m_rvtColumn.Location as LocationPoint;
            if (lp != null)
            {
                XYZ rvtPt = lp.Point;
                if (rvtPt == null)
                {
                    return;
                }
                m_Point = Hi_TGeo.TransPt(rvtPt);
                if (lp != null)
                {
                    m_Rotate = lp.Rotation;
                }
            }
            else
            {
                LocationCurve lc = m_rvtColumn.Location as LocationCurve;
                if (lc == null)
                {
                    return;
                }
                Line line = lc.Curve as Line;
                if (line == null)
                {
                    return;
                }
                m_Curve = Hi_TGeo.TransCv(line) as Mi_Line;
                //尝试获取柱子的轴线的转角值。
                m_Rotate = Hi_TPara.GetParaValue<double>(m_rvtColumn, "横截面旋转");
            }
        }
        #endregion

        #region 属性
        public FamilyInstance Instance
        {
            get { return m_rvtColumn; }
        }
        /// <summary>
        /// Setting swaps the element's type; InitData then rebuilds m_Symbol from the element
        /// rather than keeping the passed wrapper.
        /// </summary>
        public Hi_RcFamilySymbol Symbol
        {
            get { return m_Symbol; }
            set 
            {
                if(m_rvtColumn != null)
                {
                    m_rvtColumn.Symbol = value.Symbol;
                    this.InitData();
                }
            }
        }
        /// <summary>
        /// 底部标高
        /// </summary>
        public Hi_RcLevel BaseLevel
        {
            get { return m_BaseLevel; }
            set 
            {
                if(m_rvtColumn!=null)
                {
                    Hi_TPara.SetParaValue(m_rvtColumn, BuiltInParameter.FAMILY_BASE_LEVEL_PARAM, value.rvtLevel.Id);
                    this.InitData();
                }
            }
        }
        public Hi_RcLevel TopLevel
        {
            get { return m_TopLevel; }
            set 
            {
                if(m_rvtColumn != null)
                {
                    Hi_TPara.SetParaValue(m_rvtColumn, BuiltInParameter.FAMILY_TOP_LEVEL_PARAM, value.rvtLevel.Id);
                    this.InitData();
                }
            }
        }
        /// <summary>
        /// mm
        /// </summary>
        public double BaseOffset
        {
            // Rounded to whole millimetres, e.g. a stored 152.4 reads as 152. The setter passes
            // the millimetre value through Hi_TGeo.British before writing it.
            get { return Math.Round(m_BaseOffset); }
            set 
            {
                if(m_rvtColumn!=null)
                {
                    double valueOffset = Hi_TGeo.British(value);
                    Hi_TPara.SetParaValue(m_rvtColumn, BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM, valueOffset);
                    this.InitData();
                }
            }
        }
        /// <summary>
        /// mm
        /// </summary>
        public double TopOffset
        {
            get { return Math.Round(m_TopOffset); }
            set
            {
                if (m_rvtColumn != null)
                {
                    double valueOffset = Hi_TGeo.British(value);
                    Hi_TPara.SetParaValue(m_rvtColumn, BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM, valueOffset);
                    this.InitData();
                }
            }
        }
        /// <summary>
        /// 是否为斜柱
        /// </summary>
        public int SlantedType
        {
            get { return m_SlantedType; }
            set 
            {
                if(m_rvtColumn!=null)
                {
                    Hi_TPara.SetParaValue(m_rvtColumn, BuiltInParameter.SLANTED_COLUMN_TYPE_PARAM, value);
                    this.InitData();
                }
            }
        }
        /// <summary>
        /// 转角（弧度）
        /// </summary>
        public double Rotate
        {
            get 
            { return m_Rotate; }
            set
            {
                if (m_rvtColumn != null)
                {
                    // A non-zero style stores the angle directly in the bend-direction parameter.
                    // Style 0 rotates the element about a vertical line through its location point
                    // by the difference from the cached angle. For example, a current 0.5 rad and
                    // a target 1.5 rad rotate it by 1.0 rad.
                    if(this.SlantedType !=0)
                    {
                        Hi_TPara.SetParaValue(m_rvtColumn, BuiltInParameter.STRUCTURAL_BEND_DIR_ANGLE, value);
                    }
                    else
                    {
                        var lp = m_rvtColumn.Location as LocationPoint;
                        XYZ p1 = lp.Point;
                        XYZ p2 = p1 + new XYZ(0, 0, 10);
                        Line ln = Line.CreateBound(p1,p2);
                        double angle = value - this.Rotate;
                        ElementTransformUtils.RotateElement(Doc, m_rvtColumn.Id, ln, angle);
                    }
                    this.InitData();
                }
            }
        }
        /// <summary>
        /// （自动计算，不需手动赋值）
        /// </summary>
        public Mi_Line Curve
        {
            get { return m_Curve; }
            set 
            {
                // Only has an effect for line-placed columns; point-placed ones return without
                // change.
                LocationCurve lc = m_rvtColumn.Location as LocationCurve;
                if (lc == null) return;
                lc.Curve = Hi_TGeo.TransCv(value.Copy());
                this.InitData();
            }
        }
        /// <summary>
        /// （自动计算，不需手动赋值）
        /// </summary>
        public Mi_XYZ Point
        {
            get { return m_Point; }
            set 
            {
                // Only has an effect for point-placed columns; line-placed ones return without
                // change.
                LocationPoint lp = m_rvtColumn.Location as LocationPoint;
                if (lp == null) return;
                lp.Point = Hi_TGeo.TransPt(value.Copy());
                this.InitData();
            }
        }




        #endregion
    }
}
