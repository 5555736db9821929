namespace RevitTool
{
    // 文字对齐：首字母竖向（T 上、M 中、B 下），次字母横向（L 左、M 中、R 右）
    public enum EN_TEXTALIGN
    {
        /// <summary>
        /// Code maps members by name in switches, not by numeric value.
        /// </summary>
        EN_ALIGN_TL,
        EN_ALIGN_ML,
        EN_ALIGN_BL,
        EN_ALIGN_TM,
        EN_ALIGN_MM,
        EN_ALIGN_BM,
        EN_ALIGN_TR,
        EN_ALIGN_MR,
        EN_ALIGN_BR
    }
}
