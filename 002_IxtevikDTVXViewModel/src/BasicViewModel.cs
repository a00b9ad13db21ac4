using System.Windows;
using Ixtevik.DTV_X.Model;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 情報表示ウィンドウリサイズ要求イベント引数
    /// </summary>
    public class RequestWindowStateChangeEventArgs : System.EventArgs
    {
        /// <summary>
        /// ウィンドウの状態
        /// </summary>
        public WindowState WindowState { get; set; }

        /// <summary>
        /// 情報表示ウィンドウリサイズ要求イベント引数返却
        /// </summary>
        /// <param name="state">ウィンドウの状態</param>
        public RequestWindowStateChangeEventArgs(WindowState state)
        {
            // The state is only carried to the handler; nothing here checks that it is a state the
            // window can take.
            this.WindowState = state;
        }
    }

    /// <summary>
    /// TopMost更新イベント引数
    /// </summary>
    public class TopmostDBChangedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Carries the new always-on-top flag so listeners can apply it without reading the
        /// settings again.
        /// </summary>
        public TopmostDBChangedEventArgs(bool topmost)
        {
            this.Topmost = topmost;
        }

        /// <summary>
        /// TopMost内容
        /// </summary>
        public bool Topmost { get; set; }
    }

    /// <summary>
    /// 情報表示ウィンドウリサイズ要求イベントハンドラ
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void RequestWindowStateChangeEventHandler(object sender, RequestWindowStateChangeEventArgs e);

    /// <summary>
    /// 立体表示モードの状態
    /// </summary>
    public enum SolidModeState : int
    {
        /// <summary>
        /// The explicit int values let a mode be stored or compared as a number, so existing values
        /// must not be renumbered; new modes go after 3.
        /// </summary>
        TwoDimension = 0,
        ThreeDimension = 1,
        AutoTwoDimension = 2,
        AutoThreeDimension = 3,
    }

    /// <summary>
    /// TopMost書き込みイベントハンドラ
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void TopmostDBChangedEventHandler(object sender, TopmostDBChangedEventArgs e);
}
