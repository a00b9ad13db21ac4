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
        /// <summary>
        /// トランスコード中フラグ
        /// </summary>
        IsTranscoding
    }
}
