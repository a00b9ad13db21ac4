namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 再生種別
    /// </summary>
    public enum PlayType
    {
        /// <summary>
        /// 通常再生
        /// </summary>
        Normal = 0,
        /// <summary>
        /// スキップ再生
        /// </summary>
        Skip = 1,
        /// <summary>
        /// ダイジェスト再生
        /// </summary>
        Digest = 2,
        /// <summary>
        /// その他再生
        /// </summary>
        Other = 3
    }
}
