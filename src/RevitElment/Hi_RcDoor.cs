/*
 * Wraps a door or window FamilyInstance and exposes its level, sill and head heights, type, host
 * wall and insertion point through wrapper types. Lengths are converted between millimetres and
 * Revit's internal feet. Getters read parameters by localized display name, while setters write
 * built-in parameters. Level, BtnOffset, TopOffset and Symbol fall back to a default or do nothing
 * when m_rvtDoor is null, whereas Host and Point dereference it directly.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitTool;
using RevitGeo;

namespace RevitElment
{
    // 门、窗
    public class Hi_RcDoor:Hi_RcCommandData
    {
        // 门实例
        private FamilyInstance m_rvtDoor;
        /* 
        Hi_RcDoor;构造函数；
        param:
        cmdData 命令数据;
        door: FamilyInstance对象
        */
        public Hi_RcDoor(ExternalCommandData cmdData,FamilyInstance door):base(cmdData)
        {
            m_rvtDoor = door;
        }
        /*
        返回实体
        */
        public FamilyInstance Instance
        {
            get { return m_rvtDoor; }
        }
        /* 
        获得/设置所属门所在标高； 
        */
        public Hi_RcLevel Level
        {
            get 
            {
                Level lv = null;
                if (m_rvtDoor != null)
                {
                    // The getter reads by the display name "标高", while the setter writes
                    // FAMILY_LEVEL_PARAM.
                    ElementId idLv = Hi_TPara.GetParaValue<ElementId>(m_rvtDoor, "标高");
                    lv = Doc.GetElement(idLv) as Level;
                }          
                // A wrapper is returned even when no level was found, so callers get a Hi_RcLevel
                // around null rather than null itself.
                return new Hi_RcLevel(commandData,lv); 
            }
            set 
            {
                if (m_rvtDoor !=null)
                {
                    // The assigned wrapper must hold a non-null level, because its Id is read
                    // without a check.
                    Hi_TPara.SetParaValue<ElementId>(m_rvtDoor, BuiltInParameter.FAMILY_LEVEL_PARAM, value.rvtLevel.Id);
                }
            }
        }
        /* 
        BtnOffset；获得/设置门底部偏移量
        */
        public double BtnOffset
        {
            get
            {
                double offset = 0;
                if (m_rvtDoor != null)
                {
                    // 英制向公制转换
                    offset =Hi_TPara.GetParaValue<double>(m_rvtDoor,"底高度");
                    // Feet × 12 gives inches, and × 25.4 gives millimetres; for example, 3 ft
                    // becomes 914.4 mm.
                    offset = offset * 12 * 25.4;
                }
                return offset; 
            }
            set 
            {
                if (m_rvtDoor !=null)
                {
                    // 公制向英制转换
                    double dBuf = Hi_TGeo.British(value);
                    // British reverses the getter's conversion, so the millimetre value is stored
                    // in feet as the sill height.
                    Hi_TPara.SetParaValue<double>(m_rvtDoor, BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM, dBuf);

                }
            }
        }
        /* 
        TopOffset；获得/设置门顶部偏移量
        */
        public double TopOffset
        {
            get
            {
                double offset = 0;
                if (m_rvtDoor != null)
                {
                    // 英制向公制转换
                    offset =Hi_TPara.GetParaValue<double>(m_rvtDoor,"顶高度");
                    // Same conversion as BtnOffset: 7 ft becomes 2133.6 mm.
                    offset = offset * 12 * 25.4;
                }
                return offset;
            }
            set
            {
                if (m_rvtDoor != null)
                {
                    // 公制向英制转换
                    double dBuf = Hi_TGeo.British(value);
                    Hi_TPara.SetParaValue<double>(m_rvtDoor, BuiltInParameter.INSTANCE_HEAD_HEIGHT_PARAM, dBuf);

                }
            }
        }
        /*
        Symbol；获得/设置门类型
        */
        public Hi_RcFamilySymbol Symbol
        {
            get 
            {
                FamilySymbol fs = null;
                if (m_rvtDoor !=null)
                {
                    fs = m_rvtDoor.Symbol;
                }
                // When there is no instance, this still returns a wrapper, around a null symbol.
                return new Hi_RcFamilySymbol(commandData,fs);
            }
            set 
            {               
                if (m_rvtDoor !=null)
                {
                    // Assigning Symbol switches the instance to the other family type.
                    m_rvtDoor.Symbol = value.Symbol;
                }
               
            }
        }
        /*
         Host;获得所属门所在墙体
        */
        public Hi_RcWall Host
        {
            get 
            {
                // m_rvtDoor is used without a null check here, so this accessor needs a wrapped
                // instance.
                Element ele = m_rvtDoor.Host;
                if (ele ==null)
                {
                    return null;
                }
                // A host that is not a wall, such as a roof, gives null, the same as no host.
                Wall w = ele as Wall;
                if (w ==null)
                {
                    return null;
                }
                return new Hi_RcWall(commandData,w);
            }
        }
        /* 
        标记中点;门插入点 
        */
        public Mi_XYZ Point
        {
            get 
            {
                LocationPoint lp = m_rvtDoor.Location as LocationPoint;
                if (lp ==null)
                {
                    // Instances placed by a curve rather than a point have no insertion point, so
                    // null is returned.
                    return null;
                }
                XYZ pt = lp.Point;
                if (pt ==null)
                {
                    return null;
                }
                return Hi_TGeo.TransPt(pt);
            }
            set 
            {
                LocationPoint lp = m_rvtDoor.Location as LocationPoint;
                if (lp==null)
                {
                    return;
                }
                // The value is copied before conversion. Writing the LocationPoint moves the
                // instance, and the setter does nothing when the location is not a point.
                lp.Point =Hi_TGeo.TransPt(value.Copy());
            }
        }
    }
}
