/*
 * Wraps a Revit structural framing instance, either a beam or a brace, created along a curve on a
 * reference level or taken from an existing instance. InitData caches commonly used values: type,
 * location curve, end elevations, Y/Z offsets, Y and YZ justification and reference level. Setters
 * that touch those values call InitData again afterwards. Other properties and helper methods read
 * or write the parameter live on each access. Lengths are read in feet and multiplied by 304.8
 * into millimetres, while setters pass millimetre input through Hi_TGeo.British. ActualCurve
 * combines justification, offsets and end elevations with a given section size to derive a
 * positioned line.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Structure;

using RevitTool;
using RevitGeo;
namespace RevitElment
{
    public class Hi_RcFraming:Hi_RcCommandData
    {
        #region 字段——外部
        /// <summary>
        /// Null when OnLoad failed; most members then return defaults or skip writing.
        /// </summary>
        FamilyInstance m_rvtBeam;//包含梁与支座两种构件。

        Hi_RcFamilySymbol m_Symbol;
        #region 框架梁与支座通用属性
        /// <summary>
        /// End elevation offsets in unrounded millimetres; the ElevEnd0 and ElevEnd1 getters round
        /// them.
        /// </summary>
        double m_ElevEnd0;
        double m_ElevEnd1;
        double m_EccY;
        /// <summary>
        /// Raw integer code; ActualCurve only acts on Y codes 0 and 3.
        /// </summary>
        int m_YAlign; //Y轴对正
        double m_EccZ;
        Hi_RcLevel m_RefLevel;
        Mi_Curve m_Curve;
        #endregion
        #region 框架梁独有属性
        /// <summary>
        /// ActualCurve uses the whole-beam YAlign/ZAlign when this is 0, and the per-end start/end
        /// values when it is 1.
        /// </summary>
        int m_YZAlign; //YZ轴对正
        #endregion
        #endregion

        #region 构造函数
        /// <summary>
        /// If creation fails, InitData is skipped and the wrapper has no element, so its cached
        /// fields keep their defaults.
        /// </summary>
        public Hi_RcFraming(
            ExternalCommandData cmdData, Hi_RcFamilySymbol familySymbol, 
            Mi_Curve curve, Hi_RcLevel lev, bool isBrace=false):base(cmdData)
        {
            if (!OnLoad(familySymbol.Symbol, curve, lev.rvtLevel, isBrace)) return;
            this.InitData();
        }
        /// <summary>
        /// Picks Brace or Beam as the structural type and activates the symbol before placement. It
        /// then creates the instance along the converted curve and regenerates so its parameters
        /// can be read. Any exception is caught and reported as false, leaving m_rvtBeam unset.
        /// </summary>
        bool OnLoad(FamilySymbol familySymbol, Mi_Curve curve
            , Level lev, bool isBrace)
        {
            try
            {
                var structuralType = StructuralType.Beam;
                if (isBrace)
                {
                    structuralType = StructuralType.Brace;
                }
                Curve actualLine= Hi_TGeo.TransCv(curve.Copy());
                if (familySymbol.IsActive == false)
                {
                    familySymbol.Activate();
                }
                this.m_rvtBeam = Doc.Create.NewFamilyInstance(actualLine,
                    familySymbol, lev, structuralType);
                Doc.Regenerate();
                return true;
            }
            catch
            {
                return false;
            }
        }
        public Hi_RcFraming(
            ExternalCommandData cmdData, FamilyInstance rvtBeam):base(cmdData)
        {
            m_rvtBeam = rvtBeam;
            this.InitData();
        }
        /// <summary>
        /// The curve is read first, then the type and the cached parameters. Each length is
        /// converted from feet, e.g. 0.5 ft × 304.8 = 152.4 mm. The reference level is looked up by
        /// element id; a failed cast wraps null.
        /// </summary>
        void InitData()
        {
            if (m_rvtBeam == null) return;
            this.InitCurve();
            m_Symbol = new Hi_RcFamilySymbol(commandData, m_rvtBeam.Symbol);
            m_ElevEnd0 =Hi_TPara.GetParaValue<double>(
                m_rvtBeam, "起点标高偏移")*304.8;
            m_ElevEnd1 = Hi_TPara.GetParaValue<double>(
                m_rvtBeam, "终点标高偏移")*304.8;
            m_EccY = Hi_TPara.GetParaValue<double>(
                m_rvtBeam, "Y 轴偏移值") * 304.8;
            m_YAlign = Hi_TPara.GetParaValue<int>(
                m_rvtBeam, "Y 轴对正");
            m_YZAlign = Hi_TPara.GetParaValue<int>(
                m_rvtBeam, "YZ 轴对正");
            m_EccZ = Hi_TPara.GetParaValue<double>(
                m_rvtBeam, "Z 轴偏移值") * 304.8;
            var id = Hi_TPara.GetParaValue<ElementId>(
                m_rvtBeam,"参照标高" );
            Level lev = Doc.GetElement(id) as Level;
            m_RefLevel = new Hi_RcLevel(commandData, lev);
        }
        /// <summary>
        /// Leaves m_Curve null when the element has no location, a non-curve location or a null
        /// curve, so Curve can return null.
        /// </summary>
        void InitCurve()
        {
            Location rvtLocation0 = m_rvtBeam.Location;
            if (rvtLocation0 == null) 
            { m_Curve = null;
                return;
            }
            LocationCurve rvtLocation = rvtLocation0 as LocationCurve;
            if (rvtLocation == null) 
            {
                m_Curve = null;
                return; 
            }
            if (rvtLocation.Curve == null) 
            {
                m_Curve = null;
                return; 
            }
            m_Curve = Hi_TGeo.TransCv(rvtLocation.Curve);
        }
        #endregion
        #region 属性
        public FamilyInstance Instance
        {
            get { return m_rvtBeam; }
        }
        /// <summary>
        /// 此构件的族类型（非自动赋值）
        /// </summary>
        public Hi_RcFamilySymbol Symbol
        {
            // Setting replaces the element's type; m_Symbol is then rebuilt from the element by
            // InitData.
            get { return m_Symbol; }
            set
            {
                if (m_rvtBeam != null)
                {
                    m_rvtBeam.Symbol = value.Symbol;
                    this.InitData();
                }
            }
        }
        /// <summary>
        /// Computed from the element on each call rather than cached; false when there is no
        /// element.
        /// </summary>
        public bool IsBrace
        {
            get 
            {
                if(m_rvtBeam != null && m_rvtBeam.StructuralType == StructuralType.Brace)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// 起点标高偏移
        /// </summary>
        public double ElevEnd0
        {
            // Rounded to whole millimetres, e.g. -99.6 reads as -100; the setter refreshes the
            // cache through InitData.
            get { return Math.Round(m_ElevEnd0); }
            set 
            {
                if(m_rvtBeam!=null)
                {
                    double valueTemp = Hi_TGeo.British(value);
                    Hi_TPara.SetParaValue(m_rvtBeam,
                        BuiltInParameter.STRUCTURAL_BEAM_END0_ELEVATION, valueTemp);
                    this.InitData();
                }
            }
        }
        /// <summary>
        /// 终点标高偏移
        /// </summary>
        public double ElevEnd1
        {
            get { return Math.Round(m_ElevEnd1); }
            set
            {
                if (m_rvtBeam != null)
                {
                    double valueTemp = Hi_TGeo.British(value);
                    Hi_TPara.SetParaValue(m_rvtBeam,
                        BuiltInParameter.STRUCTURAL_BEAM_END1_ELEVATION, valueTemp);
                    this.InitData();
                }
            }
        }
        /// <summary>
        /// Extensions and cutbacks are not cached, so their setters skip InitData. The getters read
        /// live and return 0 when there is no element.
        /// </summary>
        public double StartExtension
        {
            get
            {
                double value = 0;
                if(m_rvtBeam!=null)
                {
                    value = Hi_TPara.GetParaValue<double>(m_rvtBeam, "开始延伸");
                    value *= 304.8;
                }
                return value;
            }
            set
            {
                if (m_rvtBeam != null)
                {
                    double valueTemp = Hi_TGeo.British(value);
                    Hi_TPara.SetParaValue(m_rvtBeam,
                        BuiltInParameter.START_EXTENSION, valueTemp);
                }
            }
        }
        public double EndExtension
        {
            get
            {
                double value = 0;
                if (m_rvtBeam != null)
                {
                    value = Hi_TPara.GetParaValue<double>(m_rvtBeam, "端点延伸");
                    value *= 304.8;
                }
                return value;
            }
            set
            {
                if (m_rvtBeam != null)
                {
                    double valueTemp = Hi_TGeo.British(value);
                    Hi_TPara.SetParaValue(m_rvtBeam,
                        BuiltInParameter.END_EXTENSION, valueTemp);
                }
            }
        }
        /// <summary>
        /// Same pattern as the extensions: a live read converted to millimetres, and a write with
        /// no cache refresh.
        /// </summary>
        public double StartCutBack
        {
            get
            {
                double value = 0;
                if (m_rvtBeam != null)
                {
                    value = Hi_TPara.GetParaValue<double>(m_rvtBeam, "起点连接缩进");
                    value *= 304.8;
                }
                return value;
            }
            set
            {
                if (m_rvtBeam != null)
                {
                    double valueTemp = Hi_TGeo.British(value);
                    Hi_TPara.SetParaValue(m_rvtBeam,
                        BuiltInParameter.START_JOIN_CUTBACK, valueTemp);
                }
            }
        }
        public double EndCutBack
        {
            get
            {
                double value = 0;
                if (m_rvtBeam != null)
                {
                    value = Hi_TPara.GetParaValue<double>(m_rvtBeam, "端点连接缩进");
                    value *= 304.8;
                }
                return value;
            }
            set
            {
                if (m_rvtBeam != null)
                {
                    double valueTemp = Hi_TGeo.British(value);
                    Hi_TPara.SetParaValue(m_rvtBeam,
                        BuiltInParameter.END_JOIN_CUTBACK, valueTemp);
                }
            }
        }
        /// <summary>
        /// 顶部高程（只读）
        /// </summary>
        public double TopElevation
        {
            // Read-only elevation reported by the element, converted to millimetres; 0 when there
            // is no element.
            get
            {
                double value = 0;
                if (m_rvtBeam != null)
                {
                    value = Hi_TPara.GetParaValue<double>(m_rvtBeam, "顶部高程");
                    value *= 304.8;
                }
                return value;
            }
        }
        /// <summary>
        /// 底部高程（只读）
        /// </summary>
        public double BottomElevation
        {
            get
            {
                double value = 0;
                if (m_rvtBeam != null)
                {
                    value = Hi_TPara.GetParaValue<double>(m_rvtBeam, "底部高程");
                    value *= 304.8;
                }
                return value;
            }
        }
        /// <summary>
        /// Y 轴偏移，输入值类型为毫米
        /// </summary>
        public double EccY
        {
            // Unlike ElevEnd0/1, this getter returns the cached value unrounded.
            get { return m_EccY; }
            set
            {
                if (m_rvtBeam != null)
                {
                    double valueTemp = Hi_TGeo.British(value);
                    Hi_TPara.SetParaValue(m_rvtBeam,
                        BuiltInParameter.Y_OFFSET_VALUE, valueTemp);
                    this.InitData();
                }
            }
        }
        /// <summary>
        /// 横截面旋转（角度）
        /// </summary>
        public double Rotation
        {
            // Read and written as the raw parameter value with no unit conversion, unlike the
            // length properties; the setter does not refresh any cache.
            get
            {
                double value = 0;
                if (m_rvtBeam != null)
                {
                    value = Hi_TPara.GetParaValue<double>(m_rvtBeam, "横截面旋转");
                }
                return value;
            }
            set
            {
                if (m_rvtBeam != null)
                {
                    Hi_TPara.SetParaValue(m_rvtBeam,
                        BuiltInParameter.STRUCTURAL_BEND_DIR_ANGLE,
                        value);
                }
            }
        }
        /// <summary>
        /// Y 轴对正
        /// </summary>
        public int YAlign
        {
            // Cached integer code; setting it writes the Y justification parameter and re-reads
            // all cached fields.
            get { return m_YAlign; }
            set
            {
                if (m_rvtBeam != null)
                {
                    Hi_TPara.SetParaValue(m_rvtBeam,
                        BuiltInParameter.Y_JUSTIFICATION, value);
                    this.InitData();
                }
            }
        }
        /// <summary>
        /// Z 轴偏移，输入值类型为毫米
        /// </summary>
        public double EccZ
        {
            // Cached in millimetres and unrounded, like EccY.
            get { return m_EccZ; }
            set
            {
                if (m_rvtBeam != null)
                {
                    double valueTemp = Hi_TGeo.British(value);
                    Hi_TPara.SetParaValue(m_rvtBeam,
                        BuiltInParameter.Z_OFFSET_VALUE, valueTemp);
                    this.InitData();
                }
            }
        }
        public Hi_RcLevel RefLevel
        {
            get {

                return m_RefLevel; 
            }
            // Writes the new level's id, then InitData resolves m_RefLevel again from the element.
            set
            {
                if (m_rvtBeam != null)
                {
                    Hi_TPara.SetParaValue(
                        m_rvtBeam, BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM, value.rvtLevel.Id);
                    this.InitData();
                }
            }
        }
        /// <summary>
        /// 当前构件的定位曲线（调用的是LocationCurve参数。）
        /// </summary>
        public Mi_Curve Curve
        {
            get { return m_Curve; }
            // Writes the converted curve into the LocationCurve; the getter then returns the curve
            // as re-read from the element. It returns without change when the location is not a
            // curve.
            set
            {
                Location rvtLocation = m_rvtBeam.Location;
                if (rvtLocation == null) return;
                LocationCurve locationCurve =
                    rvtLocation as LocationCurve;
                if (locationCurve == null) return;
                locationCurve.Curve = Hi_TGeo.TransCv(value);
                this.InitData();
            }
        }
        /// <summary>
        /// Works on a copy so the cached curve stays unchanged. Offsets with an absolute value of 1
        /// or less are ignored. Otherwise EccZ is added to both end Z values, then EccY shifts the
        /// curve sideways through OffsetBy. For example, EccZ 0.5 is skipped, while EccZ 200 adds
        /// 200 to each end.
        /// </summary>
        public Mi_Curve EccCurve
        {
            get
            {
                Mi_Curve ac = this.Curve.Copy();
                if (Math.Abs(this.EccZ) > 1)
                {
                    ac.EndPoint1.SetZ(ac.EndPoint1.Z + this.EccZ);
                    ac.EndPoint2.SetZ(ac.EndPoint2.Z + this.EccZ);
                }
                if (Math.Abs(this.EccY) > 1)
                {
                    ac = ac.OffsetBy(this.EccY);
                }
                return ac;
            }
        }
        #region 框架梁属性
        /// <summary>
        /// Z 轴对正
        /// </summary>
        public int ZAlign
        {
            // Not cached: read live, with 0 returned when there is no element.
            get 
            {
                int value = 0;
                if (m_rvtBeam != null)
                {
                    value = Hi_TPara.GetParaValue<int>(m_rvtBeam, "Z 轴对正");
                }
                return value;
            }
            set
            {
                if (m_rvtBeam != null)
                {
                    Hi_TPara.SetParaValue(m_rvtBeam,
                        BuiltInParameter.Z_JUSTIFICATION, value);
                }
            }
        }
        /// <summary>
        /// Always returns a new wrapper; it wraps null when there is no element or the id does not
        /// resolve to a Level. The setter does not refresh the cache.
        /// </summary>
        public Hi_RcLevel StartLevel
        {
            get
            {
                Level rvtLevel = null;
                if(m_rvtBeam!=null)
                {
                    var id = Hi_TPara.GetParaValue<ElementId>(
                      m_rvtBeam, "起点附着标高参照");
                    rvtLevel = Doc.GetElement(id) as Level;
                }
                return new Hi_RcLevel(commandData, rvtLevel);
            }
            set
            {
                if (m_rvtBeam != null)
                {
                    Hi_TPara.SetParaValue(
                        m_rvtBeam, BuiltInParameter.STRUCTURAL_ATTACHMENT_START_LEVEL_REFERENCE, value.rvtLevel.Id);
                }
            }
        }
        /// <summary>
        /// Attachment elevation at the start, converted to millimetres on read; writing does not
        /// refresh the cache.
        /// </summary>
        public double StartElevation
        {
            get
            {
                double value = 0;
                if (m_rvtBeam != null)
                {
                    value = Hi_TPara.GetParaValue<double>(m_rvtBeam, "起点附着高程");
                    value *= 304.8;
                }
                return value;
            }
            set
            {
                if (m_rvtBeam != null)
                {
                    double valueTemp = Hi_TGeo.British(value);
                    Hi_TPara.SetParaValue(m_rvtBeam,
                        BuiltInParameter.STRUCTURAL_ATTACHMENT_START_VALUE_ELEVATION, valueTemp);
                }
            }
        }
        /// <summary>
        /// Mirror of StartLevel for the end attachment level; always returns a new wrapper.
        /// </summary>
        public Hi_RcLevel EndLevel
        {
            get
            {
                Level rvtLevel = null;
                if (m_rvtBeam != null)
                {
                    var id = Hi_TPara.GetParaValue<ElementId>(
                        m_rvtBeam, "终点附着标高参照");
                    rvtLevel = Doc.GetElement(id) as Level;
                }
                return new Hi_RcLevel(commandData, rvtLevel);
            }
            set
            {
                if (m_rvtBeam != null)
                {
                    Hi_TPara.SetParaValue(
                        m_rvtBeam, BuiltInParameter.STRUCTURAL_ATTACHMENT_END_LEVEL_REFERENCE, value.rvtLevel.Id);
                }
            }
        }
        /// <summary>
        /// Attachment elevation at the end, in millimetres; writing does not refresh the cache.
        /// </summary>
        public double EndElevation
        {
            get
            {
                double value = 0;
                if (m_rvtBeam != null)
                {
                    value = Hi_TPara.GetParaValue<double>(m_rvtBeam, "终点附着高程");
                    value *= 304.8;
                }
                return value;
            }
            set
            {
                if (m_rvtBeam != null)
                {
                    double valueTemp = Hi_TGeo.British(value);
                    Hi_TPara.SetParaValue(m_rvtBeam,
                        BuiltInParameter.STRUCTURAL_ATTACHMENT_END_VALUE_ELEVATION, valueTemp);
                }
            }
        }
        #endregion
        #endregion

        #region 补充功能函数
        /// <summary>
        /// Returns the value cached by InitData, unlike the other helpers below, which read live.
        /// </summary>
        public int YZAlign()
        {
            return m_YZAlign;
        }

        /// <summary>
        /// Per-end justification codes used by ActualCurve when YZAlign is 1; each returns 0 when
        /// there is no element.
        /// </summary>
        public int StartYAlign()
        {
            int value = 0;
            if (m_rvtBeam != null)
            {
                value = Hi_TPara.GetParaValue<int>(m_rvtBeam, "起点 Y 轴对正");
            }
            return value;
        }
        /// <summary>
        /// "终点 Y 轴对正"
        /// </summary>
        /// <returns></returns>
        public int EndYAlign()
        {
            int value = 0;
            if (m_rvtBeam != null)
            {
                value = Hi_TPara.GetParaValue<int>(m_rvtBeam, "终点 Y 轴对正");
            }
            return value;
        }

        /// <summary>
        /// Millimetres rounded to an integer, e.g. a stored 0.16404 ft gives 50.0 mm and returns
        /// 50.
        /// </summary>
        public int StartEccY()
        {
            int value = 0;
            if (m_rvtBeam != null)
            {
                value = (int)Math.Round(Hi_TPara.GetParaValue<double>(m_rvtBeam, "起点 Y 轴偏移值") * 304.8);
            }
            return value;
        }
        /// <summary>
        /// "终点 Y 轴偏移值"
        /// </summary>
        /// <returns></returns>
        public int EndEccY()
        {
            int value = 0;
            if (m_rvtBeam != null)
            {
                value = (int)Math.Round(Hi_TPara.GetParaValue<double>(m_rvtBeam, "终点 Y 轴偏移值") * 304.8);
            }
            return value;
        }

        public int StartZAlign()
        {
            int value = 0;
            if (m_rvtBeam != null)
            {
                value = Hi_TPara.GetParaValue<int>(m_rvtBeam, "起点 Z 轴对正");
            }
            return value;
        }
        /// <summary>
        /// "终点 Z 轴对正"
        /// </summary>
        /// <returns></returns>
        public int EndZAlign()
        {
            int value = 0;
            if (m_rvtBeam != null)
            {
                value = Hi_TPara.GetParaValue<int>(m_rvtBeam, "终点 Z 轴对正");
            }
            return value;
        }

        public int StartEccZ()
        {
            int value = 0;
            if (m_rvtBeam != null)
            {
                value = (int)Math.Round(Hi_TPara.GetParaValue<double>(m_rvtBeam, "起点 Z 轴偏移值") * 304.8);
            }
            return value;
        }
        /// <summary>
        /// "终点 Z 轴偏移值"
        /// </summary>
        /// <returns></returns>
        public int EndEccZ()
        {
            int value = 0;
            if (m_rvtBeam != null)
            {
                value = (int)Math.Round(Hi_TPara.GetParaValue<double>(m_rvtBeam, "终点 Z 轴偏移值") * 304.8);
            }
            return value;
        }
        /// <summary>
        /// beamB:梁宽,输入值类型为毫米;
        /// beamH:梁高,输入值类型为毫米;
        /// </summary>
        /// <param name="beamB"></param>
        /// <param name="beamH"></param>
        /// <returns></returns>
        public Mi_Curve ActualCurve(double beamB, double beamH)
        {
            if (m_rvtBeam == null) return null;
            // v0/v1 are sideways offsets and z0/z1 are heights at the start and end. Both start at
            // 0, so unrecognised codes, or a YZAlign other than 0 or 1, add nothing.
            double z0 = 0, z1 = 0;
            double v0 = 0, v1 = 0;
            int valueYZ = this.YZAlign();
            if (valueYZ == 0)
            {
                // Whole-beam mode: Y code 0 shifts by -B/2 and 3 by +B/2; Z code 1 raises by H/2
                // and 3 by H. Both ends get the same shift plus EccY.
                int y = this.YAlign;
                int z = this.ZAlign;
                //起点
                if (y == 0)
                    v0 -= beamB * 0.5;
                else
                {
                    if (y == 3)
                        v0 += beamB * 0.5;
                }
                if (z == 1)
                    z0 += beamH * 0.5;
                else if (z == 3)
                    z0 += beamH;
                //终点
                if (y == 0)
                    v1 -= beamB * 0.5;
                else
                {
                    if (y == 3)
                        v1 += beamB * 0.5;
                }
                if (z == 1)
                    z1 += beamH * 0.5;
                else if (z == 3)
                    z1 += beamH;
                //修饰
                v0 += this.EccY;
                v1 += this.EccY;
            }
            else if (valueYZ == 1)
            {
                //v0
                int yStart = this.StartYAlign();
                // Per-end mode: each end uses its own Y and Z codes and its own integer-millimetre
                // Y offset, so v0 and v1 can differ.
                if (yStart == 0)
                    v0 -= beamB * 0.5;
                else if (yStart == 3)
                    v0 += beamB * 0.5;
                //v1
                int yEnd = this.EndYAlign();
                if (yEnd == 0)
                    v1 -= beamB * 0.5;
                else if (yEnd == 3)
                    v1 += beamB * 0.5;
                //修饰
                v0 += this.StartEccY();
                v1 += this.EndEccY();
                //z0
                int zStart = this.StartZAlign();
                if (zStart == 1)
                    z0 += beamH * 0.5;
                else if (zStart == 3)
                    z0 += beamH;
                //z1
                int zEnd = this.EndZAlign();
                if (zEnd == 1)
                    z1 += beamH * 0.5;
                else if (zEnd == 3)
                    z1 += beamH;
            }
            // End elevation offsets are added on top of the justification height; these getters
            // are already rounded to whole millimetres.
            z0 += this.ElevEnd0;
            z1 += this.ElevEnd1;
            Mi_Curve cv = this.Curve.Copy();
            // The copy is flattened to Z 0 so the final end heights come only from z0 and z1; the
            // curve's own Z values are discarded.
            cv.EndPoint1.SetZ(0);
            cv.EndPoint2.SetZ(0);
            //修饰
            if (Math.Abs(v0) > 1e-6 || Math.Abs(v1) > 1e-6)
            {
                // Equal offsets shift the whole curve once. Different offsets build two offset
                // curves and take the start from the first and the end from the second. For
                // example, v0 -100 and v1 50 give a start offset by -100 and an end offset by 50.
                if (Math.Abs(v0 - v1) < 1e-6)
                {
                    cv = cv.OffsetBy(v0);
                }
                else
                {
                    Mi_Curve cv0 = cv.OffsetBy(v0);
                    Mi_Curve cv1 = cv.OffsetBy(v1);
                    cv.EndPoint1 = cv0.EndPoint1;
                    cv.EndPoint2 = cv1.EndPoint2;
                }
            }
            // Heights are set last, so they override whatever Z the offsetting produced.
            cv.EndPoint1.SetZ(z0);
            cv.EndPoint2.SetZ(z1);
            return cv;
        }
        #endregion
    }
}
