/*
 * Declares three enums: reinforced-concrete load kinds, stair layouts and stair run kinds; the two
 * stair enums each reserve -1 for Unknown.
 */
namespace RevitElment
{
    public enum ENUM_RCLOADTYPE                                                 
    {
        /// <summary>
        /// With no explicit values, EN_DEADLOAD is 0 and EN_LIVELOAD is 1.
        /// </summary>
        EN_DEADLOAD,
        EN_LIVELOAD,

    }

    /// <summary>
    /// 楼梯类型
    /// </summary>
    public enum NORRATROStairsType
    {
        /// <summary>
        /// Explicit numbers fix what each name casts to and from, so renumbering changes how stored
        /// integers map back.
        /// </summary>
        SingleStair = 10,
        DoubleStair = 20,
        DoubleMiddleStair = 21,
        CrossStair = 22,
        DoubleSideStair = 24,
        TripleStair = 30,
        QuadrupleStair = 40,
        /// <summary>
        /// -1 lies outside every other value here.
        /// </summary>
        Unknown = -1
    }

    /// <summary>
    /// 楼梯跑类型
    /// </summary>
    public enum NORRATROStairsRunType
    {
        AT = 0,
        BT = 1,
        CT = 2,
        DT = 3,
        Unknown = -1
    }
}
