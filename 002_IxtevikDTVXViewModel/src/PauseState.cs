namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// ポーズ状態
    /// </summary>
    public enum PauseState
    {
        /// <summary>ポーズ状態ではない</summary>
        NotPause,
        /// <summary>ポーズ状態である</summary>
        Pause,
    }
}
