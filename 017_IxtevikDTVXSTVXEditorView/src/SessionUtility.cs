/*
 * Registers a window for session-change messages and turns them into application events.
 * CheckChangeSession takes a window message's four values and ignores every message other than
 * WM_WTSSESSION_CHANGE. It maps six codes (console and remote connect or disconnect, lock and
 * unlock) to AppEvent values and passes the event, with the window handle, to EventManager. Any
 * other session code is dropped.
 */
using System;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Ixtevik.Tracer;
using Ixtevik.Common.Win32API;

namespace Ixtevik.DTV_X.Utility
{
    /// <summary>
    /// ユーザーセッションの変化 (ロック、コンソール・リモートの接続と切断) をウィンドウで受け、
    /// モデルのイベント (SessionLocked など) として ViewModel に知らせる
    /// </summary>
    public static class SessionUtility
    {
        /// <summary>ウィンドウにセッション変化 (WM_WTSSESSION_CHANGE) を送らせる</summary>
        public static bool WTSRegisterSessionNotification(IntPtr hwnd, int flags)
        {
            // flags is passed straight to the API; on failure the Win32 error code is traced and
            // false is returned.
            bool result = Win32API.WTSRegisterSessionNotification(hwnd, flags);
            if (!result)
            {
                AppTrace.Error("WTSRegisterSessionNotification: error=" + Win32API.GetLastError(), "[Edit][Session]");
            }
            return result;
        }

        public static bool WTSUnRegisterSessionNotification(IntPtr hwnd)
        {
            // Unlike registration, a failure here is not traced.
            return Win32API.WTSUnRegisterSessionNotification(hwnd);
        }

        /// <summary>
        /// セッション変化のメッセージなら、その変化をモデルのイベントで知らせる
        /// </summary>
        public static void CheckChangeSession(IntPtr hwnd, UInt32 msg, IntPtr wParam, IntPtr lParam)
        {
            if (msg != Win32MessageBox.WM_WTSSESSION_CHANGE)
            {
                return;
            }
            AppEvent appEvent;
            // The change code comes from wParam; lParam, the session ID, is not used.
            switch ((int)wParam)
            {
                case Win32MessageBox.WTS_CONSOLE_CONNECT: appEvent = AppEvent.ConsoleConnected; break;
                case Win32MessageBox.WTS_CONSOLE_DISCONNECT: appEvent = AppEvent.ConsoleDisconnected; break;
                case Win32MessageBox.WTS_REMOTE_CONNECT: appEvent = AppEvent.RemoteConnected; break;
                case Win32MessageBox.WTS_REMOTE_DISCONNECT: appEvent = AppEvent.RemoteDisconnected; break;
                case Win32MessageBox.WTS_SESSION_LOCK: appEvent = AppEvent.SessionLocked; break;
                case Win32MessageBox.WTS_SESSION_UNLOCK: appEvent = AppEvent.SessionUnlocked; break;
                default: return;
            }
            AppTrace.Info("Session change: " + appEvent, "[Edit][Session]");
            EventManager.GetInstance().EventHandler(hwnd, new AppEventArgs(appEvent, null));
        }
    }
}
