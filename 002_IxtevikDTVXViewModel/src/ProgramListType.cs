namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 番組リスト種別
    /// </summary>
    public enum ProgramListType
    {
        /// <summary>
        /// 地デジ
        /// </summary>
        TR,
        /// <summary>
        /// BS
        /// </summary>
        BS,
        /// <summary>
        /// CS
        /// </summary>
        CS,
        /// <summary>
        /// ADTV
        /// </summary>
        ADTV,
        /// <summary>
        /// お気に入り
        /// </summary>
        Favorite,
        /// <summary>
        /// 不明
        /// </summary>
        None,
    }
}
