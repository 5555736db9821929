/*
 * Wraps a single Revit floor. It either adopts an existing Floor or creates a flat or sloped one
 * from a polycurve, then caches its level, type, offset and structural flag in InitData. Property
 * setters write the Revit parameter and call InitData again, so the cached values follow the
 * element. The geometry queries read the first solid of the floor. BoundaryPlan lazily extracts
 * the largest face's edge loops in millimetres with the biggest loop first; IsInclined and
 * ModifySlab build on that cache; PlateInfo separately splits the top face's loops into outlines
 * and holes. Creating or modifying elements needs an open Revit transaction, as Revit requires for
 * any model change.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitGeo;
using RevitTool;
using System;
using System.Collections.Generic;

namespace RevitElment
{
    /// <summary>
    /// 楼板构件的交互类
    /// </summary>
    public class Hi_RcFloor : Hi_RcCommandData
    {
        /// <summary>
        /// 板图元
        /// </summary>
        private Floor  m_rvtFloor;

        /// <summary>
        /// 洞口
        /// </summary>
        private Opening m_rvtOpening;

        /// <summary>
        /// 所在的标高
        /// </summary>
        private Hi_RcLevel m_Level;

        /// <summary>
        /// 自标高偏移
        /// </summary>
        private double m_EccZ;

        /// <summary>
        /// 楼板类型
        /// </summary>
        private Hi_RcFloorType m_Type;

        /// <summary>
        /// 结构参数
        /// </summary>
        private int m_Structural;

        /// <summary>
        /// 边界
        /// </summary>
        private List<Mi_Area> m_BoundaryPlan;

        /// <summary>
        /// 是否倾斜
        /// </summary>
        private bool m_IsInclined;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="flr"></param>
        /// <remarks></remarks>
        public Hi_RcFloor(ExternalCommandData cmdData, Floor flr) : base(cmdData)
        {
            // Adopts an existing floor without touching the model; InitData then fills the cached
            // fields from its parameters.
            m_rvtFloor = flr;
            InitData();
        }

        /// <summary>
        /// 利用边界线和楼板类型添加楼板
        /// </summary>
        /// <param name="floorType"></param>
        /// <param name="floorPc"></param>
        /// <param name="lev"></param>
        /// <remarks></remarks>
        public Hi_RcFloor(ExternalCommandData cmdData, Hi_RcFloorType floorType, Mi_PolyCurve floorPc, Hi_RcLevel lev) : base(cmdData)
        {
            // If OnLoad fails, m_rvtFloor stays null, and InitData returns early, leaving every
            // cached field at its default.
            OnLoad(floorType.floorType, floorPc, lev.rvtLevel);
            InitData();
        }

        /// <summary>
        /// 利用边界线和楼板类型添加楼板
        /// </summary>
        /// <param name="floorType"></param>
        /// <param name="floorPc"></param>
        /// <param name="lev"></param>
        /// <remarks></remarks>
        public Hi_RcFloor(ExternalCommandData cmdData, Hi_RcFloorType floorType, Mi_PolyCurve floorPc, Mi_Line LnSloping, double slope, Hi_RcLevel lev) : base(cmdData)
        {
            // Same as the flat constructor, but OnLoad takes the sloping branch because LnSloping
            // is passed.
            OnLoad(floorType.floorType, floorPc, lev.rvtLevel, LnSloping, slope );
            InitData();
        }

        /// <summary>
        /// 楼板加载成构件
        /// </summary>
        /// <param name="floorType"></param>
        /// <param name="floorPc"></param>
        /// <param name="lev"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        private bool OnLoad(FloorType floorType, Mi_PolyCurve floorPc, Level lev, Mi_Line LnSloping = null, double slope = 0)
        {
            // Any exception from conversion or creation is swallowed and reported as false;
            // m_rvtFloor keeps whatever it held before the failing step.
            try
            {
                CurveArray arr = new CurveArray();
                // The polycurve is purged in place before its segments are read, so the caller's
                // object is changed too.
                floorPc.Purge();
                for (int i = 0, loopTo = floorPc.SegNum - 1; i <= loopTo; i++)
                {
                    // Each segment is copied before conversion so that the conversion cannot alter
                    // the caller's polycurve; the converted curves form the closed profile in
                    // segment order.
                    Curve cv = Hi_TGeo.TransCv(floorPc.GetSegCurve(i).Copy());
                    arr.Append(cv);
                }

                if(LnSloping == null)
                {
                    // A flat floor is created as structural (the true argument) with an upward
                    // normal.
                    m_rvtFloor = Doc.Create.NewFloor(arr, floorType, lev, true, XYZ.BasisZ);
                }
                else
                {
                    // The slope arrow is copied and both end points are dropped to Z = 0. NewSlab
                    // needs the arrow only for its plan direction, and the level supplies the
                    // height.
                    var newLine = LnSloping.Copy() as Mi_Line;
                    newLine.EndPoint1.SetZ(0); newLine.EndPoint2.SetZ(0);
                    Line cv2 = Hi_TGeo.TransCv(newLine) as Line;
                    if(cv2 == null)
                    {
                        // Returns false when the converted arrow is not a Line, for example if
                        // conversion yields another curve type; no element is created in that
                        // case.
                        return false;
                    }
                    // NewSlab takes no floor type, so the type is assigned separately on the next
                    // line for both branches.
                    m_rvtFloor = Doc.Create.NewSlab(arr, lev, cv2, slope, true);
                }
                m_rvtFloor.FloorType = floorType;
                return true;
            }
            catch {
                return false;
            }
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        /// <remarks></remarks>
        private void InitData()
        {
            // Nothing is cached when no floor exists, for example after OnLoad failed.
            if (m_rvtFloor == null)
                return;
            // The level id is read through the parameter named 标高 and resolved to a Level before
            // being wrapped.
            var plId = Hi_TPara.GetParaValue<ElementId>(m_rvtFloor, "标高");
            Level rvtlev = Doc.GetElement(plId) as Level;
            m_Level = new Hi_RcLevel(commandData, rvtlev);
            FloorType rvtType = m_rvtFloor.FloorType;
            // The wrapper is built first and replaced with null when the floor has no type, so
            // Type returns null in that case.
            m_Type = new Hi_RcFloorType(commandData, rvtType);
            if (rvtType == null)
            {
                m_Type = null;
            }

            // 结构部分
            m_EccZ = Hi_TPara.GetParaValue<double>(m_rvtFloor, "自标高的高度偏移") * 304.8;
            m_Structural = Hi_TPara.GetParaValue<int>(m_rvtFloor, "结构");
        }

        /// <summary>
        /// 初始化板面外轮廓
        /// </summary>
        /// <remarks></remarks>
        private void InitBoundary()
        {
            // The existing list is reused and cleared, but later steps may replace it with a new
            // list instance.
            if (m_BoundaryPlan != null)
            {
                m_BoundaryPlan.Clear();
            }
            else
            {
                m_BoundaryPlan = new List<Mi_Area>();
            }

            try
            {
                // 板的出图线
                GeometryElement geoe = m_rvtFloor.get_Geometry(new Options());
                // Only the first Solid in the geometry is processed; the break at the end of the
                // loop body stops after it.
                foreach (var geo in geoe)
                {
                    Solid s = geo as Solid;
                    if (s == null)
                    {
                        continue;
                    }
                    double maxArea = 0.0;
                    // 找到最大面
                    Face maxFace = null;
                    foreach (Face face in s.Faces)
                    {
                        // Keeps the largest planar or ruled face. maxArea is raised for any larger
                        // face, so a larger face of another kind raises the threshold without
                        // becoming maxFace.
                        if (face.Area > maxArea)
                        {
                            // 判断是平面还是直纹面
                            PlanarFace pf = face as PlanarFace;
                            RuledFace rf = face as RuledFace;
                            if (pf != null)
                            {
                                maxFace = pf;
                            }
                            else if (rf != null)
                            {
                                maxFace = rf;
                            }
                            maxArea = face.Area;
                        }
                    }

                    // With no usable face, the method returns and leaves the boundary list empty.
                    if (maxFace == null)
                        return;

                    foreach (EdgeArray edges in maxFace.EdgeLoops)
                    {
                       
                        List<Mi_Curve> curves = new List<Mi_Curve>();
                        // Loops with fewer than three edges are ignored because they cannot
                        // enclose an area.
                        if (edges.Size >= 3)
                        {
                            for (int j = 0; j < edges.Size; j++)
                            {
                                Curve cv = edges[j].AsCurve();
                                // End points are scaled from feet to millimetres, so every
                                // boundary value, including the 50 tolerance in IsInclined, is in
                                // millimetres.
                                XYZ p1 = cv.GetEndPoint(0) * 304.8;
                                XYZ p2 = cv.GetEndPoint(1) * 304.8;
                                Mi_XYZ mp1 = new Mi_XYZ(p1.X, p1.Y, p1.Z);
                                Mi_XYZ mp2 = new Mi_XYZ(p2.X, p2.Y, p2.Z);
                                // A cyclic edge is treated as an Arc and rebuilt from its two end
                                // points and its scaled centre; every other edge becomes a
                                // straight line between its end points.
                                if (cv.IsCyclic)
                                {
                                    Arc arc = cv as Arc;
                                    XYZ c = arc.Center * 304.8;
                                    Mi_XYZ mc = new Mi_XYZ(c.X, c.Y, c.Z);
                                    Mi_Arc la = new Mi_Arc(mp1, mp2, mc);
                                    curves.Add(la);
                                }
                                else
                                {
                                    Mi_Line l1 = new Mi_Line(mp1, mp2);
                                    curves.Add(l1);
                                }
                            }
                            Mi_Area area = new Mi_Area(curves);
                            m_BoundaryPlan.Add(area);
                        }
                    }
                    // Stops after the first solid, so loops from any further solids are never
                    // read.
                    break;
                }

                // An empty result is replaced by a fresh empty list, so callers always receive a
                // non-null list.
                if (m_BoundaryPlan.Count == 0)
                    // 有些楼板修改操作可能会导致动作失败
                    m_BoundaryPlan = new List<Mi_Area>();

                // 交换到最大轮廓
                {
                    // Finds the loop with the largest Square(). With areas [10, 40, 25], maxIndex
                    // becomes 1. On ties, the strict comparison keeps the earlier loop.
                    double maxSqr = 0;
                    int maxIndex = 0;
                    for (int i = 0; i < m_BoundaryPlan.Count; i++)
                    {
                        Mi_Area area = m_BoundaryPlan[i];
                        if (maxSqr < area.Square())
                        {
                            maxIndex = i;
                            maxSqr = area.Square();
                        }
                    }

                    // 排序
                    {
                        // Rebuilds the list with the largest loop first and the others in their
                        // original order, so [10, 40, 25] becomes [40, 10, 25]. Callers rely on
                        // index 0 being the outer outline.
                        List<Mi_Area> newQPs = new List<Mi_Area>();
                        newQPs.Add(m_BoundaryPlan[maxIndex]);
                        for (int i = 0; i < m_BoundaryPlan.Count; i++)
                        {
                            if (i != maxIndex)
                            {
                                newQPs.Add(m_BoundaryPlan[i]);
                            }
                        }
                        m_BoundaryPlan = newQPs;
                    }
                }
            }
            catch
            {
                // Any failure during extraction leaves an empty boundary rather than a partial
                // one.
                m_BoundaryPlan = new List<Mi_Area>();
            }
        }

        /// <summary>
        /// 开洞操作
        /// </summary>
        /// <param name="pcHole"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        public bool Opening(Mi_PolyCurve pcHole)
        {
            try
            {
                // The hole profile is converted segment by segment like the floor profile, but
                // without purging the input polycurve.
                CurveArray arr = new CurveArray();
                for (int i = 0, loopTo = pcHole.SegNum - 1; i <= loopTo; i++)
                {
                    Curve cv = Hi_TGeo.TransCv(pcHole.GetSegCurve(i).Copy());
                    arr.Append(cv);
                }
                // The opening is cut perpendicular to the floor face (the true argument). Only the
                // most recent opening is kept in m_rvtOpening.
                m_rvtOpening = Doc.Create.NewOpening(m_rvtFloor, arr, true);
                return true;
            }
            catch
            {
                // A failed cut returns false and keeps the previous opening reference.
                return false;
            }
        }

        /// <summary>
        /// 属性:逻辑标高
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public Hi_RcLevel Level
        {
            get { return m_Level; }
            set
            {
                // Setters in this class do nothing when no floor exists. Otherwise they write the
                // Revit parameter and then rerun InitData, so the getter reflects what Revit
                // actually stored.
                if (m_rvtFloor != null)
                {
                    // The level is written through the built-in LEVEL_PARAM, while InitData reads
                    // it back through the parameter named 标高.
                    Hi_TPara.SetParaValue(m_rvtFloor, BuiltInParameter.LEVEL_PARAM, value.rvtLevel.Id);
                    InitData();
                }
            }
        }

        /// <summary>
        /// 当前实例构件
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public Floor Instance
        {
            // Null when the floor could not be created.
            get { return m_rvtFloor; }
        }

        /// <summary>
        /// 当前洞口构件
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public Opening opening
        {
            // Null until Opening succeeds.
            get { return m_rvtOpening; }
        }

        /// <summary>
        /// 属性:自标高偏移
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public double EccZ
        {
            // Returns the millimetre value cached by InitData.
            get { return m_EccZ; }
            set
            {
                if (m_rvtFloor != null)
                {
                    // The incoming value is passed through Hi_TGeo.British before being written,
                    // and InitData reads it back multiplied by 304.8.
                    double feet = Hi_TGeo.British(value);
                    Hi_TPara.SetParaValue(m_rvtFloor, BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM, feet);
                    InitData();
                }
            }
        }

        /// <summary>
        /// 楼板类型
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public Hi_RcFloorType Type
        {
            get { return m_Type; }
            set
            {
                if (m_rvtFloor != null)
                {
                    // value must be non-null here, because its floorType is read directly.
                    m_rvtFloor.FloorType = value.floorType;
                    InitData();
                }
            }
        }

        /// <summary>
        /// 属性:结构
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public int Structural
        {
            get { return m_Structural; }
            set
            {
                if (m_rvtFloor != null)
                {
                    // The value is written as an int to the built-in structural flag and reread by
                    // InitData.
                    Hi_TPara.SetParaValue(m_rvtFloor, BuiltInParameter.FLOOR_PARAM_IS_STRUCTURAL, value);
                    InitData();
                }
            }
        }

        /// <summary>
        /// 获取板边界
        /// </summary>
        /// <returns></returns>
        /// <remarks></remarks>
        public List<Mi_Area> BoundaryPlan()
        {
            // The boundary is computed once and cached. Later edits to the floor are not reflected
            // until InitBoundary runs again, as ModifySlab does.
            if (m_BoundaryPlan == null)
            {
                InitBoundary();
            }
            return m_BoundaryPlan;
        }

        /// <summary>
        /// 获取板的最大边界轮廓的轮廓和孔信息
        /// </summary>
        /// <param name="plans">轮廓信息</param>
        /// <param name="holes">孔信息</param>
        public void PlateInfo(ref List<Mi_Area> plans, ref List<Mi_Area> holes)
        {
            // Both lists are cleared first, so they are empty when no suitable face is found or
            // when an exception occurs early.
            plans.Clear();
            holes.Clear();
            try
            {
                // 板的出图线
                GeometryElement geoe = m_rvtFloor.get_Geometry(new Options());
                foreach (var geo in geoe)
                {
                    Solid s = geo as Solid;
                    if (s == null)
                    {
                        continue;
                    }
                    double maxArea = 0.0;
                    // 找到最大面
                    PlanarFace maxFace = null;
                    foreach (Face face in s.Faces)
                    {
                        // Unlike InitBoundary, this search accepts only planar faces whose normal
                        // has Z >= 0, so it picks the largest upward or vertical face. maxArea
                        // rises only when a face is accepted.
                        if (face.Area > maxArea)
                        {
                            PlanarFace pf = face as PlanarFace;
                            if (pf == null || pf.FaceNormal.Z < 0)
                            {
                                continue;
                            }
                            maxFace = pf;
                            maxArea = face.Area;
                        }
                    }

                    if (maxFace == null)
                        return;

                    List<Mi_Area> loops = new List<Mi_Area>();
                    foreach (EdgeArray edges in maxFace.EdgeLoops)
                    {

                        List<Mi_Curve> curves = new List<Mi_Curve>();
                        if (edges.Size >= 3)
                        {
                            for (int j = 0; j < edges.Size; j++)
                            {
                                Curve cv = edges[j].AsCurve();
                                // Curves are converted through Hi_TGeo.TransCv rather than by the
                                // feet-to-millimetre scaling used in InitBoundary.
                                Mi_Curve cvmi = Hi_TGeo.TransCv(cv);
                                curves.Add(cvmi);
                            }
                            Mi_Area area = new Mi_Area(curves);
                            loops.Add(area); // 事先添加，避免外轮廓与内孔判断错误
                        }
                    }

                    // A loop counts as a hole if some other loop with an area at least as large
                    // contains its barycentre within tolerance 50. Loops contained in no such loop
                    // go to plans.
                    for (int i = 0; i < loops.Count; i++)
                    {
                        Mi_Area loop = loops[i];
                        bool isHole = false;
                        for(int j = 0; j < loops.Count; j++)
                        {
                            if (i == j)
                                continue;

                            Mi_Area compPC = loops[j];
                            // Smaller loops cannot contain this one, so they are skipped.
                            if (compPC.Square() < loop.Square()) // 大面积才能判断
                                continue;
                            if (compPC.PtIn(loop.BaryCenter(), 50))
                            {
                                isHole = true;
                                break;
                            }
                        }
                        if (isHole)
                            holes.Add(loop);
                        else
                            plans.Add(loop);
                    }
                    // Only the first solid's top face is examined.
                    break;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 属性:板跨方向角度
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public double DirectionAngle
        {
            get
            {
                try
                {
                    // Any exception from the Revit property is turned into 0.
                    return m_rvtFloor.SpanDirectionAngle;
                }
                catch
                {
                    return 0;
                }
            }
            set
            {
                // Assigns directly to the Revit property with no null check on m_rvtFloor.
                m_rvtFloor.SpanDirectionAngle = value;
            }
        }

        /// <summary>
        /// 属性:板坡度
        /// </summary>
        /// <returns></returns>
        /// <remarks></remarks>
        public double Slope
        {
            get
            {
                double slope = 0;
                if (m_rvtFloor != null)
                {
                    // Read through the parameter named 坡度 and returned as stored; it is 0 when
                    // there is no floor.
                    slope = Hi_TPara.GetParaValue<double>(m_rvtFloor,"坡度");
                }
                return slope;
            }
            set
            {
                if (m_rvtFloor != null)
                {
                    // Written through the built-in ROOF_SLOPE parameter. InitData is not rerun
                    // because slope is not cached.
                    Hi_TPara.SetParaValue(m_rvtFloor, BuiltInParameter.ROOF_SLOPE, value);
                }
            }
        }

        /// <summary>
        /// 属性:是否为倾斜楼板
        /// </summary>
        /// <returns></returns>
        /// <remarks></remarks>
        public bool IsInclined
        {
            get
            {
                bool re = false;
                // No boundary means the floor is reported as not inclined.
                if (BoundaryPlan().Count == 0)
                {
                    return false;
                }
                // Index 0 is the largest loop after InitBoundary's reordering.
                Mi_Area area = BoundaryPlan()[0];
                double Z = area.GetSegCurve(0).EndPoint1.Z;
                for (int i = 1, loopTo = area.SegNum - 1; i <= loopTo; i++)
                {
                    // The floor is inclined if any segment end point differs in height from the
                    // first point by more than 50 mm. For example, Z values of 0 and 60 give true,
                    // and 0 and 40 give false.
                    if (Math.Abs(Z - area.GetSegCurve(i).EndPoint1.Z) > 50 || Math.Abs(Z - area.GetSegCurve(i).EndPoint2.Z) > 50)
                    {
                        re = true;
                        break;
                    }
                }
                return re;
            }
        }

        /// <summary>
        /// 自定义编辑坡道
        /// </summary>
        /// <param name="pts"></param>
        public void ModifySlab(List<Mi_XYZ> pts)
        {
            // Regenerates so the geometry matches earlier edits, then rebuilds the cached boundary
            // instead of reusing an old one.
            Doc.Regenerate();
            InitBoundary();
            if (m_BoundaryPlan.Count == 0)
            {
                return;
            }
            Mi_Area area = m_BoundaryPlan[0];
            if (area == null)
            {
                return;
            }
            // Needs at least as many target points as the outer loop has curves; otherwise nothing
            // is changed.
            if (area.Curves.Count > pts.Count)
            {
                return;
            }
            m_rvtFloor.SlabShapeEditor.Enable(); // 启用自定义编辑
            // Regenerates again after enabling shape editing so the editor's vertex list is
            // populated before it is read.
            Doc.Regenerate();
            var edVets = m_rvtFloor.SlabShapeEditor.SlabShapeVertices;
            for(int i = 0; i < edVets.Size; i++)
            {
                var edVet = edVets[i];
                double newZ = 0;
                // Each vertex takes the Z of the first point within 50 in plan (Distance2D). A
                // vertex with no nearby point is set to 0, which is its offset from the floor's
                // unedited surface.
                foreach(var p in pts)
                {
                    var op = Hi_TGeo.TransPt(edVet.Position);
                    if (op.Distance2D(p) < 50)
                    {
                        newZ = p.Z;
                        break;
                    }
                }
                // The height is converted with the British extension before being passed to
                // ModifySubElement.
                m_rvtFloor.SlabShapeEditor.ModifySubElement(edVets[i], newZ.British());
            }
        }


    }
}
