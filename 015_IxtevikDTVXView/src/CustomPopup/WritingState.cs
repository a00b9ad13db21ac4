namespace Ixtevik.DTV_X.View.CustomPopup
{
    /// <summary>
    ///  実行状態
    /// </summary>
    public enum WritingState
    {
        /// <summary>
        ///  アイドル状態
        /// </summary>
        Idle,

        /// <summary>
        ///  書込み準備中
        /// </summary>
        Prepare,

        /// <summary>
        ///  書出し中
        /// </summary>
        Writing,

        /// <summary>
        ///  イメージ作成中
        /// </summary>
        ImageCreating,

        /// <summary>
        ///  ファイナライズ中
        /// </summary>
        Finalizing,

        /// <summary>
        ///  ディスク交換中
        /// </summary>
        DiscChanging,

        /// <summary>
        ///  キャンセル中
        /// </summary>
        Canceling,

        /// <summary>
        ///  書込みエラー発生
        /// </summary>
        WritingErrorOccurred,

        ///  ファイナライズエラー発生
        FinalizingErrorOccurred,
        
        ///  イメージ作成エラー発生
        CreatingImageErrorOccurred,

        /// <summary>
        /// 書き込み成功
        /// </summary>
        Success
    }
}
