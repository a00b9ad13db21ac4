namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 映像ワイドモード種別
    /// </summary>
    public enum VideoWideModeType
    {
        /// <summary>
        /// ノーマル
        /// </summary>
        Normal,
        /// <summary>
        /// ワイド-ZOOM
        /// </summary>
        WideZoom,
        /// <summary>
        /// フィット
        /// </summary>
        Fit
    }
}
