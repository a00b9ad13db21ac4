using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using DigitalTV = Ixtevik.DigitalTV;
using IxtevikModel = Ixtevik.DTV_X.Model;
using PlayRateType = Ixtevik.DTV_X.Types.PlayRateType;
using PlayerType = Ixtevik.DTV_X.Types.PlayerType;
using BroadcastResolution = Ixtevik.DTV_X.Types.BroadcastResolution;
using DecodeMode = Ixtevik.DTV_X.Types.DecodeMode;
using AppConfig = Ixtevik.DTV_X.Config.AppConfig;

using Ixtevik.Tracer;
using Ixtevik.DigitalTV.Type;

// ファイル再生ViewModelクラスを実装したファイルです。
namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// ファイル再生ViewModelクラスです。
    /// </summary>
    public class FilePlayViewModel : CommonPlayViewModel
    {
        /// <summary>
        /// Wait used by the playback-timer loop between position polls, in milliseconds. The same
        /// value bounds how long each poll waits for the model lock, so one pass takes at most
        /// about 1000 ms.
        /// </summary>
        private const int TIMERSHOW_INTERVAL = 500; // タイマー表示更新間隔

        // エンドオブストリーム時の再生自動停止判定フレーム数
        private const int END_COUNT = 6;    
        #region "private変数"

        /// <summary>
        /// ファイル再生VMの状態
        /// </summary>
        private State m_state;

        /// <summary>
        /// トリック再生モード
        /// </summary>
        private TrickPlayMode m_trickPlayMode;

        /// <summary>
        /// 再生速度
        /// </summary>
        private PlayRateType m_playRate;

        /// <summary>
        /// プレイタイマー
        /// </summary>
        private PlayViewTimer m_playViewTimer;

        /// <summary>
        /// ContentListViewModel
        /// </summary>
        private ContentsListViewModel m_contentListViewModel;

        /// <summary>
        /// 前回のDxvaMode
        /// </summary>
        private DxvaMode m_previousDxvaMode = DxvaMode.Auto;

        /// <summary>
        /// EventUpdate後にデフォルト音声設定 / デフォルト映像設定 / デフォルト字幕設定のメソッドを呼び出すかいなかを判定するフラグ
        /// UpdateAndSetDefalutAudioSetting、UpdateAndSetDefalutVideoSettingおよびApplyActiveSubtitleFromAppSettingを呼び出した後、
        /// falseに設定される。
        /// </summary>
        private bool m_flagToCallUpdateAndSetDefalutAudioVideoSetting = false;

        /// <summary>
        /// 1度しかトーストを表示しないようにするための制御用
        /// </summary>
        private bool m_isLowerLayerSwitched = false;

        /// <summary>
        /// 再生が終わっていたら表示しないように制御するためのもの
        /// </summary>
        private bool m_isStopDisplayTimer = false;

        /// <summary>
        /// 現在の再生タイプ
        /// </summary>
        private PlayType m_playType = PlayType.Other;

        /// <summary>
        /// 区間一覧VM
        /// </summary>
        private IntervalsListViewModel m_intervalsListViewModel = null;

        /// <summary>
        /// 再生開始時の区間一覧VM
        /// </summary>
        private IntervalsListViewModel m_initialIntervalsListViewModel = null;

        /// <summary>
        /// スキップ状態
        /// </summary>
        private GopSkipState m_gopSkipState = GopSkipState.None;

        /// <summary>
        /// ポーズ状態
        /// </summary>
        private PauseState m_pauseState = PauseState.NotPause;

        /// <summary>
        /// エンドオブストリームの発生位置
        /// </summary>
        private uint m_endOfStream = uint.MaxValue;

        /// <summary>
        /// 映像コンテンツ保護エラーによる停止時の再生再開用のタイマー
        /// </summary>
        private Timer m_resumingPlayTimer = null;

        #endregion

        #region "コンストラクタ"

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="tabViewModel">TabViewModelオブジェクト</param>
        /// <param name="applicationMode">アプリケーションモード</param>
        public FilePlayViewModel(TabViewModel tabViewModel, ApplicationMode applicationMode)
            : base(tabViewModel, applicationMode)
        {
            // Handlers are hooked up here and only released in CloseFilePlayViewModel, so an
            // instance that is never closed keeps receiving dispatcher events.
            RegistAppEvent();

            // 内部モジュール初期化
            m_playViewTimer = new PlayViewTimer();
            // The timer delegate runs UpdatePlayerTimer. That loop only keeps going while the
            // state is FilePlayerCreatedState, so the timer has to be started after StartPlay sets
            // that state.
            m_playViewTimer.PlayTimer = new PlayTimerCallBack(this.UpdatePlayerTimer);
        }

        /// <summary>
        /// 破棄済みかどうか
        /// </summary>
        private bool isDisposed = false;

        /// <summary>
        /// Disposeです。
        /// </summary>
        protected override void OnDispose(bool disposing)
        {
            // The base class is disposed first; only the timer owned by this class is released
            // afterwards.
            base.OnDispose(disposing);

            // This guard makes a second Dispose call a no-op for the timer.
            if (!this.isDisposed)
            {
                if (disposing)
                {
                    //この中に外部リソース解放処理を記述
                    m_playViewTimer.StopTimer();
                    m_playViewTimer.Dispose();
                }
            }
            // The flag is set even when disposing is false, so a finalizer pass also marks the
            // object as disposed.
            this.isDisposed = true;
        }
        #endregion

        #region "プロパティ"

        /// <summary>
        /// ファイル再生VMの状態です。
        /// </summary>
        public State FilePlayViewModelState
        {
            get { return m_state; }
            set
            {
                // The comparison and assignment happen under the shared model lock so that
                // concurrent transitions cannot interleave.
                lock (MainWindowViewModel.s_syncModel)
                {
                    if (m_state == value)
                    {
                        // Setting the same state again does not notify the tab.
                        return;
                    }
                    AppTrace.Debug(this.DebugInfo("FilePlayViewModelState set: newState=" + value),
                        "[VM:State]");
                    m_state = value;
                }
                // The tab is notified outside the lock, after the new state is visible to other
                // threads.
                m_tabViewModel.NotifyTabViewModelStateChanged();
            }
        }

        /// <summary>
        /// トリック再生モードを取得するプロパティです。
        /// </summary>
        public TrickPlayMode TrickPlayMode
        {
            get { return m_trickPlayMode; }
        }

        /// <summary>
        /// 再生速度を取得するプロパティです。
        /// </summary>
        public PlayRateType FilePlayRate
        {
            get { return m_playRate; }
        }

        /// <summary>
        /// This is write-only. The value is read in StartPlay to decide whether the new player is
        /// created with software decoding only.
        /// </summary>
        public DxvaMode PreviousDxvaMode
        {
            set { m_previousDxvaMode = value; }
        }

        /// <summary>
        /// 区間一覧VMを取得/設定するプロパティです。
        /// </summary>
        public IntervalsListViewModel IntervalsListViewModel
        {
            get { return m_intervalsListViewModel; }
            set
            {
                m_intervalsListViewModel = value;

                // Every assignment notifies the tab, even when the same instance is assigned
                // again.
                m_tabViewModel.NotifyIntervalsListViewModelChanged();
            }
        }

        /// <summary>
        /// 現在の再生タイプを取得するプロパティです。
        /// </summary>
        public PlayType PlayType
        {
            get { return m_playType; }
        }

        /// <summary>
        /// スキップ状態を取得するプロパティです。
        /// </summary>
        public GopSkipState GopSkipState
        {
            get { return m_gopSkipState; }
        }

        /// <summary>
        /// ポーズ状態を取得するプロパティです。
        /// </summary>
        public PauseState PauseState
        {
            get { return m_pauseState; }
        }

        #endregion

        #region "IFilePlayViewModelインターフェイスの実装関数"

        /// <summary>
        /// ファイル再生ViewModelをクローズします。
        /// </summary>
        /// <returns>実行結果</returns>
        public int CloseFilePlayViewModel()
        {
            AppTrace.Debug("Enter CloseFilePlayViewModel, state=" + this.FilePlayViewModelState,
                TraceCategory.VM_FILE_PLAY);

            lock (MainWindowViewModel.s_syncModel)
            {
                // Closing is only allowed after FinishPlay has released the player. This keeps a
                // live player from outliving its event handlers.
                if (FilePlayViewModelState != State.FilePlayerNotCreatedState)
                {
                    AppTrace.Debug("CloseFilePlayViewModel:Invalid state, state=" + this.FilePlayViewModelState, 
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.INVALID_TRANSITION;
                }
            }

            // The timer is stopped before the events are unregistered, so no poll runs while the
            // handlers are being removed.
            m_playViewTimer.StopTimer();
            UnregistAppEvent();

            AppTrace.Debug("Exit CloseFilePlayViewModel, state=" + this.FilePlayViewModelState,
                TraceCategory.VM_FILE_PLAY);
            return (int)VMErrorCode.SUCCESS;
        }

        /// <summary>
        /// 音声・映像コンテンツ保護エラーを処理します。
        /// messageIdがNONEの場合は、再生を停止し、一定時間後に再生を再開します。
        /// </summary>
        /// <param name="messageId">MessageID</param>
        /// <returns>実行結果</returns>
        internal override int AudioVideoProtectionError(MessageID messageId)
        {
            AppTrace.Debug(DebugInfo("Enter AudioVideoProtectionError"), TraceCategory.VM_FILE_PLAY);

            bool isWithinScreen;
            // WithinScreen belongs to the UI. Off the UI thread it is read through the dispatcher,
            // and the call blocks until the value is returned.
            System.Windows.Application current = System.Windows.Application.Current;
            if (current.CheckAccess())
            {
                isWithinScreen = m_tabViewModel.ScreenViewModel.WithinScreen;
            }
            else
            {
                isWithinScreen = (bool)current.Dispatcher.Invoke(
                    new Func<ScreenViewModel, bool>((arg) => { return arg.WithinScreen; }),
                    m_tabViewModel.ScreenViewModel);
            }

            // When the video area is off screen, the error is reported as handled: no stop, no
            // dialog and no resume timer.
            if (! isWithinScreen)
            {
                AppTrace.Debug(DebugInfo("映像領域がスクリーン外の為，処理しない．"),
                    TraceCategory.VM_FILE_PLAY);
                return (int)VMErrorCode.SUCCESS;
            }

            lock (MainWindowViewModel.s_syncModel)
            {
                if (FilePlayViewModelState == State.FilePlayerNotCreatedState)
                {
                    AppTrace.Debug(DebugInfo("AudioVideoProtectionError:Invalid state"),
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.INVALID_TRANSITION;
                }

                // A real message id means the user decides. Playback is fully finished and a Yes
                // dialog offers a restart. NONE means an automatic stop followed by a resume two
                // seconds later.
                if (messageId != MessageID.NONE)
                {
                    // DialogHandler_AudioVideoProtectionError reads these entries by position: 0
                    // is the content id (uint), 1 is the MessageID and 2 is the PlayType. Keep
                    // that order.
                    object[] userInfo = new object[]
                    {
                        m_contentMetadata.ContentId,    // 再生対象のコンテンツID
                        messageId,                      // "再開/終了"を選択できるモーダルを
                                                        // 表示するためのメッセージID
                        this.PlayType                   // 再開時の再生タイプ
                    };
                    // FinishPlay releases the player and sets FilePlayerNotCreatedState. The
                    // dialog handler relies on that state before it calls StartPlay.
                    int errFinishPlay = FinishPlay(false);
                    if (errFinishPlay != (int)VMErrorCode.SUCCESS)
                    {
                        AppTrace.Debug(DebugInfo("AudioVideoProtectionError:errFinishPlay=" + errFinishPlay),
                            TraceCategory.VM_FILE_PLAY);
                        return errFinishPlay;
                    }

                    // "再開/終了"を選択できるモーダルを表示する
                    AppTrace.Debug(
                        DebugInfo("AudioVideoProtectionError:Just before showMessage"),
                        TraceCategory.VM_FILE_PLAY);
                    DialogViewModel dialog = m_tabViewModel.MainWindowViewModel.CreateDialog(
                        messageId, DialogType.Yes, userInfo);
                    if (dialog != null)
                    {
                        dialog.ShowMessageAsync(this.DialogHandler_AudioVideoProtectionError);
                    }
                }
                else        // 映像コンテンツ保護エラーによる停止からの復帰の場合
                {
                    // タイマでResumeVideoProtectionErrorが呼ばれた時に一度だけ実行するように、ここではリセットする。
                    if (m_resumingPlayTimer != null)
                    {
                        // Any pending resume is disarmed before a new timer replaces it, so only
                        // the latest error triggers ResumeVideoProtectionError. The old timer
                        // object is not disposed here.
                        m_resumingPlayTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    }

                    AppTrace.Debug(
                        DebugInfo("AudioVideoProtectionError:ResumeVideoProtectionErrorイベント開始"),
                        TraceCategory.VM_FILE_PLAY);
                    // This is a one-shot timer: it fires after 2000 ms with no period. The content
                    // id is passed as state and checked to be a uint in the callback.
                    m_resumingPlayTimer = new Timer(
                        new TimerCallback(ResumeVideoProtectionError), m_contentMetadata.ContentId, 2000, Timeout.Infinite);

                    // The stop runs after the timer is armed. If StopPlay fails, the failure is
                    // only logged and the resume still fires.
                    int errStopPlay = StopPlay();
                    if (errStopPlay != (int)VMErrorCode.SUCCESS)
                    {
                        AppTrace.Debug("AudioVideoProtectionError : errStopPlay = " + errStopPlay,
                        TraceCategory.VM_FILE_PLAY);
                    }
                }

                AppTrace.Debug(DebugInfo("Exit AudioVideoProtectionError"), TraceCategory.VM_FILE_PLAY);
            }
            return (int)VMErrorCode.SUCCESS;
        }


        /// <summary>
        /// ファイル再生を開始します。
        /// </summary>
        /// <param name="contentId">コンテンツID</param>
        /// <param name="resumePlay">始めから再生するかどうか</param>
        /// <param name="playType">再生タイプ</param>
        /// <param name="isCreateIntervalsList">区間一覧を新規作成するかどうか</param>
        /// <param name="isPause">再生開始前にポーズするかどうか</param>
        /// <returns>実行結果</returns>
        public int StartPlay(uint contentId, bool resumePlay, PlayType playType, bool isCreateIntervalsList, 
            bool isPause)
        {
            AppTrace.Debug(this.DebugInfo("Enter StartPlay:contentId=" + contentId + ", resumePlay=" + resumePlay
                + ", playType=" + playType + ", isCreateIntervalsList=" + isCreateIntervalsList + ", isPause=" + isPause),
                TraceCategory.VM_FILE_PLAY);

            lock (MainWindowViewModel.s_syncModel)
            {
                // SDKが初期化されていない場合は何もしない
                if (!IxtevikModel.LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug(
                        this.DebugInfo("StartPlay:SDK isn't initialized"),
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.SDK_NOT_INITIALIZED;
                }

                IxtevikModel.LayerManager layerManager = IxtevikModel.LayerManager.GetInstance();

                // Noneのダイアログはなし
                DialogViewModel dialog = null;

                // 映像描画領域のウィンドウハンドルを得る
                ScreenViewModel screenViewModel = m_tabViewModel.ScreenViewModel;
                if (screenViewModel == null)
                {
                    AppTrace.Debug(
                        this.DebugInfo("screenViewModel == null"),
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.OTHER;
                }

                IntPtr videoWndHandle = screenViewModel.VideoWindowHandle;
                // A zero window handle means there is no surface to render to. The user gets a
                // dialog that closes itself after 5 seconds.
                if (videoWndHandle == IntPtr.Zero)
                {
                    dialog = m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG03_25,
                        DialogType.Close, null);
                    if (dialog != null)
                    {
                        dialog.SetTimer(new TimeSpan(0, 0, 5));
                        dialog.ShowMessageAsync(null);
                    }

                    AppTrace.Debug(
                        this.DebugInfo("videoWndHandle == null || videoWndHandle == IntPtr.Zero"),
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.NG_OBTAIN_HANDLE;
                }

                // PlayerPool管理

                bool canCreatePlayer = layerManager.CanCreatePlayer(
                    PlayerType.FilePlay,
                    BroadcastResolution.Unknown,
                    true);
                if (!canCreatePlayer)
                {
                    dialog = m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG03_25,
                        DialogType.Close, null);
                    if (dialog != null)
                    {
                        dialog.SetTimer(new TimeSpan(0, 0, 5));
                        dialog.ShowMessageAsync(null);
                    }

                    AppTrace.Debug(
                        this.DebugInfo("canCreatePlayer == false"),
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.OVER_SPEC;
                }

                // 再生コンテンツの選択
                ContentMetadata content = this.GetPlayingContentMetadata(contentId);
                if (content == null)
                {
                    AppTrace.Debug(
                        this.DebugInfo("content == null"),
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.REC_ST_NOTFIND;
                }

                // 再生可否チェック
                if (!this.CanFilePlay(content))
                {
                    AppTrace.Debug(
                        this.DebugInfo("this.CanFilePlay == false"),
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.REC_ST_NOTFIND;
                }

                // 再生する区間一覧を作成する
                IntervalsListViewModel intervalsListViewModel = null;
                if (isCreateIntervalsList)
                {
                    // playType is passed by ref. A digest request with no detectable intervals
                    // comes back as PlayType.Normal, and that value is what gets stored in
                    // m_playType below.
                    int errCreateIntervalsList = this.CreateIntervalsListViewModel(contentId, 
                        ref playType, content.IsRecording, out intervalsListViewModel);
                    if (!IxtevikModel.PixResult.IsSuccess(errCreateIntervalsList) || intervalsListViewModel == null)
                    {
                        // An SDK version mismatch gets its own message; every other failure gets
                        // the generic playback-error message.
                        MessageID messageId = 
                            (errCreateIntervalsList == (int)VMErrorCode.SDK_VERSION_MISMATCH) ? 
                                MessageID.MSG03_37 : MessageID.MSG03_25;
                        dialog = m_tabViewModel.MainWindowViewModel.CreateDialog(messageId,
                            DialogType.Close, null);
                        if (dialog != null)
                        {
                            dialog.SetTimer(new TimeSpan(0, 0, 5));
                            dialog.ShowMessageAsync(null);
                        }

                        AppTrace.Debug(this.DebugInfo("StartPlay:errCreateIntervalsList=" + errCreateIntervalsList),
                            TraceCategory.VM_FILE_PLAY);
                        return errCreateIntervalsList;
                    }
                }
                else
                {
                    // Without a new list, the current list is reused. On a first start it can be
                    // null, and that ends in INVALID_POINTER below.
                    intervalsListViewModel = m_intervalsListViewModel;
                }



                // Software-only decoding is requested only when the setting is Switchable and a
                // previous protection error recorded one of the two IPToMpeg modes. Otherwise the
                // layer manager chooses the decoder.
                bool canChangeSoftDecode = false;
                //「自動」から「ソフトウェアデコードのみ」に変更した場合のみフラグを立てる
                if (layerManager.IAppSetting.DxvaMode == DecodeMode.Auto)
                {
                    //変更前のDxvaModeによってフラグを立てる
                    if (m_previousDxvaMode == DxvaMode.DXVA
                     || m_previousDxvaMode == DxvaMode.Downscale)
                    {
                        canChangeSoftDecode = true;
                    }
                }

                // プレーヤーを作成する
                IxtevikModel.FilePlayer filePlayer = null;
                int errCreateFilePlayer = layerManager.CreateFilePlayer(videoWndHandle, out filePlayer
                    ,canChangeSoftDecode);
                if ((errCreateFilePlayer != (int)VMErrorCode.SUCCESS) || (filePlayer == null))
                {
                    dialog = m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG03_25,
                        DialogType.Close, null);
                    if (dialog != null)
                    {
                        dialog.SetTimer(new TimeSpan(0, 0, 5));
                        dialog.ShowMessageAsync(null);
                    }

                    AppTrace.Debug(this.DebugInfo("errCreateFilePlayer=" + errCreateFilePlayer),
                        TraceCategory.VM_FILE_PLAY);
                    return errCreateFilePlayer;
                }

                // From here on the player exists, so every later failure path has to delete it and
                // reset the state.
                m_mediaPlayer = filePlayer;
                FilePlayViewModelState = State.FilePlayerCreatedState;
                // The next EventUpdate for this device applies the default audio, video and
                // subtitle settings once, then clears this flag.
                m_flagToCallUpdateAndSetDefalutAudioVideoSetting = true;

                AppTrace.Debug(this.DebugInfo("StartPlay: m_flagToCallUpdateAndSetDefalutAudioVideoSetting = true"),
                    TraceCategory.VM_FILE_PLAY);

                // When starting paused, audio is muted until the deferred Pause has run, so the
                // first frames make no sound. The original value is restored on every exit path.
                bool isAppMuteOriginal = this.IsAppMute;
                if (isPause && !isAppMuteOriginal)
                {
                    this.IsAppMute = true;
                }

                IxtevikModel.ITricPlay tricPlayObject = filePlayer.ITricPlay;

                int result = (int)VMErrorCode.OTHER;

                AppTrace.Debug(this.DebugInfo("Call ITricPlay.Play(" + contentId + "," + resumePlay + ")"), 
                    TraceCategory.VM_FILE_PLAY);

                // A null list is not passed to Play. The call is skipped and the code falls into
                // the failure path with INVALID_POINTER.
                if (intervalsListViewModel == null)
                {
                    AppTrace.Debug(
                        this.DebugInfo("StartPlay: intervalsListViewModel == null"),
                        TraceCategory.VM_FILE_PLAY);
                    result = (int)VMErrorCode.INVALID_POINTER;
                }
                else if ((playType == PlayType.Normal) &&
                    (m_applicationMode == ApplicationMode.EditApplicationMode))
                {
                    // 通常時に区間単位で再生する場合、区間一覧を複製し購読を設定する
                    Model.IntervalsListModel copiedIntervalsListModel = null;
                    // In edit mode a copy with every interval and chapter enabled is played, so
                    // the user's enabled or disabled choices in the original list stay untouched.
                    // If copying fails, the null copy is still passed to Play.
                    int errCopyIntervalsListModel = CopyIntervalsListModelAndEnableAllIntervals(
                        intervalsListViewModel.IntervalsListModel, out copiedIntervalsListModel);
                    if (!IxtevikModel.PixResult.IsSuccess(errCopyIntervalsListModel) ||
                        copiedIntervalsListModel == null)
                    {
                        AppTrace.Debug(DebugInfo("StartPlay: errCopyIntervalsListModel=" +
                            errCopyIntervalsListModel),
                            TraceCategory.VM_FILE_PLAY);
                    }

                    // The first list of this view model is kept as the baseline for
                    // IsIntervalsListModified. Later starts do not replace it.
                    if (m_initialIntervalsListViewModel == null)
                    {
                        m_initialIntervalsListViewModel = new IntervalsListViewModel(intervalsListViewModel, this);
                    }

                    result = tricPlayObject.Play(contentId, resumePlay,
                        copiedIntervalsListModel);
                }
                else
                {
                    result = tricPlayObject.Play(contentId, resumePlay,
                        intervalsListViewModel.IntervalsListModel);
                }

                AppTrace.Debug(this.DebugInfo("Return ITricPlay.Play(" + contentId + "," + resumePlay + ")"),
                    TraceCategory.VM_FILE_PLAY);

                // SET_VIDEO_WINDOW with the Switchable decode mode triggers a second attempt on a
                // new player with full software decoding.
                if ((result == (int)VMErrorCode.SET_VIDEO_WINDOW) &&
                    (layerManager.IAppSetting.DxvaMode == DecodeMode.Auto))
                {
                    result = this.RetryPlayFullSoftDecode(videoWndHandle, contentId, resumePlay, playType,
                                    intervalsListViewModel);
                    // RetryPlayFullSoftDecode leaves m_mediaPlayer null only when it could not
                    // create a player. In that case it has already shown a dialog and reset the
                    // state.
                    if (m_mediaPlayer == null)
                    {
                        // フルソフトデコードでのプレーヤー作成に失敗した
                        if (isPause && (isAppMuteOriginal != this.IsAppMute))
                        {
                            this.IsAppMute = isAppMuteOriginal;
                        }

                        AppTrace.Debug(this.DebugInfo("errRetryPlayFullSoftDecode=" + result),
                                        TraceCategory.VM_FILE_PLAY);
                        return result;
                    }
                }

                if (!IxtevikModel.PixResult.IsSuccess(result))
                {
                    // The player is deleted and the state reset before the dialog is shown, so the
                    // tab never sees a created state without a player.
                    layerManager.DeleteFilePlayer(m_mediaPlayer.DeviceID);
                    m_mediaPlayer = null;

                    FilePlayViewModelState = State.FilePlayerNotCreatedState;

                    // ダイアログ表示処理
                    MessageID callMessageId = MessageID.NONE;
                    if (result == (int)VMErrorCode.AVCTRL_SCRAMBLED)
                    {
                        callMessageId = MessageID.MSG03_23;
                    }
                    else if (result == (int)VMErrorCode.INVALID_STATE)
                    {
                        callMessageId = MessageID.MSG01_09;
                    }
                    else if (result == (int)VMErrorCode.COTS_READ_FAILED)
                    {
                        callMessageId = MessageID.MSG03_46;
                    }
                    else
                    {
                        callMessageId = MessageID.MSG03_25;
                    }

                    if (callMessageId != MessageID.NONE)
                    {
                        dialog = m_tabViewModel.MainWindowViewModel.CreateDialog(callMessageId,
                            DialogType.Close, null);
                        // During time-shift the dialog is created but not shown.
                        if ( (dialog != null) && ( ! m_tabViewModel.IsTimeShift ) )
                        {
                            dialog.SetTimer(new TimeSpan(0, 0, 5));
                            dialog.ShowMessageAsync(null);
                        }
                    }

                    if (isPause)
                    {
                        if (isAppMuteOriginal != this.IsAppMute)
                        {
                            this.IsAppMute = isAppMuteOriginal;
                        }
                    }

                    AppTrace.Debug(this.DebugInfo("errPlay=" + result),
                        TraceCategory.VM_FILE_PLAY);
                    return result;
                }

                // Dialogs left over from earlier attempts or errors are closed only after Play
                // succeeded.
                CloseDialogStartPlay();

                // Mutex取得
                IxtevikModel.MediaServerUtility.StartMutex(contentId, IxtevikModel.AppServerStatus.Play);

                m_contentListViewModel.SetContentStateFlag(contentId, true, SettingInfoType.IsPlaying);

                // uint.MaxValue means no end of stream has been seen for this run.
                m_endOfStream = uint.MaxValue;

                // Must be assigned before SetFileWatchedFlag, which checks m_contentMetadata
                // rather than its argument.
                m_contentMetadata = content;


                SetFileWatchedFlag(m_contentMetadata);

                // The mode is taken from the rate the SDK reports after Play, not assumed to be
                // 1x.
                var sdkPlayRate = tricPlayObject.PlayRate;
                m_playRate = sdkPlayRate;
                this.SetTrickPlayMode(m_playRate);

                // PlayViewTimerを起動する
                m_playViewTimer.StartTimer();
                // Allows the lower-layer switch notice to be shown once more for this content.
                m_isLowerLayerSwitched = false;

                m_playType = playType;
                m_intervalsListViewModel = intervalsListViewModel;

                if (isPause)
                {
                    // Pause runs on a worker thread after 100 ms instead of inline, because Pause
                    // takes the model lock that this method is still holding. The Sleep gives the
                    // SDK time to start playback first.
                    Action callPause = delegate()
                    {
                        System.Threading.Thread.Sleep(100);
                        int errPause = this.Pause();
                        if (!IxtevikModel.PixResult.IsSuccess(errPause))
                        {
                            AppTrace.Debug(DebugInfo("StartPlay: errPause=" + errPause),
                                            TraceCategory.VM_FILE_PLAY);
                        }

                        // For a start from the beginning, the deferred task also seeks to position
                        // 0 after pausing.
                        if (!resumePlay)
                        {
                            int errGotoHeadPosition = this.GotoHeadPosition(false);
                            if (!IxtevikModel.PixResult.IsSuccess(errGotoHeadPosition))
                            {
                                AppTrace.Debug(DebugInfo("StartPlay: errGotoHeadPosition=" + errGotoHeadPosition),
                                    TraceCategory.VM_FILE_PLAY);
                            }
                        }

                        // Mute is restored only after the pause and seek, so no audio plays
                        // between start and pause.
                        if (isAppMuteOriginal != this.IsAppMute)
                        {
                            this.IsAppMute = isAppMuteOriginal;
                        }
                    };
                    Task.Run(callPause);
                }
                else
                {
                    if (m_tabViewModel.MainWindowViewModel.ApplicationMode.Equals(
                        ApplicationMode.MainApplicationMode))
                    {
                        // The stored resume position is only honoured once the content has been
                        // played after an update. On the first play after an update, the SDK's own
                        // resume handling is used and the flag is set.
                        if (content.IsPlayedAfterUpdate)
                        {
                            // アップデート後に再生済みの場合のみ、
                            // ResumePosition位置から再生する
                            if (resumePlay)
                            {
                                // ResumePosition is a uint, so this calls the millisecond
                                // overload, not the 0.0–1.0 fraction overload.
                                int ret = this.SetSeekPosition(content.ResumePosition);
                                if (!IxtevikModel.PixResult.IsSuccess(ret))
                                {
                                    AppTrace.Error(
                                        string.Format("SetSeekPosition: ret={0}", ret), 
                                        TraceCategory.VM_FILE_PLAY);
                                }
                            }
                        }
                        else
                        {
                            content.IsPlayedAfterUpdate = true;
                            AppTrace.Debug(string.Format("アップデート後の初回再生なので Resume位置はSDKに任せる"), 
                                TraceCategory.VM_FILE_PLAY);
                        }
                    }
                }
            }



            // The tab and external listeners are updated outside the lock, with the mode and rate
            // captured above.
            UpdateFilePlayMode(m_trickPlayMode, m_playRate);



            m_tabViewModel.ContentMetadata = m_contentMetadata;
            m_tabViewModel.ContentMetadataOSD = m_contentMetadata;
            m_tabViewModel.NotifyContentMetadata();
            m_tabViewModel.NotifyContentMetadataOSD();
            m_tabViewModel.NotifyCurrentPlayTypeChanged();
            m_tabViewModel.NotifyIntervalsListViewModelChanged();

            AppTrace.Debug(this.DebugInfo("Exit StartPlay:contentId=" + contentId + ", resumePlay=" + resumePlay
                    + ", playType=" + playType + ", isCreateIntervalsList=" + isCreateIntervalsList + ", isPause=" + isPause),
                TraceCategory.VM_FILE_PLAY);

            return (int)VMErrorCode.SUCCESS;
        }

        /// <summary>
        /// Marks the content as watched once and reports it to the WebSocket clients. This only
        /// happens in the main (viewing) application.
        /// </summary>
        private void SetFileWatchedFlag(ContentMetadata metadata)
        {
            if (null == metadata)
            {
                return;
            }

            // At both call sites metadata is the same object as m_contentMetadata, so an
            // already-watched content is not reported again.
            if (true == this.m_contentMetadata.IsFileWatched)
            {
                return;
            }

            if (ApplicationMode.MainApplicationMode == this.m_tabViewModel.MainWindowViewModel.ApplicationMode)
            {
                metadata.SetFileWatchedFlag(true);
                Ixtevik.WebSocket.DTVAccess.DtvControl.OnContentUpdate(metadata.ContentId, Ixtevik.WebSocket.Data.UpdateType.FileWatched);
            }
        }

        /// <summary>
        /// ファイル再生を停止します。
        /// </summary>
        /// <returns>実行結果</returns>
        public int StopPlay()
        {
            AppTrace.Debug(this.DebugInfo("Enter StopPlay"), TraceCategory.VM_FILE_PLAY);
            
            int result = (int)VMErrorCode.SUCCESS;

            lock (MainWindowViewModel.s_syncModel)
            {
                if (!IxtevikModel.LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug(this.DebugInfo("SDK isn't initialized"), TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.SDK_NOT_INITIALIZED;
                }
                // Stopping requires a live player; after FinishPlay this returns
                // INVALID_TRANSITION.
                if ((FilePlayViewModelState != State.FilePlayerCreatedState) || (m_mediaPlayer == null))
                {
                    AppTrace.Debug(this.DebugInfo("Invalid state"), TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.INVALID_TRANSITION;
                }

                IxtevikModel.FilePlayer filePlayer = m_mediaPlayer as IxtevikModel.FilePlayer;
                if (filePlayer == null)
                {
                    AppTrace.Debug(this.DebugInfo("filePlayer == null"), TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.OTHER;
                }
                IxtevikModel.ITricPlay tricPlayObject = filePlayer.ITricPlay;

                // SDKのResume処理を行うために常に位置情報を更新する
                if ((m_tabViewModel.MainWindowViewModel.ApplicationMode.Equals(
                    ApplicationMode.MainApplicationMode)))
                {
                    // In the main application the position is always saved before stopping, so the
                    // SDK can resume from it later.
                    uint contentIdTemp = 0;
                    uint currentPosition = 0;
                    uint duration = 0;
                    if (0 == tricPlayObject.GetPlaytimeInfo(out contentIdTemp, out currentPosition, out duration))
                    {
                        // Remaining time. Positions within ResumePositionLimit of the start or the
                        // end are stored as 0, so playback starts from the beginning next time.
                        // For example, with a limit of 10000 ms and a duration of 3600000, a stop
                        // at 3595000 leaves 5000 remaining and stores 0.
                        uint endPosition = duration - currentPosition;

                        if ((currentPosition < AppConfig.ResumePositionLimit) ||
                            (endPosition < AppConfig.ResumePositionLimit))
                        {
                            currentPosition = 0;
                        }

                        m_contentMetadata.ResumePosition
                            = currentPosition;
                    }
                }

                // If Stop fails, the method returns before the timer, flags and mode are reset, so
                // the view model still reports the previous mode.
                result = tricPlayObject.Stop();

                AppTrace.Debug(this.DebugInfo("FileStop_result : " + result),
                    TraceCategory.VM_FILE_PLAY);

                if ( result != (int)VMErrorCode.SUCCESS )
                {
                    AppTrace.Debug(this.DebugInfo("errStop=" + result),
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.OTHER;
                }

                m_contentListViewModel.SetContentStateFlag(m_contentMetadata.ContentId, false, SettingInfoType.IsPlaying);

                m_endOfStream = uint.MaxValue;

                // PlayViewTimerを止める
                m_playViewTimer.StopTimer();

                // A pending MSG06_02 dialog is closed with the stop.
                if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG06_02))
                {
                    DialogViewModel madalViewModel = m_tabViewModel.MainWindowViewModel.
                        GetDialogViewModelInstance(MessageID.MSG06_02);
                    madalViewModel.CloseDialog();
                }

                // Idle makes every trick-play method below reject calls until RestartPlay or
                // StartPlay sets a mode again.
                m_trickPlayMode = TrickPlayMode.Idle;
                m_playRate = tricPlayObject.PlayRate;
            }

            // The pause state, which is also written to the registry, is cleared outside the lock.
            SetPauseState((int)PauseState.NotPause);

            UpdateFilePlayMode(m_trickPlayMode, m_playRate);

            AppTrace.Debug(this.DebugInfo("Exit StopPlay"), TraceCategory.VM_FILE_PLAY);

            return result;
        }


        /// <summary>
        /// 再生中に一時停止状態となった場合にポーズを解除します。
        /// </summary>
        /// <returns>実行結果</returns>
        public int StopPause()
        {
            AppTrace.Debug("StopPause_Start", TraceCategory.VM_FILE_PLAY);
            int result = (int)VMErrorCode.SUCCESS;

            // Passing 0 pauses the SDK but records the non-pause state.
            result = this.Pause(0);

            if (result != 0)
            {
                AppTrace.Debug("StopPause_Pause_Error : result = " + result.ToString(),
                    TraceCategory.VM_FILE_PLAY);
                return result;
            }
            AppTrace.Debug("StopPause_End_result : " + result.ToString(),
                TraceCategory.VM_FILE_PLAY);

            return result;
        }


        /// <summary>
        /// ファイル再生を再開します。
        /// </summary>
        /// <param name="resumePlay">終端部から逆"再生"時を想定し、外部から指定</param>
        /// <param name="playType">再生タイプ</param>
        /// <param name="isCreateIntervalsList">区間一覧を新規作成するかどうか</param>
        /// <param name="isPause">再生開始前にポーズするかどうか</param>
        /// <returns>実行結果</returns>
        public int RestartPlay(bool resumePlay, PlayType playType, 
            bool isCreateIntervalsList, bool isPause)
        {
            // The default overload re-applies the default audio and video settings on the next
            // EventUpdate.
            return this.RestartPlay(resumePlay, playType, isCreateIntervalsList, isPause, false);
        }

        /// <summary>
        /// ファイル再生を再開します。
        /// </summary>
        /// <param name="resumePlay">終端部から逆"再生"時を想定し、外部から指定</param>
        /// <param name="playType">再生タイプ</param>
        /// <param name="isCreateIntervalsList">区間一覧を新規作成するかどうか</param>
        /// <param name="isPause">再生開始前にポーズするかどうか</param>
        /// <param name="disableUpdateAtNextEventUpdate">次のEventUpdateでデフォルト音声・映像設定を行わないかどうか</param>
        /// <returns>実行結果</returns>
        public int RestartPlay(bool resumePlay, PlayType playType, 
            bool isCreateIntervalsList, bool isPause, bool disableUpdateAtNextEventUpdate)
        {
            AppTrace.Debug(this.DebugInfo("Enter RestartPlay:resumePlay=" + resumePlay
                + ", playType=" + playType + ", isCreateIntervalsList=" + isCreateIntervalsList + ", isPause=" + isPause),
                TraceCategory.VM_FILE_PLAY);

            lock (MainWindowViewModel.s_syncModel)
            {
                // SDKが初期化されていない場合は何もしない
                if (!IxtevikModel.LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug(
                        this.DebugInfo("SDK isn't initialized"),
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.SDK_NOT_INITIALIZED;
                }

                // RestartPlay reuses the existing player. It requires FilePlayerCreatedState,
                // unlike StartPlay, which creates a new one.
                if (FilePlayViewModelState != State.FilePlayerCreatedState)
                {
                    AppTrace.Debug(this.DebugInfo("Invalid state"), TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.INVALID_TRANSITION;
                }

                if (m_mediaPlayer == null || m_contentMetadata.RecordInfo == null)
                {
                    AppTrace.Debug(this.DebugInfo(
                        "this.m_mediaPlayer == null || this.m_contentMetadata.RecordInfo == null"),
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.OTHER;
                }

                IxtevikModel.LayerManager layerManager = IxtevikModel.LayerManager.GetInstance();

                uint contentId = m_contentMetadata.ContentId;

                // Automatic resumes (protection error, session unlock, reconnect) pass true, so
                // settings the user changed are not reset to the defaults.
                if (!disableUpdateAtNextEventUpdate)
                {
                    m_flagToCallUpdateAndSetDefalutAudioVideoSetting = true;
                    AppTrace.Debug("RestartPlay: m_flagToCallUpdateAndSetDefalutAudioVideoSetting = true, deviceID=" + m_mediaPlayer.DeviceID,
                        TraceCategory.VM_FILE_PLAY);
                }

                IxtevikModel.FilePlayer filePlayer = m_mediaPlayer as IxtevikModel.FilePlayer;
                if (filePlayer == null)
                {
                    AppTrace.Debug(this.DebugInfo("filePlayer == null"),
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.OTHER;
                }

                // 再生する区間一覧を作成する
                IntervalsListViewModel intervalsListViewModel = null;
                if (isCreateIntervalsList)
                {
                    int errCreateIntervalsList = this.CreateIntervalsListViewModel(contentId,
                        ref playType, m_contentMetadata.IsRecording, out intervalsListViewModel);
                    if (!IxtevikModel.PixResult.IsSuccess(errCreateIntervalsList) || intervalsListViewModel == null)
                    {
                        AppTrace.Debug(this.DebugInfo("errCreateIntervalsList=" + errCreateIntervalsList),
                            TraceCategory.VM_FILE_PLAY);

                        // If a new list cannot be built, the player is released and the view model
                        // returns to the not-created state.
                        layerManager.DeleteFilePlayer(m_mediaPlayer.DeviceID);
                        m_mediaPlayer = null;

                        FilePlayViewModelState = State.FilePlayerNotCreatedState;

                        DialogViewModel dialog = m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG03_25,
                            DialogType.Close, null);
                        if (dialog != null)
                        {
                            dialog.SetTimer(new TimeSpan(0, 0, 5));
                            dialog.ShowMessageAsync(null);
                        }

                        return errCreateIntervalsList;
                    }
                }
                else
                {
                    intervalsListViewModel = m_intervalsListViewModel;
                }

                // Lets the timer loop update the display again after a stop-record event suspended
                // it.
                m_isStopDisplayTimer = false;

                bool isAppMuteOriginal = this.IsAppMute;
                if (isPause && !isAppMuteOriginal)
                {
                    this.IsAppMute = true;
                }

                IxtevikModel.ITricPlay tricPlayObject = filePlayer.ITricPlay;

                int result = (int)VMErrorCode.OTHER;

                AppTrace.Debug(this.DebugInfo(
                    "Call ITricPlay.Play(" + contentId + "," + resumePlay + ")"), TraceCategory.VM_FILE_PLAY);

                if (intervalsListViewModel == null)
                {
                    AppTrace.Debug(
                        this.DebugInfo("intervalsListViewModel == null"),
                        TraceCategory.VM_FILE_PLAY);
                    result = (int)VMErrorCode.INVALID_POINTER;
                }
                else if ((playType == PlayType.Normal) &&
                    (m_applicationMode == ApplicationMode.EditApplicationMode))
                {
                    // 通常時に区間単位で再生する場合、区間一覧を複製し購読を設定する
                    Model.IntervalsListModel copiedIntervalsListModel = null;
                    int errCopyIntervalsListModel = CopyIntervalsListModelAndEnableAllIntervals(
                        intervalsListViewModel.IntervalsListModel, out copiedIntervalsListModel);
                    if (!IxtevikModel.PixResult.IsSuccess(errCopyIntervalsListModel) ||
                        copiedIntervalsListModel == null)
                    {
                        AppTrace.Debug(this.DebugInfo("errCopyIntervalsListModel=" + errCopyIntervalsListModel),
                            TraceCategory.VM_FILE_PLAY);
                    }

                    result = tricPlayObject.Play(contentId, resumePlay,
                        copiedIntervalsListModel);
                }
                else
                {
                    result = tricPlayObject.Play(contentId, resumePlay,
                        intervalsListViewModel.IntervalsListModel);
                }

                AppTrace.Debug(this.DebugInfo(
                    "Return ITricPlay.Play(" + contentId + "," + resumePlay + ")"), TraceCategory.VM_FILE_PLAY);

                if (!IxtevikModel.PixResult.IsSuccess(result))
                {
                    // After a video protection error the player is kept, so a later resume can
                    // restart it. Any other failure deletes it.
                    if (result != (int)VMErrorCode.VIDEO_PROTECTION_ERROR)
                    {
                        layerManager.DeleteFilePlayer(m_mediaPlayer.DeviceID);
                        m_mediaPlayer = null;

                        FilePlayViewModelState = State.FilePlayerNotCreatedState;

                        // Only a read failure shows a dialog here. Other failures return silently
                        // to the caller.
                        if (result == (int)VMErrorCode.COTS_READ_FAILED)
                        {
                            MessageID callMessageId = MessageID.MSG03_46;

                            DialogViewModel dialog = m_tabViewModel.MainWindowViewModel.CreateDialog(callMessageId,
                                DialogType.Close, null);
                            if ((dialog != null) && (!m_tabViewModel.IsTimeShift))
                            {
                                dialog.SetTimer(new TimeSpan(0, 0, 5));
                                dialog.ShowMessageAsync(null);
                            }
                        }
                    }

                    if (isPause)
                    {
                        if (isAppMuteOriginal != this.IsAppMute)
                        {
                            this.IsAppMute = isAppMuteOriginal;
                        }
                    }

                    AppTrace.Debug(this.DebugInfo("errPlay=" + result),
                        TraceCategory.VM_FILE_PLAY);
                    return result;
                }

                CloseDialogStartPlay();

                m_playViewTimer.StartTimer();

                m_playRate = tricPlayObject.PlayRate;
                this.SetTrickPlayMode(m_playRate);

                m_contentListViewModel.SetContentStateFlag(contentId, true, SettingInfoType.IsPlaying);

                m_endOfStream = uint.MaxValue;

                SetFileWatchedFlag(m_contentMetadata);

                m_playType = playType;
                m_intervalsListViewModel = intervalsListViewModel;

                if (isPause)
                {
                    // Here Pause runs inline because the lock is reentrant on this thread, unlike
                    // the deferred Pause in StartPlay.
                    int errPause = this.Pause();
                    if (!IxtevikModel.PixResult.IsSuccess(errPause))
                    {
                        AppTrace.Debug(this.DebugInfo("RestartPlay: errPause=" + errPause),
                                        TraceCategory.VM_FILE_PLAY);
                    }

                    if (!resumePlay)
                    {
                        int errGotoHeadPosition = this.GotoHeadPosition(false);
                        if (!IxtevikModel.PixResult.IsSuccess(errGotoHeadPosition))
                        {
                            AppTrace.Debug(this.DebugInfo("RestartPlay: errGotoHeadPosition=" + errGotoHeadPosition),
                                TraceCategory.VM_FILE_PLAY);
                        }
                    }

                    if (isAppMuteOriginal != this.IsAppMute)
                    {
                        this.IsAppMute = isAppMuteOriginal;
                    }
                }
            }

            UpdateFilePlayMode(m_trickPlayMode, m_playRate);

            m_tabViewModel.ContentMetadata = m_contentMetadata;
            m_tabViewModel.ContentMetadataOSD = m_contentMetadata;
            m_tabViewModel.NotifyContentMetadata();
            m_tabViewModel.NotifyContentMetadataOSD();
            m_tabViewModel.NotifyCurrentPlayTypeChanged();
            m_tabViewModel.NotifyIntervalsListViewModelChanged();

            AppTrace.Debug(this.DebugInfo("Exit RestartPlay:resumePlay=" + resumePlay
                + ", playType=" + playType + ", isCreateIntervalsList=" + isCreateIntervalsList + ", isPause=" + isPause),
                TraceCategory.VM_FILE_PLAY);
            return (int)VMErrorCode.SUCCESS;
        }


        /// <summary>
        /// ファイル再生を終了します。
        /// </summary>
        /// <param name="isFatalError">致命的エラーかどうか</param>
        /// <returns>実行結果</returns>
        public int FinishPlay(bool isFatalError)
        {
            AppTrace.Debug(this.DebugInfo("Enter FinishPlay:isFatalError=" + isFatalError),
                TraceCategory.VM_FILE_PLAY);

            int result = (int)VMErrorCode.SUCCESS;

            lock (MainWindowViewModel.s_syncModel)
            {
                if (!IxtevikModel.LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug(this.DebugInfo("SDK isn't initialized"), TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.SDK_NOT_INITIALIZED;
                }
                if ((FilePlayViewModelState != State.FilePlayerCreatedState) || (m_mediaPlayer == null))
                {
                    AppTrace.Debug(this.DebugInfo("Invalid state"), TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.INVALID_TRANSITION;
                }

                // After a fatal error the SDK is not asked to stop, and the player is deleted with
                // the second argument set to false.
                if ((isFatalError == false) && (m_trickPlayMode != TrickPlayMode.Idle))
                {
                    StopPlay();
                }

                // The playing flag and the mutex are released before the player is deleted. If the
                // delete fails, they stay released while the state remains created.
                m_contentListViewModel.SetContentStateFlag(m_contentMetadata.ContentId, false, SettingInfoType.IsPlaying);

                m_endOfStream = uint.MaxValue;

                // Mutexの解放
                IxtevikModel.MediaServerUtility.CancelMutex(m_contentMetadata.ContentId);

                // A pending automatic resume is cancelled and disposed, so it cannot restart a
                // finished playback.
                if (m_resumingPlayTimer != null)
                {
                    m_resumingPlayTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    m_resumingPlayTimer.Dispose();
                    m_resumingPlayTimer = null;
                }

                IxtevikModel.LayerManager layerManager = IxtevikModel.LayerManager.GetInstance();
                if (isFatalError)
                {
                    result = layerManager.DeleteFilePlayer(m_mediaPlayer.DeviceID, false);
                }
                else
                {
                    result = layerManager.DeleteFilePlayer(m_mediaPlayer.DeviceID);
                }
                if (result != (int)VMErrorCode.SUCCESS)
                {
                    AppTrace.Debug(this.DebugInfo("errDeleteFilePlayer=" + result), TraceCategory.VM_FILE_PLAY);
                    return result;
                }

                // Cleared only after a successful delete. On failure the player reference and the
                // created state stay as they were.
                m_mediaPlayer = null;
                FilePlayViewModelState = State.FilePlayerNotCreatedState;
            }

            // Dialogs are closed outside the lock.
            CloseDialogFinishPlay();

            AppTrace.Debug(this.DebugInfo("Exit FinishPlay:isFatalError=" + isFatalError),
                TraceCategory.VM_FILE_PLAY);

            return (int)VMErrorCode.SUCCESS;
        }


        /// <summary>
        /// ファイル再生( Pause, SlowPlay, FastForward, FastReverseからNormalPlay)
        /// </summary>
        /// <returns>実行結果</returns>
        public int Play()
        {
            lock (MainWindowViewModel.s_syncModel)
            {
                int errPlay = (int)VMErrorCode.SUCCESS;

                if ((FilePlayViewModelState != State.FilePlayerCreatedState) || (m_trickPlayMode == TrickPlayMode.Idle))
                {
                    AppTrace.Debug("Play:Invalid state, state=" + this.FilePlayViewModelState, 
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.INVALID_TRANSITION;
                }

                if (m_mediaPlayer == null)
                {
                    return (int)VMErrorCode.OTHER;
                }

                // While the end-of-file dialog is open, Play restarts from the head at 1x instead
                // of changing the rate.
                if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG_FilePlayFinish_EndOfFile))
                {
                    return this.GotoHeadPosition(true);
                }

                switch (m_trickPlayMode)
                {
                    // Pressing Play during normal playback switches to slow play, except for AAC
                    // audio or ADTV content, where the call does nothing and returns success.
                    case TrickPlayMode.Play:
                        // APPLANCHとBS、CSのAAC方式では低速再生を行わない
                        if (this.AudioDecodeModeType != AudioDecodeModeType.AAC && 
                            this.m_contentMetadata.BroadcastingType != BroadcastingType.ADTV)
                        {
                            errPlay = this.SlowPlay();
                        }
                        break;
                    case TrickPlayMode.Pause:
                        // Resuming from a pause keeps slow play if the rate was 1.5x; any other
                        // rate resumes at normal speed.
                        if (m_playRate != PlayRateType.Rapid_15)
                        {
                            errPlay = this.Normalplay();
                        }
                        else
                        {
                            errPlay = this.SlowPlay();
                        }
                        break;
                    default:
                        errPlay = this.Normalplay();
                        break;
                }

                return errPlay;
            }
        }


        /// <summary>
        /// ファイル再生( Pause、SlowPlay、FastForward、FastReverseから)
        /// </summary>
        /// <returns>実行結果</returns>
        public int Normalplay()
        {
            lock (MainWindowViewModel.s_syncModel)
            {
                AppTrace.Debug("Enter Normalplay", TraceCategory.VM_FILE_PLAY);

                if (!IxtevikModel.LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("Normalplay:SDK isn't initialized, state=" + this.FilePlayViewModelState,
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.SDK_NOT_INITIALIZED;
                }
                if ((FilePlayViewModelState != State.FilePlayerCreatedState) || (m_trickPlayMode == TrickPlayMode.Idle))
                {
                    AppTrace.Debug("Normalplay:Invalid state, state=" + this.FilePlayViewModelState,
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.INVALID_TRANSITION;
                }

                if (m_mediaPlayer == null)
                {
                    return (int)VMErrorCode.OTHER;
                }

                IxtevikModel.FilePlayer filePlayer = m_mediaPlayer as IxtevikModel.FilePlayer;
                if (filePlayer == null)
                {
                    return (int)VMErrorCode.OTHER;
                }

                IxtevikModel.ITricPlay tricPlayObject = filePlayer.ITricPlay;
                // The return value of Play() is not checked. The mode is derived from the rate the
                // SDK reports afterwards.
                tricPlayObject.Play();

                m_playRate = tricPlayObject.PlayRate;
                this.SetTrickPlayMode(m_playRate);
            }

            UpdateFilePlayMode(m_trickPlayMode, m_playRate);

            AppTrace.Debug("Exit Normalplay", TraceCategory.VM_FILE_PLAY);
            return (int)VMErrorCode.SUCCESS;
        }


        /// <summary>
        /// ファイル再生(Normalplayから)
        /// </summary>
        /// <returns>実行結果</returns>
        public int Pause()
        {
            return this.Pause((int)PauseState.Pause);
        }

        /// <summary>
        /// ファイル再生(Normalplayから)
        /// </summary>
        /// <returns>実行結果</returns>
        public int Pause(int pauseState)
        {
            lock (MainWindowViewModel.s_syncModel)
            {
                if (!IxtevikModel.LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("Pause:SDK isn't initialized, state=" + this.FilePlayViewModelState,
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.SDK_NOT_INITIALIZED;
                }
                if ((FilePlayViewModelState != State.FilePlayerCreatedState) || (m_trickPlayMode == TrickPlayMode.Idle))
                {
                    AppTrace.Debug("Pause:Invalid state, state=" + this.FilePlayViewModelState,
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.INVALID_TRANSITION;
                }

                if (m_mediaPlayer == null)
                {
                    return (int)VMErrorCode.OTHER;
                }

                IxtevikModel.FilePlayer filePlayer = m_mediaPlayer as IxtevikModel.FilePlayer;
                if (filePlayer == null)
                {
                    return (int)VMErrorCode.OTHER;
                }

                AppTrace.Debug("Call ITricPlay.Pause()", TraceCategory.VM_FILE_PLAY);
                filePlayer.ITricPlay.Pause();
                AppTrace.Debug("Return ITricPlay.Pause()", TraceCategory.VM_FILE_PLAY);
                // The stored rate is kept, so resuming or re-entering a trick mode can continue at
                // the rate used before the pause.
                m_trickPlayMode = TrickPlayMode.Pause;
            }

            // Outside the lock, because SetPauseState writes the registry.
            SetPauseState(pauseState);
            UpdateFilePlayMode(m_trickPlayMode, m_playRate);
            return (int)VMErrorCode.SUCCESS;
        }

        /// <summary>
        /// ファイル再生(Pause、Normalplayから)
        /// </summary>
        /// <returns>実行結果</returns>
        public int SlowPlay()
        {
            lock (MainWindowViewModel.s_syncModel)
            {
                if (!IxtevikModel.LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("SlowPlay:SDK isn't initialized, state=" + this.FilePlayViewModelState,
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.SDK_NOT_INITIALIZED;
                }
                if ((FilePlayViewModelState != State.FilePlayerCreatedState) || (m_trickPlayMode == TrickPlayMode.Idle))
                {
                    AppTrace.Debug("SlowPlay:Invalid state, state=" + this.FilePlayViewModelState,
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.INVALID_TRANSITION;
                }

                if (m_mediaPlayer == null)
                {
                    return (int)VMErrorCode.OTHER;
                }

                // Only two transitions are allowed: from Play to 1.5x, and back to 1.5x from a
                // pause taken at 1.5x. Every other starting point returns OTHER without touching
                // the SDK.
                PlayRateType playRate = PlayRateType.Normal;
                if (m_trickPlayMode == TrickPlayMode.Play)
                {
                    playRate = PlayRateType.Rapid_15;
                }
                else if (m_trickPlayMode == TrickPlayMode.Pause)
                {
                    if (m_playRate == PlayRateType.Rapid_15)
                    {
                        playRate = PlayRateType.Rapid_15;
                    }
                    else
                    {
                        return (int)VMErrorCode.OTHER;
                    }
                }
                else
                {
                    return (int)VMErrorCode.OTHER;
                }

                IxtevikModel.FilePlayer filePlayer = m_mediaPlayer as IxtevikModel.FilePlayer;
                if (filePlayer == null)
                {
                    return (int)VMErrorCode.OTHER;
                }

                filePlayer.ITricPlay.PlayRate = playRate;

                m_playRate = playRate;
                this.SetTrickPlayMode(m_playRate);
            }

            UpdateFilePlayMode(m_trickPlayMode, m_playRate);
            return (int)VMErrorCode.SUCCESS;
        }


        /// <summary>
        /// ファイル再生(Normalplayから)
        /// QuickPlay、FastForwardの再生速度を順に切り替えます。
        /// </summary>
        /// <returns>実行結果</returns>
        public int QuickPlay_FastForward()
        {
            lock (MainWindowViewModel.s_syncModel)
            {
                if (!IxtevikModel.LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("QuickPlay_FastForward:SDK isn't initialized, state=" + this.FilePlayViewModelState,
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.SDK_NOT_INITIALIZED;
                }
                if ((FilePlayViewModelState != State.FilePlayerCreatedState) || (m_trickPlayMode == TrickPlayMode.Idle))
                {
                    AppTrace.Debug("QuickPlay_FastForward:Invalid state, state=" + this.FilePlayViewModelState,
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.INVALID_TRANSITION;
                }

                if (m_mediaPlayer == null)
                {
                    return (int)VMErrorCode.OTHER;
                }
                // While the end-of-file dialog is open, fast forward restarts from the head at 1x
                // instead.
                if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG_FilePlayFinish_EndOfFile))
                {
                    return this.GotoHeadPosition(true);
                }

                PlayRateType playRate = PlayRateType.Normal;

                IxtevikModel.FilePlayer filePlayer = m_mediaPlayer as IxtevikModel.FilePlayer;
                if (filePlayer == null)
                {
                    return (int)VMErrorCode.OTHER;
                }

                // APPLANCHとBS、CSのAAC方式ではQuickPlayを行わず、FastForwardの再生速度のみ許可する
                if (this.AudioDecodeModeType == AudioDecodeModeType.AAC || 
                    this.m_contentMetadata.BroadcastingType == BroadcastingType.ADTV)
                {
                    playRate = this.GetFastFowardPlayRateInCaseOfForbidQuickPlay();
                }
                else
                {
                    playRate = this.GetFastFowardPlayRateInCaseOfPermittedQuickPlay();
                }

                filePlayer.ITricPlay.PlayRate = playRate;

                m_playRate = playRate;
                this.SetTrickPlayMode(m_playRate);
            }

            UpdateFilePlayMode(m_trickPlayMode, m_playRate);
            return (int)VMErrorCode.SUCCESS;
        }


        /// <summary>
        /// ファイル再生(Normalplayから)
        /// 逆再生の再生速度を順に切り替えます。
        /// </summary>
        /// <returns>実行結果</returns>
        public int FastReverse()
        {
            lock (MainWindowViewModel.s_syncModel)
            {
                if (!IxtevikModel.LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("FastReverse:SDK isn't initialized, state=" + this.FilePlayViewModelState,
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.SDK_NOT_INITIALIZED;
                }
                if ((FilePlayViewModelState != State.FilePlayerCreatedState) || (m_trickPlayMode == TrickPlayMode.Idle))
                {
                    AppTrace.Debug("FastReverse:Invalid state, state=" + this.FilePlayViewModelState,
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.INVALID_TRANSITION;
                }

                if (m_mediaPlayer == null)
                {
                    return (int)VMErrorCode.OTHER;
                }

                PlayRateType reversePlayRate = PlayRateType.Normal;

                IxtevikModel.FilePlayer filePlayer = m_mediaPlayer as IxtevikModel.FilePlayer;
                if (filePlayer == null)
                {
                    return (int)VMErrorCode.OTHER;
                }

                // Each press during reverse play steps 0.5x → 0.8x → 1.5x → 2.0x and wraps back to
                // 0.5x. The current rate is read from the SDK, not from m_playRate.
                if (m_trickPlayMode == TrickPlayMode.FastReverse)
                {
                    PlayRateType changingRate = filePlayer.ITricPlay.PlayRate;

                    switch (changingRate)
                    {
                        // RePlay系を打っている最中
                        case PlayRateType.Rewind_0_5:
                            {
                                reversePlayRate = PlayRateType.Rewind_0_8;
                                break;
                            }
                        case PlayRateType.Rewind_0_8:
                            {
                                reversePlayRate = PlayRateType.Rewind_1_5;
                                break;
                            }
                        case PlayRateType.Rewind_1_5:
                            {
                                reversePlayRate = PlayRateType.Rewind_2;
                                break;
                            }
                        case PlayRateType.Rewind_2:
                            {
                                reversePlayRate = PlayRateType.Rewind_0_5;
                                break;
                            }
                        // An unexpected SDK rate while in FastReverse mode leaves everything
                        // unchanged and returns OTHER.
                        default:
                            {
                                return (int)VMErrorCode.OTHER;
                            }
                    }
                }
                else if (m_trickPlayMode == TrickPlayMode.Pause)
                {
                    // RePlay系を打ち、ポーズしている
                    switch (m_playRate)
                    {
                        case PlayRateType.Rewind_0_5:
                        case PlayRateType.Rewind_0_8:
                        case PlayRateType.Rewind_1_5:
                        case PlayRateType.Rewind_2:
                            {
                                reversePlayRate = m_playRate;
                                break;
                            }
                        default:
                            {
                                reversePlayRate = PlayRateType.Rewind_0_5;
                                break;
                            }
                    }
                }
                else
                {
                    reversePlayRate = PlayRateType.Rewind_0_5;
                }

                filePlayer.ITricPlay.PlayRate = reversePlayRate;

                m_playRate = reversePlayRate;
                this.SetTrickPlayMode(m_playRate);
            }

            UpdateFilePlayMode(m_trickPlayMode, m_playRate);
            return (int)VMErrorCode.SUCCESS;
        }


        /// <summary>
        /// ファイル再生を逆方向にスキップします。（Normalplayから）
        /// スキップ秒数はアプリケーション設定で指定された値とする。
        /// </summary>
        /// <returns>実行結果</returns>
        public int BackwardTimeSkip()
        {
            lock (MainWindowViewModel.s_syncModel)
            {
                if (!IxtevikModel.LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("BackwardTimeSkip:SDK isn't initialized, state=" + this.FilePlayViewModelState,
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.SDK_NOT_INITIALIZED;
                }
                if ((FilePlayViewModelState != State.FilePlayerCreatedState) || (m_trickPlayMode == TrickPlayMode.Idle))
                {
                    AppTrace.Debug("BackwardTimeSkip:Invalid state, state=" + this.FilePlayViewModelState,
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.INVALID_TRANSITION;
                }

                if (m_mediaPlayer == null)
                {
                    return (int)VMErrorCode.OTHER;
                }

                // Time skips are rejected during fast forward or reverse; they only apply at
                // normal, slow, quick or paused playback.
                if (m_trickPlayMode == TrickPlayMode.FastForward || m_trickPlayMode == TrickPlayMode.FastReverse)
                {
                    return (int)VMErrorCode.OTHER;
                }

                IxtevikModel.FilePlayer filePlayer = m_mediaPlayer as IxtevikModel.FilePlayer;
                if (filePlayer == null)
                {
                    return (int)VMErrorCode.OTHER;
                }

#region "シーク秒数計算"

                // Setting in seconds, converted to milliseconds to match the positions returned by
                // GetPlaytimeInfo.
                uint jumpSec = IxtevikModel.LayerManager.GetInstance().IAppSetting.SkipRewindSec * 1000;

                uint contentId = UInt32.MaxValue;
                uint duration = UInt32.MaxValue;
                uint playedTime = UInt32.MaxValue;
                filePlayer.ITricPlay.GetPlaytimeInfo(out contentId, out playedTime, out duration);

                uint samplePos = UInt32.MaxValue;

                // The jump is clamped to the played time, so subtracting it from playedTime cannot
                // go below zero.
                if (jumpSec > playedTime)
                {
                    jumpSec = playedTime;
                }

                // 編集中であれば単純にスキップ、それ以外は有効な区間を考慮してスキップ位置を求める
                if (m_applicationMode == ApplicationMode.EditApplicationMode &&
                    !m_tabViewModel.IsEditPreviewing)
                {
                    samplePos = playedTime - jumpSec;
                }
                else
                {
                    samplePos = playedTime;

                    bool prevIsRequiredToDetectDuctionChapterForward = false;

                    // The walk goes from the last interval backwards. The jump is consumed only
                    // inside enabled intervals. Example: intervals 0–60000 enabled, 60000–90000
                    // disabled, 90000–200000 enabled; playedTime is 100000 and the jump is 30000.
                    // The first interval consumes 10000 and lands at 90000. The disabled one is
                    // passed over. The last 20000 is taken from 60000, so the result is 40000.
                    for (int i = m_intervalsListViewModel.IntervalMetadatas.Count - 1; i >= 0; i--)
                    {
                        IntervalMetadata intervalMetadata = m_intervalsListViewModel.IntervalMetadatas[i];
                        uint intervalEndPosition = intervalMetadata.StartPos + intervalMetadata.Duration;

                        // Intervals that start after the current position cannot be rewound into.
                        if (intervalMetadata.StartPos > playedTime)
                        {
                            // 逆順に探しているため、再生現在位置より開始位置が大きい区間は無視
                            continue;
                        }
                        else
                        {
                            if (!intervalMetadata.IsIntervalEnabled)
                            {
                                // After a disabled interval, the next enabled interval is measured
                                // from its own end rather than from the current position.
                                prevIsRequiredToDetectDuctionChapterForward = true;
                                continue;
                            }

                            // IntervalEndPositionは現在再生位置である可能性があるので補正する
                            uint temIntervalEndPosition;
                            // Only the interval containing the current position starts from
                            // playedTime; earlier ones start from their end.
                            if (prevIsRequiredToDetectDuctionChapterForward)
                            {
                                temIntervalEndPosition = intervalEndPosition;
                            }
                            else
                            {
                                temIntervalEndPosition = playedTime;
                            }

                            // itemIntervalEndPositionがjumpSec内
                            if (temIntervalEndPosition - jumpSec < intervalMetadata.StartPos)
                            {
                                jumpSec = jumpSec - (temIntervalEndPosition - intervalMetadata.StartPos);
                                // 現在位置を区間開始位置で補正
                                samplePos = intervalMetadata.StartPos;

                                prevIsRequiredToDetectDuctionChapterForward = true;
                                continue;
                            }
                            // itemIntervalEndPositionがjumpSec外
                            else
                            {
                                samplePos = temIntervalEndPosition - jumpSec;
                                break;
                            }
                        }
                    }
                }

#endregion
                // An open playback-finished dialog is closed, since the position is about to move
                // away from the end.
                if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG_FilePlayFinish_Stop))
                {
                    DialogViewModel dialogViewModel = m_tabViewModel.MainWindowViewModel.
                        GetDialogViewModelInstance(MessageID.MSG_FilePlayFinish_Stop);
                    dialogViewModel.CloseDialog();
                }

                filePlayer.ITricPlay.SetCurrentPosition(samplePos);
                // The computed position is reported directly instead of being read back from the
                // SDK.
                OnFilePlayInfoUpdate(contentId, samplePos, duration);
            }

            return (int)VMErrorCode.SUCCESS;
        }


        /// <summary>
        /// ファイル再生を順方向にスキップします。
        /// スキップ秒数はアプリケーション設定で指定された値とする。
        /// </summary>
        /// <returns>実行結果</returns>
        public int ForwardTimeSkip()
        {
            lock (MainWindowViewModel.s_syncModel)
            {
                if (!IxtevikModel.LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("ForwardTimeSkip:SDK isn't initialized, state=" + this.FilePlayViewModelState,
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.SDK_NOT_INITIALIZED;
                }
                if ((FilePlayViewModelState != State.FilePlayerCreatedState) || (m_trickPlayMode == TrickPlayMode.Idle))
                {
                    AppTrace.Debug("ForwardTimeSkip:Invalid state, state=" + this.FilePlayViewModelState,
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.INVALID_TRANSITION;
                }

                if (m_mediaPlayer == null)
                {
                    return (int)VMErrorCode.OTHER;
                }

                if (m_trickPlayMode == TrickPlayMode.FastForward || m_trickPlayMode == TrickPlayMode.FastReverse)
                {
                    return (int)VMErrorCode.OTHER;
                }

                // While the end-of-file dialog is open, a forward skip restarts from the head at
                // 1x instead.
                if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG_FilePlayFinish_EndOfFile))
                {
                    return this.GotoHeadPosition(true);
                }

                IxtevikModel.FilePlayer filePlayer = m_mediaPlayer as IxtevikModel.FilePlayer;
                if (filePlayer == null)
                {
                    return (int)VMErrorCode.OTHER;
                }

#region "シーク秒数計算"

                // Setting in seconds, converted to milliseconds.
                uint jumpSec = IxtevikModel.LayerManager.GetInstance().IAppSetting.SkipForwardSec * 1000;

                uint contentId = UInt32.MaxValue;
                uint duration = UInt32.MaxValue;
                uint playedTime = UInt32.MaxValue;
                filePlayer.ITricPlay.GetPlaytimeInfo(out contentId, out playedTime, out duration);

                uint samplePos = UInt32.MaxValue;

                // 編集中の場合
                if (m_applicationMode == ApplicationMode.EditApplicationMode &&
                    !m_tabViewModel.IsEditPreviewing)
                {
                    samplePos = playedTime + jumpSec;
                }
                // 編集プレビュー中の場合
                // 閲覧モードの場合
                else
                {
                    // The walk goes forward through intervals that end at or after the current
                    // position. The jump is consumed only inside enabled intervals. Example:
                    // intervals 0–60000 enabled, 60000–90000 disabled, 90000–200000 enabled;
                    // playedTime is 50000 and the jump is 30000. The first interval consumes 10000
                    // and lands at 60000. The disabled one is passed over. The remaining 20000 is
                    // counted from 90000, so the result is 110000.
                    samplePos = playedTime;

                    bool prevIsRequiredToDetectDuctionChapterForward = false;

                    foreach (IntervalMetadata intervalMetadata in m_intervalsListViewModel.IntervalMetadatas)
                    {
                        uint intervalEndPosition = intervalMetadata.StartPos + intervalMetadata.Duration;

                        if (intervalEndPosition >= playedTime)
                        {
                            if (!intervalMetadata.IsIntervalEnabled)
                            {
                                prevIsRequiredToDetectDuctionChapterForward = true;
                                continue;
                            }

                            // 区間開始位置は現在再生位置である可能性があるので補正する
                            uint temIntervalStartPosition;
                            // After a skipped or consumed interval, counting restarts at the next
                            // enabled interval's start rather than at the current position.
                            if (prevIsRequiredToDetectDuctionChapterForward)
                            {
                                temIntervalStartPosition = intervalMetadata.StartPos;
                            }
                            else
                            {
                                temIntervalStartPosition = playedTime;
                            }

                            //itemIntervalEndPositionがjumpSec内
                            if (intervalEndPosition < samplePos + jumpSec)
                            {
                                jumpSec = jumpSec - (intervalEndPosition - temIntervalStartPosition);

                                //現在位置を区間終了位置で補正
                                samplePos = intervalEndPosition;

                                prevIsRequiredToDetectDuctionChapterForward = true;
                                continue;
                            }
                            // itemIntervalEndPositionがjumpSec外
                            else
                            {
                                samplePos = temIntervalStartPosition + jumpSec;
                                break;
                            }
                        }
                    }
                }

                // 終端を超えないようにする
                if (samplePos > duration)
                {
                    samplePos = duration;
                }
#endregion
                if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG_FilePlayFinish_Stop))
                {
                    DialogViewModel dialogViewModel = m_tabViewModel.MainWindowViewModel.
                        GetDialogViewModelInstance(MessageID.MSG_FilePlayFinish_Stop);
                    dialogViewModel.CloseDialog();
                }

                filePlayer.ITricPlay.SetCurrentPosition(samplePos);
                OnFilePlayInfoUpdate(contentId, samplePos, duration);
            }
            return (int)VMErrorCode.SUCCESS;
        }


        /// <summary>
        /// 指定位置でコンテンツを再生します。
        /// </summary>
        /// <param name="seekPosition">シーク位置</param>
        /// <returns>実行結果</returns>
        public int SetSeekPosition(double seekPosition)
        {
            // The fraction must lie in 0.0–1.0 inclusive; anything else is rejected before any SDK
            // call.
            if ((0.0 > seekPosition) || (seekPosition > 1.0))
            {
                AppTrace.Debug("SetSeekPosition:Invalid seekPosition:" + seekPosition, TraceCategory.VM_FILE_PLAY);
                return (int)VMErrorCode.INVALID_ARGUMENT;
            }

            uint duration = UInt32.MaxValue;
            lock (MainWindowViewModel.s_syncModel)
            {
                if (!IxtevikModel.LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("SetSeekPosition:SDK isn't initialized, state=" + this.FilePlayViewModelState,
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.SDK_NOT_INITIALIZED;
                }
                if ((FilePlayViewModelState != State.FilePlayerCreatedState) || (m_trickPlayMode == TrickPlayMode.Idle))
                {
                    AppTrace.Debug("SetSeekPosition:Invalid state, state=" + this.FilePlayViewModelState,
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.INVALID_TRANSITION;
                }

                IxtevikModel.FilePlayer filePlayer = m_mediaPlayer as IxtevikModel.FilePlayer;
                if (filePlayer == null)
                {
                    return (int)VMErrorCode.OTHER;
                }

                if (filePlayer.ITricPlay == null)
                {
                    return (int)VMErrorCode.OTHER;
                }

                uint contentId = UInt32.MaxValue;
                uint currentPosition = UInt32.MaxValue;

                int ret = filePlayer.ITricPlay.GetPlaytimeInfo(out contentId, out currentPosition, out duration);
                if (!IxtevikModel.PixResult.IsSuccess(ret))
                {
                    return (int)VMErrorCode.OTHER;
                }
            }

            // While recording, the fraction is applied to the whole programme, measured from
            // programme start. Example: recording starts 600000 ms after programme start and the
            // programme ends 3000000 ms after recording start. A fraction of 0.5 gives 600000 +
            // 1500000 = 2100000, which the uint overload turns into 1500000 from recording start.
            if (m_contentMetadata.IsRecording)
            {
                // 録画中は番組開始からの位置で指定する
                return this.SetSeekPosition((uint)((m_contentMetadata.RecordStartTime - m_contentMetadata.ProgramStartTime).TotalMilliseconds
                    + (m_contentMetadata.ProgramEndTime - m_contentMetadata.RecordStartTime).TotalMilliseconds * seekPosition));
            }
            else
            {
                // For a finished recording the fraction is taken of the file duration, for example
                // 0.25 of 3600000 gives 900000.
                return this.SetSeekPosition((uint)(duration * seekPosition));
            }
        }


        /// <summary>
        /// 指定位置でコンテンツを再生します。
        /// </summary>
        /// <param name="seekPosition">シーク位置</param>
        /// <returns>実行結果</returns>
        public int SetSeekPosition(uint seekPosition)
        {
            // Takes milliseconds. While recording, the value is measured from programme start;
            // otherwise from the start of the file.
            lock (MainWindowViewModel.s_syncModel)
            {
                if (!IxtevikModel.LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("SetSeekPosition:SDK isn't initialized, state=" + this.FilePlayViewModelState,
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.SDK_NOT_INITIALIZED;
                }
                if ((FilePlayViewModelState != State.FilePlayerCreatedState) || (m_trickPlayMode == TrickPlayMode.Idle))
                {
                    AppTrace.Debug("SetSeekPosition:Invalid state, state=" + this.FilePlayViewModelState,
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.INVALID_TRANSITION;
                }

                uint duration = UInt32.MaxValue;

                IxtevikModel.FilePlayer filePlayer = m_mediaPlayer as IxtevikModel.FilePlayer;
                if (filePlayer == null)
                {
                    return (int)VMErrorCode.OTHER;
                }

                if (filePlayer.ITricPlay == null)
                {
                    return (int)VMErrorCode.OTHER;
                }

                uint outContentId = uint.MaxValue;

                uint currentPosition = UInt32.MaxValue;

                filePlayer.ITricPlay.GetPlaytimeInfo(out outContentId, out currentPosition, out duration);

                // A position meant for this content is not applied if the player reports a
                // different content.
                if (m_contentMetadata.ContentId != outContentId)
                {
                    return (int)VMErrorCode.OTHER;
                }

                if (m_contentMetadata.IsRecording)
                {
                    // 番組開始からの位置を録画開始からの位置に変換する
                    TimeSpan temTimeSpan = m_contentMetadata.RecordStartTime - m_contentMetadata.ProgramStartTime;
                    uint tempTimeFromProgramStartToRecoedStart = UInt32.MaxValue;

                    // If recording began before the programme, the lead-in is added. Example: a
                    // recording started 300000 ms early turns 60000 into 360000 in the file.
                    if (m_contentMetadata.RecordStartTime < m_contentMetadata.ProgramStartTime)
                    {
                        // 録画が番組開始より前から始まっている場合は、その分を足す
                        tempTimeFromProgramStartToRecoedStart = (uint)(-temTimeSpan.TotalMilliseconds);
                        seekPosition += tempTimeFromProgramStartToRecoedStart;
                    }
                    else
                    {
                        tempTimeFromProgramStartToRecoedStart = (uint)(temTimeSpan.TotalMilliseconds);

                        // Positions before recording began are clamped to the start of the file.
                        if (seekPosition < tempTimeFromProgramStartToRecoedStart)
                        {
                            seekPosition = 0;
                        }
                        else
                        {
                            seekPosition -= tempTimeFromProgramStartToRecoedStart;
                        }

                    }
                }

                if (seekPosition < 0)
                {
                    seekPosition = 0;
                }
                // Seeks past the end are clamped to the current duration, which can still grow
                // while recording.
                if (seekPosition > duration)
                {
                    seekPosition = duration;
                }

                if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG_FilePlayFinish_Stop))
                {
                    DialogViewModel dialogViewModel = m_tabViewModel.MainWindowViewModel.
                        GetDialogViewModelInstance(MessageID.MSG_FilePlayFinish_Stop);
                    dialogViewModel.CloseDialog();
                }

                return filePlayer.ITricPlay.SetCurrentPosition(seekPosition);
            }
        }


        /// <summary>
        /// コンテンツを先頭位置にシークします。
        /// </summary>
        /// <param name="isChangeNormalPlayMode">シーク後、NormalPlayへ遷移するか</param>
        /// <returns>実行結果</returns>
        public int GotoHeadPosition(bool isChangeNormalPlayMode)
        {
            int result = (int)VMErrorCode.SUCCESS;

            AppTrace.Debug("Enter GotoHeadPosition : isChangeNormalPlayMode = " + isChangeNormalPlayMode,
                TraceCategory.VM_FILE_PLAY);

            lock (MainWindowViewModel.s_syncModel)
            {
                if (!IxtevikModel.LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("GotoHeadPosition:SDK isn't initialized, state=" + this.FilePlayViewModelState,
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.SDK_NOT_INITIALIZED;
                }
                if ((FilePlayViewModelState != State.FilePlayerCreatedState) || (m_trickPlayMode == TrickPlayMode.Idle))
                {
                    AppTrace.Debug("GotoHeadPosition:Invalid state, state=" + this.FilePlayViewModelState,
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.INVALID_TRANSITION;
                }

                IxtevikModel.FilePlayer filePlayer = m_mediaPlayer as IxtevikModel.FilePlayer;
                if (filePlayer == null)
                {
                    return (int)VMErrorCode.OTHER;
                }

                if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG_FilePlayFinish_Stop))
                {
                    DialogViewModel dialogViewModel = m_tabViewModel.MainWindowViewModel.
                        GetDialogViewModelInstance(MessageID.MSG_FilePlayFinish_Stop);
                    dialogViewModel.CloseDialog();
                }

                // Position 0 is the start of the file, not the programme start.
                result = filePlayer.ITricPlay.SetCurrentPosition(0);

                if (!IxtevikModel.PixResult.IsSuccess(result))
                {
                    AppTrace.Debug("Exit GotoHeadPosition : シーク失敗", TraceCategory.VM_FILE_PLAY);
                    return result;
                }

                OnFilePlayInfoUpdate();

                // Optionally also returns to 1x; the mode and listeners follow the rate the SDK
                // then reports.
                if (isChangeNormalPlayMode)
                {
                    filePlayer.ITricPlay.PlayRate = PlayRateType.Normal;

                    m_playRate = filePlayer.ITricPlay.PlayRate;
                    this.SetTrickPlayMode(m_playRate);

                    UpdateFilePlayMode(m_trickPlayMode, m_playRate);
                }
            }

            AppTrace.Debug("Exit GotoHeadPosition" + isChangeNormalPlayMode, TraceCategory.VM_FILE_PLAY);

            return result;
        }


        /// <summary>
        /// コンテンツを終端位置にシークします
        /// </summary>
        /// <param name="isChangeNormalPlayMode">シーク後、NormalPlayへ遷移するか</param>
        /// <returns>実行結果</returns>
        public int GotoTailPosition(bool isChangeNormalPlayMode)
        {
            int result = (int)VMErrorCode.SUCCESS;

            lock (MainWindowViewModel.s_syncModel)
            {
                if (!IxtevikModel.LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("GotoTailPosition:SDK isn't initialized, state=" + this.FilePlayViewModelState,
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.SDK_NOT_INITIALIZED;
                }
                if ((FilePlayViewModelState != State.FilePlayerCreatedState) || (m_trickPlayMode == TrickPlayMode.Idle))
                {
                    AppTrace.Debug("GotoTailPosition:Invalid state, state=" + this.FilePlayViewModelState,
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.INVALID_TRANSITION;
                }

                IxtevikModel.FilePlayer filePlayer = m_mediaPlayer as IxtevikModel.FilePlayer;
                if (filePlayer == null)
                {
                    return (int)VMErrorCode.OTHER;
                }

                uint contentId = uint.MaxValue;

                uint currentPosition = UInt32.MaxValue;
                uint duration = uint.MaxValue;

                filePlayer.ITricPlay.GetPlaytimeInfo(out contentId, out currentPosition, out duration);

                // The seek to the end only happens if the player still reports this content.
                if (m_contentMetadata.ContentId != contentId)
                {
                    return (int)VMErrorCode.OTHER;
                }

                if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG_FilePlayFinish_Stop))
                {
                    DialogViewModel dialogViewModel = m_tabViewModel.MainWindowViewModel.
                        GetDialogViewModelInstance(MessageID.MSG_FilePlayFinish_Stop);
                    dialogViewModel.CloseDialog();
                }

                // Seeks to the duration as reported at this moment. While recording, that is the
                // current recorded end.
                result = filePlayer.ITricPlay.SetCurrentPosition(duration);

                if (!IxtevikModel.PixResult.IsSuccess(result))
                {
                    AppTrace.Debug("シーク失敗", TraceCategory.VM_FILE_PLAY);
                    return result;
                }

                OnFilePlayInfoUpdate();

                if (isChangeNormalPlayMode)
                {
                    filePlayer.ITricPlay.PlayRate = PlayRateType.Normal;

                    m_playRate = filePlayer.ITricPlay.PlayRate;
                    this.SetTrickPlayMode(m_playRate);

                    UpdateFilePlayMode(m_trickPlayMode, m_playRate);
                }
            }

            return result;
        }


        /// <summary>
        /// コンテンツの再生時間情報を取得します。
        /// </summary>
        /// <param name="contentId">コンテンツID</param>
        /// <param name="currentPosition">ファイル情報の取得情報(現在位置[ミリ秒])</param>
        /// <param name="duration">ファイル情報の取得情報(総再生時間[ミリ秒])</param>
        /// <returns>実行結果</returns>
        public int GetPlaytimeInfo(uint contentId, out uint currentPosition, out uint duration)
        {
            // Both outputs stay uint.MaxValue on every failure path.
            currentPosition = uint.MaxValue;
            duration = uint.MaxValue;
            try
            {
                if (!IxtevikModel.LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("GetPlaytimeInfo:SDK isn't initialized, state=" + this.FilePlayViewModelState,
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.SDK_NOT_INITIALIZED;
                }
                if ((FilePlayViewModelState != State.FilePlayerCreatedState) || (m_trickPlayMode == TrickPlayMode.Idle))
                {
                    AppTrace.Debug("GetPlaytimeInfo:Invalid state, state=" + this.FilePlayViewModelState,
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.INVALID_TRANSITION;
                }

                IxtevikModel.FilePlayer filePlayer = m_mediaPlayer as IxtevikModel.FilePlayer;
                if (filePlayer == null)
                {
                    AppTrace.Debug("GetPlaytimeInfo:filePlayer is null.", TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.OTHER;
                }
                if (filePlayer.ITricPlay == null)
                {
                    AppTrace.Debug("GetPlaytimeInfo:filePlayer.ITricPlay is null.", TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.OTHER;
                }

                uint outContentId = uint.MaxValue;
                int result = filePlayer.ITricPlay.GetPlaytimeInfo(out outContentId, out currentPosition, out duration);
                if (!IxtevikModel.PixResult.IsSuccess(result))
                {
                    AppTrace.Debug("GetPlaytimeInfo:ITricPlay.GetPlaytimeInfo() failed. result:" + result,
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.OTHER;
                }
                // A mismatched content id is treated as failure, even though the outputs have
                // already been filled by the SDK.
                if (contentId != outContentId)
                {
                    AppTrace.Debug("GetPlaytimeInfo:contentid not matched, tmpid=" + outContentId,
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.OTHER;
                }
            }
            catch ( Exception e )
            {
                AppTrace.Debug("GetPlaytimeInfo:Exception raised:" + e.ToString(),
                    TraceCategory.VM_FILE_PLAY);
                return (int)VMErrorCode.UNEXPECTED_ERROR;
            }
            return (int)VMErrorCode.SUCCESS;
        }




        /// <summary>
        /// ファイル再生中に区間一覧の次または前のチャプターの位置にシークします
        /// 録画中の場合は終端または先頭にシークします
        /// </summary>
        /// <param name="isNext">次のチャプターにスキップする場合はtrue、前のチャプターにスキップする場合はfalse</param>
        /// <returns>実行結果</returns>
        internal int SkipChapter(bool isNext)
        {
            AppTrace.Debug(this.DebugInfo("Enter SkipChapter, isNext=" + isNext),
                    TraceCategory.VM_FILE_PLAY);

            int result = (int)VMErrorCode.OTHER;

            // A recording in progress has no final chapter list: next goes to the recorded end and
            // previous to the start. This branch runs before the lock and the state checks; the
            // Goto methods do their own checks.
            if (m_contentMetadata.IsRecording)
            {
                if (isNext)
                {
                    result = this.GotoTailPosition(false);
                    if (!IxtevikModel.PixResult.IsSuccess(result))
                    {
                        AppTrace.Debug(this.DebugInfo("errGotoTailPosition=" + result),
                            TraceCategory.VM_FILE_PLAY);
                    }
                }
                else
                {
                    result = this.GotoHeadPosition(false);
                    if (!IxtevikModel.PixResult.IsSuccess(result))
                    {
                        AppTrace.Debug(this.DebugInfo("errGotoHeadPosition=" + result),
                            TraceCategory.VM_FILE_PLAY);
                    }
                }

                return result;
            }

            lock (MainWindowViewModel.s_syncModel)
            {
                if (!IxtevikModel.LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug(this.DebugInfo("SDK isn't initialized"),
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.SDK_NOT_INITIALIZED;
                }
                if ((FilePlayViewModelState != State.FilePlayerCreatedState) || (m_trickPlayMode == TrickPlayMode.Idle))
                {
                    AppTrace.Debug(this.DebugInfo("Invalid state"),
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.INVALID_TRANSITION;
                }

                IxtevikModel.FilePlayer filePlayer = m_mediaPlayer as IxtevikModel.FilePlayer;
                if (filePlayer == null)
                {
                    AppTrace.Debug(this.DebugInfo("filePlayer == null"),
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.OTHER;
                }

                if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG_FilePlayFinish_Stop))
                {
                    DialogViewModel dialogViewModel = m_tabViewModel.MainWindowViewModel.
                        GetDialogViewModelInstance(MessageID.MSG_FilePlayFinish_Stop);
                    dialogViewModel.CloseDialog();
                }

                // In edit mode, outside a preview, chapters come from the view model's list.
                // Otherwise the SDK moves between chapters of the list it is playing.
                if (m_applicationMode == ApplicationMode.EditApplicationMode &&
                    !m_tabViewModel.IsEditPreviewing)
                {
                    uint contentId = uint.MaxValue;
                    uint currentPosition = uint.MaxValue;
                    uint remainTime = uint.MaxValue;
                    result = filePlayer.ITricPlay.GetPlaytimeInfo(out contentId, out currentPosition, out remainTime);
                    if (!IxtevikModel.PixResult.IsSuccess(result))
                    {
                        AppTrace.Debug(this.DebugInfo("errGetPlaytimeInfo=" + result),
                            TraceCategory.VM_FILE_PLAY);
                        return result;
                    }

                    if (m_contentMetadata.ContentId != contentId)
                    {
                        AppTrace.Debug(this.DebugInfo("this.m_contentMetadata.ContentId != contentId"),
                            TraceCategory.VM_FILE_PLAY);
                        return (int)VMErrorCode.OTHER;
                    }

                    uint nextChapterPosition = uint.MaxValue;

                    // チャプター一覧から次のチャプターの位置を求める
                    result = m_intervalsListViewModel.GetNextChapterPosition(currentPosition, isNext,
                        out nextChapterPosition);
                    if (!IxtevikModel.PixResult.IsSuccess(result))
                    {
                        AppTrace.Debug(this.DebugInfo("errGetNextChapterPosition=" + result),
                            TraceCategory.VM_FILE_PLAY);
                        return result;
                    }

                    result = filePlayer.ITricPlay.SetCurrentPosition(nextChapterPosition);
                    if (!IxtevikModel.PixResult.IsSuccess(result))
                    {
                        AppTrace.Debug(this.DebugInfo("errSetCurrentPosition=" + result),
                            TraceCategory.VM_FILE_PLAY);
                        return result;
                    }
                }
                else
                {
                    if (isNext)
                    {
                        result = filePlayer.ITricPlay.SetNextChapterPosition();
                    }
                    else
                    {
                        result = filePlayer.ITricPlay.SetPreviousChapterPosition();
                    }
                    if (!IxtevikModel.PixResult.IsSuccess(result))
                    {
                        AppTrace.Debug(this.DebugInfo("errSetNext or PreviousChapterPosition=" + result + ", isNext=" + isNext),
                            TraceCategory.VM_FILE_PLAY);
                        return result;
                    }

                    OnFilePlayInfoUpdate();
                }
            }


            AppTrace.Debug(this.DebugInfo("Exit SkipChapter, isNext=" + isNext),
                    TraceCategory.VM_FILE_PLAY);
            return (int)VMErrorCode.SUCCESS;
        }


        /// <summary>
        /// ポーズ中のスキップ処理を行います
        /// </summary>
        /// <param name="isNext">次のGOPにスキップ(前進)する場合はtrue、前のGOPにスキップ(後進)する場合はfalse</param>
        /// <returns>実行結果</returns>
        internal int SkipGop(bool isNext)
        {
            int result = (int)VMErrorCode.OTHER;

            lock (MainWindowViewModel.s_syncModel)
            {
                // GOP stepping is only allowed while paused.
                if ((FilePlayViewModelState != State.FilePlayerCreatedState) || (m_trickPlayMode != TrickPlayMode.Pause))
                {
                    AppTrace.Debug(this.DebugInfo("SkipGop:Invalid state"), TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.INVALID_TRANSITION;
                }

                if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG_FilePlayFinish_Stop))
                {
                    DialogViewModel dialogViewModel = m_tabViewModel.MainWindowViewModel.
                        GetDialogViewModelInstance(MessageID.MSG_FilePlayFinish_Stop);
                    dialogViewModel.CloseDialog();
                }

                uint nextGopPosition = uint.MaxValue;

                result = this.GetNextGopPosition(isNext, out nextGopPosition);
                if (!IxtevikModel.PixResult.IsSuccess(result))
                {
                    AppTrace.Debug(this.DebugInfo("SkipGop:errGetNextGopPosition=" + result + ", isNext=" + isNext),
                                    TraceCategory.VM_FILE_PLAY);
                    return result;
                }

                // SetSeekPosition(uint) is used, so while recording the GOP position is also
                // shifted by the programme-to-recording offset.
                result = this.SetSeekPosition(nextGopPosition);

                if (!IxtevikModel.PixResult.IsSuccess(result))
                {
                    AppTrace.Debug(this.DebugInfo("SkipGop:errSetSeekPosition=" + result),
                                    TraceCategory.VM_FILE_PLAY);
                    return result;
                }
            }

            // The skip direction is sent as a pulse: the direction is notified, then None right
            // after, so the view can show it and reset.
            if (isNext)
            {
                m_gopSkipState = GopSkipState.Forward;
                m_tabViewModel.NotifyGopSkipStateChanged();
            }
            else
            {
                m_gopSkipState = GopSkipState.Back;
                m_tabViewModel.NotifyGopSkipStateChanged();
            }

            // スキップ状態を通知した後、Noneに戻す
            m_gopSkipState = GopSkipState.None;
            m_tabViewModel.NotifyGopSkipStateChanged();

            return (int)VMErrorCode.SUCCESS;
        }

        /// <summary>
        /// 次のGOP位置を取得します
        /// </summary>
        /// <param name="isNext">真であれば現在の再生位置より先方のGOP、偽であれば現在の再生位置より手前側のGOPを取得する</param>
        /// <param name="nextGopPosition">現在の再生位置からの次のGOP位置</param>
        /// <returns>成功の場合は0、失敗の場合は0以外の値を返す</returns>
        internal int GetNextGopPosition(bool isNext, out uint nextGopPosition)
        {
            nextGopPosition = uint.MaxValue;

            lock (MainWindowViewModel.s_syncModel)
            {
                if (!IxtevikModel.LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug(this.DebugInfo("GetNextGopPosition:SDK isn't initialized"),
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.SDK_NOT_INITIALIZED;
                }
                if ((FilePlayViewModelState != State.FilePlayerCreatedState) || (m_trickPlayMode == TrickPlayMode.Idle))
                {
                    AppTrace.Debug(this.DebugInfo("GetNextGopPosition:Invalid state"),
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.INVALID_TRANSITION;
                }

                IxtevikModel.FilePlayer filePlayer = m_mediaPlayer as IxtevikModel.FilePlayer;
                if (filePlayer == null)
                {
                    AppTrace.Debug(this.DebugInfo("GetNextGopPosition:filePlayer == null"),
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.OTHER;
                }

                uint contentId = uint.MaxValue;
                uint currentPosition = uint.MaxValue;
                uint remainTime = uint.MaxValue;

                int result = filePlayer.ITricPlay.GetPlaytimeInfo(out contentId, out currentPosition, out remainTime);
                if (!IxtevikModel.PixResult.IsSuccess(result))
                {
                    AppTrace.Debug(this.DebugInfo("GetNextGopPosition:errGetPlaytimeInfo=" + result),
                        TraceCategory.VM_FILE_PLAY);
                    return result;
                }

                if (m_contentMetadata.ContentId != contentId)
                {
                    AppTrace.Debug(this.DebugInfo("GetNextGopPosition:this.m_contentMetadata.ContentId != contentId"),
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.OTHER;
                }

                DigitalTV.Type.SearchDirection searchWay = DigitalTV.Type.SearchDirection.Current;
                if (isNext)
                {
                    searchWay = DigitalTV.Type.SearchDirection.Next;
                }
                else
                {
                    searchWay = DigitalTV.Type.SearchDirection.Previous;
                }

                // The SDK searches relative to the current position, in the given direction.
                result = filePlayer.ITricPlay.GetGopPosition(searchWay, currentPosition, out nextGopPosition);

                if (!IxtevikModel.PixResult.IsSuccess(result))
                {
                    AppTrace.Debug(this.DebugInfo("GetNextGopPosition:errGetGopPosition=" + result),
                        TraceCategory.VM_FILE_PLAY);
                    return result;
                }
            }

            return (int)VMErrorCode.SUCCESS;
        }

        /// <summary>
        /// 指定された位置のGOP位置を返します。
        /// </summary>
        /// <param name="position">GOP位置を取得する場所（ミリ秒）</param>
        /// <param name="gopPosition">GOP位置</param>
        /// <returns>実行結果</returns>
        internal int GetGopPosition(uint position, out uint gopPosition)
        {
            gopPosition = uint.MaxValue;

            lock (MainWindowViewModel.s_syncModel)
            {
                if (!IxtevikModel.LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug(this.DebugInfo("GetGopPosition:SDK isn't initialized"),
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.SDK_NOT_INITIALIZED;
                }
                if ((FilePlayViewModelState != State.FilePlayerCreatedState) || (m_trickPlayMode == TrickPlayMode.Idle))
                {
                    AppTrace.Debug(this.DebugInfo("GetGopPosition:Invalid state"),
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.INVALID_TRANSITION;
                }

                IxtevikModel.FilePlayer filePlayer = m_mediaPlayer as IxtevikModel.FilePlayer;
                if (filePlayer == null)
                {
                    AppTrace.Debug(this.DebugInfo("GetGopPosition:filePlayer == null"),
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.OTHER;
                }

                // Current returns the GOP at the given position rather than a neighbouring one.
                int result = filePlayer.ITricPlay.GetGopPosition(DigitalTV.Type.SearchDirection.Current, position, out gopPosition);

                if (!IxtevikModel.PixResult.IsSuccess(result))
                {
                    AppTrace.Debug(this.DebugInfo("GetGopPosition:errGetGopPosition=" + result),
                        TraceCategory.VM_FILE_PLAY);
                    return result;
                }
            }

            return (int)VMErrorCode.SUCCESS;
        }

        /// <summary>
        /// ポーズ状態を更新する
        /// </summary>
        /// <param name="value">
        /// <para>[説明]</para>
        /// <para>PauseState.Pause：ポーズ中</para>
        /// <para>それ以外の値：ポーズ中ではない</para>
        /// </param>
        internal void SetPauseState(int value)
        {
            // In the editing application the pause state is neither kept nor written to the
            // registry.
            if (m_applicationMode == ApplicationMode.EditApplicationMode)
            {
                return;
            }

            switch (value)
            {
                case (int)PauseState.Pause:
                    m_pauseState = PauseState.Pause;
                    break;

                default:
                    m_pauseState = PauseState.NotPause;
                    break;
            }

            // The raw value is written to the registry, including values other than Pause.
            IxtevikModel.Utility.RegistryUtility.SetValue(IxtevikModel.Utility.RegistryName.PauseState, value);
            AppTrace.Debug(
                string.Format("レジストリ PauseState へ {0} を設定", value),
                TraceCategory.VM_FILE_PLAY);
        }

        /// <summary>
        /// 広帯域制御のキーコードをセットします。
        /// </summary>
        /// <param name="bmlKeyCode">広帯域制御キーコード</param>
        /// <param name="iskeyDown">押下かどうか</param>
        /// <returns>実行結果</returns>
        public int SetBmlKey(BmlKeyCode bmlKeyCode, bool iskeyDown)
        {
            lock (MainWindowViewModel.s_syncModel)
            {
                // Key input is only forwarded while a player exists.
                if (FilePlayViewModelState != State.FilePlayerCreatedState)
                {
                    AppTrace.Debug("SetBmlKey:Invalid state, state=" + this.FilePlayViewModelState,
                        TraceCategory.VM_FILE_PLAY);
                    return (int)VMErrorCode.INVALID_TRANSITION;
                }

                return this.SetBmlKeyCommon(bmlKeyCode, iskeyDown);
            }
        }

        /// <summary>
        /// ユーザによる区間一覧の編集を行っているかどうか取得。
        /// </summary>
        /// <returns>編集したならばTrue、編集していないならfalse</returns>
        /// <remarks>【目的】
        ///     ・再生する前の区間一覧と今の区間一覧が一致しているか比較する。
        /// </remarks>
        public bool IsIntervalsListModified()
        {
            // This compares the list now in use with the baseline captured at the first edit-mode
            // start. Only start position and the chapter and interval enabled flags count,
            // compared index by index.
            if (m_intervalsListViewModel == null && m_initialIntervalsListViewModel == null)
            {
                return false;
            }

            // A list present on one side only counts as modified.
            if ((m_intervalsListViewModel == null && m_initialIntervalsListViewModel != null) ||
                (m_intervalsListViewModel != null && m_initialIntervalsListViewModel == null))
            {
                return true;
            }

            ObservableCollection<IntervalMetadata> intervalMetadatas = m_intervalsListViewModel.IntervalMetadatas;
            ObservableCollection<IntervalMetadata> initialIntervalMetadatas = m_initialIntervalsListViewModel.IntervalMetadatas;
            if (intervalMetadatas.Count != initialIntervalMetadatas.Count)
            {
                return true;
            }

            for (int i = 0; i < intervalMetadatas.Count; i++)
            {
                bool isSamePos = intervalMetadatas[i].StartPos == initialIntervalMetadatas[i].StartPos;
                bool isSameIsChapterEnabled = intervalMetadatas[i].IsChapterEnabled == initialIntervalMetadatas[i].IsChapterEnabled;
                bool isSameIsIntervalEnabled = intervalMetadatas[i].IsIntervalEnabled == initialIntervalMetadatas[i].IsIntervalEnabled;

                if (!isSamePos ||
                    !isSameIsChapterEnabled ||
                    !isSameIsIntervalEnabled)
                {
                    return true;
                }
            }

            return false;
        }
#endregion

        #region "protected関数"

        /// <summary>
        /// デバッグ情報を取得します。
        /// </summary>
        /// <param name="content">デバッグしたい内容</param>
        /// <returns>デバッグ情報</returns>
        protected override string DebugInfo(string content)
        {
            StringBuilder result = new StringBuilder(base.DebugInfo(content));
            result.Append(", State=");
            result.Append(m_state);
            return result.ToString();
        }


        /// <summary>
        /// ViewModelの状態です。
        /// </summary>
        public enum State
        {
            /// <summary>
            /// ファイル再生前
            /// </summary>
            FilePlayerNotCreatedState,

            /// <summary>
            /// ファイル再生状態
            /// </summary>
            FilePlayerCreatedState
        }

        #endregion

        #region "private関数"

        /// <summary>
        /// SDKイベントを登録します。
        /// </summary>
        private void RegistAppEvent()
        {
            // Each subscription here must have a matching removal in UnregistAppEvent, which uses
            // an equal delegate for the same method.
            RegistAppEventCommon();

            EventDispatcher.EndOfStream += new EventDispatcherHandler(this.EventDispatcher_EndOfStream);
            EventDispatcher.PlayRateChanged += new EventDispatcherHandler(this.EventDispatcher_PlayRateChanged);
            EventDispatcher.EventUpdate += new EventDispatcherHandler(this.EventDispatcher_EventUpdate);
            EventDispatcher.ContentUpdate += new EventDispatcherHandler(this.EventDispatcher_ContentUpdate);
            EventDispatcher.LowerLayerSwitched += new EventDispatcherHandler(this.EventDispatcher_LowerLayerSwitched);
            EventDispatcher.VideoProtectionError += new EventDispatcherHandler(this.EventDispatcher_VideoProtectionError);
            EventDispatcher.AudioProtectionError += new EventDispatcherHandler(this.EventDispatcher_AudioProtectionError);
            EventDispatcher.SessionLocked += new EventDispatcherHandler(this.EventDispatcher_SessionLocked);
            EventDispatcher.SessionUnlocked += new EventDispatcherHandler(this.EventDispatcher_SessionUnlocked);
            EventDispatcher.ConsoleDisconnected += new EventDispatcherHandler(this.EventDispatcher_ConsoleDisconnected);
            EventDispatcher.ConsoleConnected += new EventDispatcherHandler(this.EventDispatcher_ConsoleConnected);
            EventDispatcher.RemoteDisconnected += new EventDispatcherHandler(this.EventDispatcher_RemoteDisconnected);
            EventDispatcher.StopRecord += new EventDispatcherHandler(this.EventDispatcher_StopRecord);
            // 記録が新しいコンテンツに切り替わるイベントも処理
            EventDispatcher.DivideRecord += new EventDispatcherHandler(this.EventDispatcher_ContentSwitched);
            EventDispatcher.ReliefRecord += new EventDispatcherHandler(this.EventDispatcher_ContentSwitched);
            EventDispatcher.RecordEventRelay += new EventDispatcherHandler(this.EventDispatcher_ContentSwitched);
        }

        /// <summary>
        /// SDKイベントを解除します。
        /// </summary>
        private void UnregistAppEvent()
        {
            UnregistAppEventCommon();

            EventDispatcher.EndOfStream -= new EventDispatcherHandler(this.EventDispatcher_EndOfStream);
            EventDispatcher.PlayRateChanged -= new EventDispatcherHandler(this.EventDispatcher_PlayRateChanged);
            EventDispatcher.EventUpdate -= new EventDispatcherHandler(this.EventDispatcher_EventUpdate);
            EventDispatcher.ContentUpdate -= new EventDispatcherHandler(this.EventDispatcher_ContentUpdate);
            EventDispatcher.LowerLayerSwitched -= new EventDispatcherHandler(this.EventDispatcher_LowerLayerSwitched);
            EventDispatcher.VideoProtectionError -= new EventDispatcherHandler(this.EventDispatcher_VideoProtectionError);
            EventDispatcher.AudioProtectionError -= new EventDispatcherHandler(this.EventDispatcher_AudioProtectionError);
            EventDispatcher.SessionLocked -= new EventDispatcherHandler(this.EventDispatcher_SessionLocked);
            EventDispatcher.SessionUnlocked -= new EventDispatcherHandler(this.EventDispatcher_SessionUnlocked);
            EventDispatcher.ConsoleDisconnected -= new EventDispatcherHandler(this.EventDispatcher_ConsoleDisconnected);
            EventDispatcher.ConsoleConnected -= new EventDispatcherHandler(this.EventDispatcher_ConsoleConnected);
            EventDispatcher.RemoteDisconnected -= new EventDispatcherHandler(this.EventDispatcher_RemoteDisconnected);
            EventDispatcher.StopRecord -= new EventDispatcherHandler(this.EventDispatcher_StopRecord);
            EventDispatcher.DivideRecord -= new EventDispatcherHandler(this.EventDispatcher_ContentSwitched);
            EventDispatcher.ReliefRecord -= new EventDispatcherHandler(this.EventDispatcher_ContentSwitched);
            EventDispatcher.RecordEventRelay -= new EventDispatcherHandler(this.EventDispatcher_ContentSwitched);
        }

        /// <summary>
        /// 各イベントの処理を呼び出します(共通処理)
        /// </summary>
        /// <param name="trickPlayMode">トリック再生モード</param>
        /// <param name="playRateType">再生速度</param>
        private void UpdateFilePlayMode(TrickPlayMode trickPlayMode, PlayRateType playRateType)
        {
            // The tab mirrors mode and rate, and external listeners get the position at the same
            // time.
            m_tabViewModel.TrickPlayMode = trickPlayMode;
            m_tabViewModel.FilePlayRate = playRateType;
            this.OnFilePlayInfoUpdate();
        }

        /// <summary>
        /// 再生情報更新処理を呼び出します。
        /// </summary>
        /// <param name="contentId">コンテンツID</param>
        /// <param name="currentPosition">ファイル情報の取得情報(現在位置[ミリ秒])</param>
        /// <param name="duration">ファイル情報の取得情報(総再生時間[ミリ秒])</param>
        public void OnFilePlayInfoUpdate( uint contentId = UInt32.MaxValue, uint currentPosition = UInt32.MaxValue,
            uint duration = UInt32.MaxValue)
        {
            // Only the main (viewing) application reports playback info to the WebSocket clients.
            if (m_tabViewModel.MainWindowViewModel.ApplicationMode !=
                ApplicationMode.MainApplicationMode)
            {
                // 閲覧アプリ以外は通知しない
                return;
            }

            try
            {
                // uint.MaxValue means no position was supplied, so the current values are read
                // from the player.
                if (contentId == UInt32.MaxValue)
                {
                    IxtevikModel.FilePlayer filePlayer = m_mediaPlayer as IxtevikModel.FilePlayer;
                    if (filePlayer == null)
                    {
                        AppTrace.Debug("[ERROR] OnFilePlayInfoUpdate, "
                            + "filePlayer == null, state=" + this.FilePlayViewModelState, 
                            TraceCategory.VM_FILE_PLAY);
                        return;
                    }

                    int result = filePlayer.ITricPlay.GetPlaytimeInfo(out contentId, out currentPosition, out duration);

                    if (!IxtevikModel.PixResult.IsSuccess(result))
                    {
                        AppTrace.Debug(
                            this.DebugInfo("[ERROR] OnFilePlayInfoUpdate, GetPlaytimeInfo returned " + result),
                                TraceCategory.VM_FILE_PLAY);
                        return;
                    }
                }

                Ixtevik.WebSocket.DTVAccess.DtvControl.OnFilePlayInfoUpdate(contentId, currentPosition, duration);
            }
            catch (Exception e)
            {
                AppTrace.Error("[EXCEPTION] OnFilePlayInfoUpdate, " + e.ToString(),
                  TraceCategory.VM_FILE_PLAY);
            }
        }

        /// <summary>
        /// プレーヤータイマーの更新
        /// </summary>
        /// <param name="waitHandle">待機ハンドラ</param>
        private void UpdatePlayerTimer(WaitHandle waitHandle)
        {
            uint contentId = UInt32.MaxValue;
            uint duration = UInt32.MaxValue;
            uint currentPosition = UInt32.MaxValue;

            uint lastCurrentPosition = UInt32.MaxValue;
            uint cachedCurrentPosition = UInt32.MaxValue;

            // The loop runs until the handle is signalled or the state leaves
            // FilePlayerCreatedState; both stop the display updates.
            while (m_state == State.FilePlayerCreatedState)
            {
                if (waitHandle.WaitOne(TIMERSHOW_INTERVAL, false))
                {
                    return;
                }

                bool isLocked = false;

                try
                {
                    // A bounded wait keeps the timer from blocking behind a long command. On
                    // timeout the tick is skipped and the loop continues.
                    isLocked = Monitor.TryEnter(MainWindowViewModel.s_syncModel, TIMERSHOW_INTERVAL);
                    if (!isLocked)
                    {
                        AppTrace.Error("[ERROR] GetPlayRate, "
                            + "Timeout occurred lock LayerManager.s_syncSdk.",
                            "[M:FilePlay]");
                        continue;
                    }

                    if (IxtevikModel.LayerManager.GetInstance().IsSdkInitialized)
                    {
                        IxtevikModel.FilePlayer filePlayer = m_mediaPlayer as IxtevikModel.FilePlayer;
                        if (filePlayer == null)
                        {
                            AppTrace.Debug("UpdatePlayerTimer:filePlayer == null, state=" + this.FilePlayViewModelState,
                                TraceCategory.VM_FILE_PLAY);
                            // A break here also skips the finally-guarded display update below, so
                            // the loop ends without a last refresh.
                            break;
                        }

                        int result = filePlayer.ITricPlay.GetPlaytimeInfo(out contentId, out currentPosition, out duration);
                        if (!IxtevikModel.PixResult.IsSuccess(result))
                        {
                            continue;
                        }

                        // The position is logged only when it moved more than 10 s since the last
                        // log, to keep the trace small.
                        if (Math.Abs((long)currentPosition - (long)cachedCurrentPosition) > 10 * 1000)
                        {
                            AppTrace.Debug("UpdatePlayerTimer, GetPlaytimeInfo: contentId = "
                                + contentId + ", currentPosition = " + currentPosition + ", duration = " + duration,
                                TraceCategory.VM_FILE_PLAY);

                            cachedCurrentPosition = currentPosition;
                        }

                        // Skips the display update only while the player reports another content,
                        // for example during a content switch.
                        if (m_contentMetadata.ContentId != contentId)
                        {
                            continue;
                        }

                        TimeSpan lowerLayerSwitchTime = m_contentMetadata.LowerLayerSwitchTime;
                        // The lower-layer switch notice shows once, after playback passes the
                        // switch time. It closes itself after 10 s.
                        if ((lowerLayerSwitchTime != TimeSpan.Zero) &&
                            ((uint)(lowerLayerSwitchTime.TotalMilliseconds) < currentPosition) &&
                            !m_isLowerLayerSwitched)
                        {
                            DialogViewModel dialog = m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG03_17,
                                DialogType.Close, null);

                            if (dialog != null)
                            {
                                TimeSpan timeSpan = TimeSpan.FromSeconds(10);
                                dialog.SetTimer(timeSpan);
                                dialog.ShowMessageAsync(null);
                                m_isLowerLayerSwitched = true;
                            }
                        }
                    }
                    else
                    {
                        AppTrace.Debug("UpdatePlayerTimer:SDK isn't initialized, state=" + this.FilePlayViewModelState,
                            TraceCategory.VM_FILE_PLAY);
                        break;
                    }
                }
                finally
                {
                    if (isLocked)
                    {
                        Monitor.Exit(MainWindowViewModel.s_syncModel);
                    }
                }

                // Any movement after the first tick means playback continues, so a leftover
                // end-of-file dialog is closed.
                if (lastCurrentPosition != currentPosition &&
                    lastCurrentPosition != UInt32.MaxValue)
                {
                    if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG_FilePlayFinish_EndOfFile))
                    {
                        DialogViewModel dialogViewModel = m_tabViewModel.MainWindowViewModel.
                            GetDialogViewModelInstance(MessageID.MSG_FilePlayFinish_EndOfFile);
                        if (dialogViewModel != null)
                        {
                            dialogViewModel.CloseDialog();
                        }
                    }
                }

                lastCurrentPosition = currentPosition;

                if (m_contentMetadata.IsRecording)
                {
                    // 録画中の場合は、番組開始からの位置で表示する
                    TimeSpan tempTimeSpan = m_contentMetadata.RecordStartTime - m_contentMetadata.ProgramStartTime;
                    uint tempTimeFromProgramStartToRecoedStart = UInt32.MaxValue;
                    uint programLength = UInt32.MaxValue;

                    // A negative offset means recording began before the programme. The timer then
                    // counts from recording start and the programme length is extended by the
                    // lead-in.
                    if (tempTimeSpan.TotalMilliseconds < 0)
                    {
                        // 番組開始より前から録画している場合
                        tempTimeFromProgramStartToRecoedStart = 0;
                        TimeSpan temp = m_contentMetadata.ProgramDuration;
                        programLength = (uint)temp.TotalMilliseconds - (uint)(tempTimeSpan.TotalMilliseconds);
                    }
                    else
                    {
                        tempTimeFromProgramStartToRecoedStart = (uint)(tempTimeSpan.TotalMilliseconds);
                        programLength = (uint)m_contentMetadata.ProgramDuration.TotalMilliseconds;
                    }

                    // 録画番組情報の番組長が録画部分より短い場合は補正する
                    if (programLength < duration + tempTimeFromProgramStartToRecoedStart)
                    {
                        AppTrace.Debug(string.Format(
                                         "録画番組情報に含まれる番組長がおかしい, programLength = {0}[分], duration = {1}[分], recStartPosition = {2}[分]",
                                         programLength / (1000 * 60),
                                         duration / (1000 * 60),
                                         tempTimeFromProgramStartToRecoedStart / (1000 * 60)),
                                         TraceCategory.VM_FILE_PLAY);
                        programLength = duration + tempTimeFromProgramStartToRecoedStart;
                    }

                    // タイマの表示を番組開始からの位置に調整する
                    m_tabViewModel.DisplayTimer.RecStartPosition = tempTimeFromProgramStartToRecoedStart;
                    // Shown position and recorded end are both shifted to programme time, for
                    // example 60000 becomes 660000 with a 600000 offset.
                    m_tabViewModel.DisplayTimer.SetCurrentViewPosition(currentPosition + tempTimeFromProgramStartToRecoedStart);
                    m_tabViewModel.DisplayTimer.CurrentProgramPosition = duration + tempTimeFromProgramStartToRecoedStart;
                    m_tabViewModel.DisplayTimer.ProgramLength = programLength;
                }
                else if (m_isStopDisplayTimer == false)
                {
                    m_tabViewModel.DisplayTimer.SetCurrentViewPosition(currentPosition);
                    m_tabViewModel.DisplayTimer.ProgramLength = duration;

                    // ただのファイル再生の場合はSDKからの映像の再生時間を元に表示
                    m_tabViewModel.DisplayTimer.RecStartPosition = UInt32.MaxValue;
                    m_tabViewModel.DisplayTimer.CurrentProgramPosition = UInt32.MaxValue;
                }
            }
        }

        /// <summary>
        /// 再生速度よりトリック再生モードを設定します。
        /// </summary>
        /// <param name="playRate">再生速度</param>
        private void SetTrickPlayMode(PlayRateType playRate)
        {
            // The previous mode is captured before the switch, so that leaving Pause can clear the
            // stored pause state.
            TrickPlayMode oldTrickPlayMode = m_trickPlayMode;

            lock (MainWindowViewModel.s_syncModel)
            {
                // Rates not listed here, including 1x reverse, leave the mode unchanged.
                switch (playRate)
                {
                    case PlayRateType.Rapid_15:
                        {
                            m_trickPlayMode = TrickPlayMode.SlowPlay;
                            break;
                        }
                    case PlayRateType.Normal:
                        {
                            m_trickPlayMode = TrickPlayMode.Play;
                            break;
                        }
                    case PlayRateType.Rapid_20:
                    case PlayRateType.Rapid_30:
                    case PlayRateType.Rapid_40:
                        {
                            m_trickPlayMode = TrickPlayMode.QuickPlay;
                            break;
                        }
                    case PlayRateType.FastForward_8:
                    case PlayRateType.FastForward_12:
                    case PlayRateType.FastForward_13_3:
                    case PlayRateType.FastForward_16:
                        {
                            m_trickPlayMode = TrickPlayMode.FastForward;
                            break;
                        }
                    case PlayRateType.Rewind_0_5:       // 0.5倍の逆再生
                    case PlayRateType.Rewind_0_8:       // 0.8倍の逆再生
                    case PlayRateType.Rewind_1_5:       // 1.5倍の逆再生
                    case PlayRateType.Rewind_2:       // 2倍の逆再生
                        {
                            m_trickPlayMode = TrickPlayMode.FastReverse;
                            break;
                        }
                }

                // 再生終了ダイアログを閉じる
                if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG_FilePlayFinish_Stop))
                {
                    DialogViewModel modalViewModel = m_tabViewModel.MainWindowViewModel.
                        GetDialogViewModelInstance(MessageID.MSG_FilePlayFinish_Stop);
                    if (modalViewModel != null)
                    {
                        modalViewModel.CloseDialog();
                    }
                }
            }
            // Only a transition out of Pause resets the pause state, and this happens outside the
            // lock because it writes the registry.
            if (oldTrickPlayMode == TrickPlayMode.Pause)
            {
                SetPauseState((int)PauseState.NotPause);
            }
        }



        /// <summary>
        /// ファイルを再生可能かチェックをします
        /// </summary>
        /// <param name="content">対象とするコンテンツの情報</param>
        /// <returns>再生可能な場合true、再生不可能な場合はfalse</returns>
        private bool CanFilePlay(ContentMetadata content)
        {
            // Each rejection shows its own self-closing dialog, so callers must not show another
            // one.
            lock (MainWindowViewModel.s_syncModel)
            {
                if (!IxtevikModel.LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("CanFilePlay:SDK isn't initialized, state=" + this.FilePlayViewModelState,
                        TraceCategory.VM_FILE_PLAY);
                    return false;
                }

                if (content == null)
                {
                    AppTrace.Debug("CanFilePlay:content == null, state=" + this.FilePlayViewModelState,
                        TraceCategory.VM_FILE_PLAY);
                    return false;
                }

                // 録画に失敗したコンテンツは再生不可
                DialogViewModel dialog = null;
                MainWindowViewModel mainWindowViewModel = m_contentListViewModel.SubWindowViewModel.MainWindowViewModel;
                if (content.RecordState == RecordState.Fail)
                {
                    dialog = mainWindowViewModel.CreateDialog(MessageID.MSG03_24, 
                        DialogType.Close, null);
                    if (dialog != null)
                    {
                        dialog.SetTimer(new TimeSpan(0, 0, 5));
                        dialog.ShowMessageAsync(null);
                    }
                    return false;
                }
                // ファイルが存在しているかチェック
                string path = string.Empty;
                List<DigitalTV.PartitionInfo> partitionList = new List<DigitalTV.PartitionInfo>();
                partitionList = IxtevikModel.LayerManager.GetInstance().IAppSetting.PartitionList;
                if ((content.RecordParameter != null) && (partitionList != null))
                {
                    foreach (DigitalTV.PartitionInfo item in partitionList)
                    {
                        if (content.RecordParameter.PartitionId1 == item.PartitionId)
                        {
                            path = Path.Combine(item.Path, content.ContentFileName);
                            break;
                        }
                    }
                }
                if (!File.Exists(path))
                {
                    dialog = mainWindowViewModel.CreateDialog(MessageID.MSG03_23,
                    DialogType.Close, null);
                    if (dialog != null)
                    {
                        dialog.SetTimer(new TimeSpan(0, 0, 5));
                        dialog.ShowMessageAsync(null);
                    }
                    return false;
                }

                // 書込み中、トランスコード中のコンテンツは再生不可
                if (content.IsWriting || content.IsTranscoding)
                {
                    dialog = mainWindowViewModel.CreateDialog(MessageID.MSG03_20,
                    DialogType.Close, null);
                    if (dialog != null)
                    {
                        dialog.SetTimer(new TimeSpan(0, 0, 5));
                        dialog.ShowMessageAsync(null);
                    }
                    return false;
                }
                // Tunerless中はアンマウントされる録画コンテンツの再生不可
                if (IxtevikModel.LayerManager.GetInstance().IsTunerlessMode &&
                    !content.RecordParameter.IsDetachable)
                {
                    MessageID errrMsg = (m_tabViewModel.MainWindowViewModel.ApplicationMode == 
                        ApplicationMode.MainApplicationMode) ? MessageID.MSG03_40 : MessageID.MSG03_69;
                    dialog = mainWindowViewModel.CreateDialog(errrMsg,
                    DialogType.Close, null);
                    if (dialog != null)
                    {
                        dialog.SetTimer(new TimeSpan(0, 0, 5));
                        dialog.ShowMessageAsync(null);
                    }
                    return false;
                }

                // ストリームが記録されていない録画コンテンツは再生不可
                if (content.RecordState == RecordState.Success &&
                    content.RecordErrorState == RecordErrorState.AbsentCas)
                {
                    dialog = mainWindowViewModel.CreateDialog(MessageID.MSG03_50,
                    DialogType.Close, null);
                    if (dialog != null)
                    {
                        dialog.SetTimer(new TimeSpan(0, 0, 5));
                        dialog.ShowMessageAsync(null);
                    }
                    return false;
                }

                // DTCPムーブ中のコンテンツは再生不可
                if (IxtevikModel.MediaServerUtility.IsUsingDTCPIPMOVE(content.ContentId))
                {
                    dialog = mainWindowViewModel.CreateDialog(MessageID.MSG03_52,
                    DialogType.Close, null);
                    if (dialog != null)
                    {
                        dialog.SetTimer(new TimeSpan(0, 0, 5));
                        dialog.ShowMessageAsync(null);
                    }
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// ファイルを再生可能かチェックをします
        /// </summary>
        /// <param name="contentId">対象とするコンテンツのコンテンツID</param>
        /// <returns>再生可能な場合true、再生不可能な場合はfalse</returns>
        public bool CanFilePlay(uint contentId)
        {
            ContentMetadata content = this.GetPlayingContentMetadata(contentId);
            if (content == null)
            {
                return false;
            }

            return this.CanFilePlay(content);
        }

        /// <summary>
        /// コンテンツIDから対象となるコンテンツのメタデータを取得します
        /// </summary>
        /// <param name="contentId">対象となるコンテンツのコンテンツID</param>
        /// <returns>メタデータが取得できた場合:ContentMetadata、失敗の場合はnull</returns>
        private ContentMetadata GetPlayingContentMetadata(uint contentId)
        {
            // The view model prefers the already loaded content list and falls back to the SDK
            // only when the id is not in it.
            lock (MainWindowViewModel.s_syncModel)
            {
                // SDKが開放されている状態では処理をしない
                if (!IxtevikModel.LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("GetPlayingContentMetadata:SDK isn't initialized, state=" + this.FilePlayViewModelState,
                        TraceCategory.VM_FILE_PLAY);
                    return null;
                }

                // 既存のコンテンツを探す
                if (m_contentListViewModel == null)
                {
                    m_contentListViewModel = m_tabViewModel.MainWindowViewModel.SubWindowViewModel.ContentsListViewModel;
                }

                ContentMetadata result = null;

                int err = m_contentListViewModel.GetContentMetadata(contentId, out result);

                // コンテンツ一覧の中に見つからなければ、SDKから取得する
                if (err != (int)VMErrorCode.SUCCESS)
                {
                    // Built from the SDK record details. A missing channel or content state is
                    // tolerated; a missing record detail returns null.
                    result = new ContentMetadata();
                    IxtevikModel.RecordInfo info = null;
                    DigitalTV.ChannelInfo channelInfo = null;

                    // 録画番組情報詳細の取得
                    err = IxtevikModel.LayerManager.GetInstance().IContent.GetRecordDetailInfo(contentId, out info);
                    if ((err == (int)VMErrorCode.SUCCESS) && (info != null))
                    {
                        // 受信サービス情報の取得
                        if (info.ProgramInfo != null)
                        {
                            err = IxtevikModel.LayerManager.GetInstance().IProgram.GetChannelInfo(info.ProgramInfo.BroadcastTypes,
                                info.ProgramInfo.ServiceId, out channelInfo);
                        }
                    }
                    else
                    {
                        return null;
                    }

                    // コンテンツ情報の追加
                    result.UpdateContentMetadata(info);
                    if (channelInfo != null)
                    {
                        result.UpdateContentMetadata(channelInfo);
                    }

                    //コンテンツ状態更新
                    DigitalTV.ContentState contentState = IxtevikModel.LayerManager.GetInstance().IContent.GetContentState(contentId);
                    if (contentState != null)
                    {
                        result.UpdateContentMetadata(contentState);
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// ファイル再生終了時のダイアログのクローズ
        /// </summary>
        private void CloseDialogFinishPlay()
        {
            // Closes only the dialogs that belong to finished playback. The list is kept separate
            // from the start list below.
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_01))
            {
                DialogViewModel modalViewModel = m_tabViewModel.MainWindowViewModel.
                    GetDialogViewModelInstance(MessageID.MSG05_01);
                modalViewModel.CloseDialog();
            }

            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_16))
            {
                DialogViewModel modalViewModel = m_tabViewModel.MainWindowViewModel.
                    GetDialogViewModelInstance(MessageID.MSG05_16);
                modalViewModel.CloseDialog();
            }

            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_18))
            {
                DialogViewModel modalViewModel = m_tabViewModel.MainWindowViewModel.
                    GetDialogViewModelInstance(MessageID.MSG05_18);
                modalViewModel.CloseDialog();
            }
        }

        /// <summary>
        /// ファイル再生開始時のダイアログのクローズ
        /// </summary>
        private void CloseDialogStartPlay()
        {
            // A successful start closes every error or notice dialog that an earlier attempt may
            // have left open.
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG03_44))
            {
                DialogViewModel modalViewModel = m_tabViewModel.MainWindowViewModel.
                    GetDialogViewModelInstance(MessageID.MSG03_44);
                modalViewModel.CloseDialog();
            }

            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_01))
            {
                DialogViewModel modalViewModel = m_tabViewModel.MainWindowViewModel.
                    GetDialogViewModelInstance(MessageID.MSG05_01);
                modalViewModel.CloseDialog();
            }

            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_02))
            {
                DialogViewModel modalViewModel = m_tabViewModel.MainWindowViewModel.
                    GetDialogViewModelInstance(MessageID.MSG05_02);
                modalViewModel.CloseDialog();
            }

            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_03))
            {
                DialogViewModel modalViewModel = m_tabViewModel.MainWindowViewModel.
                    GetDialogViewModelInstance(MessageID.MSG05_03);
                modalViewModel.CloseDialog();
            }

            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_04))
            {
                DialogViewModel modalViewModel = m_tabViewModel.MainWindowViewModel.
                    GetDialogViewModelInstance(MessageID.MSG05_04);
                modalViewModel.CloseDialog();
            }

            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_05))
            {
                DialogViewModel modalViewModel = m_tabViewModel.MainWindowViewModel.
                    GetDialogViewModelInstance(MessageID.MSG05_05);
                modalViewModel.CloseDialog();
            }

            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_06))
            {
                DialogViewModel modalViewModel = m_tabViewModel.MainWindowViewModel.
                GetDialogViewModelInstance(MessageID.MSG05_06);
                modalViewModel.CloseDialog();
            }

            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_07))
            {
                DialogViewModel modalViewModel = m_tabViewModel.MainWindowViewModel.
                GetDialogViewModelInstance(MessageID.MSG05_07);
                modalViewModel.CloseDialog();
            }

            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_08))
            {
                DialogViewModel modalViewModel = m_tabViewModel.MainWindowViewModel.
                GetDialogViewModelInstance(MessageID.MSG05_08);
                modalViewModel.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_09))
            {
                DialogViewModel modalViewModel = m_tabViewModel.MainWindowViewModel.
                GetDialogViewModelInstance(MessageID.MSG05_09);
                modalViewModel.CloseDialog();
            }

            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_10))
            {
                DialogViewModel modalViewModel = m_tabViewModel.MainWindowViewModel.
                GetDialogViewModelInstance(MessageID.MSG05_10);
                modalViewModel.CloseDialog();
            }

            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_11))
            {
                DialogViewModel modalViewModel = m_tabViewModel.MainWindowViewModel.
                GetDialogViewModelInstance(MessageID.MSG05_11);
                modalViewModel.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_12))
            {
                DialogViewModel modalViewModel = m_tabViewModel.MainWindowViewModel.
                GetDialogViewModelInstance(MessageID.MSG05_12);
                modalViewModel.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_13))
            {
                DialogViewModel modalViewModel = m_tabViewModel.MainWindowViewModel.
                GetDialogViewModelInstance(MessageID.MSG05_13);
                modalViewModel.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_14))
            {
                DialogViewModel modalViewModel = m_tabViewModel.MainWindowViewModel.
                GetDialogViewModelInstance(MessageID.MSG05_14);
                modalViewModel.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_15))
            {
                DialogViewModel modalViewModel = m_tabViewModel.MainWindowViewModel.
                GetDialogViewModelInstance(MessageID.MSG05_15);
                modalViewModel.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_16))
            {
                DialogViewModel modalViewModel = m_tabViewModel.MainWindowViewModel.
                GetDialogViewModelInstance(MessageID.MSG05_16);
                modalViewModel.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_17))
            {
                DialogViewModel modalViewModel = m_tabViewModel.MainWindowViewModel.
                GetDialogViewModelInstance(MessageID.MSG05_17);
                modalViewModel.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_18))
            {
                DialogViewModel modalViewModel = m_tabViewModel.MainWindowViewModel.
                GetDialogViewModelInstance(MessageID.MSG05_18);
                modalViewModel.CloseDialog();
            }
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG05_19))
            {
                DialogViewModel modalViewModel = m_tabViewModel.MainWindowViewModel.
                GetDialogViewModelInstance(MessageID.MSG05_19);
                modalViewModel.CloseDialog();
            }
            
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG06_03))
            {
                DialogViewModel modalViewModel = m_tabViewModel.MainWindowViewModel.
                    GetDialogViewModelInstance(MessageID.MSG06_03);
                modalViewModel.CloseDialog();
            }

            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG06_04))
            {
                DialogViewModel modalViewModel = m_tabViewModel.MainWindowViewModel.
                    GetDialogViewModelInstance(MessageID.MSG06_04);
                modalViewModel.CloseDialog();
            }

            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG06_05))
            {
                DialogViewModel modalViewModel = m_tabViewModel.MainWindowViewModel.
                    GetDialogViewModelInstance(MessageID.MSG06_05);
                modalViewModel.CloseDialog();
            }

            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG06_15))
            {
                DialogViewModel modalViewModel = m_tabViewModel.MainWindowViewModel.
                    GetDialogViewModelInstance(MessageID.MSG06_15);
                modalViewModel.CloseDialog();
            }

            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG06_16))
            {
                DialogViewModel modalViewModel = m_tabViewModel.MainWindowViewModel.
                    GetDialogViewModelInstance(MessageID.MSG06_16);
                modalViewModel.CloseDialog();
            }
        }

        /// <summary>
        /// QuickPlayを許可する場合の、次のQuickPlay/FastForwardの再生速度を取得する。
        /// </summary>
        /// <returns>QuickPlayが許可される場合の、次に移動する再生速度</returns>
        private PlayRateType GetFastFowardPlayRateInCaseOfPermittedQuickPlay()
        {
            PlayRateType playRate = PlayRateType.Normal;

            IxtevikModel.FilePlayer filePlayer = m_mediaPlayer as IxtevikModel.FilePlayer;
            if (filePlayer == null)
            {
                return playRate;
            }

            // 再生中
            if (m_trickPlayMode == TrickPlayMode.FastForward || m_trickPlayMode == TrickPlayMode.QuickPlay)
            {
                PlayRateType changingRate = filePlayer.ITricPlay.PlayRate;

                switch (changingRate)
                {
                    // QuickPlay系を打っている最中
                    case PlayRateType.Rapid_20:
                        {
                            playRate = PlayRateType.Rapid_30;
                            break;
                        }
                    case PlayRateType.Rapid_30:
                        {
                            playRate = PlayRateType.Rapid_40;
                            break;
                        }
                    case PlayRateType.Rapid_40:
                        {
                            playRate = PlayRateType.FastForward_12;
                            break;
                        }
                    // FastForward系を打っている最中
                    case PlayRateType.FastForward_12:
                        {
                            playRate = PlayRateType.FastForward_13_3;
                            break;
                        }
                    case PlayRateType.FastForward_13_3:
                        {
                            playRate = PlayRateType.FastForward_16;
                            break;
                        }
                    case PlayRateType.FastForward_16:
                        {
                            playRate = PlayRateType.Rapid_20;
                            break;
                        }
                }
            }
            // ポーズ中
            else if (m_trickPlayMode == TrickPlayMode.Pause)
            {
                switch (m_playRate)
                {
                    // QuickPlay系を打ち、ポーズしている
                    case PlayRateType.Rapid_20:
                    case PlayRateType.Rapid_30:
                    case PlayRateType.Rapid_40:
                        {
                            playRate = m_playRate;
                            break;
                        }
                    // FastForward系を打ち、ポーズしている
                    case PlayRateType.FastForward_12:
                    case PlayRateType.FastForward_13_3:
                    case PlayRateType.FastForward_16:
                        {
                            playRate = m_playRate;
                            break;
                        }
                    // 通常再生からポーズした場合と
                    // RePlayからポーズに移行した状態
                    default:
                        {
                            playRate = PlayRateType.Rapid_20;
                            break;
                        }
                }
            }
            // 上記以外 通常再生で開始した場合
            else
            {
                playRate = PlayRateType.Rapid_20;
            }
            return playRate;
        }

        /// <summary>
        /// QuickPlayを許可しない場合(BS・CSまたはAAC方式)の、次のFastForwardの再生速度を取得する。
        /// </summary>
        /// <returns>QuickPlayが許可されない場合の、次に移動する再生速度</returns>
        private PlayRateType GetFastFowardPlayRateInCaseOfForbidQuickPlay()
        {
            PlayRateType playRate = PlayRateType.Normal;

            IxtevikModel.FilePlayer filePlayer = m_mediaPlayer as IxtevikModel.FilePlayer;
            if (filePlayer == null)
            {
                return playRate;
            }

            // Only in fast-forward mode does the rate cycle 8x → 12x → 13.3x → 16x → 8x. An
            // unlisted current rate gives 1x.
            if (m_trickPlayMode == TrickPlayMode.FastForward)
            {
                PlayRateType changingRate = filePlayer.ITricPlay.PlayRate;

                switch (changingRate)
                {
                    
                    // FastForward系を打っている最中
                    case PlayRateType.FastForward_8:
                        {
                            playRate = PlayRateType.FastForward_12;
                            break;
                        }
                    case PlayRateType.FastForward_12:
                        {
                            playRate = PlayRateType.FastForward_13_3;
                            break;
                        }
                    case PlayRateType.FastForward_13_3:
                        {
                            playRate = PlayRateType.FastForward_16;
                            break;
                        }
                    case PlayRateType.FastForward_16:
                        {
                            playRate = PlayRateType.FastForward_8;
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            }
            else if (m_trickPlayMode == TrickPlayMode.Pause)
            {
                switch (m_playRate)
                {
                    // FastForward系を打ち、ポーズしている
                    case PlayRateType.FastForward_8:
                    case PlayRateType.FastForward_12:
                    case PlayRateType.FastForward_13_3:
                    case PlayRateType.FastForward_16:
                        {
                            playRate = m_playRate;
                            break;
                        }
                    // 通常再生からポーズした場合と
                    // RePlayからポーズに移行した状態
                    default:
                        {
                            playRate = PlayRateType.FastForward_8;
                            break;
                        }
                }
            }
            else
            {
                // 上記以外 通常再生で開始した場合
                playRate = PlayRateType.FastForward_8;
            }
            return playRate;
        }

        /// <summary>
        /// 区間一覧VMを作成する。
        /// </summary>
        /// <param name="contentId">区間一覧VM作成対象のコンテンツID</param>
        /// <param name="playType">コンテンツの再生タイプ</param>
        /// <param name="isRecording">対象のコンテンツが録画中かどうか</param>
        /// <param name="intervalsListViewModel">作成成功した場合に返却する区間一覧VM</param>
        /// <returns>成功ならSUCCESS、失敗ならエラー値</returns>
        /// <remarks>
        ///     ダイジェスト再生で区間を検出できなかった場合、playTypeは通常再生に変更される。
        /// </remarks>
        private int CreateIntervalsListViewModel(uint contentId, ref PlayType playType, 
            bool isRecording, out IntervalsListViewModel intervalsListViewModel)
        {
            AppTrace.Debug(this.DebugInfo("Enter CreateIntervalsListViewModel, contentId=" + contentId +
                    ", playType=" + playType + ", isRecording=" + isRecording),
                    TraceCategory.VM_FILE_PLAY);

            intervalsListViewModel = null;
            int result = (int)VMErrorCode.OTHER;

            IxtevikModel.IntervalsListModel intervalsListModel = null;

            // A recording in progress always uses its stored list. Missing data is accepted,
            // because detection cannot run on an unfinished file.
            if (isRecording)
            {
                // 録画中の場合
                intervalsListModel = new IxtevikModel.IntervalsListModel(contentId, true, out result);
                switch (result)
                {
                case (int)IxtevikModel.PixResult.EDTV_SUCCESS:             // 区間一覧オブジェクトが生成された
                case (int)IxtevikModel.PixResult.RESULT_INFO_IGNORED_DATA:   // 一部の情報が欠落しているが、問題ない
                    break;
                default:
                    AppTrace.Debug(this.DebugInfo("CreateIntervalsListViewModel: "
                        + "IntervalsListModelのコンストラクタでエラー, result=" + result), TraceCategory.VM_FILE_PLAY);
                    return result;
                }
            }
            else if ((PlayType.Normal == playType) ||
                (PlayType.Skip == playType))
            {
                // 通常再生、スキップ再生の場合
                intervalsListModel = new IxtevikModel.IntervalsListModel(contentId, false, out result);
                switch (result)
                {
                case (int)IxtevikModel.PixResult.EDTV_SUCCESS:             // 区間一覧オブジェクトが生成された
                    AppTrace.Debug(this.DebugInfo("CreateIntervalsListViewModel: "
                        + "Databaseからの区間一覧の取得に成功"), TraceCategory.VM_FILE_PLAY);
                    break;
                // Missing data for a finished recording triggers interval detection. If detection
                // fails, the partial stored list is still played.
                case (int)IxtevikModel.PixResult.RESULT_INFO_IGNORED_DATA:   // 一部の情報が欠落しているので区間を検出する
                    IxtevikModel.IntervalsListModel detectedIntervalsListModelFromSkipType = null;

                    // 検出エラーでも区間検出できないだけなので通常通り再生開始させる
                    int resultDetectCMInterval = m_tabViewModel.MainWindowViewModel.DetectInterval(
                        contentId, playType, out detectedIntervalsListModelFromSkipType);

                    AppTrace.Debug(this.DebugInfo("CreateIntervalsListViewModel: resultDetectCMInterval=" +
                        resultDetectCMInterval),
                        TraceCategory.VM_FILE_PLAY);

                    if ( IxtevikModel.PixResult.IsSuccess( resultDetectCMInterval )
                      && detectedIntervalsListModelFromSkipType != null )
                    {
                        intervalsListModel = detectedIntervalsListModelFromSkipType;
                    }
                    break;
                default:
                    AppTrace.Debug(this.DebugInfo("CreateIntervalsListViewModel: "
                        + "IntervalsListModelのコンストラクタでエラー, result=" + result), TraceCategory.VM_FILE_PLAY);
                    return result;
                }
            }
            else if (PlayType.Digest == playType)
            {
                // ダイジェスト再生の場合
                intervalsListModel = new IxtevikModel.IntervalsListModel(contentId, false, out result);

                // ダイジェストの区間を検出する
                IxtevikModel.IntervalsListModel intervalsListModelFromDigestType = null;
                int resultDetectDigestInterval
                    = m_tabViewModel.MainWindowViewModel.DetectInterval(
                                                                        contentId,
                                                                        playType,
                                                                        out intervalsListModelFromDigestType);

                AppTrace.Debug(this.DebugInfo("CreateIntervalsListViewModel: resultDetectDigestInterval=" +
                    resultDetectDigestInterval),
                    TraceCategory.VM_FILE_PLAY);

                if ( IxtevikModel.PixResult.IsSuccess( resultDetectDigestInterval )
                  && intervalsListModelFromDigestType != null )
                {
                    intervalsListModel = intervalsListModelFromDigestType;
                }
                else
                {
                    playType = PlayType.Normal;
                }
            }
            else
            {
                AppTrace.Debug(this.DebugInfo("CreateIntervalsListViewModel: 不正な再生タイプ, playType=" + playType), 
                    TraceCategory.VM_FILE_PLAY);
                return (int)VMErrorCode.INVALID_ARGUMENT;
            }

            #region "区間、チャプタの有効化"

            if (intervalsListModel != null)
            {
                // In the main application normal playback enables every interval and chapter, so
                // the whole content plays. Edit mode keeps the stored flags and plays an enabled
                // copy instead.
                if ( playType == PlayType.Normal &&
                        m_applicationMode == ApplicationMode.MainApplicationMode )
                {
                    result = intervalsListModel.EnableAllIntervals(true);
                    if ( ! IxtevikModel.PixResult.IsSuccess( result ) )
                    {
                        AppTrace.Debug( this.DebugInfo("CreateIntervalsListViewModel: "
                            + "errEnableAllIntervals" + result), TraceCategory.VM_FILE_PLAY);
                        return result;
                    }

                    result = intervalsListModel.EnableAllChapters(true);
                    if ( ! IxtevikModel.PixResult.IsSuccess( result ) )
                    {
                        AppTrace.Debug( this.DebugInfo("CreateIntervalsListViewModel: "
                            + "errEnableAllChapters" + result), TraceCategory.VM_FILE_PLAY);
                        return result;
                    }
                }

                // SDKが返した区間一覧を使用して、VMを作成する。
                intervalsListViewModel = new IntervalsListViewModel(intervalsListModel, this);
            }
            else
            {
                AppTrace.Debug( this.DebugInfo("CreateIntervalsListViewModel: "
                    + "intervalsListModel == null"), TraceCategory.VM_FILE_PLAY);
                return (int)VMErrorCode.OTHER;
            }

            #endregion

            AppTrace.Debug( this.DebugInfo("Exit CreateIntervalsListViewModel, contentId=" + contentId +
                ", playType=" + playType + ", isRecording=" + isRecording),
                    TraceCategory.VM_FILE_PLAY);
            return (int)VMErrorCode.SUCCESS;
        }

        /// <summary>
        /// EndOfStreamのSDKイベント処理
        /// </summary>
        /// <param name="sender">イベント送信元オブジェクト</param>
        /// <param name="args">引数別要素を持つオブジェクトへの参照</param>
        private void EventDispatcher_EndOfStream(object sender, ReadOnlyCollection<object> args)
        {
            AppTrace.Debug(this.DebugInfo("Enter EventDispatcher_EndOfStream"), TraceCategory.VM_FILE_PLAY);
            lock (MainWindowViewModel.s_syncModel)
            {
                if (!IxtevikModel.LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug(this.DebugInfo("EventDispatcher_EndOfStream: SDK isn't initialized"),
                        TraceCategory.VM_FILE_PLAY);
                    return;
                }

                if ((FilePlayViewModelState != State.FilePlayerCreatedState) || (m_trickPlayMode == TrickPlayMode.Idle))
                {
                    AppTrace.Debug(this.DebugInfo(
                        "EventDispatcher_EndOfStream: Invalid State, trickPlayMode=" + m_trickPlayMode),
                        TraceCategory.VM_FILE_PLAY);
                    return;
                }

                // args[0] is the device id. Events from other players are ignored.
                if (m_mediaPlayer.DeviceID != (uint)args[0])
                {
                    AppTrace.Debug(this.DebugInfo(
                        "EventDispatcher_EndOfStream:deviceId is different, args[0]=" + (uint)args[0]),
                        TraceCategory.VM_FILE_PLAY);
                    return;
                }

                IxtevikModel.FilePlayer filePlayer = m_mediaPlayer as IxtevikModel.FilePlayer;
                if (filePlayer == null)
                {
                    AppTrace.Debug(this.DebugInfo("EventDispatcher_EndOfStream: filePlayer == null"),
                        TraceCategory.VM_FILE_PLAY);
                    return;
                }

                uint contentId = uint.MaxValue;
                uint duration = uint.MaxValue;
                uint currentPosition = uint.MaxValue;

                int result = filePlayer.ITricPlay.GetPlaytimeInfo(out contentId, out currentPosition, out duration);
                if (!IxtevikModel.PixResult.IsSuccess(result))
                {
                    AppTrace.Debug(this.DebugInfo(
                        "EventDispatcher_EndOfStream: " + "現在位置の取得失敗, errGetPlaytimeInfo=" + result),
                    TraceCategory.VM_FILE_PLAY);
                    return;
                }

                // 再生中コンテンツのEOFだけに反応する
                if (1 < args.Count &&
                    contentId != (uint)args[1])
                {
                    AppTrace.Debug(this.DebugInfo("Leave EventDispatcher_EndOfStream: 別コンテンツ:" + (uint)args[1] + "の EOF 通知"),
                        TraceCategory.VM_FILE_PLAY);
                    return;
                }

                AppTrace.Debug(this.DebugInfo(
                    "EventDispatcher_EndOfStream: " + "現在位置の取得成功, contentID=" + contentId + ", currentPosition=" + currentPosition + ", duration=" + duration),
                TraceCategory.VM_FILE_PLAY);

                if (m_contentMetadata.IsRecording)
                {
                    AppTrace.Debug(this.DebugInfo("EventDispatcher_EndOfStream: 追いかけ再生中にEndOfStream発生"),
                        TraceCategory.VM_FILE_PLAY);

                    // 追いかけ再生の場合は、先頭付近でのEndOfStreamであれば現在位置にシークし直す
                    if (currentPosition < 10000)
                    {
                        AppTrace.Debug(this.DebugInfo("EventDispatcher_EndOfStream: 先頭から10秒未満なので現在位置にシークする, currentPosition=" + currentPosition),
                            TraceCategory.VM_FILE_PLAY);

                        result = filePlayer.ITricPlay.SetCurrentPosition(currentPosition);
                        if (!IxtevikModel.PixResult.IsSuccess(result))
                        {
                            AppTrace.Debug(
                                this.DebugInfo(
                                    "EventDispatcher_EndOfStream: " + "シーク失敗, " + "errSetCurrentPosition=" + result),
                            TraceCategory.VM_FILE_PLAY);
                            return;
                        }
                    }
                    else
                    {
                        AppTrace.Debug(this.DebugInfo("EventDispatcher_EndOfStream: 先頭から10秒以上経過しているので何もしない, currentPosition=" + currentPosition),
                            TraceCategory.VM_FILE_PLAY);
                        return;
                    }
                }
                else
                {
                    // For a finished recording only the end position is stored; nothing is stopped
                    // and no dialog is shown here.
                    m_endOfStream = currentPosition;
                    AppTrace.Info(this.DebugInfo("EventDispatcher_EndOfStream: Set end of stream position = " + m_endOfStream),
                        TraceCategory.VM_FILE_PLAY);
                    return;
                }
            }
            AppTrace.Debug((this.DebugInfo("Exit EventDispatcher_EndOfStream")),
                TraceCategory.VM_FILE_PLAY);
        }

        /// <summary>
        /// PlayRateのSDKイベント処理
        /// </summary>
        /// <param name="sender">イベント送信元オブジェクト</param>
        /// <param name="args">引数別要素を持つオブジェクトへの参照</param>
        private void EventDispatcher_PlayRateChanged(object sender, ReadOnlyCollection<object> args)
        {
            AppTrace.Debug("Enter EventDispatcher_PlayRateChanged", "[VM:Event]");
            lock (MainWindowViewModel.s_syncModel)
            {
                if (this.FilePlayViewModelState == State.FilePlayerNotCreatedState)
                {
                    return;
                }

                // args[0] is the content id and args[2] the new rate. The SDK's rate replaces the
                // local one.
                if (m_contentMetadata.ContentId != (uint)args[0])
                {
                    return;
                }

                m_playRate = (PlayRateType)args[2];

                this.SetTrickPlayMode(m_playRate);
            }

            UpdateFilePlayMode(m_trickPlayMode, m_playRate);

            AppTrace.Debug("Exit EventDispatcher_PlayRateChanged", "[VM:Event]");
        }

        /// <summary>
        /// EventUpdateのSDKイベント処理
        /// </summary>
        /// <param name="sender">イベント送信元オブジェクト</param>
        /// <param name="args">引数別要素を持つオブジェクトへの参照</param>
        private void EventDispatcher_EventUpdate(object sender, ReadOnlyCollection<object> args)
        {
            AppTrace.Debug("Enter EventDispatcher_EventUpdate", "[VM:Event]");
            lock (MainWindowViewModel.s_syncModel)
            {
                if (this.FilePlayViewModelState == State.FilePlayerNotCreatedState)
                {
                    return;
                }

                // Only the first EventUpdate after a start or restart applies the full defaults
                // and the subtitle setting. Later updates pass true instead.
                if (m_mediaPlayer.DeviceID != (uint)args[0])
                {
                    return;
                }
            }

            AppTrace.Debug("EventDispatcher_EventUpdate: m_flagToCallUpdateAndSetDefalutAudioVideoSetting will be checked, m_flagToCallUpdateAndSetDefalutAudioVideoSetting=" + m_flagToCallUpdateAndSetDefalutAudioVideoSetting,
                TraceCategory.VM_FILE_PLAY);
            if (m_flagToCallUpdateAndSetDefalutAudioVideoSetting)
            {
                UpdateAndSetDefalutAudioSetting(false);
                UpdateAndSetDefalutVideoSetting(false);
                this.ApplyActiveSubtitleFromAppSetting();

                m_flagToCallUpdateAndSetDefalutAudioVideoSetting = false;
                AppTrace.Debug("EventDispatcher_EventUpdate: m_flagToCallUpdateAndSetDefalutAudioVideoSetting = false",
                    TraceCategory.VM_FILE_PLAY);
            }
            else
            {
                UpdateAndSetDefalutAudioSetting(true);
                UpdateAndSetDefalutVideoSetting(true);
            }

            AppTrace.Debug("Exit EventDispatcher_EventUpdate", "[VM:Event]");
        }

        /// <summary>
        /// ContentUpdateのSDKイベント処理
        /// </summary>
        /// <param name="sender">イベント送信元オブジェクト</param>
        /// <param name="args">引数別要素を持つオブジェクトへの参照</param>
        private void EventDispatcher_ContentUpdate(object sender, ReadOnlyCollection<object> args)
        {
            AppTrace.Debug("Enter EventDispatcher_ContentUpdate", "[VM:Event]");
            lock (MainWindowViewModel.s_syncModel)
            {
                // SDKが開放されている状態では処理をしない
                if (!IxtevikModel.LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("EventDispatcher_ContentUpdate:SDK isn't initialized, state=" + this.FilePlayViewModelState,
                        "[VM:Event]");
                    return;
                }

                if (this.FilePlayViewModelState == State.FilePlayerNotCreatedState)
                {
                    return;
                }

                if (m_contentMetadata.ContentId != (uint)args[0])
                {
                    return;
                }

                // A content update re-enables the display, which may have been suspended after a
                // stop-record event.
                m_isStopDisplayTimer = false;

                // 録画情報詳細の取得
                IxtevikModel.RecordInfo info = null;
                int err = IxtevikModel.LayerManager.GetInstance().
                                           IContent.GetRecordDetailInfo((uint)args[0], out info);

                // コンテンツ情報の更新
                if (err == (int)VMErrorCode.SUCCESS && info != null)
                {
                    m_contentMetadata.UpdateContentMetadata(info);
                }
            }

            m_tabViewModel.ContentMetadata = m_contentMetadata;
            m_tabViewModel.ContentMetadataOSD = m_contentMetadata;
            m_tabViewModel.NotifyContentMetadata();
            m_tabViewModel.NotifyContentMetadataOSD();

            AppTrace.Debug("Exit EventDispatcher_ContentUpdate", "[VM:Event]");
        }

        /// <summary>
        /// LowerLayerSwitchedのSDKイベント処理
        /// </summary>
        /// <param name="sender">イベント送信元オブジェクト</param>
        /// <param name="args">引数別要素を持つオブジェクトへの参照</param>
        private void EventDispatcher_LowerLayerSwitched(object sender, ReadOnlyCollection<object> args)
        {
            AppTrace.Debug("Enter EventDispatcher_LowerLayerSwitched", "[VM:Event]");

            lock (MainWindowViewModel.s_syncModel)
            {
                if (this.FilePlayViewModelState == State.FilePlayerNotCreatedState)
                {
                    return;
                }

                if (m_contentMetadata.ContentId != (uint)args[0])
                {
                    return;
                }

                AppTrace.Debug( string.Concat(
                    "EventDispatcher_LowerLayerSwitched: contentID=" ,
                    m_contentMetadata.ContentId,
                    ", State=" ,
                    this.FilePlayViewModelState ) , "[VM:Event]" ) ;

                ContentMetadata metadataTemp = new ContentMetadata();
                IxtevikModel.RecordInfo infoTemp = null;

                // The fetched details are written only to a local object and are not used further.
                int ret = IxtevikModel.LayerManager.GetInstance().IContent.GetRecordDetailInfo(m_contentMetadata.ContentId, out infoTemp);

                // Content情報の更新
                if (ret == (int)VMErrorCode.SUCCESS)
                {
                    if (infoTemp != null)
                    {
                        metadataTemp.UpdateContentMetadata(infoTemp);
                    }
                }
                else
                {
                    AppTrace.Error("EventDispatcher_LowerLayerSwitched: GetRecordDetailInfo failed",
                        "[VM:Event]");
                }
            }


            AppTrace.Debug("Exit EventDispatcher_LowerLayerSwitched", "[VM:Event]");
        }

        /// <summary>
        ///コンテンツ記録停止を処理します。
        /// </summary>
        /// <param name="sender">イベント送信元オブジェクト</param>
        /// <param name="args">引数別要素を持つオブジェクトへの参照</param>
        private void EventDispatcher_StopRecord(object sender, ReadOnlyCollection<object> args)
        {
            uint beforeContentId = (uint)args[0];
            uint afterContentId = (uint)args[1];
            RecordState recordState = (RecordState)args[2];
            RecordErrorState recordErrorState = (RecordErrorState)args[3];

            AppTrace.Debug(this.DebugInfo("Enter EventDispatcher_StopRecord: contentId = " + afterContentId),
                TraceCategory.VM_FILE_PLAY);
            AppTrace.Debug("m_contentMetadata.ContentId = " + m_contentMetadata.ContentId,
                TraceCategory.VM_FILE_PLAY);

            // args[1] is compared, not args[0]: only a stop of the content being played is
            // handled.
            if (this.m_contentMetadata.ContentId == afterContentId)
            {
                // 再生中のコンテンツの記録停止は非同期で処理する
                StopRecordDelegate stopRecordDlgt = new StopRecordDelegate(this.StopRecord_Async);
                // Handled on a pool thread, because StopRecord_Async waits for the tab transition
                // and may switch screens.
                stopRecordDlgt.BeginInvoke(m_tabViewModel, afterContentId, recordState, null, null);
            }

            AppTrace.Debug(this.DebugInfo("Exit EventDispatcher_StopRecord: contentId = " + afterContentId),
                TraceCategory.VM_FILE_PLAY);
        }

        /// <summary>
        /// コンテンツ記録停止を非同期で処理するためのデリゲート
        /// </summary>
        /// <param name="tabViewModel">TabViewModelオブジェクト</param>
        /// <param name="contentId">コンテンツID</param>
        /// <param name="recordState">録画の状態</param>
        private delegate void StopRecordDelegate(TabViewModel tabViewModel, uint contentId, RecordState recordState);

        /// <summary>
        /// 追いかけ再生中のコンテンツ記録停止の処理
        /// </summary>
        /// <param name="tabViewModel">TabViewModelオブジェクト</param>
        /// <param name="contentId">コンテンツID</param>
        /// <param name="recordState">録画の状態</param>
        private void StopRecord_Async(TabViewModel tabViewModel, uint contentId, 
            RecordState recordState)
        {
            AppTrace.Debug(this.DebugInfo("Enter StopRecord_Async: contentId = " + contentId),
                TraceCategory.VM_FILE_PLAY);

            int result = (int)VMErrorCode.OTHER;

            lock (MainWindowViewModel.s_syncModel)
            {
                // SDKが開放されている状態では処理をしない
                if (!IxtevikModel.LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug(this.DebugInfo("StopRecord_Async: SDK isn't initialized"),
                        TraceCategory.VM_FILE_PLAY);
                    return;
                }

                DigitalTV.ContentState retState = 
                    IxtevikModel.LayerManager.GetInstance().IContent.GetContentState(m_contentMetadata.ContentId);
                if (retState != null)
                {
                    AppTrace.Debug(this.DebugInfo("StopRecord_Async: State!=null"),
                        TraceCategory.VM_FILE_PLAY);
                    m_contentMetadata.UpdateContentMetadata(retState);
                }
            }

            // Waits for any ongoing tab transition before the display is frozen or the screen
            // changes.
            tabViewModel.WaitUntilTransitionStateFinished();

            // From here the timer stops updating the display until a restart or content update
            // clears the flag.
            m_isStopDisplayTimer = true;

            // コンテンツ録画が失敗した場合は、再生を続けずに画面を遷移させる
            if (recordState == RecordState.Fail)
            {
                AppTrace.Debug("StopRecord_Async: タイムシフト開始失敗", TraceCategory.VM_FILE_PLAY);

                if (m_tabViewModel.IsTimeShift)
                {
                    result = m_tabViewModel.StartPreviewAfterFilePlay(true);
                }
                else
                {
                    result = m_tabViewModel.ShowContentListAfterFilePlay(true);
                }

                if (!IxtevikModel.PixResult.IsSuccess(result))
                {
                    AppTrace.Debug("StopRecord_Async: 遷移失敗 result = " + result,
                        TraceCategory.VM_FILE_PLAY);
                }
            }
            else
            {
                // 録画終了後の区間一覧を作り直す
                this.CreateIntervalListAtStopRecord(contentId);
            }

            AppTrace.Debug(this.DebugInfo("Exit StopRecord_Async: contentId = " + contentId),
                TraceCategory.VM_FILE_PLAY);
        }


        /// <summary>
        /// コンテンツ記録の分割、コンテンツ記録のリレーを処理します。
        /// </summary>
        /// <param name="sender">イベント送信元オブジェクト</param>
        /// <param name="args">引数別要素を持つオブジェクトへの参照</param>
        private void EventDispatcher_ContentSwitched(object sender, ReadOnlyCollection<object> args)
        {
            uint beforeContentId = (uint)args[0];
            // args[1] is the content that was playing and args[2] the content that replaces it.
            uint preContentId = (uint)args[1];
            uint afterContentId = (uint)args[2];

            AppTrace.Debug(this.DebugInfo("Enter EventDispatcher_ContentSwitched: preContentId = " + preContentId + 
                ", afterContentId = " + afterContentId), TraceCategory.VM_FILE_PLAY);

          

            if (this.m_contentMetadata.ContentId == preContentId)
            {
                // コンテンツ情報の再取得
                lock (MainWindowViewModel.s_syncModel)
                {
                    // SDKが開放されている状態では処理をしない
                    if (!IxtevikModel.LayerManager.GetInstance().IsSdkInitialized)
                    {
                        AppTrace.Debug(this.DebugInfo("EventDispatcher_ContentSwitched: SDK isn't initialized"),
                            TraceCategory.VM_FILE_PLAY);
                        return;
                    }

                    DigitalTV.ContentState retState = 
                        IxtevikModel.LayerManager.GetInstance().IContent.GetContentState(m_contentMetadata.ContentId);
                    if (retState != null)
                    {
                        AppTrace.Debug(this.DebugInfo("EventDispatcher_ContentSwitched: State!=null"),
                            TraceCategory.VM_FILE_PLAY);
                        m_contentMetadata.UpdateContentMetadata(retState);
                    }
                }
                // 区間一覧を作り直す
                this.CreateIntervalListAtStopRecord(preContentId);
            }


            AppTrace.Debug(this.DebugInfo("Exit EventDispatcher_ContentSwitched: preContentId = " + preContentId + 
                ", afterContentId = " + afterContentId), TraceCategory.VM_FILE_PLAY);
        }



        /// <summary>
        /// VideoProtectionErrorのSDKイベント処理
        /// </summary>
        /// <param name="sender">イベント送信元オブジェクト</param>
        /// <param name="args">引数別要素を持つオブジェクトへの参照</param>
        private void EventDispatcher_VideoProtectionError(object sender, ReadOnlyCollection<object> args)
        {
            AppTrace.Debug(this.DebugInfo("Enter EventDispatcher_VideoProtectionError"), TraceCategory.VM_FILE_PLAY);

            // args must contain a Func<bool?, bool>; First() throws otherwise. Calling it with
            // null asks whether another handler already dealt with this event.
            var isAlreadyHandled = args.OfType<Func<bool?, bool>>().First();
            if (isAlreadyHandled(null))
            {
                AppTrace.Debug(DebugInfo("イベント処理済みなので無視する"), TraceCategory.VM_VIEW_REC_PLAY);
                return;
            }


            lock (MainWindowViewModel.s_syncModel)
            {
                // While the ignore flag is set, protection errors are dropped before any state
                // check.
                if (m_isIgnoreVideoProtectionError)
                {
                    AppTrace.Debug(this.DebugInfo("映像コンテンツ保護エラーを無視する"),
                              TraceCategory.VM_FILE_PLAY);
                    return;
                }

                if (this.FilePlayViewModelState == State.FilePlayerNotCreatedState)
                {
                    AppTrace.Debug(this.DebugInfo("EventDispatcher_VideoProtectionError:Invalid state"),
                        TraceCategory.VM_FILE_PLAY);
                    return;
                }

                if (m_mediaPlayer.DeviceID != (uint)args[0])
                {
                    AppTrace.Debug(DebugInfo("EventDispatcher_VideoProtectionError:this.m_mediaPlayer.DeviceID != (uint)args[0]"),
                        TraceCategory.VM_FILE_PLAY);
                    return;
                }
            }

            // 再生終了ダイアログを閉じる
            if (m_tabViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG_FilePlayFinish_EndOfFile))
            {
                DialogViewModel dialog = m_tabViewModel.MainWindowViewModel.
                    GetDialogViewModelInstance(MessageID.MSG_FilePlayFinish_EndOfFile);
                if (dialog != null)
                {
                    dialog.CloseDialog();
                }
            }

            // An uncontrolled error on the soft path records an IPToMpeg mode. The next StartPlay
            // with the Switchable setting then asks for a software-only player.
            if (VideoProtectionErrorClass.ProtectionFrameworkUnavailable == (VideoProtectionErrorClass)args[1])
            {
                if (m_tabViewModel.MainWindowViewModel.ApplicationMode == ApplicationMode.MainApplicationMode)
                { 
                    // 閲覧の場合
                    m_previousDxvaMode = DxvaMode.DXVA;
                }
                else
                {
                    // 編集の場合
                    m_previousDxvaMode = DxvaMode.Downscale;
                }
                AppTrace.Debug(this.DebugInfo("EventDispatcher_VideoProtectionError:m_previousDxvaMode=" + m_previousDxvaMode)
                            , TraceCategory.VM_FILE_PLAY);
            }

            int result = this.VideoProtectionError(args);
            if (result != (int)VMErrorCode.SUCCESS)
            {
                AppTrace.Debug(this.DebugInfo("EventDispatcher_VideoProtectionError:errAudioVideoProtectionError=" + result),
                                        TraceCategory.VM_FILE_PLAY);
                return;
            }

            AppTrace.Debug(this.DebugInfo("Exit EventDispatcher_VideoProtectionError"), TraceCategory.VM_FILE_PLAY);
        }

        /// <summary>
        /// AudioProtectionErrorのSDKイベント処理
        /// </summary>
        /// <param name="sender">イベント送信元オブジェクト</param>
        /// <param name="args">引数別要素を持つオブジェクトへの参照</param>
        private void EventDispatcher_AudioProtectionError(object sender, ReadOnlyCollection<object> args)
        {
            AppTrace.Debug(this.DebugInfo("Enter EventDispatcher_AudioProtectionError"), TraceCategory.VM_FILE_PLAY);
            lock (MainWindowViewModel.s_syncModel)
            {
                if (this.FilePlayViewModelState == State.FilePlayerNotCreatedState)
                {
                    AppTrace.Debug(this.DebugInfo("EventDispatcher_AudioProtectionError:Invalid state"),
                        TraceCategory.VM_FILE_PLAY);
                    return;
                }

                if (m_mediaPlayer.DeviceID != (uint)args[0])
                {
                    AppTrace.Debug(
                        DebugInfo("EventDispatcher_AudioProtectionError:this.m_mediaPlayer.DeviceID != (uint)args[0]"),
                        TraceCategory.VM_FILE_PLAY);
                    return;
                }
            }

            // Audio protection errors always ask the user, through MSG01_09. Video errors go to
            // VideoProtectionError, which is not limited to that path.
            int result = this.AudioVideoProtectionError(MessageID.MSG01_09);
            if (result != (int)VMErrorCode.SUCCESS)
            {
                AppTrace.Debug(
                    this.DebugInfo("EventDispatcher_AudioProtectionError:errAudioVideoProtectionError=" + result),
                    TraceCategory.VM_FILE_PLAY);
                return;
            }

            AppTrace.Debug(DebugInfo("Exit EventDispatcher_AudioProtectionError"), TraceCategory.VM_FILE_PLAY);
        }

        /// <summary>
        /// 区間一覧VMを再代入
        /// </summary>
        /// <param name="contentId">区間一覧VM作成対象のコンテンツID</param>
        private void CreateIntervalListAtStopRecord(uint contentId)
        {
            int result = (int)VMErrorCode.OTHER;

            // 区間一覧モデルの作成
            IxtevikModel.IntervalsListModel intervalsListModel = new IxtevikModel.IntervalsListModel(
                contentId, false, out result);

            switch (result)
            {
                case (int)IxtevikModel.PixResult.EDTV_SUCCESS:             // 区間一覧オブジェクトが生成された
                case (int)IxtevikModel.PixResult.RESULT_INFO_IGNORED_DATA:   // 一部の情報が欠落しているが、問題ない
                    m_intervalsListViewModel = new IntervalsListViewModel(intervalsListModel, this);
                    m_tabViewModel.NotifyIntervalsListViewModelChanged();
                    break;
                default:
                    AppTrace.Debug(
                        this.DebugInfo("CreateIntervalListAtStopRecord: " + "IntervalsListModelのコンストラクタでエラー, result=" + result),
                        TraceCategory.VM_FILE_PLAY);
                    break;
            }
        }

        /// <summary>
        /// ダイアログのハンドリングによる停止したコンテンツの再開
        /// </summary>
        /// <param name="sender">イベント送信元オブジェクト(表示側)</param>
        /// <param name="e">引数</param>
        private void DialogHandler_AudioVideoProtectionError(object sender, EventArgs e)
        {
            AppTrace.Debug(DebugInfo("Enter DialogHandler_AudioVideoProtectionError"), TraceCategory.VM_FILE_PLAY);

            lock (MainWindowViewModel.s_syncModel)
            {
                // EventArgs.Empty means the dialog closed without a choice, so nothing is
                // restarted.
                if (e == EventArgs.Empty)
                {
                    AppTrace.Debug(DebugInfo("DialogHandler_AudioVideoProtectionError:e == EventArgs.Empty"),
                        TraceCategory.VM_FILE_PLAY);
                    return;
                }

                DialogEventArgs args = e as DialogEventArgs;
                if (args == null)
                {
                    AppTrace.Debug(DebugInfo("DialogHandler_AudioVideoProtectionError:args == null"),
                        TraceCategory.VM_FILE_PLAY);
                    return;
                }

                uint contentId = (uint)args.UserInfo[0];
                MessageID messageId = (MessageID)args.UserInfo[1];
                PlayType playType = (PlayType)args.UserInfo[2];
                AppTrace.Debug(DebugInfo("DialogHandler_AudioVideoProtectionError:contentId=" + contentId +
                        ", messageId=" + messageId + ", playType=" + playType),
                        TraceCategory.VM_FILE_PLAY);

                if (args.IsOKCancel)
                {
                    DialogViewModel dialog = null;
                    // While a remote screen app runs, a Yes is not acted on; the same dialog is
                    // shown again with the same user info.
                    if (m_tabViewModel.MainWindowViewModel.IsRunningRemoteScreenApp())
                    {
                        AppTrace.Debug(this.DebugInfo("DialogHandler_AudioVideoProtectionError:IsRunningRemoteScreenApp == true"),
                            TraceCategory.VM_FILE_PLAY);

                        // リモートスクリーンアプリ実行中は再度ダイアログを表示する
                        dialog = m_tabViewModel.MainWindowViewModel.CreateDialog(
                            messageId, DialogType.Yes, args.UserInfo, false);

                        if (dialog != null)
                        {
                            dialog.ShowMessageAsync(this.DialogHandler_AudioVideoProtectionError);
                            return;
                        }
                    }

                    // 別タブがプレビューまたは再生中だったら再生しない
                    bool isPreviewingOrPlaying = false;
                    // Playback is only restarted if no other tab is previewing or playing, so two
                    // players never run at once.
                    foreach (TabViewModel tabViewModel in m_tabViewModel.MainWindowViewModel.TabViewModels)
                    {
                        if (tabViewModel != m_tabViewModel && tabViewModel.IsPreviewingOrPlaying)
                        {
                            isPreviewingOrPlaying = true;
                            AppTrace.Debug(DebugInfo("DialogHandler_AudioVideoProtectionError:isPreviewingOrPlaying = true"),
                                TraceCategory.VM_FILE_PLAY);
                            break;
                        }
                    }

                    if (!isPreviewingOrPlaying)
                    {
                        if (FilePlayViewModelState == State.FilePlayerNotCreatedState)
                        {
                            int errStartPlay = (int)VMErrorCode.OTHER;

                            AppTrace.Debug(DebugInfo("DialogHandler_AudioVideoProtectionError:Just before to call StartPlay"),
                                TraceCategory.VM_FILE_PLAY);

                            // The main application restarts playing; the edit application restarts
                            // paused. Both resume from the saved position and reuse the current
                            // interval list.
                            if (m_applicationMode == ApplicationMode.MainApplicationMode)
                            {
                                errStartPlay = this.StartPlay(contentId, true, playType, false, false);
                            }
                            else
                            {
                                errStartPlay = this.StartPlay(contentId, true, playType, false, true);
                            }

                            if (errStartPlay != (int)VMErrorCode.SUCCESS)
                            {
                                AppTrace.Debug(
                                    DebugInfo("DialogHandler_AudioVideoProtectionError:errStartPlay=" + errStartPlay),
                                    TraceCategory.VM_FILE_PLAY);
                                return;
                            }

                            AppTrace.Debug(
                                DebugInfo("DialogHandler_AudioVideoProtectionError:Succeed to StartPlay"),
                                TraceCategory.VM_FILE_PLAY);
                        }
                        else
                        {
                            AppTrace.Debug(DebugInfo("DialogHandler_AudioVideoProtectionError:Invalid state(Assert)"), 
                                TraceCategory.VM_FILE_PLAY);
                            return;
                        }
                    }

                    // このタブ配下でもう一回ダイアログが出てしまう現象を防止する
                    dialog = m_tabViewModel.MainWindowViewModel.
                        GetDialogViewModelInstance(messageId);
                    if (dialog != null)
                    {
                        dialog.CloseDialog();
                    }
                }
            }

            AppTrace.Debug(DebugInfo("Exit DialogHandler_AudioVideoProtectionError"), TraceCategory.VM_FILE_PLAY);
        }

        /// <summary>
        /// 表示モードを復帰し、ファイル再生を再開します。
        /// </summary>
        private void ReturnDisplayMode()
        {
            AppTrace.Debug("Enter ReturnDisplayMode", TraceCategory.VM_FILE_PLAY);

            if (this.FilePlayViewModelState == State.FilePlayerNotCreatedState)
            {
                return;
            }

            // m_mediaPlayer is non-null here, because a created state always has a player.
            AppTrace.Debug("ReturnDisplayMode: deviceID=" + m_mediaPlayer.DeviceID + ", State=" + this.FilePlayViewModelState,
                TraceCategory.VM_FILE_PLAY);

            // 別タブがプレビューまたは再生中だったら再生しない
            bool isPreviewingOrPlaying = false;
            foreach (TabViewModel tabViewModel in m_tabViewModel.MainWindowViewModel.TabViewModels)
            {
                if (tabViewModel != m_tabViewModel && tabViewModel.IsPreviewingOrPlaying)
                {
                    isPreviewingOrPlaying = true;
                    AppTrace.Debug(this.DebugInfo("ReturnDisplayMode:isPreviewingOrPlaying = true"),
                        TraceCategory.VM_FILE_PLAY);
                    break;
                }
            }

            if (!isPreviewingOrPlaying)
            {
                int result = (int)VMErrorCode.OTHER;
                // Restarts without resetting the user's audio and video settings. The edit
                // application resumes paused.
                if (m_applicationMode == ApplicationMode.MainApplicationMode)
                {
                    result = this.RestartPlay(true, this.PlayType, false, false, true);
                }
                else
                {
                    result = this.RestartPlay(true, this.PlayType, false, true, true);
                }

                if (result != (int)VMErrorCode.SUCCESS)
                {
                    AppTrace.Debug(this.DebugInfo("ReturnDisplayMode:errRestartPlay=" + result),
                        TraceCategory.VM_FILE_PLAY);
                    return;
                }
            }

            // Closes the MSG01_16 dialog even when another tab is playing and no restart took
            // place.
            DialogViewModel dialog = m_tabViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG01_16);
            if (dialog != null)
            {
                dialog.CloseDialog();
            }

            AppTrace.Debug("Exit ReturnDisplayMode", TraceCategory.VM_FILE_PLAY);
        }

        /// <summary>
        /// SessionLockedのSDKイベント処理
        /// </summary>
        /// <param name="sender">イベント送信元オブジェクト</param>
        /// <param name="args">引数別要素を持つオブジェクトへの参照</param>
        private void EventDispatcher_SessionLocked(object sender, ReadOnlyCollection<object> args)
        {
            AppTrace.Debug("Enter EventDispatcher_SessionLocked", "[VM:Event]");
            lock (MainWindowViewModel.s_syncModel)
            {
                if (this.FilePlayViewModelState == State.FilePlayerNotCreatedState)
                {
                    return;
                }
            }

            AppTrace.Debug("Exit EventDispatcher_SessionLocked", "[VM:Event]");
        }

        /// <summary>
        /// SessionUnlockedのSDKイベント処理
        /// </summary>
        /// <param name="sender">イベント送信元オブジェクト</param>
        /// <param name="args">引数別要素を持つオブジェクトへの参照</param>
        private void EventDispatcher_SessionUnlocked(object sender, ReadOnlyCollection<object> args)
        {
            AppTrace.Debug("Enter EventDispatcher_SessionUnlocked", "[VM:Event]");
            lock (MainWindowViewModel.s_syncModel)
            {
                if (this.FilePlayViewModelState == State.FilePlayerNotCreatedState)
                {
                    return;
                }

                // Unlocking the session restarts the stopped playback; the lock event itself does
                // nothing to the player.
                this.ReturnDisplayMode();
            }

            AppTrace.Debug("Exit EventDispatcher_SessionUnlocked", "[VM:Event]");
        }

        /// <summary>
        /// ConsoleDisconnectedのSDKイベント処理
        /// </summary>
        /// <param name="sender">イベント送信元オブジェクト</param>
        /// <param name="args">引数別要素を持つオブジェクトへの参照</param>
        private void EventDispatcher_ConsoleDisconnected(object sender, ReadOnlyCollection<object> args)
        {
            AppTrace.Debug("Enter EventDispatcher_ConsoleDisconnected", "[VM:Event]");
            lock (MainWindowViewModel.s_syncModel)
            {
                if (this.FilePlayViewModelState == State.FilePlayerNotCreatedState)
                {
                    return;
                }
            }

            AppTrace.Debug("Exit EventDispatcher_ConsoleDisconnected", "[VM:Event]");
        }

        /// <summary>
        /// ConsoleConnectedのSDKイベント処理
        /// </summary>
        /// <param name="sender">イベント送信元オブジェクト</param>
        /// <param name="args">引数別要素を持つオブジェクトへの参照</param>
        private void EventDispatcher_ConsoleConnected(object sender, ReadOnlyCollection<object> args)
        {
            AppTrace.Debug("Enter EventDispatcher_ConsoleConnected", "[VM:Event]");
            lock (MainWindowViewModel.s_syncModel)
            {
                if (this.FilePlayViewModelState == State.FilePlayerNotCreatedState)
                {
                    return;
                }

                // A console reconnect restarts playback the same way as a session unlock.
                this.ReturnDisplayMode();
            }

            AppTrace.Debug("Exit EventDispatcher_ConsoleConnected", "[VM:Event]");
        }

        /// <summary>
        /// RemoteDisconnectedのSDKイベント処理
        /// </summary>
        /// <param name="sender">イベント送信元オブジェクト</param>
        /// <param name="args">引数別要素を持つオブジェクトへの参照</param>
        private void EventDispatcher_RemoteDisconnected(object sender, ReadOnlyCollection<object> args)
        {
            AppTrace.Debug("Enter EventDispatcher_RemoteDisconnected", "[VM:Event]");
            lock (MainWindowViewModel.s_syncModel)
            {
                if (this.FilePlayViewModelState == State.FilePlayerNotCreatedState)
                {
                    return;
                }

                this.ReturnDisplayMode();
            }

            AppTrace.Debug("Exit EventDispatcher_RemoteDisconnected", "[VM:Event]");
        }

        /// <summary>
        /// プレーヤーを作り直し、フルソフトデコードによる再生で再試行します。
        /// </summary>
        /// <param name="videoWndHandle">再生先ビデオウィンドウハンドル</param>
        /// <param name="contentId">コンテンツID</param>
        /// <param name="isResumePlay">レジューム再生する場合はtrue</param>
        /// <param name="playType">再生タイプ</param>
        /// <param name="intervalsListViewModel">区間一覧VM</param>
        /// <returns>実行結果</returns>
        private int RetryPlayFullSoftDecode(IntPtr videoWndHandle, uint contentId, bool isResumePlay,
            PlayType playType, IntervalsListViewModel intervalsListViewModel)
        {
            AppTrace.Info("Enter RetryPlayFullSoftDecode", TraceCategory.VM_FILE_PLAY);

            IxtevikModel.LayerManager layerManager = IxtevikModel.LayerManager.GetInstance();

            // Noneのダイアログはなし
            DialogViewModel dialog = null;

            // The existing player is deleted first, so the pool has room for the software-decoding
            // replacement.
            layerManager.DeleteFilePlayer(m_mediaPlayer.DeviceID);
            m_mediaPlayer = null;

            FilePlayViewModelState = State.FilePlayerNotCreatedState;

            IxtevikModel.FilePlayer filePlayer = null;
            // true forces full software decoding, regardless of m_previousDxvaMode.
            int errCreateFilePlayer = layerManager.CreateFilePlayer(videoWndHandle, out filePlayer, true);
            if ((errCreateFilePlayer != (int)VMErrorCode.SUCCESS) || (filePlayer == null))
            {
                dialog = m_tabViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG03_25,
                    DialogType.Close, null);
                if (dialog != null)
                {
                    dialog.SetTimer(new TimeSpan(0, 0, 5));
                    dialog.ShowMessageAsync(null);
                }

                AppTrace.Info("Exit RetryPlayFullSoftDecode:CreateFilePlayer result=" + errCreateFilePlayer + ", State=" + this.FilePlayViewModelState,
                    TraceCategory.VM_FILE_PLAY);

                return errCreateFilePlayer;
            }

            m_mediaPlayer = filePlayer;
            // The state is set to created before Play. If Play fails, the caller's failure path
            // deletes this player.
            FilePlayViewModelState = State.FilePlayerCreatedState;

            IxtevikModel.ITricPlay tricPlayObject = filePlayer.ITricPlay;

            int result = (int)VMErrorCode.SUCCESS;

            AppTrace.Debug("Call ITricPlay.Play(" + contentId + "," + isResumePlay + ")",
                TraceCategory.VM_FILE_PLAY);

            if (intervalsListViewModel == null)
            {
                AppTrace.Debug(
                    this.DebugInfo("RetryPlayFullSoftDecode: intervalsListViewModel == null"),
                    TraceCategory.VM_FILE_PLAY);
                result = (int)VMErrorCode.INVALID_POINTER;
            }
            else if ((playType == PlayType.Normal) &&
                (m_applicationMode == ApplicationMode.EditApplicationMode))
            {
                // 通常時に区間単位で再生する場合、区間一覧を複製し購読を設定する
                Model.IntervalsListModel copiedIntervalsListModel = null;
                int errCopyIntervalsListModel = CopyIntervalsListModelAndEnableAllIntervals(
                    intervalsListViewModel.IntervalsListModel, out copiedIntervalsListModel);
                if (!IxtevikModel.PixResult.IsSuccess(errCopyIntervalsListModel) ||
                    copiedIntervalsListModel == null)
                {
                    AppTrace.Debug(this.DebugInfo("RetryPlayFullSoftDecode: errCopyIntervalsListModel=" +
                        errCopyIntervalsListModel),
                        TraceCategory.VM_FILE_PLAY);
                }

                result = tricPlayObject.Play(contentId, isResumePlay,
                    copiedIntervalsListModel);
            }
            else
            {
                result = tricPlayObject.Play(contentId, isResumePlay,
                    intervalsListViewModel.IntervalsListModel);
            }

            AppTrace.Debug("Return ITricPlay.Play(" + contentId + "," + isResumePlay + ")",
                TraceCategory.VM_FILE_PLAY);

            AppTrace.Info("Exit RetryPlayFullSoftDecode:Play result=" + result + ", State=" + this.FilePlayViewModelState,
                TraceCategory.VM_FILE_PLAY);

            return result;
        }


        /// <summary>
        /// 区間一覧を複製し、全区間と全チャプターを有効にして返します。
        /// </summary>
        /// <param name="sourceIntervalsListModel">複製元の区間一覧</param>
        /// <param name="copiedIntervalsListModel">複製した区間一覧</param>
        /// <returns>実行結果</returns>
        private int CopyIntervalsListModelAndEnableAllIntervals(
            IxtevikModel.IntervalsListModel sourceIntervalsListModel, 
            out IxtevikModel.IntervalsListModel copiedIntervalsListModel)
        {
            AppTrace.Debug("Enter CopyIntervalsListModelAndEnableAllIntervals", TraceCategory.VM_FILE_PLAY);
            copiedIntervalsListModel = null;

            int result = (int)VMErrorCode.OTHER;

            // The copy is a separate model, so enabling everything does not change the source list
            // shown to the user.
            copiedIntervalsListModel = new IxtevikModel.IntervalsListModel(sourceIntervalsListModel, out result);
            if (!IxtevikModel.PixResult.IsSuccess(result))
            {
                AppTrace.Debug("errIntervalsListModel=" + result,
                                TraceCategory.VM_FILE_PLAY);
                return result;
            }

            result = copiedIntervalsListModel.EnableAllIntervals(true);
            if (!IxtevikModel.PixResult.IsSuccess(result))
            {
                AppTrace.Debug("errEnableAllIntervals=" + result, TraceCategory.VM_FILE_PLAY);
                return result;        
            }

            result = copiedIntervalsListModel.EnableAllChapters(true);
            if (!IxtevikModel.PixResult.IsSuccess(result))
            {
                AppTrace.Debug("errEnableAllChapters=" + result, TraceCategory.VM_FILE_PLAY);
                return result;            
            }

            AppTrace.Debug("Exit CopyIntervalsListModelAndEnableAllIntervals", TraceCategory.VM_FILE_PLAY);
            return (int)VMErrorCode.SUCCESS;
        }
        #endregion

        /// <summary>
        /// 映像コンテンツ保護エラーによる停止からの復帰
        /// </summary>
        /// <param name="state">コンテンツID</param>
        private void ResumeVideoProtectionError(object state)
        {
            AppTrace.Debug(DebugInfo("Enter ResumeVideoProtectionError"), TraceCategory.VM_FILE_PLAY);

            lock (MainWindowViewModel.s_syncModel)
            {
                // A null timer means FinishPlay already cancelled the resume, so nothing is
                // restarted.
                if (m_resumingPlayTimer == null)
                {
                    AppTrace.Debug(DebugInfo("ResumeVideoProtectionError: m_resumingPlayTimer == null"),
                        TraceCategory.VM_FILE_PLAY);
                    return;
                }
                if (state == null || !(state is uint))
                {
                    AppTrace.Debug(DebugInfo("ResumeVideoProtectionError: state == null"), TraceCategory.VM_FILE_PLAY);
                    return;
                }

                // 別タブがプレビューまたは再生中だったら再生しない
                bool isPreviewingOrPlaying = false;
                foreach (TabViewModel tabViewModel in m_tabViewModel.MainWindowViewModel.TabViewModels)
                {
                    if (tabViewModel != m_tabViewModel && tabViewModel.IsPreviewingOrPlaying)
                    {
                        isPreviewingOrPlaying = true;
                        AppTrace.Debug(DebugInfo("ResumeVideoProtectionError:isPreviewingOrPlaying = true"),
                            TraceCategory.VM_FILE_PLAY);
                        break;
                    }
                }

                // A restart needs a still-created player and no other tab playing; otherwise the
                // timer is simply released.
                if (!isPreviewingOrPlaying && FilePlayViewModelState == State.FilePlayerCreatedState)
                {
                    int errRestartPlay = (int)VMErrorCode.OTHER;

                    if (m_applicationMode == ApplicationMode.MainApplicationMode)
                    {
                        errRestartPlay = this.RestartPlay(true, this.PlayType, false, false, true);
                    }
                    else
                    {
                        errRestartPlay = this.RestartPlay(true, this.PlayType, false, true, true);
                    }
                    // Another protection error returns before disposing. The one-shot timer does
                    // not fire again, but m_resumingPlayTimer stays set until FinishPlay or the
                    // next error replaces it.
                    if (errRestartPlay == (int)VMErrorCode.VIDEO_PROTECTION_ERROR)
                    {
                        AppTrace.Debug(DebugInfo("ResumeVideoProtectionError: RestartPlay return VIDEO_PROTECTION_ERROR"),
                                        TraceCategory.VM_FILE_PLAY);
                        return;
                    }
                }

                // The timer has fired once and is disposed, so a later FinishPlay has nothing to
                // cancel.
                if (m_resumingPlayTimer != null)
                {
                    m_resumingPlayTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    m_resumingPlayTimer.Dispose();
                    m_resumingPlayTimer = null;
                }
            }

            AppTrace.Debug(DebugInfo("Exit ResumeVideoProtectionError"), TraceCategory.VM_FILE_PLAY);
        }
    }
}
