namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// タスク実行モード
    /// </summary>
    public enum TaskExecutionMode
    {
        /// <summary>
        /// 内部実行型(ダイアログを持たない)
        /// </summary>
        Internal = 0,
        /// <summary>
        /// 外部実行型(ダイアログを持つ)
        /// </summary>
        External = 1
    }
}
