/*
 * Serves the DTV control interfaces to the WebSocket side. Program, reservation and content calls
 * go to wrapper objects built in the constructor, with one CognitiveWrapper shared by the program
 * and reservation wrappers; window calls are handled here. Window state lives in two sets, open
 * windows and windows that may not close, both guarded by windowLock_. Show and close requests
 * change the sets under the lock, then raise IsVisibleChanged outside it, once per window that
 * changed. Notification methods turn their values into read-only argument lists and raise the
 * matching events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Ixtevik.Tracer;
using Ixtevik.WebSocket;
using Ixtevik.WebSocket.Data;
using Convert = Ixtevik.DTV_X.ViewModel.Utility.Convert;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// WebSocket サーバーに登録する DTV アプリの制御(DTVAccess.DtvControl)。
    /// 番組・予約・コンテンツ管理の各ラッパーを持ち、HTML の画面(ウィンドウ)の表示状態を管理し、
    /// 再生中の番組やコンテンツの変化をクライアントに通知する。
    /// </summary>
    public class DtvControlWrapper : IDtvControl, IWindowControl, IDisposable
    {
        /// <summary>ログカテゴリ</summary>
        private static readonly string Category = "[VM:DtvCtrlWrap]";

        /// <summary>MainWindowViewModel</summary>
        private readonly MainWindowViewModel mainWindowVM_;

        /// <summary>クラウド機能のラッパー(番組と予約のラッパーが共有する)</summary>
        private readonly CognitiveWrapper cognitive_;

        /// <summary>
        /// Each wrapper is created once in the constructor and disposed in Dispose; the interface
        /// properties return these instances directly.
        /// </summary>
        private readonly ProgramWrapper programWrapper_;
        private readonly ReservationWrapper reservationWrapper_;
        private readonly ContentManageWrapper contentManageWrapper_;

        /// <summary>表示中のウィンドウ</summary>
        private readonly HashSet<WindowType> openWindows_ = new HashSet<WindowType>();

        /// <summary>閉じることのできないウィンドウ</summary>
        private readonly HashSet<WindowType> noCloseWindows_ = new HashSet<WindowType>();

        /// <summary>openWindows_ と noCloseWindows_ の排他制御用</summary>
        private readonly object windowLock_ = new object();

        /// <summary>一覧のウィンドウが表示するウィンドウ種別と、そのモード</summary>
        private static readonly Dictionary<WindowType, ManageWindowMode> manageWindowModes_ = new Dictionary<WindowType, ManageWindowMode>()
        {
            { WindowType.RecList, ManageWindowMode.RecordContentList },
            { WindowType.Reservation, ManageWindowMode.ReservationList },
            { WindowType.Search, ManageWindowMode.SearchResultList },
        };

        /// <summary>一覧のウィンドウ(録画一覧・予約一覧・検索結果一覧をモードで切り替える一つのウィンドウ)のビューモデル</summary>
        private readonly ManageWindowViewModel manageWindowVM_;

        /// <summary>番組表のウィンドウのビューモデル</summary>
        private readonly EpgWindowViewModel epgWindowVM_;

        /// <summary>破棄判定</summary>
        private bool isDisposed_;

        /// <summary>
        /// コンストラクタ。各ラッパーを作る(DTVAccess.DtvControl に設定する前に揃っている)。
        /// </summary>
        /// <param name="vm">MainWindowViewModel</param>
        public DtvControlWrapper(MainWindowViewModel vm)
        {
            mainWindowVM_ = vm;
            // One CognitiveWrapper instance is handed to both the program and reservation
            // wrappers, so both use the same object.
            cognitive_ = new CognitiveWrapper();
            programWrapper_ = new ProgramWrapper(vm, cognitive_);
            reservationWrapper_ = new ReservationWrapper(vm, cognitive_);
            contentManageWrapper_ = new ContentManageWrapper(vm);
            // Both window view models take the server port from the main view model.
            manageWindowVM_ = new ManageWindowViewModel(vm.PortNumber);
            epgWindowVM_ = new EpgWindowViewModel(vm.PortNumber);
        }

        #region IDtvControl

        public event DtvEventHandler ProgramStandby;
        public event DtvEventHandler CurrentEventUpdate;
        public event DtvEventHandler ContentUpdate;
        public event DtvEventHandler FilePlayInfoUpdate;

        public IWindowControl IWindowControl
        {
            // Window calls are served by this same object.
            get { return this; }
        }

        public IProgramControl IProgramControl
        {
            get { return programWrapper_; }
        }

        public IReservationControl IReservationControl
        {
            get { return reservationWrapper_; }
        }

        public IContentManageControl IContentManageControl
        {
            get { return contentManageWrapper_; }
        }

        /// <summary>
        /// 再生するコンテンツの準備ができたことを通知する(引数は再生中タブのコンテンツの StandbyInfo)
        /// </summary>
        /// <param name="contentId">コンテンツID</param>
        public void OnProgramStandby(uint contentId)
        {
            List<object> args = new List<object>();
            // Takes the first tab whose content matches. When none matches, the event still fires,
            // with an empty argument list.
            TabViewModel tab = mainWindowVM_.TabViewModels.FirstOrDefault(
                t => t.ContentMetadata != null && t.ContentMetadata.ContentId == contentId);
            if (tab != null)
            {
                args.Add(Convert.ToStandbyInfo(ProgramType.ProgramTypeContent, tab.ContentMetadata));
            }
            else
            {
                AppTrace.Error(string.Format("[ERROR] OnProgramStandby, no tab plays contentId:{0}", contentId), Category);
            }
            Raise(ProgramStandby, args);
        }

        /// <summary>
        /// 視聴中の番組が変わったことを通知する
        /// </summary>
        public void OnCurrentEventUpdate()
        {
            Raise(CurrentEventUpdate, new List<object>());
        }

        /// <summary>
        /// 録画コンテンツの更新を通知する(引数はコンテンツIDと更新種別)
        /// </summary>
        public void OnContentUpdate(uint contentId, UpdateType updateType)
        {
            Raise(ContentUpdate, new List<object>() { contentId, updateType });
        }

        /// <summary>
        /// 再生位置を通知する(引数はコンテンツID、現在位置、総再生時間[ミリ秒])
        /// </summary>
        public void OnFilePlayInfoUpdate(uint contentId, uint currentPosition, uint duration)
        {
            Raise(FilePlayInfoUpdate, new List<object>() { contentId, currentPosition, duration });
        }

        #endregion

        #region IWindowControl

        /// <summary>ウィンドウの表示・非表示(引数はウィンドウ種別、表示中か、アクティブにするか)</summary>
        public event DtvEventHandler IsVisibleChanged;

        /// <summary>メインウィンドウのサイズ変更開始</summary>
        public event DtvEventHandler StartWindowSizeChanging;

        /// <summary>
        /// 共通ブラウザ以外のウィンドウ(サブウィンドウ)が一つでも表示中かどうか
        /// </summary>
        public bool HaveOpenWindow
        {
            get
            {
                lock (windowLock_)
                {
                    // The shared Browser does not count as a sub-window here, so having only it
                    // open gives false.
                    return openWindows_.Any(type => type != WindowType.Browser);
                }
            }
        }

        /// <summary>
        /// ウィンドウを表示する
        /// </summary>
        /// <param name="type">ウィンドウ種別</param>
        /// <param name="param">失敗したときのエラー情報</param>
        /// <param name="activate">アクティブにするか</param>
        /// <returns>表示できたか</returns>
        public bool ShowWindow(WindowType type, out string param, bool activate)
        {
            param = string.Empty;
            // Subwindow_All is a group name used by CloseWindow and IsOpenWindow, so it cannot be
            // shown.
            if (type == WindowType.Subwindow_All)
            {
                param = "[ERROR] ShowWindow, Subwindow_All is not a window.";
                AppTrace.Error(param, Category);
                return false;
            }
            List<WindowType> replaced = new List<WindowType>();
            lock (windowLock_)
            {
                ManageWindowMode mode;
                // Example: RecList is open and Search is requested, so replaced becomes [RecList].
                // If RecList was marked by SetCanClose(false), false is returned with nothing
                // changed. Otherwise RecList leaves the set, the shared view model switches to
                // SearchResultList, Search is added, and events go out as (RecList, false, false)
                // then (Search, true, activate).
                if (manageWindowModes_.TryGetValue(type, out mode))
                {
                    // 一覧のウィンドウは一度に一つのモードを表示する: 表示中の他のモードを閉じてから切り替える
                    replaced.AddRange(openWindows_.Where(t => t != type && manageWindowModes_.ContainsKey(t)));
                    // The refusal check runs before any change, so a refused switch leaves the
                    // open set and the window mode as they were.
                    if (replaced.Any(t => noCloseWindows_.Contains(t)))
                    {
                        param = "[ERROR] ShowWindow, can not change the window mode now: " + string.Join(", ", replaced);
                        return false;
                    }
                    openWindows_.ExceptWith(replaced);
                    manageWindowVM_.WindowMode = mode;
                }
                openWindows_.Add(type);
            }
            // Events go out after the lock is released, so handlers can call back into these
            // methods. Hide events for replaced list modes are raised before the show event.
            foreach (WindowType target in replaced)
            {
                Raise(IsVisibleChanged, new List<object>() { target, false, false });
            }
            Raise(IsVisibleChanged, new List<object>() { type, true, activate });
            return true;
        }

        /// <summary>
        /// ウィンドウ種別のウィンドウのビューモデル(ビューは IsVisibleChanged に合わせて、これを DataContext にしたウィンドウを
        /// 表示し、閉じる)。共通ブラウザ(視聴ウィンドウが持つ)と Subwindow_All は null
        /// </summary>
        public BrowserWindowViewModelBase GetWindowViewModel(WindowType type)
        {
            // All three list types return the same ManageWindowViewModel instance; the WindowMode
            // set in ShowWindow decides which list it shows.
            if (manageWindowModes_.ContainsKey(type))
            {
                return manageWindowVM_;
            }
            return (type == WindowType.Program) ? epgWindowVM_ : null;
        }

        /// <summary>
        /// ウィンドウを閉じる。Subwindow_All はすべてのサブウィンドウを閉じる。
        /// 閉じることのできないウィンドウは閉じずに false を返す。
        /// </summary>
        /// <param name="type">ウィンドウ種別</param>
        /// <param name="errorInfo">閉じなかったウィンドウがあるときのエラー情報</param>
        /// <returns>すべて閉じたか</returns>
        public bool CloseWindow(WindowType type, out string errorInfo)
        {
            errorInfo = string.Empty;
            List<WindowType> closed = new List<WindowType>();
            List<WindowType> refused = new List<WindowType>();
            lock (windowLock_)
            {
                // Subwindow_All is copied into a list because the loop below removes from
                // openWindows_, and changing the set during a live enumeration of it would throw.
                IEnumerable<WindowType> targets = (type == WindowType.Subwindow_All)
                    ? openWindows_.Where(t => t != WindowType.Browser).ToList()
                    : new List<WindowType>() { type };
                foreach (WindowType target in targets)
                {
                    // Windows marked by SetCanClose(false) stay open and are reported, while the
                    // other targets of the same request are still closed, so Subwindow_All can
                    // partly succeed. A single type that is not open is neither closed nor
                    // refused, so the call returns true without an event.
                    if (noCloseWindows_.Contains(target))
                    {
                        refused.Add(target);
                    }
                    else if (openWindows_.Remove(target))
                    {
                        closed.Add(target);
                    }
                }
            }
            foreach (WindowType target in closed)
            {
                Raise(IsVisibleChanged, new List<object>() { target, false, false });
            }
            if (refused.Count > 0)
            {
                errorInfo = "[ERROR] CloseWindow, can not close now: " + string.Join(", ", refused);
                return false;
            }
            return true;
        }

        /// <summary>
        /// ウィンドウが表示中かどうか
        /// </summary>
        public bool IsOpenWindow(WindowType type)
        {
            lock (windowLock_)
            {
                // For Subwindow_All, this checks whether any window other than the shared browser
                // is open.
                return (type == WindowType.Subwindow_All)
                    ? openWindows_.Any(t => t != WindowType.Browser)
                    : openWindows_.Contains(type);
            }
        }

        /// <summary>
        /// ウィンドウを閉じてよいかを設定する
        /// </summary>
        public void SetCanClose(WindowType type, bool canClose)
        {
            lock (windowLock_)
            {
                // Set operations make repeated calls harmless, and a type can be marked as not
                // closable before it is open.
                if (canClose)
                {
                    noCloseWindows_.Remove(type);
                }
                else
                {
                    noCloseWindows_.Add(type);
                }
            }
        }

        /// <summary>
        /// メインウィンドウのサイズ変更開始を通知する
        /// </summary>
        public void OnStartWindowSizeChanging()
        {
            Raise(StartWindowSizeChanging, new List<object>());
        }

        #endregion

        /// <summary>
        /// 各ラッパーを破棄する
        /// </summary>
        public void Dispose()
        {
            // Repeated calls return here, so each wrapper is disposed only once.
            if (isDisposed_)
            {
                return;
            }
            isDisposed_ = true;
            programWrapper_.Dispose();
            reservationWrapper_.Dispose();
            contentManageWrapper_.Dispose();
        }

        /// <summary>
        /// イベントを発生させる(購読者がいるときだけ)
        /// </summary>
        private void Raise(DtvEventHandler handler, List<object> args)
        {
            // The delegate is read once when passed in, so the null check and the call see the
            // same subscribers. Arguments are wrapped read-only so handlers cannot change the
            // list.
            if (handler != null)
            {
                handler(this, new ReadOnlyCollection<object>(args));
            }
        }
    }
}
