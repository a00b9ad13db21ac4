namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 予約登録処理タスク種別
    /// </summary>
    public enum ReserveTaskType
    {
        /// <summary>
        /// 不明
        /// </summary>
        Unknown,
        /// <summary>
        /// 予約登録処理
        /// </summary>
        SetReservation,
        /// <summary>
        /// 予約削除処理
        /// </summary>
        DeleteReservation,
        /// <summary>
        /// 予約更新処理
        /// </summary>
        UpdateReservation,
        /// <summary>
        /// コンテンツ削除処理
        /// </summary>
        DeleteContents
    }
}
