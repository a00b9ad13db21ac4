namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 削除のターゲットタイプ
    /// </summary>
    public enum TargetType
    {
        /// <summary>
        /// 不明
        /// </summary>
        Unknown,
        /// <summary>
        /// コンテンツ数
        /// </summary>
        ContentsNumber,
        /// <summary>
        /// 未再生期間
        /// </summary>
        NotPlayPeriod,
        /// <summary>
        /// ディスク容量
        /// </summary>
        DiskCapacity
    }
}
