namespace Ixtevik.DTV_X.ViewModel {
    /// <summary>
    /// 番組管理ウィンドウタイプ
    /// </summary>
    public enum ManageWindowMode {
        /// <summary>
        /// Numbering starts at 1, so default(ManageWindowMode) is 0 and matches no member.
        /// </summary>
        RecordContentList = 1,              // 録画番組一覧(番組管理)
        ReservationList = 2,                // 予約一覧(番組管理)
        SearchResultList = 3,               // 番組検索結果
    }
}
