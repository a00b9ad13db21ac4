namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 文字スーパー種別
    /// </summary>
    public enum TextSuperType
    {
        /// <summary>
        /// 不明
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// ON第1
        /// </summary>
        OnFirst = 1,
        /// <summary>
        /// ON第2
        /// </summary>
        OnSecond = 2,
        /// <summary>
        /// OFF第1
        /// </summary>
        OffFirst = 3,
        /// <summary>
        /// OFF第2
        /// </summary>
        OffSecond = 4
    }
}
