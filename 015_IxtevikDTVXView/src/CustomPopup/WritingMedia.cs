namespace Ixtevik.DTV_X.View.CustomPopup
{
    /// <summary>
    /// メディア種別
    /// </summary>
    public enum WritingMedia
    {
        /// <summary>
        /// 未定義
        /// </summary>
        UNKOWN,

        /// <summary>
        /// DVD-R
        /// </summary>
        DVD_R,

        /// <summary>
        /// DVD-RW
        /// </summary>
        DVD_RW,

        /// <summary>
        /// DVD-RAM
        /// </summary>
        DVD_RAM,

        /// <summary>
        /// BD
        /// </summary>
        BD,

        /// <summary>
        /// SDカード
        /// </summary>
        SDCard,

        /// <summary>
        /// SQV
        /// </summary>
        SQV,

        /// <summary>
        /// メモリスティック
        /// </summary>
        MS_EMPR
    }
}
