namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 一括選択機能タスク種別
    /// </summary>
    public enum MultipleSelectionTaskType
    {
        /// <summary>
        /// 不明
        /// </summary>
        Unknown,
        /// <summary>
        /// コンテンツ削除
        /// </summary>
        DeleteContents,
        /// <summary>
        /// コンテンツ保護
        /// </summary>
        ProtectContents,
        /// <summary>
        /// コンテンツ保護解除
        /// </summary>
        UnprotectContents,
        /// <summary>
        /// 録画予約削除
        /// </summary>
        DeleteReservation
    }
}
