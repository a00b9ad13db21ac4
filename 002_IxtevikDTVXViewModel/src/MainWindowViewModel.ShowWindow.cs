/*
 * Provides the part of the main window view model that handles start-up and screen changes. It
 * stores and reads view settings through DBManager, subscribes handlers to the SDK's
 * EventDispatcher events and, in the main application mode, starts the WebSocket server and
 * installs the DTV control wrapper. A set of ShowWindow* methods turns a start request into either
 * a ShowWindowChangedEventArgs raised through OnShowWindowChanged or a ShowWindow call on
 * DTVAccess.DtvControl.IWindowControl. Each returns a ModelError/PixResult integer code instead of
 * throwing. Last-channel lookups take the shared s_syncModel lock. When no last-viewed channel is
 * registered, they fall back to the channel-scan dialog.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Controls;

using Ixtevik.Tracer;
using Ixtevik.Common;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.DB;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Ixtevik.DTV_X.Collaboration;
using Ixtevik.WebSocket;
using Ixtevik.WebSocket.Data;
using LanguageTag = Ixtevik.DigitalTV.Type.LanguageTag;
using WindowType = Ixtevik.WebSocket.Data.WindowType;


namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// Main WindowのViewModel
    /// </summary>
    public partial class MainWindowViewModel : WorkspaceViewModel
    {
        /// <summary>
        /// 書き出し完了表示継続有無をDBにセットする
        /// </summary>
        /// <param name="remainDisplayWritingComplete">書き出し完了表示継続有無</param>
        public int SetRemainWritingComplete(bool remainDisplayWritingComplete)
        {
            // The DB setter takes its values as an object array, so the flag is wrapped as a
            // single element and written to record index 0 of the view-model settings. The DB
            // result code is returned unchanged, and success or failure is only traced, so the
            // caller must check the code itself.
            object[] param = new object[] { remainDisplayWritingComplete };
            AppTrace.Debug("書き出し完了表示継続有無をDBにセット: displayWritingComplete = " + remainDisplayWritingComplete.ToString(), CATEGORY);
            int result = DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0, Record.RemainWritingComplete, param);
            if (PixResult.IsSuccess(result))
            {
                AppTrace.Debug("書き出し完了表示継続有無をDBにセット成功", CATEGORY);
            }
            else
            {
                AppTrace.Debug("書き出し完了表示継続有無をDBにセット失敗", CATEGORY);
            }
            return result;
        }

        /// <summary>
        /// Creates a new BackupTool on every call and passes its verdict straight back; this method
        /// keeps no state of its own.
        /// </summary>
        public bool VerifyDBBackupTime()
        {
            AppTrace.Debug("Enter VerifyDBBackupTime.", CATEGORY);
            bool verified;
            BackupTool backupTool = new BackupTool();
            verified = backupTool.VerifyDBBackupTime();
            AppTrace.Debug("Leave VerifyDBBackupTime, result = " + verified.ToString(), CATEGORY);
            return verified;
        }
        /// <summary>
        /// Public entry point that lets outside code raise a change notification. It goes through
        /// the overridden OnPropertyChanged, so the IconViewState handling below also runs for
        /// names raised from outside.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// The base notification is raised first, and only then are the dependent values
        /// recomputed, so listeners see the original property change before any derived change.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            switch (propertyName)
            {
                // When the icon view state changes, the reason that blocks closing the application
                // is recalculated. CanFinishApplication fills messageId through its out parameter.
                // If closing is allowed, that message is replaced by MessageID.NONE, so
                // BlockReasonMessageID holds a real message only while something blocks the exit.
                case "IconViewState":
                    {
                        MessageID messageId;
                        bool canFinishApplication = CanFinishApplication(out messageId);
                        if (canFinishApplication == true)
                        {
                            messageId = MessageID.NONE;
                        }
                        this.BlockReasonMessageID = messageId;
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// リモートスクリーンアプリケーションが起動しているか判定する。
        /// </summary>
        /// <returns>(true:起動している/false:起動していない)</returns>
        internal bool IsRunningRemoteScreenApp()
        {
            // Checks by process name only; the name string is passed to ProcessUtility as it
            // stands.
            return ProcessUtility.IsRunning("FLRDServerOp");
        }
        /// <summary>
        /// 指定したダイアログが生成されていたら削除する。
        /// </summary>
        /// <param name="messageId"></param>
        private void CloseDialogIfCreated(MessageID messageId)
        {
            //終了出来ないので消す
            if (CheckSameDialogCreated(messageId))
            {
                // The dialog instance is looked up only after CheckSameDialogCreated has confirmed
                // it exists, so a message ID with no open dialog is a no-op instead of a lookup
                // for a missing dialog.
                DialogViewModel dialogViewModel = GetDialogViewModelInstance(messageId);
                dialogViewModel.CloseDialog();
            }
        }
        /// <summary>
        /// WebSocketServerの初期化
        /// </summary>
        private void InitializeWebSocketServer()
        {
            // Nothing happens outside the main application mode. In that case m_server and
            // m_dtvControlWrapper stay unset and DTVAccess.DtvControl is not replaced by this
            // method.
            if (m_applicationMode == ApplicationMode.MainApplicationMode)
            {
                // WebSocketサーバーの立ち上げ

                AppTrace.Debug("Enter InitializeWebSocketServer", CATEGORY);
                // The server is created with the shared trace wrapper and the value 51000, and it
                // is started before the control wrapper is published.
                m_server = new WebSocketServer(AppTraceWrapper.Instance, 51000);
                m_server.Start();

                // The wrapper is assigned to the static DTVAccess.DtvControl before the event
                // subscriptions below. Both subscriptions go through that static, so reversing the
                // order would attach the handlers to whatever object was there before.
                m_dtvControlWrapper = new DtvControlWrapper(this);
                DTVAccess.DtvControl = m_dtvControlWrapper;

                // Visibility changes of the window control and program standby are the two
                // notifications this view model receives back through the wrapper it just
                // installed.
                DTVAccess.DtvControl.IWindowControl.IsVisibleChanged += new DtvEventHandler(WindowControl_IsVisibleChanged);
                DTVAccess.DtvControl.ProgramStandby += new DtvEventHandler(DtvControl_ProgramStandby);
                AppTrace.Debug("Leave InitializeWebSocketServer", CATEGORY);
            }
        }

        /// <summary>
        /// アプリケーション動作中に受ける、SDKからのイベントの登録
        /// </summary>
        private void RegistAppEvent()
        {
            // 初期化関連
            EventDispatcher.InitializeError += EventDispatcher_InitializeError;
            // Every += adds a further subscription, so calling this method twice would make each
            // handler run twice per event. It is meant to run once per application lifetime.
            // Several events are deliberately subscribed more than once below: each download, EMM
            // and program-scan end event also goes to EventDispatcher_SDKTaskFinish, and
            // StopRecord gets three handlers.
            EventDispatcher.InitializeComplete += EventDispatcher_InitializeComplete;
            // 基板ロストを割り込みで受け取る
            EventDispatcher.BoardLostError += EventDispatcher_BoardLostError;
            // CAS契約未確認を割り込みで受ける
            EventDispatcher.CasContractUnknown += EventDispatcher_CasContractUnknown;
            // グループ番号間違いを割り込みで受け取る。
            EventDispatcher.BadGroupTableNumberError += EventDispatcher_BadGroupTableNumberError;
            // 残り録画可能時間が0以下を割り込みで受け取る
            EventDispatcher.RemainRecordableCountZero += EventDispatcher_RemainRecordableCountZero;
            //SDK終了通知割り込み処理
            EventDispatcher.SdkDisposed += EventDispatcher_SdkDisposed;

            //ダウンロード
            EventDispatcher.DownloadNotification += EventDispatcher_DownloadNotification;
            // Download start, completion and abort have their own handlers here. Completion and
            // abort are also routed to the common task-finish handler further down.
            EventDispatcher.DownloadStart += EventDispatcher_DownloadStart;
            EventDispatcher.DownloadComplete += EventDispatcher_DownloadComplete;
            EventDispatcher.DownloadAbort += EventDispatcher_DownloadAbort;

            //EMM、番組情報取得関連ここから
            //EMM受信開始割り込み処理
            EventDispatcher.EmmCollectionStart += EventDispatcher_EmmCollectionStart;
            // EMM収集終了
            EventDispatcher.EmmCollectionComplete += EventDispatcher_EmmCollectionComplete;
            // EMM収集中断
            EventDispatcher.EmmCollectionAbort += EventDispatcher_EmmCollectionAbort;
            // 番組情報取得開始
            EventDispatcher.ProgramScanStart += EventDispatcher_ProgramScanStart;
            // 番組情報取得終了
            EventDispatcher.ProgramScanComplete += EventDispatcher_ProgramScanComplete;
            // 番組情報取得中断
            EventDispatcher.ProgramScanAborted += EventDispatcher_ProgramScanAborted;
            // mail受信
            EventDispatcher.NewMail += EventDispatcher_NewMail;
            EventDispatcher.ServiceUpdate += EventDispatcher_ServiceUpdate;
            EventDispatcher.ServiceAppeared += EventDispatcher_ServiceAppeared;
            EventDispatcher.ServiceDisappeared += EventDispatcher_ServiceDisappeared;
            // 利用者への通知が必要なチャンネル再探索
            EventDispatcher.RequireChannelScan += EventDispatcher_RequireChannelScan;
            // Reservation preparation and editor DB updates are handled only by the instance
            // running in the main application mode; other modes never subscribe to them.
            if (m_applicationMode == ApplicationMode.MainApplicationMode)
            {
                EventDispatcher.PrepareReservation += EventDispatcher_PrepareReservation;

                EventDispatcher.EditorUpdatedDB += EventDispatcher_EditorUpdatedDB;
            }
            //DMS_EXEからの通知　リモートスクリーンのview終了
            EventDispatcher.StopRecord += EventDispatcher_SDKTaskFinish;
            // ダウンロード 終了
            EventDispatcher.DownloadComplete += EventDispatcher_SDKTaskFinish;
            // ダウンロード中断
            EventDispatcher.DownloadAbort += EventDispatcher_SDKTaskFinish;

            // EMM受信終了
            EventDispatcher.EmmCollectionComplete += EventDispatcher_SDKTaskFinish;
            // EMM受信中断
            EventDispatcher.EmmCollectionAbort += EventDispatcher_SDKTaskFinish;
            // 番組情報取得中断
            EventDispatcher.ProgramScanAborted += EventDispatcher_SDKTaskFinish;
            // 番組情報取得終了
            EventDispatcher.ProgramScanComplete += EventDispatcher_SDKTaskFinish;

            // FN自動探索中断
            EventDispatcher.FrequencyAutoTuningAbort += EventDispatcher_SDKTaskFinish;
            // FN自動探索終了
            EventDispatcher.FrequencyAutoTuningComplete += EventDispatcher_SDKTaskFinish;

            // 番組予約同期動作終了割り込み
            EventDispatcher.ExtractComplete += EventDispatcher_SDKTaskFinish;

            // 番組予約同期タスクエラー
            EventDispatcher.ReservationSyncError += EventDispatcher_SDKTaskFinish;
            // 番組予約同期タスク完了
            EventDispatcher.ReservationSyncComplete += EventDispatcher_SDKTaskFinish;

            //AP初期化割り込み処理<event name="RequestFinishSDK" param="1" />
            EventDispatcher.RequestFinishSDK += EventDispatcher_RequestFinishSDK;

            // 予約制御用動作
            EventDispatcher.StartUpForReservation += EventDispatcher_StartUpForReservation;
            //アプリへのリモート不在状態設定要求処理
            EventDispatcher.RequestSetAwayMode += EventDispatcher_RequestSetAwayMode;
            //アプリへのリモート不在状態設定解除要求処理
            EventDispatcher.RequestCancelAwayMode += EventDispatcher_RequestCancelAwayMode;

            //DMS_EXEからの通知　再スキャン
            EventDispatcher.StopRecord += EventDispatcher_SDKTaskFinishForRescan;
            // 再スキャンのためのパーティション割り込み
            EventDispatcher.PartitionListUpdate += EventDispatcher_PartitionListUpdate;
            //ライブ視聴常駐APから受取るEMM収集中断と強制画面表示切替。
            EventDispatcher.FatalError += EventDispatcher_FatalError;
            // These subscriptions have no mode check, so every application mode reacts to device
            // removal, recording stop, CAS state changes, tuner detachment, LNA state changes and
            // low-memory shutdown requests.
            EventDispatcher.DeviceRemoved += EventDispatcher_DeviceRemoved;
            EventDispatcher.StopRecord += EventDispatcher_StopRecord;
            EventDispatcher.CasStateChanged += EventDispatcher_CasStateChanged;
            EventDispatcher.TunerDetached += EventDispatcher_TunerDetached;
            EventDispatcher.ChangeExternalLNAState += EventDispatcher_ChangeExternalLNAState;
            EventDispatcher.RequestAppShutdownforLowMemory += EventDispatcher_RequestAppShutdownforLowMemory;

            // Writer and editor post-processing each use one handler for both the start and the
            // end event, so that handler serves both transitions.
            EventDispatcher.DetectRemoteScreenApp += EventDispatcher_DetectRemoteScreenApp;

            // 録画後処理(ライター)開始割り込み
            EventDispatcher.WriterProcessStarted += EventDispatcher_WriterProcessStateChanged;
            // 録画後処理(ライター)終了割り込み
            EventDispatcher.WriterProcessTerminated += EventDispatcher_WriterProcessStateChanged;

            // 録画後処理(編集)開始割り込み
            EventDispatcher.EditorProcessStarted += EventDispatcher_EditorProcessStateChanged;
            // 録画後処理(編集)終了割り込み
            EventDispatcher.EditorProcessTerminated += EventDispatcher_EditorProcessStateChanged;

        }

        /// <summary>
        /// 最終視聴物理チャンネルに対応するサービスIDを取得する
        /// </summary>
        /// <param name="channelServiceId">サービスID</param>
        /// <returns>処理結果</returns>
        private int GetLastChannelServiceId(out uint channelServiceId)
        {
            lock (s_syncModel)
            {
                // The out value is set to UInt32.MaxValue before any early return. Every failure
                // path therefore hands callers that sentinel, and ShowWindowPreviewMode depends on
                // this when it continues after an error.
                channelServiceId = UInt32.MaxValue;
                // Fails with SLC_SDK_INIT_NG while the SDK is not initialized, because the app
                // settings read below come from the SDK layer.
                if (LayerManager.GetInstance().IsSdkInitialized == false)
                {
                    return (int)ModelError.SLC_SDK_INIT_NG;
                }

                // A missing IAppSetting is reported as an invalid last-viewed channel, the same
                // code as when no channel is stored, so callers show the channel-scan dialog in
                // both cases.
                LayerManager lm = LayerManager.GetInstance();
                if (null == lm.IAppSetting)
                {
                    return (int)ModelError.SLC_LASTVIEW_CH_INVALID;
                }

                ChannelInfo channel = null;

                // Candidate broadcast types in fallback order. Only these four types can supply a
                // last channel.
                List<BroadcastTypes> targetTypeList = new List<Ixtevik.DigitalTV.Type.BroadcastTypes>()
                {
                    Ixtevik.DigitalTV.Type.BroadcastTypes.TR,
                    Ixtevik.DigitalTV.Type.BroadcastTypes.BS,
                    Ixtevik.DigitalTV.Type.BroadcastTypes.CS,
                    Ixtevik.DigitalTV.Type.BroadcastTypes.ADTV
                };

                BroadcastTypes lastBroadcastType = lm.IAppSetting.LastBroadcastType;

                // The last-used type is moved to the front and the others keep their relative
                // order. For example, a last type of CS gives the search order CS, TR, BS, ADTV.
                // If the stored type is not one of the four, for example OneSegment, no channel is
                // examined and the method reports SLC_LASTVIEW_CH_INVALID.
                if (targetTypeList.Contains(lastBroadcastType))
                {
                    targetTypeList.Remove(lastBroadcastType);
                    targetTypeList.Insert(0, lastBroadcastType);

                    // The first broadcast type with a stored channel wins. A viewer whose last BS
                    // channel is empty therefore falls back to the first non-empty channel among
                    // the others, in the order above.
                    foreach (BroadcastTypes item in targetTypeList)
                    {
                        switch (item)
                        {
                            case BroadcastTypes.TR:
                                channel = lm.IAppSetting.LastTRChannel;
                                break;
                            case BroadcastTypes.BS:
                                channel = lm.IAppSetting.LastBSChannel;
                                break;
                            case BroadcastTypes.CS:
                                channel = lm.IAppSetting.LastCSChannel;
                                break;
                            case BroadcastTypes.ADTV:
                                channel = lm.IAppSetting.LastADTVChannel;
                                break;
                            default:
                                break;
                        }
                        if (null != channel)
                        {
                            break;
                        }
                    }
                }
                // Reached when no candidate type has a stored channel.
                if (null == channel)
                {
                    return (int)ModelError.SLC_LASTVIEW_CH_INVALID;
                }
                // Success returns the service ID of the channel found first in the order above.
                channelServiceId = channel.ChannelServiceId;
                return (int)ModelError.ALL_SUCCEEDED;
            }
        }

        /// <summary>
        /// 最終視聴物理チャンネルが登録されていない場合のダイアログを表示する
        /// </summary>
        public void ShowNeedChannelScanDialog()
        {
            // 「チャンネルスキャンを開始してください」を表示 ⇒ 「はい」ボタンでチャンネルスキャンの開始
            DialogViewModel dialog = CreateDialog(MessageID.MSG01_10, DialogType.Yes_Modal);
            // CreateDialog may return null, for example when the dialog cannot be created. In that
            // case nothing is shown and the Yes handler below is never attached.
            if (null != dialog)
            {
                dialog.SetDefaultButton(DefaultButton.Yes);
                dialog.ShowMessageAsync(NeedChannelScanConfirmation);
            }
        }

        /// <summary>
        /// 最終視聴物理チャンネルが登録されていない場合のダイアログの「はい」ボタン押下時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NeedChannelScanConfirmation(object sender, EventArgs e)
        {
            // 「はい」押下時、完了ポップアップ表示中かつ起動処理中なので、スキャン画面を開始して、プレビュー開始はスキップ
            StartApplicationPreferMode(false, false, PreferWorkspace.Scan);
        }

        /// <summary>
        /// Restores the caption and superimposed-text display state from the DB and applies it to
        /// every tab. The three records are read in order: caption mode, then caption language,
        /// then text super. The first read that fails ends the method without changing any tab.
        /// </summary>
        private void SetTextSuper()
        {
            // DBから字幕状態を取得
            object[] getValue = new object[] { null };
            object[] getLanguageValue = new object[] { null };
            object[] getSuperValue = new object[] { null };
            CaptionMode captionMode = CaptionMode.Enable;
            LanguageTag languageTag = LanguageTag.First;
            TextSuperType textSuperType = TextSuperType.Unknown;
            // The value array is filled by reference. Element 0 is then cast directly to the
            // expected enum type.
            int getErr = DBManager.GetInstance().GetValue(DBInfo.ModelSettingInfo, 0, Record.Subtitle, ref getValue);
            if (getErr != (int)ModelError.ALL_SUCCEEDED)
            {
                return;
            }
            // CaptionMode.ForcedOn is not restored as-is. Startup always begins in Caption, so a
            // mode switch starts from the ON state.
            captionMode = (CaptionMode)getValue[0];
            // ラストで表示モードを保存し、モードを変える時はONから始める仕様の為
            // 起動時もライブ視聴遷移後もOFFスタートとする
            if (captionMode == CaptionMode.ForcedOn)
            {
                captionMode = CaptionMode.Enable;
            }
            // The language read here is applied only for this session. It is not written back to
            // the DB.
            getErr = DBManager.GetInstance().GetValue(DBInfo.ModelSettingInfo, 0, Record.SubtitleLanguage, ref getLanguageValue);
            if (getErr != (int)ModelError.ALL_SUCCEEDED)
            {
                return;
            }
            languageTag = (LanguageTag)getLanguageValue[0];
            // 次回起動時に言語切替情報を引き継がない
            // DBに書き戻す必要はなし
            getErr = DBManager.GetInstance().GetValue(DBInfo.ModelSettingInfo, 0, Record.TextSuper, ref getSuperValue);
            if (getErr != (int)ModelError.ALL_SUCCEEDED)
            {
                return;
            }
            bool isTextSuperOnAtStart = (CaptionMode)getSuperValue[0] != CaptionMode.Disable;

            // 取得したDB値に合わせて、
            // 文字スーパー、字幕の表示切替状態を起動時の表示モードに戻す
            // サブウィンドウ側の字幕、文字スーパーの表示状態も同期する
            foreach (TabViewModel tabViewModel in TabViewModels)
            {
                // Maps the pair of caption mode and language to one TextSuperType. For example,
                // Enable with Second gives OffSecond, and Disable with First gives OnFirst. Any
                // other mode or language leaves textSuperType unchanged: Unknown on the first tab,
                // or the previous tab's value after that. The same value is computed for every tab
                // because the inputs do not change inside the loop.
                switch (captionMode)
                {
                    case CaptionMode.Enable: // 字幕ON
                        switch (languageTag)
                        {
                            case LanguageTag.First: // 日本語
                                textSuperType = TextSuperType.OffFirst; // 字幕：日本語ON + 文字スーパー非表示
                                break;
                            case LanguageTag.Second: // 他言語
                                textSuperType = TextSuperType.OffSecond; // 字幕：他言語ON + 文字スーパー非表示
                                break;
                            default:
                                break;
                        }
                        break;
                    case CaptionMode.Disable: // 文字スーパーON
                        switch (languageTag)
                        {
                            case LanguageTag.First: // 日本語
                                textSuperType = TextSuperType.OnFirst; // 字幕：OFF + 文字スーパー：日本語ON
                                break;
                            case LanguageTag.Second: // 他言語
                                textSuperType = TextSuperType.OnSecond; // 字幕：OFF + 文字スーパー：他言語ON
                                break;
                            default:
                                break;
                        }
                        break;
                    default:
                        break;
                }

                // 取得したDB値から字幕の状態を切り替える
                int errSetTextSuper = tabViewModel.SetTextSuper(textSuperType);
                // The first tab that rejects the setting stops the loop. Tabs already processed
                // keep the new state, and the remaining tabs are not updated.
                if (errSetTextSuper != (int)ModelError.ALL_SUCCEEDED)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Reads the audio decode mode once and pushes it to every tab. A DB read failure leaves
        /// all tabs unchanged.
        /// </summary>
        private void SetAudioDecodeMode()
        {
            // DBから音声デコードモードを取得
            object[] getValue = new object[] { null };
            AudioDecodeModeType audioDecodeModeType = AudioDecodeModeType.Unknown;
            int errGetValue = DBManager.GetInstance().GetValue(DBInfo.ModelSettingInfo, 0, Record.AudioDecodeMode, ref getValue);
            if (errGetValue != (int)ModelError.ALL_SUCCEEDED)
            {
                return;
            }
            audioDecodeModeType = (AudioDecodeModeType)getValue[0];

            // 取得したDB値に合わせ、音声デコードモードを切り替える
            // サブウィンドウ側の音声デコードモードの表示状態も同期する
            foreach (TabViewModel tabViewModel in TabViewModels)
            {
                // Stops at the first tab that fails. Earlier tabs keep the new mode and later tabs
                // are skipped.
                int errAudioDecodeMode = tabViewModel.SetAudioDecodeMode(audioDecodeModeType);
                if (errAudioDecodeMode != (int)ModelError.ALL_SUCCEEDED)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Reads the down-mix flag once and applies it to every tab that is not idle.
        /// </summary>
        private void SetDownMix()
        {
            // DBからダウンミックスの情報を取得
            object[] getValue = new object[] { null };
            bool isDownMix = false;
            int errGetValue = DBManager.GetInstance().GetValue(DBInfo.ModelSettingInfo, 0, Record.DownMix, ref getValue);
            if (errGetValue != (int)ModelError.ALL_SUCCEEDED)
            {
                return;
            }
            isDownMix = (bool)getValue[0];

            // 取得したDB値に合わせ、ダウンミックスを切り替える
            // サブウィンドウ側の音声モードの表示状態も同期する
            foreach (TabViewModel tabViewModel in TabViewModels)
            {
                AppTrace.Debug("TabId : " + tabViewModel.TabId, CATEGORY);
                AppTrace.Debug("TabViewModelState : " + tabViewModel.TabViewModelState , CATEGORY);
                // Idle tabs are skipped rather than treated as failures, so they never receive
                // this setting from this method.
                if(tabViewModel.TabViewModelState!=TabViewModel.State.IdleState)
                {
                    // A failure on one tab is traced with its TabId and ends the loop, leaving the
                    // remaining tabs untouched.
                    int errDownMix = tabViewModel.SetDownMix(isDownMix);
                    if (errDownMix != (int)ModelError.ALL_SUCCEEDED)
                    {
                        AppTrace.Debug("SetDownMix_Failed_TabId : " + tabViewModel.TabId, CATEGORY);
                        return;
                    }
                }
            }
        }
        
        /// <summary>
        /// プライバシー設定を SDK に通知する
        /// ブラウザとの通信 (XML-RPC、WebSocket、JavaScript I/F) を行うかどうか
        /// </summary>
        private void SetPermitBrowserConnect()
        {
            AppTrace.Debug("Enter SetPermitBrowserConnect", CATEGORY);
            // The default true is never used on its own. Every path reaches the tabs only after
            // the value has been read from the settings.
            bool isPermitBrowserConnect = true;
            // The SDK state and the privacy setting are read under the shared model lock. The tabs
            // are updated after the lock is released, so tab calls do not hold s_syncModel.
            lock (s_syncModel)
            {
                if (LayerManager.GetInstance().IsSdkInitialized == false)
                {
                    AppTrace.Debug("SetPermitBrowserConnect: SDK isn't initialized", CATEGORY);
                    return;
                }

                // SDKに通知する
                isPermitBrowserConnect = LayerManager.GetInstance().IAppSetting.IsPermitBrowserConnect;
                // Only a permitted setting is passed to the tabs. When browser connection is not
                // permitted, the method returns without calling any tab.
                if (isPermitBrowserConnect == false)
                {
                    AppTrace.Debug("SetPermitBrowserConnect: isPermitBrowserConnect == false", CATEGORY);
                    return;
                }
            }

            // Unlike the other per-tab setters here, a failing tab is only traced and the loop
            // goes on to the next tab.
            foreach (TabViewModel tabViewModel in TabViewModels)
            {
                int errSetPermitBrowserConnect = tabViewModel.SetPermitBrowserConnect(isPermitBrowserConnect);
                if (PixResult.IsSuccess(errSetPermitBrowserConnect) == false)
                {
                    AppTrace.Debug("SetPermitBrowserConnect: errSetPermitBrowserConnect=" + errSetPermitBrowserConnect, CATEGORY);
                }
            }
            AppTrace.Debug("Exit SetPermitBrowserConnect", CATEGORY);
        }

        /// <summary>
        /// Builds the viewer start request from three kinds of input. BroadcastingType.Other means
        /// "use the last-viewed channel". Any other type together with serviceId 0xFFFF means "this
        /// broadcast type only". Any other type with a real service ID means "this exact service".
        /// The result code is returned even when the viewer event has already been raised, so a
        /// non-success result does not always mean nothing was shown.
        /// </summary>
        private int ShowWindowPreviewMode(BroadcastingType broadcastingType, ushort serviceId, bool isFullscreen)
        {
            AppTrace.Debug("StartApplicationPreviewMode_Start", "[VM:Boot]");
            int result = (int)ModelError.ALL_SUCCEEDED;

            // These defaults describe a start without a specific service: no channel service ID,
            // nothing assigned and no change of broadcast type. Only the branches below overwrite
            // them.
            uint channelServiceId = UInt32.MaxValue;
            bool isAssignedServiceId = false;
            BroadcastingType changeBroadcastingType = BroadcastingType.Other;

            // Last-channel start, used for plain launches. If the lookup fails with an error other
            // than SLC_LASTVIEW_CH_INVALID, the method continues with channelServiceId at
            // UInt32.MaxValue and returns the error code at the end.
            if (broadcastingType == BroadcastingType.Other)
            {
                //電源onした場合に最終視聴チャンネルにするために必要
                //最終視聴物理チャンネルに対応するサービスIDを取得する（通常起動時, 電池起動時）
                result = GetLastChannelServiceId(out channelServiceId);
                if (result != (int)ModelError.ALL_SUCCEEDED)
                {
                    AppTrace.Debug("StartApplicationPreviewMode_GetLastChannelServiceId_Error = " + result, "[VM:Boot]");
                    //最終視聴物理チャンネルが登録されていない
                    if (result == (int)ModelError.SLC_LASTVIEW_CH_INVALID)
                    {
                        //ダイアログを表示する
                        ShowNeedChannelScanDialog();
                        // With no last channel registered, only the channel-scan dialog is shown,
                        // and no viewer request is raised.
                        return result;
                    }
                    //処理は継続する
                }
            }
            else
            {
                // Broadcast types that map to None or OneSegment cannot start the viewer and are
                // rejected before any event is raised.
                BroadcastTypes bType = TabViewModel.ConvertBroadcastingTypeToBroadcastTypes(broadcastingType);
                if (bType == BroadcastTypes.None || bType == BroadcastTypes.OneSegment)
                {
                    //指定された放送波では起動できない
                    return (int)ModelError.SLC_DTVMODE_CH_INVALID;
                }

                // Example: BS with serviceId 0xFFFF gives ChannelServiceId UInt32.MaxValue,
                // ChangeBroadcastingType BS and IsAssignedServiceId false.
                if (serviceId == UInt16.MaxValue)
                {
                    //サービスIDが0xFFFFの場合、放送波のみ指定で起動
                    changeBroadcastingType = broadcastingType;
                    channelServiceId = UInt32.MaxValue;
                }
                else
                {
                    //サービスIDが0xFFFFの以外の場合、サービスを指定で起動
                    result = GetChannelServiceId(broadcastingType, serviceId, out channelServiceId);
                    // Only a successful lookup marks the service as assigned. On failure
                    // IsAssignedServiceId stays false and ChangeBroadcastingType stays Other, so
                    // the request looks like a start without arguments. The failure code stays in
                    // result and is returned.
                    if (PixResult.IsSuccess(result) == true)
                    {
                        isAssignedServiceId = true;
                    }
                    else {
                        AppTrace.Debug("ShowWindowPreviewMode: errGetChannelServiceId = " + result, "[VM:Boot]");
                        //失敗したら引数なし起動扱いで起動する
                    }
                }
            }

            // プレビュー状態通知イベントの引数を生成する
            ShowWindowChangedEventArgs showWindowChangedEventArgs = new ShowWindowChangedEventArgs();

            // プレビュー
            showWindowChangedEventArgs.WindowMode = ShowWindowChangedEventArgs.ShowWindowMode.Viewer;

            // フル画面
            showWindowChangedEventArgs.IsFullscreen = isFullscreen;

            // 前面表示用画面遷移要求
            showWindowChangedEventArgs.PreviewParameter = new PreviewParameter();

            // サービスID
            showWindowChangedEventArgs.PreviewParameter.ChannelServiceId = channelServiceId;

            // 非視聴時の視聴可能チャンネルへの移動解除
            showWindowChangedEventArgs.PreviewParameter.SkipChannelAtServiceSuspend = HowToSkipChannelAtServiceSuspend.NotSkipChannel;

            // サービスID指定あり
            showWindowChangedEventArgs.PreviewParameter.IsAssignedServiceId = isAssignedServiceId;

            // 変更後の放送波種別情報
            showWindowChangedEventArgs.PreviewParameter.ChangeBroadcastingType = changeBroadcastingType;

            // Raised for every path that reaches this point, including the ones that continued
            // after a lookup failure.
            OnShowWindowChanged(showWindowChangedEventArgs);

            //未読メールがあるか
            if(IsExistUnreadMail() == true)
            {
                // The unread-mail and unread-receiver-message flags are set and announced only
                // when something is unread, right after the viewer request.
                this.IsNewMail = true;
                OnPropertyChanged("IsNewMail");
            }
            //未読受信ユニットメッセージがあるか
            if(IsExitUnreadReceiverMessage() == true)
            {
                this.IsUnreadReceiverMessage = true;
                OnPropertyChanged("IsUnreadReceiverMessage");
            }
            //初期化
            this.IsNewMail = false;
            this.IsUnreadReceiverMessage = false;

            AppTrace.Debug("StartApplicationPreviewMode_End : result = " + result, "[VM:Boot]");
            return result;
        }

        /// <summary>
        /// ファイル再生モードでアプリを起動する画面遷移要求
        /// </summary>
        /// <param name="contentId">コンテンツID</param>
        /// <param name="resumePlay">true=レジューム再生する/false=レジューム再生しない</param>
        /// <param name="type">初期再生BGMモード</param>
        /// <returns></returns>
        private int ShowWindowFilePlayMode(uint contentId, bool resumePlay, PlayType type)
        {
            // Builds a viewer request that carries file-play parameters instead of preview
            // parameters. Nothing here can fail, so it always returns ALL_SUCCEEDED after raising
            // the event.
            AppTrace.Debug(string.Format("[Enter] ShowWindowFilePlayMode(contentId:{0}, resume:{1}, type:{2})", contentId, resumePlay, type), "[VM:Boot]");
            int result = (int)ModelError.ALL_SUCCEEDED;

            // 画面遷移要求の引数を生成する
            ShowWindowChangedEventArgs showWindowChangedEventArgs = new ShowWindowChangedEventArgs();

            // プレビュー
            showWindowChangedEventArgs.WindowMode = ShowWindowChangedEventArgs.ShowWindowMode.Viewer;

            // ファイル再生パラメータ
            showWindowChangedEventArgs.FilePlayParameter = new FilePlayParameter();

            // コンテンツID
            showWindowChangedEventArgs.FilePlayParameter.ContentId = contentId;

            // レジューム再生有無
            showWindowChangedEventArgs.FilePlayParameter.ResumePlay = resumePlay;

            // 初期再生BGMモード
            showWindowChangedEventArgs.FilePlayParameter.PlayType = type;

            OnShowWindowChanged(showWindowChangedEventArgs);

            AppTrace.Debug("[Leave] ShowWindowFilePlayMode, result = " + result, "[VM:Boot]");
            return result;
        }

        /// <summary>
        /// プレビュー状態を表示する画面遷移要求を処理する
        /// </summary>
        private int ShowWindowHomeAndMain() {

            // 画面遷移*****************************************************
            AppTrace.Debug("ShowWindowHomeAndMain Enter", "[VM:Boot]");

            //プレビューを起動する。
            int result = ShowWindowPreviewMode(BroadcastingType.Other, UInt16.MaxValue, false);

            // ブラウザ対応
            // 最後に視聴した物理につなぎながら、ホーム画面をBrowserViewに表示する。
            if (ApplicationMode == ApplicationMode.MainApplicationMode)
            {
                // The out string from ShowWindow is not used. Only the boolean decides the
                // outcome.
                string param = "";
                // Runs after the preview request whatever result the preview returned. The browser
                // window is opened even when only the channel-scan dialog was shown. A browser
                // failure replaces the preview's code with SLC_CREATEWINDOW_NG, and otherwise the
                // preview's code is returned.
                if (DTVAccess.DtvControl.IWindowControl.ShowWindow(WindowType.Browser, out param, true) == false)
                {
                    result = (int)ModelError.SLC_CREATEWINDOW_NG;
                }
            }

            AppTrace.Debug("ShowWindowHomeAndMain Exut ; result = " + result, "[VM:Boot]");
            //*************************************************************
            return result;
        }

        /// <summary>
        /// コンテンツ一覧を表示する画面遷移要求を処理する
        /// </summary>
        private int ShowWindowContentsList()
        {
            AppTrace.Debug("ShowWindowContentsList_Start", "[VM:Boot]");
            int result = (int)ModelError.ALL_SUCCEEDED;

            // 画面遷移に関わる処理を行う*****************************************************
            //ウィンドウ制御をする
            if (ApplicationMode == ApplicationMode.MainApplicationMode)
            {
                // 共通ブラウザを起動する
                string param = "";
                // The content list is shown in the shared browser window. Outside the main
                // application mode nothing is opened and success is returned.
                if (DTVAccess.DtvControl.IWindowControl.ShowWindow(WindowType.Browser, out param, true) == false)
                {
                    result = (int)ModelError.SLC_CREATEWINDOW_NG;
                }
            }

            AppTrace.Debug("ShowWindowContentsList_End ; result = " + result, "[VM:Boot]");
            //*************************************************************
            return result;
        }
        /// <summary>
        /// 予約一覧を表示する画面遷移要求を処理する
        /// </summary>
        private int ShowWindowReservationList()
        {
            // Same pattern as the other list screens: open one window type through the control
            // wrapper in the main mode, map a false return to SLC_CREATEWINDOW_NG, and otherwise
            // report success. In other modes the method does nothing and succeeds.
            AppTrace.Debug("ShowWindowReservationList_Start", "[VM:Boot]");
            int result = (int)ModelError.ALL_SUCCEEDED;

            // 画面遷移に関わる処理を行う*****************************************************
            //ウィンドウ制御をする
            if (ApplicationMode == ApplicationMode.MainApplicationMode)
            {
                // 予約一覧を起動する
                string param = "";
                // The out parameter is required by the ShowWindow signature but is discarded here.
                if (DTVAccess.DtvControl.IWindowControl.ShowWindow(WindowType.Reservation, out param, true) == false)
                {
                    result = (int)ModelError.SLC_CREATEWINDOW_NG;
                }
            }

            AppTrace.Debug("ShowWindowReservationList_End ; result = " + result, "[VM:Boot]");
            //*************************************************************
            return result;
        }

        /// <summary>
        /// 番組検索一覧を表示する画面遷移要求を処理する
        /// </summary>
        private int ShowWindowSearchList()
        {
            // Opens the program search window. Outside the main application mode no window is
            // opened and ALL_SUCCEEDED is returned.
            AppTrace.Debug("ShowWindowReservationList_Start", "[VM:Boot]");
            int result = (int)ModelError.ALL_SUCCEEDED;

            // 画面遷移に関わる処理を行う*****************************************************
            //ウィンドウ制御をする
            if (ApplicationMode == ApplicationMode.MainApplicationMode)
            {
                // 番組検索を起動する
                string param = "";
                // A false return from ShowWindow is the only failure this method reports.
                if (DTVAccess.DtvControl.IWindowControl.ShowWindow(WindowType.Search, out param, true) == false)
                {
                    result = (int)ModelError.SLC_CREATEWINDOW_NG;
                }
            }

            AppTrace.Debug("ShowWindowReservationList_End ; result = " + result, "[VM:Boot]");
            //*************************************************************
            return result;
        }

        /// <summary>
        /// iEPG予約を開始する画面遷移要求を処理する
        /// </summary>
        /// <param name="path">IEPGファイルのパス</param>
        private int ShowWindowIEPGReservation(string path)
        {
            AppTrace.Debug("Enter ShowWindowIEPGReservation : path = " + path, "[VM:Boot]");
            // The iEPG file path is handed to the reservation list of the sub window view model,
            // which does the actual reservation. Its code is returned on both the failure and the
            // success path, so the extra branch only adds a trace line.
            int result  = m_subWindowViewModel.ReservationListViewModel.SetIEPGReservation(path);
            if(PixResult.IsSuccess(result) == false)
            {
                AppTrace.Debug("ShowWindowIEPGReservation : errSetIEPGReservation = " + result, "[VM:Boot]");
                return result;
            }

            AppTrace.Debug("Exit ShowWindowIEPGReservation : result = " + result, "[VM:Boot]");
            return result;
        }

        /// <summary>
        /// 番組表一覧を表示する画面遷移要求を処理する
        /// </summary>
        private int ShowWindowProgramList()
        {
            // Opens the program guide window in the main application mode and reports
            // SLC_CREATEWINDOW_NG if that fails. In other modes it does nothing and succeeds.
            AppTrace.Debug("ShowWindowProgramList_Start", "[VM:Boot]");
            int result = (int)ModelError.ALL_SUCCEEDED;

            // 画面遷移に関わる処理を行う*****************************************************
            //ウィンドウ制御をする
            if (ApplicationMode == ApplicationMode.MainApplicationMode)
            {
                // 番組表を起動する
                string param = "";
                // Uses the same ShowWindow call as the other list screens, with the program window
                // type.
                if (DTVAccess.DtvControl.IWindowControl.ShowWindow(WindowType.Program, out param, true) == false)
                {
                    result = (int)ModelError.SLC_CREATEWINDOW_NG;
                }
            }

            AppTrace.Debug("ShowWindowProgramList_End ; result = " + result, "[VM:Boot]");
            //*************************************************************
            return result;
        }

        /// <summary>
        /// 新規ウィンドウを起動し、番組視聴を開始して、番組録画を開始する画面遷移要求を処理する
        /// </summary>
        /// <param name="broadcastingType">放送波</param>
        /// <param name="serviceId">サービスID</param>
        /// <returns></returns>
        private int ShowWindowToStartDMSRecord(BroadcastingType broadcastingType, ushort serviceId)
        {
            // Three steps must succeed in order: resolve the service, create a tab, start
            // recording. Each step's failure code is returned as is.
            AppTrace.Debug("Enter ShowWindowToStartDMSRecord: broadcastingType = " + broadcastingType + ", serviceId = " + serviceId, CATEGORY);
            int result = (int)ModelError.SLC_OTHER_ERR;

            uint channelServiceId = UInt32.MaxValue;
            // The service is resolved before a tab is created, so an unknown broadcast type or
            // service ID never leaves an empty tab behind.
            result = GetChannelServiceId(broadcastingType, serviceId, out channelServiceId);
            if (PixResult.IsSuccess(result) == false)
            {
                AppTrace.Debug("ShowWindowToStartDMSRecord: errGetChannelServiceId = " + result, CATEGORY);
                return result;
            }

            TabViewModel tabViewModel = null;
            IntPtr hViewerWindowHandle = IntPtr.Zero;

            // PresentationNewTab supplies both the new tab's view model and the viewer window
            // handle that the recording call needs.
            result = PresentationNewTab(out tabViewModel, out hViewerWindowHandle);
            if (PixResult.IsSuccess(result) == false)
            {
                AppTrace.Debug("ShowWindowToStartDMSRecord: errPresentationNewTab = " + result, CATEGORY);
                return result;
            }

            AppTrace.Debug("ShowWindowToStartDMSRecord: TabId = " + tabViewModel.TabId + ", channelServiceId = " + channelServiceId, CATEGORY);

            // If recording fails to start, the error is returned, and the tab created above is not
            // removed by this method.
            result = tabViewModel.StartDMSRecord(channelServiceId, hViewerWindowHandle);
            if (PixResult.IsSuccess(result) == false)
            {
                AppTrace.Debug("ShowWindowToStartDMSRecord: errStartDMSRecord = " + result, CATEGORY);
                return result;
            }

            AppTrace.Debug("Exit ShowWindowToStartDMSRecord", CATEGORY);
            return (int)ModelError.ALL_SUCCEEDED;
        }

        /// <summary>
        /// バックグラウンドタブを起動し、放送波・サービスIDで指定した番組を視聴を開始して、録画終了時刻によって録画を終了する画面遷移要求を処理する
        /// </summary>
        /// <param name="broadcastingType">放送波</param>
        /// <param name="serviceId">サービスID</param>
        /// <param name="eventId">イベントID</param>
        /// <returns></returns>
        private int ShowWindowToStartLiveRecord(BroadcastingType broadcastingType, ushort serviceId, ushort eventId)
        {
            // Works like ShowWindowToStartDMSRecord, but starts a background recording whose stop
            // timing is taken from the program identified by eventId.
            AppTrace.Debug("Enter ShowWindowToStartLiveRecord: broadcastingType = " + broadcastingType + ", serviceId = " + serviceId + ", eventId = " + eventId, CATEGORY);
            int result = (int)ModelError.SLC_OTHER_ERR;

            uint channelServiceId = UInt32.MaxValue;
            result = GetChannelServiceId(broadcastingType, serviceId, out channelServiceId);
            if (PixResult.IsSuccess(result) == false)
            {
                AppTrace.Debug("ShowWindowToStartLiveRecord: errGetChannelServiceId = " + result, CATEGORY);
                return result;
            }

            RecOffTimerType recOffTimerType = RecOffTimerType.UnLimited;
            // A failure here is only traced and does not stop the start. The recording then uses
            // whatever value GetRecordOffTiming wrote to its out parameter. The result is
            // overwritten by the next step, so this failure is not reported to the caller.
            result = GetRecordOffTiming(broadcastingType, serviceId, eventId, out recOffTimerType);
            if (PixResult.IsSuccess(result) == false)
            {
                AppTrace.Debug("ShowWindowToStartLiveRecord: errGetRecordOffTiming = " + result, CATEGORY);
                //失敗しても、次は実行できるように継続処理
            }

            TabViewModel tabViewModel = null;
            IntPtr hViewerWindowHandle = IntPtr.Zero;

            // The tab is created only after the service has been resolved; the stop-timing lookup
            // above may fail without stopping this step.
            result = PresentationNewTab(out tabViewModel, out hViewerWindowHandle);
            if (PixResult.IsSuccess(result) == false)
            {
                AppTrace.Debug("ShowWindowToStartLiveRecord: errPresentationNewTab = " + result, CATEGORY);
                return result;
            }

            AppTrace.Debug("ShowWindowToStartLiveRecord: TabId = " + tabViewModel.TabId + ", channelServiceId = " + channelServiceId, CATEGORY);

            // On failure the error code is returned, and the new tab is not removed here.
            result = tabViewModel.StartBackgroundRecord(channelServiceId, hViewerWindowHandle, recOffTimerType);
            if (PixResult.IsSuccess(result) == false)
            {
                AppTrace.Debug("ShowWindowToStartLiveRecord: errStartDMSRecord = " + result, CATEGORY);
                return result;
            }

            AppTrace.Debug("Exit ShowWindowToStartLiveRecord", CATEGORY);
            return (int)ModelError.ALL_SUCCEEDED;
        }

        /// <summary>
        /// プレビューを最終視聴物理チャンネルで開始する
        /// </summary>
        /// <returns>処理結果</returns>
        public int StartPreviewLastChannel()
        {
            // Starts the preview directly on the last-viewed channel instead of raising a window
            // request.
            AppTrace.Debug(nameof(StartPreviewLastChannel) + "_Start", "[VM:Boot]");
            int result = (int)ModelError.ALL_SUCCEEDED;

            uint channelServiceId = UInt32.MaxValue;
            // Unlike ShowWindowPreviewMode, any lookup error stops the method here. The
            // channel-scan dialog is shown only for SLC_LASTVIEW_CH_INVALID, and other errors,
            // such as SLC_SDK_INIT_NG, are only traced and returned.
            result = GetLastChannelServiceId(out channelServiceId);
            if (result != (int)ModelError.ALL_SUCCEEDED)
            {
                AppTrace.Debug(nameof(StartPreviewLastChannel) + "_GetLastChannelServiceId_Error = " + result, "[VM:Boot]");
                //最終視聴物理チャンネルが登録されていない
                if (result == (int)ModelError.SLC_LASTVIEW_CH_INVALID)
                {
                    //ダイアログを表示する
                    ShowNeedChannelScanDialog();
                }

                return result;
            }
            // Preview is started with NotSkipChannel, the same setting used in the preview start
            // request, so the viewer does not jump to another channel while the service is
            // suspended. A failure is traced under the preview category and returned.
            result = StartPreview(channelServiceId, HowToSkipChannelAtServiceSuspend.NotSkipChannel);
            if (result != (int)ModelError.ALL_SUCCEEDED)
            {
                AppTrace.Debug(nameof(StartPreviewLastChannel) + "_StartPreview_Error = " + result, "[VM:Preview]");
            }
            AppTrace.Debug(nameof(StartPreviewLastChannel) +"_End_result = " + result, "[VM:Boot]");
            return result;
        }
    }
}
