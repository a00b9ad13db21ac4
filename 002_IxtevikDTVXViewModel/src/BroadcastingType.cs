namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 放送種別 (画面で扱う区分)
    /// </summary>
    public enum BroadcastingType
    {
        /// <summary>
        /// 地上デジタル
        /// </summary>
        TR,
        /// <summary>
        /// BSデジタル
        /// </summary>
        BS,
        /// <summary>
        /// 110度CSデジタル
        /// </summary>
        CS,
        /// <summary>
        /// 高度BS/CS (4K/8K)
        /// </summary>
        ADTV,
        /// <summary>
        /// その他
        /// </summary>
        Other,
    }
}
