namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 録画開始の結果コード (ViewModel 独自の値)
    /// </summary>
    public static class RecordErrDef
    {
        /// <summary>
        /// 映像を描画するウィンドウがない
        /// </summary>
        public const int ERR_NOT_EXIST_VIDEO_WINDOW_HANDLE = 3301;
    }
}
