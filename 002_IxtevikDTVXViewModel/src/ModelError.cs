namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 起動時の選局と設定の読み書きの結果 (0 は DB とモデルの成功)
    /// </summary>
    public enum ModelError
    {
        ALL_SUCCEEDED = 0,
        /// <summary>SDK が初期化されていない</summary>
        SLC_SDK_INIT_NG = 3601,
        /// <summary>最後に見たチャンネルがない</summary>
        SLC_LASTVIEW_CH_INVALID,
        /// <summary>DTV モードのチャンネルがない</summary>
        SLC_DTVMODE_CH_INVALID,
        /// <summary>映像ウィンドウを作れない</summary>
        SLC_CREATEWINDOW_NG,
        SLC_OTHER_ERR,
    }
}
