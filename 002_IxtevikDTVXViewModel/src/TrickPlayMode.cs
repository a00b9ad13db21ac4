namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// トリックプレイモード
    /// </summary>
    public enum TrickPlayMode
    {
        /// <summary>
        /// アイドル状態
        /// </summary>
        Idle = 0,
        /// <summary>
        /// 再生中
        /// </summary>
        Play = 1,
        /// <summary>
        /// 一時停止中
        /// </summary>
        Pause = 2,
        /// <summary>
        /// スロー再生中
        /// </summary>
        SlowPlay = 3,
        /// <summary>
        /// クイック再生中
        /// </summary>
        QuickPlay = 4,
        /// <summary>
        /// 逆方向サーチ中
        /// </summary>
        FastReverse = 5,
        /// <summary>
        /// 順方向サーチ中
        /// </summary>
        FastForward = 6,
    }
}
