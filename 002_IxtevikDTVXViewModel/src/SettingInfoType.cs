namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 設定情報種別
    /// </summary>
    public enum SettingInfoType
    {
        /// <summary>
        /// 再生中フラグ
        /// </summary>
        IsPlaying,
        /// <summary>
        /// 録画中フラグ
        /// </summary>
        IsRecording,
        /// <summary>
        /// バッファリング中フラグ
        /// </summary>
        IsBuffering,
        /// <summary>
        /// 書き込み中フラグ
        /// </summary>
        IsWriting,
        // ↓↓2014/02/06 No.2 SDK課題No.37 17対応 追加
        /// <summary>
        /// トランスコード中フラグ
        /// </summary>
        IsTranscoding
        // ↑↑2014/02/06 No.2 SDK課題No.37 17対応 追加
    }
}
