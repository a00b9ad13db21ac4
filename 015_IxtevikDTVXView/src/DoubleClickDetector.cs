/*
 * Tells a single left-button release apart from a double click, for WinForms MouseEventArgs or WPF
 * MouseButtonEventArgs. Callers pass their down and up events to InputMouseDown and InputMouseUp.
 * The first left release starts a one-shot timer lasting the system double-click time. A second
 * release before the timer fires cancels it and raises MouseWClickEvent, while a timer that
 * expires raises MouseUpEvent with the first release's arguments. The timer field is non-null only
 * while the detector is waiting for a second click.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using Ixtevik.Common.Win32API;
using Ixtevik.DTV_X.View.RemoconWindow.Viewer;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.View
{
    /// <summary>
    /// マウスアップとダブルクリックを判別して通知する
    /// </summary>
    /// <typeparam name="TArgs">
    ///      MouseEventArgsもしくはMouseButtonEventArgs
    /// </typeparam>
    class DoubleClickDetector<TArgs> where TArgs : EventArgs
    {
        /// <summary>ログカテゴリ</summary>
        private static readonly string LOG_CATEGORY = "[V:DoubleClick]";

        /// <summary>
        /// MouseUpイベント
        /// </summary>
        public event EventHandler<TArgs> MouseUpEvent
        {
            add { this.m_mouseUpEventHandler += value; }
            remove { this.m_mouseUpEventHandler -= value; }
        }

        /// <summary>
        /// MouseWClickイベント
        /// </summary>
        public event EventHandler<TArgs> MouseWClickEvent
        {
            add { this.m_mouseWClickEventHandler += value; }
            remove { this.m_mouseWClickEventHandler -= value; }
        }

        /// <summary>
        /// マウスアップイベント発生までの時間差
        /// </summary>
        /// <remarks>
        /// マウスアップイベント発生までの時間差 = ダブルクリック間隔
        /// 現状、Windowsデフォルトのダブルクリック間隔を取得して、返す
        /// </remarks>
        private TimeSpan WClickSpan
        {
            get
            {
                // GetDoubleClickTime returns milliseconds and is read each time a timer is
                // created, for example 500 becomes 0.5 seconds.
                return TimeSpan.FromMilliseconds(Win32API.GetDoubleClickTime());
            }
        }

        // ダブルクリック用タイマー
        private FireOnceTimer m_singleClickTimer = null;
        // マウスアップイベントハンドラ
        private EventHandler<TArgs> m_mouseUpEventHandler = null;
        // ダブルクリックイベントハンドラ
        private EventHandler<TArgs> m_mouseWClickEventHandler = null;
        /// <summary>
        /// The dispatcher is handed to every FireOnceTimer this detector creates.
        /// </summary>
        private Dispatcher m_dispatcher = null;
        // マウスが押されているか
        private bool m_isMouseDown = false;

        public DoubleClickDetector(Dispatcher dispatcher)
        {
            this.m_dispatcher = dispatcher;
        }

        public void InputMouseDown(object sender, TArgs e)
        {
            if (IsLeftButton(e))
            {
                // This flag matters only while App.IsMouseViewerActive is true. In that state a
                // release without a preceding left press is ignored.
                this.m_isMouseDown = true;
            }
        }
        public void InputMouseUp(object sender, TArgs e)
        {
            AppTrace.Debug("InputMouseUp", LOG_CATEGORY);

            if (!IsLeftButton(e))
            {
                AppTrace.Debug("Not Left button", LOG_CATEGORY);
                return;
            }

            App app = (System.Windows.Application.Current as App);
            if (app.IsMouseViewerActive)
            {
                if (!this.m_isMouseDown)
                {
                    AppTrace.Debug("Not paired with mouse down", LOG_CATEGORY);
                    return;
                }
            }

            // Clearing the flag lets each press pair with at most one release.
            this.m_isMouseDown = false;

            // タイマー起動チェック
            if (null == this.m_singleClickTimer) // ダブルクリック判断中のフラグ
            {
                // ダブルクリック判断用タイマー起動
                EventHandler eh = (s_, e_) =>
                {
                    AppTrace.Debug("SingleClickTimer Fired", LOG_CATEGORY);
                    if (this.m_singleClickTimer != null
                     && this.m_singleClickTimer.IsEnabled)
                    {
                        this.CallbackMouseUp(sender, e);
                        this.m_singleClickTimer.Stop();
                        this.m_singleClickTimer = null;
                    }
                };
                this.m_singleClickTimer = new FireOnceTimer(this.WClickSpan, eh, this.m_dispatcher);
                this.m_singleClickTimer.Start();
                AppTrace.Debug("SingleClickTimer Started", LOG_CATEGORY);
            }
            else
            {
                // For example, with a 500 ms interval, releases at 0 and 300 ms cancel the timer
                // and report one double click with the second release's args. Releases at 0 and
                // 700 ms instead give a single click at 500 ms, and the second release starts a
                // new timer.
                AppTrace.Debug("Mouse up detected in the interval shorter than wClickSpan", LOG_CATEGORY);
                // ダブルクリック判断用タイマー終了
                if (this.m_singleClickTimer != null)
                {
                    this.m_singleClickTimer.Stop();
                    this.m_singleClickTimer = null;
                    AppTrace.Debug("SingleClickTimer Canceled", LOG_CATEGORY);
                }

                // The timer is already cleared here, so a third release starts a fresh
                // single-or-double decision.
                this.CallbackMouseWClick(sender, e);
            }
        }

        /// <summary>
        /// マウスアップイベントを通知
        /// </summary>
        /// <param name="e"></param>
        private void CallbackMouseUp(object sender, TArgs e)
        {
            AppTrace.Debug("CallbackMouseUp", LOG_CATEGORY);
            // Without subscribers the notification is dropped.
            if (null != this.m_mouseUpEventHandler)
            {
                this.m_mouseUpEventHandler(sender, e);
            }
        }

        /// <summary>
        /// マウスダブルクリックイベントを通知
        /// </summary>
        /// <param name="e"></param>
        private void CallbackMouseWClick(object sender, TArgs e)
        {
            AppTrace.Debug("CallbackMouseWClick", LOG_CATEGORY);
            if (null != this.m_mouseWClickEventHandler)
            {
                this.m_mouseWClickEventHandler(sender, e);
            }
        }

        /// <summary>
        /// Any other TArgs type never counts as the left button, so both input methods ignore it.
        /// </summary>
        private bool IsLeftButton(TArgs e)
        {
            if (e is MouseEventArgs)
            {
                if ((e as MouseEventArgs).Button == MouseButtons.Left)
                {
                    return true;
                }
            }

            if (e is System.Windows.Input.MouseButtonEventArgs)
            {
                if ((e as System.Windows.Input.MouseButtonEventArgs).ChangedButton == System.Windows.Input.MouseButton.Left)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
