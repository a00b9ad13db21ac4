/*
 * Event argument types: one carries the message ID and application mode when a dialog closes, and
 * the other carries the workspace view model whose view is being requested to show.
 */
using System;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// ダイアログを閉じるイベント引数。
    /// </summary>
    public class CloseDialogEventArgs : EventArgs
    {
        /// <summary>
        /// ダイアログを閉じるイベント引数のコンストラクタ。
        /// </summary>
        public CloseDialogEventArgs()
        {
        }

        public MessageID MessageID { get; set; }
        /// <summary>
        /// ダイアログを開いたウィンドウのアプリケーションモード
        /// </summary>
        public ApplicationMode AppMode { get; set; }
    }
    public class ShowViewRequestEventArgs : EventArgs
    {
        public ShowViewRequestEventArgs(WorkspaceViewModel vm)
        {
            this.ViewModel = vm;
        }
        public WorkspaceViewModel ViewModel { get; set; }
    }
}
