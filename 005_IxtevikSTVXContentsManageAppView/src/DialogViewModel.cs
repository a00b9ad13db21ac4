/*
 * Confirmation dialog model with a fixed message and fixed button visibility. OK and Cancel both
 * go through Close, which sets IsClosed and then runs that button's optional action.
 */
using Ixtevik.MvvmToolkit.Commands;
using System;
using System.Windows.Input;

namespace Ixtevik.STVXContentsManageApp.ViewModel
{
    /// <summary>
    /// 確認ダイアログ (メッセージと OK / キャンセル)
    /// </summary>
    public class DialogViewModel : ViewModel
    {
        /// <param name="okAction">OK で行う処理 (なければ閉じるだけ)</param>
        /// <param name="cancelAction">キャンセルで行う処理 (なければ閉じるだけ)</param>
        public DialogViewModel(string message, Action okAction, bool showOkButton, Action cancelAction, bool showCancelButton)
        {
            Message = message;
            ShowOkButton = showOkButton;
            ShowCancelButton = showCancelButton;
            // Each lambda captures its action, so each command always runs the action given here.
            OkCommand = new DelegateCommand(() => Close(okAction));
            CancelCommand = new DelegateCommand(() => Close(cancelAction));
        }

        public string Message { get; private set; }

        public bool ShowOkButton { get; private set; }

        public bool ShowCancelButton { get; private set; }

        public ICommand OkCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        private bool m_isClosed;
        /// <summary>
        /// OK かキャンセルで閉じた
        /// </summary>
        public bool IsClosed
        {
            get { return m_isClosed; }
            private set { SetProperty(ref m_isClosed, value); }
        }

        private void Close(Action action)
        {
            // IsClosed is set before the action runs, so it is already true when the action
            // starts; on a second press it stays true and raises no new notification, but the
            // action runs again.
            IsClosed = true;
            action?.Invoke();
        }
    }
}
