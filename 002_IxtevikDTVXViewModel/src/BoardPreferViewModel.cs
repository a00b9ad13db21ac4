/*
 * Runs the settings page that lists bulletin board notices from CS broadcasts. ActiveWorkspace
 * classifies what the tuner devices are doing and may stop viewing, after asking the user if a
 * preview is running. It then starts a board scan through IArib and records the outcome in
 * BoardStatus. Later results arrive through LayerManager's NotifyAppEvent, which ActiveWorkspace
 * subscribes and InactiveWorkspace or TunerDetached unsubscribe. Each handler updates the status
 * and raises PropertyChanged so the view re-reads BoardInfoList and BoardStatus. StopPreview sets
 * m_isRetryPreview, and StartPreview uses that flag to resume the last channel after the scan ends
 * or fails to start.
 */
using System.Collections.Generic;
using System.Windows;
using Ixtevik.Tracer;
using Ixtevik.DTV_X.Config;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// One shared instance serves every visit to the page, so m_boardStatus and m_isRetryPreview
    /// carry over between ActiveWorkspace and InactiveWorkspace calls.
    /// </summary>
    public class BoardPreferViewModel : PreferWorkspaceViewModel
    {
        #region シングルトン
        /// <summary>
        /// コンストラクタ
        /// </summary>
        private BoardPreferViewModel()
        {
        }

        /// <summary>
        /// 番組表設定画面のViewModelのインスタンス
        /// </summary>
        private static BoardPreferViewModel _boardPreferViewModel = null;

        /// <summary>
        /// インスタンスの取得
        /// </summary>
        /// <returns></returns>
        public static BoardPreferViewModel GetInstance()
        {
            // The instance is created on the first call and the same object is returned
            // afterwards.
            if (_boardPreferViewModel == null)
            {
                _boardPreferViewModel = new BoardPreferViewModel();
            }
            return _boardPreferViewModel;
        }

        #endregion

        #region 画面
        /// <summary>
        /// 総合設定画面に表示される名称
        /// </summary>
        private const string _displayName = "CSボード";
        public override string DisplayName { get { return _displayName; } }

        /// <summary>
        /// 設定項目の説明文
        /// </summary>
        private const string _preface = "CSデジタル放送の放送局から放送波を通じて送信されてくるお知らせです。\n確認したいお知らせをクリックすると内容が表示されます。";
        public string Preface { get { return _preface; } }

        /// <summary>
        /// 視聴停止確認メッセージ
        /// </summary>
        private const string _msg13_11 = "情報の取得中は番組を視聴できません。よろしいですか？";

        /// <summary>
        /// Workspaceのインスタンス
        /// </summary>
        public WorkspaceViewModel Workspace { get { return _boardPreferViewModel; } }
        #endregion
        #region 項目

        // 無限ループを避けるためにフラグを使用
        private bool m_isRetryPreview = false;  // 視聴リトライ判定フラグ

        /// <summary>
        /// 掲示板情報のリスト
        /// </summary>
        public List<BoardInfo> BoardInfoList
        {
            // Each read asks IArib for the board list again and nothing is cached, so the view
            // sees the current list only when OnPropertyChanged("BoardInfoList") makes it read the
            // property again.
            get
            {
                List<BoardInfo> resultBoards = new List<BoardInfo>();
                LayerManager.GetInstance().IArib.GetBoardList(out resultBoards);
                return resultBoards;
            }
            // Assignments are ignored; the list always comes from IArib.
            set
            {
            }
        }

        /// <summary>
        /// 掲示板収集制御用enum
        /// </summary>
        public enum BoardState
        {
            /// <summary> 記事見つかった。表示して。</summary>
            NoProblem = 0,
            /// <summary> 収集中。終わるまで待って。</summary>
            Scanning = 1,
            /// <summary> 記事全然見つからない。メッセージ表示して。</summary>
            NotFound = 2,
            /// <summary> 録画中。視聴止めるかもしれないけれど、いいですか。OKならStopPreview()呼びます。</summary>
            Recording = 3,
            /// <summary> 視聴中。視聴止めるけれど、いいですか。OKならStopPreview()呼びます。</summary>
            Previewing = 4,
            /// <summary> 予約録画近接開始。ごめんなさい。</summary>
            Reserving = 5,
            /// <summary> デバイスなくてダメ。ごめんなさい。</summary>
            DeviceBusy = 6,
            /// <summary> TLモード。開放されるまで待って。</summary>
            InTunerless = 7,
            /// <summary> TLモードへ。開放されるまで待って。</summary>
            ToTunerless = 8,
        };

        /// <summary>
        /// 掲示板収集制御用enum読み込み用プロパティ
        /// </summary>
        public BoardState BoardStatus
        {
            get
            {
                // The status starts as NotFound and is reset to NotFound whenever the page is
                // deactivated.
                return m_boardStatus;
            }
            set
            {
                // 読み込みだけなので定義のみ
            }
        }

        /// <summary>
        /// 掲示板状態
        /// </summary>
        private BoardState m_boardStatus = BoardState.NotFound;
        #endregion

        #region イベント
        /// <summary>
        /// Notifyイベント通知処理の実行
        /// </summary>
        /// <param name="sender">送り元</param>
        /// <param name="e">Notify引数</param>
        private void BoardPreferViewModel_NotifyAppEvent(object sender, AppEventArgs e)
        {
            // Events other than the four handled here are ignored, and the status is left
            // unchanged.
            switch (e.AppEvent)
            {
                // 掲示板収集完了
                case AppEvent.BoardScanComplete:
                    AppTrace.Debug("掲示板収集完了通知", CATEGORY);
                    {
                        List<BoardInfo> resultBoards = new List<BoardInfo>();
                        // The list is fetched again here so an empty or null result can be told
                        // apart from a list of found notices.
                        LayerManager.GetInstance().IArib.GetBoardList(out resultBoards);
                        if (resultBoards == null || resultBoards.Count == 0)
                        {
                            AppTrace.Debug("掲示板情報なし", CATEGORY);
                            m_boardStatus = BoardState.NotFound;
                        }
                        else
                        {
                            AppTrace.Debug("掲示板情報あり", CATEGORY);
                            m_boardStatus = BoardState.NoProblem;
                        }
                        // The scan is finished at this point, so it is closed before viewing is
                        // resumed. StartPreview does nothing unless StopPreview had set the retry
                        // flag.
                        LayerManager.GetInstance().IArib.CloseBoardScan();

                        // 視聴リトライ
                        StartPreview();

                        // Both notifications follow the status change so the view reads the list
                        // and the status together.
                        OnPropertyChanged("BoardInfoList");
                        OnPropertyChanged("BoardStatus");
                    }
                    break;
                // tunerless
                case AppEvent.TunerDetached:
                    // After unsubscribing, no further events reach this instance until
                    // ActiveWorkspace subscribes again. The status is not changed here.
                    LayerManager.GetInstance().NotifyAppEvent -= BoardPreferViewModel_NotifyAppEvent;
                    // 視聴リトライ
                    StartPreview();
                    break;
                    // デバイス使用状態変更。デバイスの使用状態を再度確認する。掲示板収集中だったら中断する。
                case AppEvent.PrepareReservation:
                    {
                        // When a reservation is being prepared, the device check is run again.
                        // Only 0 or 48 let the scan continue. Any other value, for example 43 when
                        // recording devices do not outnumber reservations, aborts the scan.
                        int deviceState = GetDeviceState();
                        switch (deviceState)
                        {
                            case 0: // Idle
                            case 48: // PreviewRecord(Previewing)
                                AppTrace.Debug("掲示板収集継続", CATEGORY);
                                break;

                            default:
                                AppTrace.Debug("掲示板収集中断", CATEGORY);
                                // The scan is aborted here but not closed, and viewing is not
                                // resumed on this path.
                                LayerManager.GetInstance().IArib.AbortBoardScan();
                                m_boardStatus = BoardState.Reserving;

                                OnPropertyChanged("BoardInfoList");
                                OnPropertyChanged("BoardStatus");
                                break;
                        }
                    }
                    break;
                // チューナレスモード中
                case AppEvent.DeviceRemoved:
                    // Only the status changes here. The scan is neither aborted nor closed.
                    m_boardStatus = BoardState.InTunerless;
                    OnPropertyChanged("BoardStatus");
                    break;
            }
        }
        #endregion

        #region 処理
        /// <summary>
        /// 画面を開いたときの処理
        /// </summary>
        public override void ActiveWorkspace(PreferWorkspaceViewModel oldSubWorkspace)
        {
            AppTrace.Debug("掲示板アクティブ処理開始", CATEGORY);

            // 親クラスのアクティブ処理を実行する。
            base.ActiveWorkspace(oldSubWorkspace);

            // Notifyイベントの登録
            LayerManager.GetInstance().NotifyAppEvent += BoardPreferViewModel_NotifyAppEvent;

            // 有効なデバイスを持っているか（どのモードなら掲示板を実行できるかをチェックする)
            // まず、視聴中かどうかをチェック
            int deviceState = GetDeviceState();
            // 放送波収集からのみ掲示板を実行する
            // 33 : BroadScan
            if (deviceState == 33)
            {
                // A channel scan is stopped without asking the user, and the state is treated as
                // idle so that a board scan is started below. StopPreview also sets the retry
                // flag, so viewing is resumed later.
                StopPreview();
                deviceState = 0;    // Idle
            }
            // TL開放エラーの対応(メッセージ表示が必要)
            // 48 : PreviewRecord(Previewing)
            if (deviceState == 48)
            {
                // The default button is No. If the user answers No, deviceState stays 48 and the
                // Previewing case below is taken, so no scan is started.
                if (MessageBox.Show(_msg13_11, "", MessageBoxButton.YesNo, MessageBoxImage.None, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    // 視聴停止
                    StopPreview();
                    // Stop処理した後はIdleになっている。
                    deviceState = 0;    // Idle
                }
            }

            switch (deviceState)
            {
                case 0: // Idle
                    AppTrace.Debug("掲示板収集開始", CATEGORY);
                    // A successful start only means the scan is running; the notices themselves
                    // arrive later through the BoardScanComplete event.
                    int retStartBoardScan = LayerManager.GetInstance().IArib.StartBoardScan();
                    if (PixResult.IsSuccess(retStartBoardScan))
                    {
                        AppTrace.Debug("掲示板収集開始成功", CATEGORY);
                        m_boardStatus = BoardState.Scanning;
                    }
                    else if (retStartBoardScan == 33)
                    {
                        // A return of 33 still sets Scanning, but the scan is closed and viewing
                        // is resumed at once, so no BoardScanComplete is waited for.
                        AppTrace.Debug("掲示板収集中", CATEGORY);
                        m_boardStatus = BoardState.Scanning;
                        // 一度掲示板収集は終了させて、視聴リトライ
                        LayerManager.GetInstance().IArib.CloseBoardScan();

                        // 視聴リトライ
                        StartPreview();
                    }
                    else if (retStartBoardScan == 81)
                    {
                        // The code logs a return of 81 as tunerless mode.
                        AppTrace.Debug("チューナレスモード中", CATEGORY);
                        m_boardStatus = BoardState.InTunerless;
                        // 一度掲示板収集は終了させて、視聴リトライ
                        LayerManager.GetInstance().IArib.CloseBoardScan();

                        // 視聴リトライ
                        StartPreview();
                    }
                    else
                    {
                        // Every other failure code leaves the status at NotFound.
                        AppTrace.Error("掲示板収集開始失敗(" + retStartBoardScan.ToString() + ")", CATEGORY);
                        m_boardStatus = BoardState.NotFound;
                        // 一度掲示板収集は終了させて、視聴リトライ
                        LayerManager.GetInstance().IArib.CloseBoardScan();

                        // 視聴リトライ
                        StartPreview();
                    }
                    break;

                // 空きデバイスなし（他1チャンネル放送波収集中 or 予約録画）
                case 32:
                    // GetDeviceState returns 32 when none of the modes it checks is in use.
                    // Nothing is stopped in that case.
                    AppTrace.Debug("空きデバイスなし（要因未確認）", CATEGORY);
                    // 予想では簡易ライブ中というケースが多いが、tunerlessの可能性もあるので、停止処理はしないことにした
                    m_boardStatus = BoardState.DeviceBusy;
                    // 掲示板視聴リトライ
                    LayerManager.GetInstance().IArib.CloseBoardScan();
                    // StartPreview acts here only if an earlier StopPreview left the retry flag
                    // set.
                    StartPreview();
                    break;

                // 空きデバイスなし（録画/プレビュー中）
                case 48:
                    AppTrace.Debug("空きデバイスなし（視聴中）", CATEGORY);
                    // This case is reached only when the user declined to stop viewing in the
                    // dialog above.
                    m_boardStatus = BoardState.Previewing;
                    // 掲示板視聴リトライ
                    LayerManager.GetInstance().IArib.CloseBoardScan();
                    StartPreview();
                    break;

                // 空きデバイスなし（録画/プレビュー中）
                case 7:
                    AppTrace.Debug("空きデバイスなし（録画中/予約準備中）", CATEGORY);
                    // This is the PreviewRecord case from GetDeviceState where no tab is in a
                    // preview state.
                    m_boardStatus = BoardState.Recording;
                    // 掲示板視聴リトライ
                    LayerManager.GetInstance().IArib.CloseBoardScan();
                    StartPreview();
                    break;

                // 空きデバイスなし（録画/録画予約中）
                case 43:
                    AppTrace.Debug("空きデバイスなし（近接予約中）", CATEGORY);
                    // GetDeviceState returns 43 when recording devices do not outnumber
                    // reservations, or when previewing tabs are fewer than reservations.
                    m_boardStatus = BoardState.Reserving;
                    // 掲示板視聴リトライ
                    LayerManager.GetInstance().IArib.CloseBoardScan();
                    StartPreview();
                    break;

                // その他のパターンは来ないと思います。。
                default:
                    // This branch leaves m_boardStatus unchanged from its previous value.
                    AppTrace.Debug("その他", CATEGORY);
                    // 掲示板視聴リトライ
                    LayerManager.GetInstance().IArib.CloseBoardScan();
                    StartPreview();
                    break;
            }

            // These notifications run after every branch, including when a scan has just started
            // with status Scanning.
            OnPropertyChanged("BoardInfoList");
            OnPropertyChanged("BoardStatus");

            AppTrace.Debug("掲示板アクティブ処理完了", CATEGORY);
        }

        /// <summary>
        /// 非表示にするときの処理
        /// </summary>
        public override void InactiveWorkspace(PreferWorkspaceViewModel newSubWorkspace)
        {
            AppTrace.Debug("掲示板非アクティブ処理開始", CATEGORY);

            // 掲示板収集を停止する
            AppTrace.Debug("掲示板収集中断", CATEGORY);
            // The abort is requested whether or not a scan is running. The return code only
            // decides whether CloseBoardScan is also called.
            int retAbort = LayerManager.GetInstance().IArib.AbortBoardScan();
            switch (retAbort)
            {
                // 成功
                case 0:
                    AppTrace.Debug("掲示板収集中断成功", CATEGORY);
                    break;

                // 掲示板収集をしていないという事象は発生しないと見込まれる
                case 35:
                    // Code 35 is only logged, and CloseBoardScan is not called.
                    AppTrace.Error("掲示板収集していない", CATEGORY);
                    break;

                // 失敗
                default:
                    // For any other failure code the scan is closed as a fallback.
                    AppTrace.Error("掲示板収集中断失敗", CATEGORY);
                    // 本来は終了させるべきではないと想定するが、念のため
                    LayerManager.GetInstance().IArib.CloseBoardScan();
                    break;
            }
            // Notifyイベントを解除する
            LayerManager.GetInstance().NotifyAppEvent -= BoardPreferViewModel_NotifyAppEvent;

            // The status is reset before base.InactiveWorkspace runs. The retry flag is left
            // unchanged and viewing is not resumed here.
            m_boardStatus = BoardState.NotFound;
            OnPropertyChanged("BoardStatus");

            // 親クラスの非表示にするときの処理を実行する
            base.InactiveWorkspace(newSubWorkspace);

            AppTrace.Debug("掲示板非アクティブ処理完了", CATEGORY);
        }

        #region 状態取得
        /// <summary>
        /// デバイスの使用状態を取得する。掲示板取得はNotUseかBroadUseの場合のみ実施する。TranscodeUseは予約/録画/編集かどうかわかりづらのでNG。
        /// </summary>
        /// <returns>=0: NotUse =33: BroadUse =32: TranscodeUse =48: PreviewUse, =43: ReserveUse, =7: RecordUse</returns>
        private int GetDeviceState()
        {
            // Checks the device modes in priority order: Record or BackgroundRecord first, then
            // PreviewRecord, then ChannelScan, and otherwise returns 32. A null channel asks
            // GetDetailDeviceState for the BS/CS devices.
            int retDeviceState;
            int deviceStateUseCount = 0;
            int reserveCount = 0;
            int previewCount = 0;
            int recordCount = 0;
            int useCount = 0;
            Dictionary<uint, DeviceMode> deviceStateUseMode = new Dictionary<uint, DeviceMode>();
            Dictionary<uint, TabViewModel.State> deviceStateUseState = new Dictionary<uint, TabViewModel.State>();

            // 機能が動いているかどうか(指定なしで呼ぶと、BS_CS用が返る)
            MainWindowViewModel.GetDetailDeviceState(null, out deviceStateUseCount, out deviceStateUseMode, out deviceStateUseState, out reserveCount);
            // The starting value 1 is overwritten by every branch below, so it is never returned.
            retDeviceState = 1;

            // ↓掲示板収集中か録画予約中か
            if (deviceStateUseMode.ContainsValue(DeviceMode.Record) ||
               deviceStateUseMode.ContainsValue(DeviceMode.BackgroundRecord))
            {
                // Counts the recording devices and compares them with reservations. One recording
                // device with reserveCount 1 gives 1 <= 1, so 43. Two recording devices with one
                // reservation give 2 > 1, so 0, and scanning is allowed.
                useCount = 0;
                foreach (var mode in deviceStateUseMode.Values)
                {
                    if (mode == DeviceMode.Record ||
                       mode == DeviceMode.BackgroundRecord)
                    {
                        useCount++;
                    }
                }
                if (useCount <= reserveCount)
                {
                    // 掲示板開始引数の3番目(0x2B)そのままだと、43が戻ってくるのでややこしくなる
                    retDeviceState = 43;
                }
                else
                {
                    retDeviceState = 0;
                }
                AppTrace.Debug(string.Format("GetDeviceState({0}) : Idle", retDeviceState), "[VM:Settings]");
                AppTrace.Debug(string.Format("GetDEviceState : idle={0}, reserve={1}", useCount, reserveCount), "[VM:Settings]");
            }
            // ↓視聴中か録画中か
            else if (deviceStateUseMode.ContainsValue(DeviceMode.PreviewRecord))
            {
                // Counts the tab states. Only previewCount affects the result; recordCount is only
                // written to the trace.
                foreach (var states in deviceStateUseState)
                {
                    if ((states.Value == TabViewModel.State.PreviewState)
                        || (states.Value == TabViewModel.State.PreviewStopState))
                    {
                        previewCount++;
                    }
                    else if ((states.Value == TabViewModel.State.LiveRecordState)
                        || (states.Value == TabViewModel.State.LiveReserveRecordState)
                        || (states.Value == TabViewModel.State.BackgroundRecordState)
                        || (states.Value == TabViewModel.State.PrepareBackgroundReserveRecordState)
                        || (states.Value == TabViewModel.State.PrepareLiveReserveRecordState))
                    {
                        recordCount++;
                    }
                }
                // Example: previewCount 1 with reserveCount 0 gives 48, and previewCount 1 with
                // reserveCount 2 gives 43. With no previewing tab the result is 7.
                if (previewCount > 0)
                {
                    // 掲示板開始引数の3番目(0x2B)そのままだと、43もしくは48が戻ってくるのでややこしくなる
                    if (previewCount >= reserveCount)
                    {
                        retDeviceState = 48;
                    }
                    else
                    {
                        retDeviceState = 43;
                    }
                }
                else
                {
                    retDeviceState = 7;
                }

                AppTrace.Debug(string.Format("GetDeviceState({0}) : PreviewRecord", retDeviceState), "[VM:Settings]");
                AppTrace.Debug(string.Format("GetDeviceState : preview={0}, record={1}, reserve={2}", previewCount, recordCount, reserveCount), "[VM:Settings]");
            }
            else if (deviceStateUseMode.ContainsValue(DeviceMode.ChannelScan))
            {
                // 33 is returned only when no recording mode and no PreviewRecord mode is present.
                retDeviceState = 33;
                AppTrace.Debug("GetDeviceState(SCANNING) : BroadScan", "[VM:Settings]");
            }
            else
            {
                // 32の返り値がどういう状況なのかわかっていない・・・
                retDeviceState = 32;
                // This branch is also reached when the mode dictionary holds none of the checked
                // modes, including when it is empty.
                AppTrace.Debug("GetDeviceState(BUSY) : others", "[VM:Settings]");
            }
            return retDeviceState;
        }
        #endregion

        /// <summary>
        /// 視聴を再開する
        /// </summary>
        public int StartPreview()
        {
            // 視聴中ではなかった場合は視聴再開する必要はない
            if (m_isRetryPreview == false)
            {
                // The flag is set only by StopPreview, so without an earlier stop this returns 0
                // and changes nothing.
                AppTrace.Debug("直前に視聴していなかった", CATEGORY);
                return 0;
            }

            AppTrace.Debug("直前に見ていたチャンネルを視聴再開", CATEGORY);
            IAppSetting iAppSetting = LayerManager.GetInstance().IAppSetting;

            // チャンネル再生
            var broadcastType = iAppSetting.LastBroadcastType;
            ChannelInfo lastChannel = null;

            // The channel is chosen by the last broadcast type. An unknown type returns 1 and
            // leaves the flag set, so a later call will try again.
            switch (broadcastType)
            {
                case BroadcastTypes.TR:
                    lastChannel = iAppSetting.LastTRChannel;
                    break;
                case BroadcastTypes.BS:
                    lastChannel = iAppSetting.LastBSChannel;
                    break;
                case BroadcastTypes.CS:
                    lastChannel = iAppSetting.LastCSChannel;
                    break;
                case BroadcastTypes.ADTV:
                    lastChannel = iAppSetting.LastADTVChannel;
                    break;
                default:
                    AppTrace.Error("invalid BroadcastTypes", CATEGORY);
                    return 1;
            }

            // チャンネルリストにサービスが存在しない場合（ありえないが念のため）
            if (lastChannel == null)
            {
                // Clearing the flag here stops any later retry, because there is no channel to
                // resume.
                AppTrace.Error("チャンネルリスト無し", CATEGORY);
                m_isRetryPreview = false;
                return 15;
            }

            // NotSkipChannel is passed so the last channel is requested as it is.
            var ret = MainWindowViewModel.StartPreview(lastChannel.ChannelServiceId, HowToSkipChannelAtServiceSuspend.NotSkipChannel);
            if (ret != 0)
            {
                // The flag stays set on failure, so the next StartPreview call, for example on
                // BoardScanComplete, tries to resume again.
                AppTrace.Error("視聴再開失敗", CATEGORY);
                return ret;
            }

            // The flag is cleared only after a successful resume, so each stop leads to at most
            // one successful resume.
            m_isRetryPreview = false;   // フラグを0クリア

            return 0;
        }

        /// <summary>
        /// 視聴を停止する
        /// </summary>
        public int StopPreview()
        {
            // The flag is set even when FinishPreviewRecord fails, so StartPreview will still try
            // to resume the last channel.
            int ret = MainWindowViewModel.TabViewModel.FinishPreviewRecord();
            m_isRetryPreview = true;    // フラグを1にして視聴再開処理を判定させる
            if (ret != 0)
            {
                AppTrace.Error("視聴停止失敗", CATEGORY);
                return ret;
            }

            return 0;
        }

        #endregion
    }
}
