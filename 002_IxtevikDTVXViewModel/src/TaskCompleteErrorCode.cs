namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// タスク完了時のエラーコード
    /// </summary>
    public enum TaskCompleteErrorCode
    {
        /// <summary>
        /// タスク正常終了
        /// </summary>
        TaskCompleted = 0,
        /// <summary>
        /// タスク停止
        /// </summary>
        TaskStopped = 1,
        /// <summary>
        /// タスク中断
        /// </summary>
        TaskAborted = 2
    }
}
