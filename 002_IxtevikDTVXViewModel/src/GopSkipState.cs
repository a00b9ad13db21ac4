namespace Ixtevik.DTV_X.ViewModel {
    // GOPスキップ状態
    public enum GopSkipState {
        /// <summary>
        /// None is declared first, so an unset state means no skipping.
        /// </summary>
        None,       // スキップなし
        Back,       // 巻き戻し
        Forward     // 早送り
    }
}
