namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 録画予約のポップアップウィンドウの種類
    /// </summary>
    public enum PopupWindowType
    {
        /// <summary>
        /// コンテンツ検索条件
        /// </summary>
        ContentSearchCondition = 1,
        /// <summary>
        /// 番組表検索条件
        /// </summary>
        ProgramSearchCondition,
        /// <summary>
        /// 番組表直接予約
        /// </summary>
        ProgramReservation,
        /// <summary>
        /// 日時指定予約
        /// </summary>
        TimerReservation,
        /// <summary>
        /// 自動録画予約登録
        /// </summary>
        AutoRecordReservaion,
    }
}
