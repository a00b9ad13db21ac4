namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 録画停止日時指定：バックグラウンド録画01
    /// </summary>
    public enum RecOffTimerType
    {
        /// <summary>
        /// 無期限
        /// </summary>
        UnLimited,
        /// <summary>
        /// 今録画中の番組の終了時刻
        /// </summary>
        EndOfEvent,
        /// <summary>
        /// 録画中の番組＋1番組(次番組)の終了時刻
        /// </summary>
        EndOfNextEvent,
    }
}
