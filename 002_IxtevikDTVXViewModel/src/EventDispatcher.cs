/*
 * Routes notifications from the model layer to view-model subscribers. ModelEventHandler receives
 * a model event and unwraps it as AppEventArgs. It uses the AppEvent value to pick one of the
 * static events declared here, then raises that event with the original sender and the read-only
 * argument list. The class holds no state besides the subscriber lists of these events, so a
 * notification that arrives while nobody is attached is dropped rather than stored or replayed.
 * VideoProtectionError is the one case whose argument list is changed, gaining a trailing
 * callback. EventScheduleUpdate is the one event that starts with an empty delegate, so it is
 * raised without a null check.
 */
namespace Ixtevik.DTV_X.ViewModel
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using Ixtevik.DTV_X.Model;
    using Ixtevik.DTV_X.Types;
    using Ixtevik.Tracer;

    /// <summary>
    /// 周知情報集配クラス。外部アプリからの通知処理を ViewModel 層に分配する。
    /// </summary>
    internal static class EventDispatcher
    {
        /// <summary>
        /// Event. 初期化失敗
        /// </summary>
        public static event EventDispatcherHandler InitializeError = null;

        /// <summary>
        /// Event. 初期化完了
        /// </summary>
        public static event EventDispatcherHandler InitializeComplete = null;

        /// <summary>
        /// Event. チューナー抜去発生
        /// </summary>
        public static event EventDispatcherHandler BoardLostError = null;

        /// <summary>
        /// Event. CAS 種別不明
        /// </summary>
        public static event EventDispatcherHandler CasContractUnknown = null;

        /// <summary>
        /// Event. 受信状態エラー
        /// </summary>
        public static event EventDispatcherHandler BadGroupTableNumberError = null;

        /// <summary>
        /// Event. 受信機同調完了
        /// </summary>
        public static event EventDispatcherHandler TunerSynchronized = null;

        /// <summary>
        /// Event. 録画可能残量不足
        /// </summary>
        public static event EventDispatcherHandler RemainRecordableCountZero = null;

        /// <summary>
        /// Event. 放送波選択完了
        /// </summary>
        public static event EventDispatcherHandler ChannelSelectComplete = null;

        /// <summary>
        /// Event. 放送波選択失敗
        /// </summary>
        public static event EventDispatcherHandler ChannelSelectFailed = null;

        /// <summary>
        /// Event. ビデオ情報更新
        /// </summary>
        public static event EventDispatcherHandler VideoInfoUpdate = null;

        /// <summary>
        /// Event. オーディオ情報更新
        /// </summary>
        public static event EventDispatcherHandler AudioInfoUpdate = null;

        /// <summary>
        /// Event. コンテンツ追加
        /// </summary>
        public static event EventDispatcherHandler ContentAdd = null;

        /// <summary>
        /// Event. コンテンツ更新
        /// </summary>
        public static event EventDispatcherHandler ContentUpdate = null;

        /// <summary>
        /// Event. 録画開始通知
        /// </summary>
        public static event EventDispatcherHandler StartRecord = null;

        /// <summary>
        /// Event. 録画終了通知
        /// </summary>
        public static event EventDispatcherHandler StopRecord = null;

        /// <summary>
        /// Event. 視聴開始通知
        /// </summary>
        public static event EventDispatcherHandler StartTrackingEvent = null;

        /// <summary>
        /// Event. 分割録画通知
        /// </summary>
        public static event EventDispatcherHandler DivideRecord = null;

        /// <summary>
        /// Event. 連続録画通知
        /// </summary>
        public static event EventDispatcherHandler ReliefRecord = null;

        /// <summary>
        /// Event. 録画イベント通知
        /// </summary>
        public static event EventDispatcherHandler RecordEventRelay = null;

        /// <summary>
        /// Event. VIEW イベント通知
        /// </summary>
        public static event EventDispatcherHandler ViewEventRelay = null;

        /// <summary>
        /// Event. 下位レイヤー系統切替完了
        /// </summary>
        public static event EventDispatcherHandler LowerLayerSwitched = null;

        /// <summary>
        /// Event. データ放送ダウンロード通知
        /// </summary>
        public static event EventDispatcherHandler DownloadNotification = null;

        /// <summary>
        /// Event. データ放送ダウンロード開始
        /// </summary>
        public static event EventDispatcherHandler DownloadStart = null;

        /// <summary>
        /// Event. データ放送ダウンロード完了
        /// </summary>
        public static event EventDispatcherHandler DownloadComplete = null;

        /// <summary>
        /// Event. データ放送ダウンロード中断
        /// </summary>
        public static event EventDispatcherHandler DownloadAbort = null;

        /// <summary>
        /// Event. 放送波変更
        /// </summary>
        public static event EventDispatcherHandler BrowserChangeChannel = null;

        /// <summary>
        /// Event. 放送波変更中断
        /// </summary>
        public static event EventDispatcherHandler BrowserAbortChangeChannel = null;

        /// <summary>
        /// Event. データ受信中
        /// </summary>
        public static event EventDispatcherHandler BrowserDataReceiving = null;

        /// <summary>
        /// Event. データ受信完了
        /// </summary>
        public static event EventDispatcherHandler BrowserDataReceived = null;

        /// <summary>
        /// Event. 他プログラム状態解除
        /// </summary>
        public static event EventDispatcherHandler BrowserStateUnlink = null;

        /// <summary>
        /// Event. TLS コネクション接続
        /// </summary>
        public static event EventDispatcherHandler BrowserTlsRequest = null;

        /// <summary>
        /// Event. コネクション接続
        /// </summary>
        public static event EventDispatcherHandler BrowserConnectRequest = null;

        /// <summary>
        /// Event. データ送信
        /// </summary>
        public static event EventDispatcherHandler BrowserTransmitRequest = null;

        /// <summary>
        /// Event. 通信エラー
        /// </summary>
        public static event EventDispatcherHandler BrowserError = null;

        /// <summary>
        /// Event. テキスト入力開始
        /// </summary>
        public static event EventDispatcherHandler BrowserOpenInputText = null;

        /// <summary>
        /// Event. テキスト入力終了
        /// </summary>
        public static event EventDispatcherHandler BrowserCloseInputText = null;

        /// <summary>
        /// Event. ストリームエンド
        /// </summary>
        public static event EventDispatcherHandler EndOfStream = null;

        /// <summary>
        /// Event. 再生レート変化通知
        /// </summary>
        public static event EventDispatcherHandler PlayRateChanged = null;

        /// <summary>
        /// Event. ＡＲＩＢコンテンツエラー
        /// </summary>
        public static event EventDispatcherHandler AribError = null;

        /// <summary>
        /// Event. ＣＡＳコンテンツエラー
        /// </summary>
        public static event EventDispatcherHandler CasError = null;

        /// <summary>
        /// Event. ＣＡＳ状態変化通知
        /// </summary>
        public static event EventDispatcherHandler CasStateChanged = null;

        /// <summary>
        /// Event. ＣＡＳ制限解除通知
        /// </summary>
        public static event EventDispatcherHandler CasRestrictionCleared = null;

        /// <summary>
        /// Event. ＣＡＳ代替表示開始
        /// </summary>
        public static event EventDispatcherHandler CASubstitution = null;

        /// <summary>
        /// Event. ＣＡＳ視聴年齢制限
        /// </summary>
        public static event EventDispatcherHandler ParentalControl = null;

        /// <summary>
        /// Event. ＣＡＳ視聴年齢制限解除要求通知
        /// </summary>
        public static event EventDispatcherHandler ParentalLevelUnsetting = null;

        /// <summary>
        /// Event. 視聴年齢制限解除設定完了
        /// </summary>
        public static event EventDispatcherHandler ParentalLevelSetComplete = null;

        /// <summary>
        /// Event. 音声・字幕多言語切替通知
        /// </summary>
        public static event EventDispatcherHandler SubtitleLanguageUpdate = null;

        /// <summary>
        /// Event. ＥＩＴ状態更新通知
        /// </summary>
        public static event EventDispatcherHandler EventUpdate = null;

        /// <summary>
        /// Event. ロゴ取得完了通知
        /// </summary>
        public static event EventDispatcherHandler LogoUpdate = null;

        /// <summary>
        /// Event. 予約実行準備通知
        /// </summary>
        public static event EventDispatcherHandler PrepareReservation = null;

        /// <summary>
        /// Event. 予約実行起動通知
        /// </summary>
        public static event EventDispatcherHandler StartUpForReservation = null;

        /// <summary>
        /// Event. 重複実行予約処理要求通知
        /// </summary>
        public static event EventDispatcherHandler DuplicatedExecutableReservation = null;

        /// <summary>
        /// Event. 予約中録画停止処理要求通知
        /// </summary>
        public static event EventDispatcherHandler RequestStopRecord = null;

        /// <summary>
        /// Event. 個別予約追加
        /// </summary>
        public static event EventDispatcherHandler ReservationAdd = null;

        /// <summary>
        /// Event. 個別予約変更
        /// </summary>
        public static event EventDispatcherHandler ReservationUpdate = null;

        /// <summary>
        /// Event. 個別予約削除
        /// </summary>
        public static event EventDispatcherHandler ReservationDeleted = null;

        /// <summary>
        /// Event. 予約一斉削除
        /// </summary>
        public static event EventDispatcherHandler ReservationsDeleted = null;

        /// <summary>
        /// Event. 番組表データベース生成開始
        /// </summary>
        public static event EventDispatcherHandler ProgramScanStart = null;

        /// <summary>
        /// Event. 番組表データベース生成経過
        /// </summary>
        public static event EventDispatcherHandler ProgramScanProgress = null;

        /// <summary>
        /// Event. 番組表データベース生成中断
        /// </summary>
        public static event EventDispatcherHandler ProgramScanAborted = null;

        /// <summary>
        /// Event. 番組表データベース生成完了
        /// </summary>
        public static event EventDispatcherHandler ProgramScanComplete = null;

        /// <summary>
        /// Event. ＥＭＭ取得開始
        /// </summary>
        public static event EventDispatcherHandler EmmCollectionStart = null;

        /// <summary>
        /// Event. ＥＭＭ取得完了
        /// </summary>
        public static event EventDispatcherHandler EmmCollectionComplete = null;

        /// <summary>
        /// Event. ＥＭＭ取得中断
        /// </summary>
        public static event EventDispatcherHandler EmmCollectionAbort = null;

        /// <summary>
        /// Event. 周波数自動スキャン開始
        /// </summary>
        public static event EventDispatcherHandler FrequencyAutoTuningStart = null;

        /// <summary>
        /// Event. 周波数自動スキャン完了
        /// </summary>
        public static event EventDispatcherHandler FrequencyAutoTuningComplete = null;

        /// <summary>
        /// Event. 周波数自動スキャン中断
        /// </summary>
        public static event EventDispatcherHandler FrequencyAutoTuningAbort = null;

        /// <summary>
        /// Event. 新着放送メール
        /// </summary>
        public static event EventDispatcherHandler NewMail = null;

        /// <summary>
        /// Event. （スカパー！プレミアムサービス）電波品質回復
        /// </summary>
        public static event EventDispatcherHandler SignalLevelRecovered = null;

        /// <summary>
        /// Event. 上位レイヤー系統切替
        /// </summary>
        public static event EventDispatcherHandler UpperLayerSwitched = null;

        /// <summary>
        /// Event. ＳＩ取得成功
        /// </summary>
        public static event EventDispatcherHandler ServiceUpdate = null;

        /// <summary>
        /// Event. サービス出現
        /// </summary>
        public static event EventDispatcherHandler ServiceAppeared = null;

        /// <summary>
        /// Event. サービス消失
        /// </summary>
        public static event EventDispatcherHandler ServiceDisappeared = null;

        /// <summary>
        /// Event. 全チャンネルスキャン開始要求
        /// </summary>
        public static event EventDispatcherHandler RequireChannelScan = null;

        /// <summary>
        /// Event. ビデオ保護エラー
        /// </summary>
        public static event EventDispatcherHandler VideoProtectionError = null;

        /// <summary>
        /// Event. オーディオ保護エラー
        /// </summary>
        public static event EventDispatcherHandler AudioProtectionError = null;

        /// <summary>
        /// Event. 表示モード変更
        /// </summary>
        public static event EventDispatcherHandler DisplayModeChanged = null;

        /// <summary>
        /// Event. セッションロック
        /// </summary>
        public static event EventDispatcherHandler SessionLocked = null;

        /// <summary>
        /// Event. セッションロック解除
        /// </summary>
        public static event EventDispatcherHandler SessionUnlocked = null;

        /// <summary>
        /// Event. コンソールデバイス切断要求発生
        /// </summary>
        public static event EventDispatcherHandler ConsoleDisconnected = null;

        /// <summary>
        /// Event. コンソールデバイス再接続要求発生
        /// </summary>
        public static event EventDispatcherHandler ConsoleConnected = null;

        /// <summary>
        /// Event. リモコンデバイス切断要求発生
        /// </summary>
        public static event EventDispatcherHandler RemoteDisconnected = null;

        /// <summary>
        /// Event. 音量変更要求発生
        /// </summary>
        public static event EventDispatcherHandler AudioVolumeChanged = null;

        /// <summary>
        /// Event. 音声再生状態変更
        /// </summary>
        public static event EventDispatcherHandler AudioDecodeModeChanged = null;

        /// <summary>
        /// Event. 瞬低発生通知
        /// </summary>
        public static event EventDispatcherHandler UvpShort = null;

        /// <summary>
        /// Event. 在席通知
        /// </summary>
        public static event EventDispatcherHandler RequestSetAwayMode = null;

        /// <summary>
        /// Event. 在席モード解除通知
        /// </summary>
        public static event EventDispatcherHandler RequestCancelAwayMode = null;

        /// <summary>
        /// Event. 区画情報更新
        /// </summary>
        public static event EventDispatcherHandler PartitionListUpdate = null;

        /// <summary>
        /// Event. 表示系致命エラー
        /// </summary>
        public static event EventDispatcherHandler FatalError = null;

        /// <summary>
        /// Event. 映像解像度変更
        /// </summary>
        public static event EventDispatcherHandler VideoDimensionChange = null;

        /// <summary>
        /// Event. アプリケーション終了要求通知
        /// </summary>
        public static event EventDispatcherHandler RequestFinishSDK = null;

        /// <summary>
        /// Event. アプリケーション終了要求通知(WS-4002b)
        /// </summary>
        public static event EventDispatcherHandler RequestAppShutdownforLowMemory = null;

        /// <summary>
        /// Event. QSWindow/WTV7起動通知
        /// </summary>
        public static event EventDispatcherHandler DetectRemoteScreenApp = null;

        /// <summary>
        /// Event. データベース抽出開始通知（トランスコード）
        /// </summary>
        public static event EventDispatcherHandler StartExtract = null;

        /// <summary>
        /// Event. データベース抽出実行中通知（トランスコード）
        /// </summary>
        public static event EventDispatcherHandler ExtractProgress = null;

        /// <summary>
        /// Event. データベース抽出完了通知（トランスコード）
        /// </summary>
        public static event EventDispatcherHandler ExtractComplete = null;

        /// <summary>
        /// Event. Editor更新通知（トランスコード）
        /// </summary>
        public static event EventDispatcherHandler EditorUpdatedDB = null;

        /// <summary>
        /// Event. Editor処理開始通知
        /// </summary>
        public static event EventDispatcherHandler EditorProcessStarted = null;

        /// <summary>
        /// Event. Editor処理完了通知（トランスコード）
        /// </summary>
        public static event EventDispatcherHandler EditorProcessTerminated = null;

        /// <summary>
        /// Event. サムネイル作成開始通知（トランスコード）
        /// </summary>
        public static event EventDispatcherHandler ThumbnailCreateStart = null;

        /// <summary>
        /// Event. サムネイル作成実行中通知（トランスコード）
        /// </summary>
        public static event EventDispatcherHandler ThumbnailCreateProgress = null;

        /// <summary>
        /// Event. サムネイル作成完了（トランスコード）
        /// </summary>
        public static event EventDispatcherHandler ThumbnailCreateComplete = null;

        /// <summary>
        /// Event. NimbleXTDSD TunerDetached
        /// </summary>
        public static event EventDispatcherHandler TunerDetached = null;

        /// <summary>
        /// Event. LNB電源回復
        /// </summary>
        public static event EventDispatcherHandler LNBPowerRecover = null;

        /// <summary>
        /// Event. fusionEXのLNA状態更新
        /// </summary>
        public static event EventDispatcherHandler ChangeExternalLNAState = null;

        /// <summary>
        /// Event. SDK終了通知
        /// </summary>
        public static event EventDispatcherHandler SdkDisposed = null;

        /// <summary>
        /// Event. データソース切り替え結果通知
        /// </summary>
        public static event EventDispatcherHandler EventSourceUpdate = null;

        /// <summary>
        /// Event. 予約同期Start
        /// </summary>
        public static event EventDispatcherHandler ReservationSyncStart = null;

        /// <summary>
        /// Event. 予約同期完了
        /// </summary>
        public static event EventDispatcherHandler ReservationSyncComplete = null;

        /// <summary>
        /// Event. 予約同期エラー
        /// </summary>
        public static event EventDispatcherHandler ReservationSyncError = null;

        /// <summary>
        /// Event. 個別予約追加
        /// </summary>
        public static event EventDispatcherHandler SyncReservationAdd = null;

        /// <summary>
        /// Event. 予約起動通知(ICommand)
        /// </summary>
        public static event EventDispatcherHandler StartUpForReservationICommand = null;

        /// <summary>
        /// Event. 設定同期Start
        /// </summary>
        public static event EventDispatcherHandler SettingSyncStart = null;

        /// <summary>
        /// Event. 設定同期完了
        /// </summary>
        public static event EventDispatcherHandler SettingSyncComplete = null;

        /// <summary>
        /// Event. 設定同期エラー
        /// </summary>
        public static event EventDispatcherHandler SettingSyncError = null;

        /// <summary>
        /// Event. デバイス切断通知
        /// </summary>
        public static event EventDispatcherHandler DeviceDeleted = null;

        /// <summary>
        /// Event. デバイス接続通知
        /// </summary>
        public static event EventDispatcherHandler DeviceDetected = null;

        /// <summary>
        /// Event. デバイス抜去通知
        /// </summary>
        public static event EventDispatcherHandler DeviceRemoved = null;

        /// <summary>
        /// Event. 設定値変更
        /// </summary>
        public static event EventDispatcherHandler AppSettingChanged = null;

        /// <summary>
        /// Event. 録画 LED 点灯設定変更要求
        /// </summary>
        public static event EventDispatcherHandler ChangeRecordingLEDEnabled = null;

        /// <summary>
        /// Event. LNB 詳細設定変更指示イベント
        /// </summary>
        public static event EventDispatcherHandler ChangeLnbSetting = null;

        /// <summary>
        /// Event. 自動起動時選局設定変更指示イベント
        /// </summary>
        public static event EventDispatcherHandler ChangeAutoBootSetting = null;

        /// <summary>
        /// Event. Writer処理開始通知
        /// </summary>
        public static event EventDispatcherHandler WriterProcessStarted = null;

        /// <summary>
        /// Event. Writer処理完了通知
        /// </summary>
        public static event EventDispatcherHandler WriterProcessTerminated = null;

        /// <summary>
        /// Event. お気に入りチャンネル更新イベント
        /// </summary>
        public static event EventDispatcherHandler FavoriteChannelUpdated = null;

        /// <summary>
        /// Event. お好みビュー表示設定変更イベント
        /// </summary>
        public static event EventDispatcherHandler FirstPreferViewVisibleChanged = null;

        /// <summary>
        /// Event.WS-4002B 受信機初期化通知
        /// </summary>
        public static event EventDispatcherHandler ReceiverInitialized = null;

        /// <summary>
        /// Event.  Event Schedule更新検知通知
        /// </summary>
        public static event EventDispatcherHandler EventScheduleUpdate = delegate { };

        /// <summary>
        /// Event. NimbleXTV AppModel イベント通知
        /// </summary>
        public static void ModelEventHandler<TEventArgs>(object sender, TEventArgs e)
        {
            // Entry and exit traces bracket every call, including the early return below. A log
            // with an entry but no matching exit means a subscriber threw: an exception from a
            // handler leaves this method before the final trace runs.
            AppTrace.Debug("Enter ModelEventHandler", "[VM:EventDispatcher]");

            // The method is generic so it can be attached to model events of any argument type,
            // but only AppEventArgs carries the AppEvent code and Args list used below. The as
            // operator gives null both for a null e and for any other type, including a boxed
            // value type.
            AppEventArgs eventArgs = e as AppEventArgs;
            // This return is the method's only filter. An argument of the wrong type, or null, is
            // logged and ignored without raising anything, so no subscriber is ever invoked for
            // it.
            if (eventArgs == null)
            {
                // This exit message differs from the one at the end of the method, so the log
                // separates an ignored notification from a dispatched one.
                AppTrace.Debug("Exit ModelEventHandler eventArgs is null", "[VM:EventDispatcher]");
                return;
            }

            // Only the AppEvent value decides which event fires. The sender is passed along
            // untouched, so subscribers see the model object as the source, not this static class.
            AppEvent appEvent = eventArgs.AppEvent;
            // Every subscriber of the chosen event gets this same ReadOnlyCollection instance, so
            // handlers cannot add or remove items through it. Args is not checked for null here. A
            // null list would reach subscribers unchanged in ordinary cases, while in the
            // VideoProtectionError case Concat throws ArgumentNullException on a null source.
            ReadOnlyCollection<object> args = eventArgs.Args;
            // Most cases share one shape: check that the event has a subscriber, raise it, then
            // break. Handlers run synchronously on the caller's thread, in the order they were
            // attached, and this method returns only after they finish. An AppEvent value with no
            // case below leaves the switch silently, with just the entry and exit traces logged. A
            // new AppEvent member therefore needs both a new event field and a new case before any
            // view model can hear it.
            switch (appEvent)
            {
                // Initialization success and failure come in as two separate AppEvent values. The
                // dispatcher does not remember which one arrived, so a view model that attaches
                // after the fact never learns the outcome from this class.
                case AppEvent.InitializeError:
                    // A field-like event with no subscribers is null, and invoking a null delegate
                    // throws NullReferenceException. This check skips the call when nobody
                    // listens, and the same guard is repeated in almost every case below.
                    if (InitializeError != null)
                    {
                        // Invoking the event calls its whole delegate list in turn. If one handler
                        // throws, the handlers attached after it are not called, and the exception
                        // propagates out of ModelEventHandler to whoever raised the model event.
                        InitializeError(sender, args);
                    }
                    // Every section ends in break because C# does not allow falling through from a
                    // non-empty case section. As a result, one AppEvent value raises exactly one
                    // event per call.
                    break;

                // InitializeComplete receives the args list exactly as the model supplied it, with
                // no inspection, filtering or copy.
                case AppEvent.InitializeComplete:
                    if (InitializeComplete != null)
                    {
                        InitializeComplete(sender, args);
                    }
                    break;

                // Error notifications such as BoardLostError get no special treatment here. The
                // error is not logged separately and later notifications are not suppressed, so
                // any recovery belongs to the subscribers.
                case AppEvent.BoardLostError:
                    if (BoardLostError != null)
                    {
                        BoardLostError(sender, args);
                    }
                    break;

                // Routing is by enum value in the case label, not by the event's name. Renaming an
                // event field changes nothing about which AppEvent reaches it; only editing the
                // case label does.
                case AppEvent.CasContractUnknown:
                    if (CasContractUnknown != null)
                    {
                        CasContractUnknown(sender, args);
                    }
                    break;

                // The dispatcher never reads the contents of args. Whatever payload the model
                // attaches, including an empty list, reaches BadGroupTableNumberError subscribers
                // as it is, so handlers should check Count before indexing.
                case AppEvent.BadGroupTableNumberError:
                    if (BadGroupTableNumberError != null)
                    {
                        BadGroupTableNumberError(sender, args);
                    }
                    break;

                // If TunerSynchronized has no subscriber when the model raises it, the
                // notification is lost. No flag records that synchronization happened, so a view
                // model attached later must query the model itself.
                case AppEvent.TunerSynchronized:
                    if (TunerSynchronized != null)
                    {
                        TunerSynchronized(sender, args);
                    }
                    break;

                // Duplicate notifications are not filtered. If the model reports
                // RemainRecordableCountZero twice, subscribers are called twice.
                case AppEvent.RemainRecordableCountZero:
                    if (RemainRecordableCountZero != null)
                    {
                        RemainRecordableCountZero(sender, args);
                    }
                    break;

                // Success and failure of channel selection arrive as two unrelated events. The
                // dispatcher keeps no record of a pending selection, so matching a result to the
                // request that caused it is up to the subscriber.
                case AppEvent.ChannelSelectComplete:
                    if (ChannelSelectComplete != null)
                    {
                        ChannelSelectComplete(sender, args);
                    }
                    break;

                // ChannelSelectFailed carries the model's own argument list. No error code or
                // reason is added here.
                case AppEvent.ChannelSelectFailed:
                    if (ChannelSelectFailed != null)
                    {
                        ChannelSelectFailed(sender, args);
                    }
                    break;

                // Update notifications are forwarded on every call, with no comparison against the
                // previous value, so VideoInfoUpdate subscribers may receive unchanged information
                // more than once.
                case AppEvent.VideoInfoUpdate:
                    if (VideoInfoUpdate != null)
                    {
                        VideoInfoUpdate(sender, args);
                    }
                    break;

                // Audio information uses its own event, separate from VideoInfoUpdate. A view
                // model interested in both must attach to each one.
                case AppEvent.AudioInfoUpdate:
                    if (AudioInfoUpdate != null)
                    {
                        AudioInfoUpdate(sender, args);
                    }
                    break;

                // ContentAdd and ContentUpdate differ only in their AppEvent value. The dispatcher
                // does not check that an update refers to content previously announced by an add.
                case AppEvent.ContentAdd:
                    if (ContentAdd != null)
                    {
                        ContentAdd(sender, args);
                    }
                    break;

                // ContentUpdate is raised with the same sender and list the model passed in, so an
                // object inside args is the same reference the model holds.
                case AppEvent.ContentUpdate:
                    if (ContentUpdate != null)
                    {
                        ContentUpdate(sender, args);
                    }
                    break;

                // StartRecord, StopRecord and PrepareReservation are the only cases with their own
                // traces: one on entry, one only when a subscriber exists, and one on exit. A log
                // showing entry and exit without the middle line means the notification was
                // dropped because nothing was attached.
                case AppEvent.StartRecord:
                    // This line is written before the subscriber check, so it appears even when
                    // StartRecord has no handler.
                    AppTrace.Debug("Enter StartRecord of EventDispatcher:", "[VM:EventDispatcher]");
                    if (StartRecord != null)
                    {
                        // This line is logged just before the raise. If it appears but a
                        // subscriber's own log does not, the problem lies in the subscriber, not
                        // in dispatch.
                        AppTrace.Debug("StartRecord of EventDispatcher:StartRecord != null", "[VM:EventDispatcher]");
                        StartRecord(sender, args);
                    } 
                    // This line is logged only after every StartRecord handler has returned. It is
                    // skipped if one of them throws.
                    AppTrace.Debug("Exit StartRecord of EventDispatcher:", "[VM:EventDispatcher]");
                    break;

                // StopRecord is traced the same way as StartRecord, so a start and stop can be
                // paired in the log. The dispatcher itself does not check that a stop follows a
                // start.
                case AppEvent.StopRecord:
                    AppTrace.Debug("Enter StopRecord of EventDispatcher:", "[VM:EventDispatcher]");
                    if (StopRecord != null)
                    {
                        // As in StartRecord, this middle trace is the only sign in the log that
                        // StopRecord subscribers were actually called.
                        AppTrace.Debug("StopRecord of EventDispatcher:StopRecord != null", "[VM:EventDispatcher]");
                        StopRecord(sender, args);
                    }
                    // The exit trace runs whether or not a subscriber was present, so entry and
                    // exit lines always pair up unless a handler threw.
                    AppTrace.Debug("Exit StopRecord of EventDispatcher:", "[VM:EventDispatcher]");
                    break;

                // StartTrackingEvent is forwarded with no link to the recording events above. The
                // dispatcher holds no notion of a current viewing or recording session.
                case AppEvent.StartTrackingEvent:
                    if (StartTrackingEvent != null)
                    {
                        StartTrackingEvent(sender, args);
                    }
                    break;

                // Recording variants each have their own event. A subscriber listening only to
                // StartRecord and StopRecord will not see DivideRecord or ReliefRecord.
                case AppEvent.DivideRecord:
                    if (DivideRecord != null)
                    {
                        DivideRecord(sender, args);
                    }
                    break;

                // ReliefRecord is dispatched independently of DivideRecord, even if the model
                // sends them close together. No ordering between them is enforced here.
                case AppEvent.ReliefRecord:
                    if (ReliefRecord != null)
                    {
                        ReliefRecord(sender, args);
                    }
                    break;

                // The relay events forward the model's sender and args unchanged, exactly like the
                // other cases. Nothing is added to mark them as relayed.
                case AppEvent.RecordEventRelay:
                    if (RecordEventRelay != null)
                    {
                        RecordEventRelay(sender, args);
                    }
                    break;

                // ViewEventRelay and RecordEventRelay are separate AppEvent values that reach
                // separate subscriber lists.
                case AppEvent.ViewEventRelay:
                    if (ViewEventRelay != null)
                    {
                        ViewEventRelay(sender, args);
                    }
                    break;

                // LowerLayerSwitched and UpperLayerSwitched, further below, are distinct values
                // routed to distinct events. A handler for one is not called for the other.
                case AppEvent.LowerLayerSwitched:
                    if (LowerLayerSwitched != null)
                    {
                        LowerLayerSwitched(sender, args);
                    }
                    break;

                // DownloadNotification, DownloadStart, DownloadComplete and DownloadAbort are
                // stateless here. Nothing checks that Complete or Abort follows Start, or that
                // only one of them arrives.
                case AppEvent.DownloadNotification:
                    if (DownloadNotification != null)
                    {
                        DownloadNotification(sender, args);
                    }
                    break;

                // A DownloadStart with no subscriber is dropped. A view model attached
                // mid-download sees only the later Complete or Abort.
                case AppEvent.DownloadStart:
                    if (DownloadStart != null)
                    {
                        DownloadStart(sender, args);
                    }
                    break;

                // DownloadComplete subscribers share the model's argument list by reference.
                case AppEvent.DownloadComplete:
                    if (DownloadComplete != null)
                    {
                        DownloadComplete(sender, args);
                    }
                    break;

                // DownloadAbort is treated as an ordinary notification. The dispatcher does not
                // reset anything when a download is aborted.
                case AppEvent.DownloadAbort:
                    if (DownloadAbort != null)
                    {
                        DownloadAbort(sender, args);
                    }
                    break;

                // The Browser* cases only forward. ModelEventHandler returns void, so nothing a
                // subscriber produces is passed back to the model by this method; any reply to a
                // browser request must travel another way.
                case AppEvent.BrowserChangeChannel:
                    if (BrowserChangeChannel != null)
                    {
                        BrowserChangeChannel(sender, args);
                    }
                    break;

                // BrowserAbortChangeChannel is independent of BrowserChangeChannel here. An abort
                // is forwarded even if no change was ever dispatched.
                case AppEvent.BrowserAbortChangeChannel:
                    if (BrowserAbortChangeChannel != null)
                    {
                        BrowserAbortChangeChannel(sender, args);
                    }
                    break;

                // BrowserDataReceiving may be raised repeatedly. Each call reaches subscribers
                // separately, without any throttling.
                case AppEvent.BrowserDataReceiving:
                    if (BrowserDataReceiving != null)
                    {
                        BrowserDataReceiving(sender, args);
                    }
                    break;

                // BrowserDataReceived and BrowserDataReceiving are separate events, so a progress
                // display must attach to both to see the finish.
                case AppEvent.BrowserDataReceived:
                    if (BrowserDataReceived != null)
                    {
                        BrowserDataReceived(sender, args);
                    }
                    break;

                // BrowserStateUnlink uses the same null-guarded raise. If no one is attached, the
                // notification is silently discarded.
                case AppEvent.BrowserStateUnlink:
                    if (BrowserStateUnlink != null)
                    {
                        BrowserStateUnlink(sender, args);
                    }
                    break;

                // Request-style notifications such as BrowserTlsRequest are dispatched like status
                // updates. This method offers no way to refuse or answer them.
                case AppEvent.BrowserTlsRequest:
                    if (BrowserTlsRequest != null)
                    {
                        BrowserTlsRequest(sender, args);
                    }
                    break;

                // BrowserConnectRequest subscribers receive the args list unchanged. Any
                // connection parameters are whatever the model placed in it.
                case AppEvent.BrowserConnectRequest:
                    if (BrowserConnectRequest != null)
                    {
                        BrowserConnectRequest(sender, args);
                    }
                    break;

                // BrowserTransmitRequest, like the other requests, is raised synchronously, so a
                // slow subscriber delays the model's caller until it returns.
                case AppEvent.BrowserTransmitRequest:
                    if (BrowserTransmitRequest != null)
                    {
                        BrowserTransmitRequest(sender, args);
                    }
                    break;

                // BrowserError is forwarded without being traced here, unlike the recording cases
                // above. Only the generic entry and exit lines appear in the log.
                case AppEvent.BrowserError:
                    if (BrowserError != null)
                    {
                        BrowserError(sender, args);
                    }
                    break;

                // The open and close of text input are two events with no state kept between them.
                // The dispatcher does not track whether input is currently open.
                case AppEvent.BrowserOpenInputText:
                    if (BrowserOpenInputText != null)
                    {
                        BrowserOpenInputText(sender, args);
                    }
                    break;

                // A BrowserCloseInputText notification is forwarded even if no matching open was
                // dispatched.
                case AppEvent.BrowserCloseInputText:
                    if (BrowserCloseInputText != null)
                    {
                        BrowserCloseInputText(sender, args);
                    }
                    break;

                // EndOfStream is a plain notification. The dispatcher does not stop or reset
                // playback-related routing after it.
                case AppEvent.EndOfStream:
                    if (EndOfStream != null)
                    {
                        EndOfStream(sender, args);
                    }
                    break;

                // PlayRateChanged subscribers get the args list as the model built it, with no
                // conversion of the rate value.
                case AppEvent.PlayRateChanged:
                    if (PlayRateChanged != null)
                    {
                        PlayRateChanged(sender, args);
                    }
                    break;

                // AribError and CasError are separate events. A view model showing content errors
                // must attach to both to see either kind.
                case AppEvent.AribError:
                    if (AribError != null)
                    {
                        AribError(sender, args);
                    }
                    break;

                // CasError is forwarded as it is, and dispatch of later CAS events continues
                // normally after it.
                case AppEvent.CasError:
                    if (CasError != null)
                    {
                        CasError(sender, args);
                    }
                    break;

                // CasStateChanged, CasRestrictionCleared and CASubstitution are independent cases.
                // No CAS state is cached here, so each subscriber must derive the current state
                // from the notifications it receives.
                case AppEvent.CasStateChanged:
                    if (CasStateChanged != null)
                    {
                        CasStateChanged(sender, args);
                    }
                    break;

                // CasRestrictionCleared is raised whether or not a restriction was previously
                // dispatched.
                case AppEvent.CasRestrictionCleared:
                    if (CasRestrictionCleared != null)
                    {
                        CasRestrictionCleared(sender, args);
                    }
                    break;

                // The case label and the event share the name CASubstitution, unlike the
                // neighbouring Cas-prefixed members.
                case AppEvent.CASubstitution:
                    if (CASubstitution != null)
                    {
                        CASubstitution(sender, args);
                    }
                    break;

                // ParentalControl, ParentalLevelUnsetting and ParentalLevelSetComplete each map to
                // their own event. Nothing links an unsetting request to its completion.
                case AppEvent.ParentalControl:
                    if (ParentalControl != null)
                    {
                        ParentalControl(sender, args);
                    }
                    break;

                // ParentalLevelUnsetting is dispatched synchronously like the rest. A subscriber
                // that blocks here holds up the model's caller.
                case AppEvent.ParentalLevelUnsetting:
                    if (ParentalLevelUnsetting != null)
                    {
                        ParentalLevelUnsetting(sender, args);
                    }
                    break;

                // ParentalLevelSetComplete uses the same null check and raise; with no handler,
                // the completion goes unseen.
                case AppEvent.ParentalLevelSetComplete:
                    if (ParentalLevelSetComplete != null)
                    {
                        ParentalLevelSetComplete(sender, args);
                    }
                    break;

                // SubtitleLanguageUpdate is forwarded with the model's list. The dispatcher does
                // not choose or store a language.
                case AppEvent.SubtitleLanguageUpdate:
                    if (SubtitleLanguageUpdate != null)
                    {
                        SubtitleLanguageUpdate(sender, args);
                    }
                    break;

                // EventUpdate is a different event from EventScheduleUpdate at the end of the
                // switch. They are separate AppEvent values and need separate subscriptions.
                case AppEvent.EventUpdate:
                    if (EventUpdate != null)
                    {
                        EventUpdate(sender, args);
                    }
                    break;

                // LogoUpdate subscribers share the same args instance, so one handler changing an
                // object inside it affects what later handlers see.
                case AppEvent.LogoUpdate:
                    if (LogoUpdate != null)
                    {
                        LogoUpdate(sender, args);
                    }
                    break;

                // PrepareReservation carries the same three traces as StartRecord and StopRecord,
                // letting the log show whether a reservation preparation reached any view model.
                case AppEvent.PrepareReservation:
                    AppTrace.Debug("Enter PrepareReservation of EventDispatcher:", "[VM:EventDispatcher]");
                    if (PrepareReservation != null)
                    {
                        // This middle trace appears only when at least one PrepareReservation
                        // handler is attached.
                        AppTrace.Debug("PrepareReservation of EventDispatcher:PrepareReservation != null", "[VM:EventDispatcher]");
                        PrepareReservation(sender, args);
                    }
                    // The exit trace follows all handlers, so the time between this line and the
                    // entry line covers the subscribers' work.
                    AppTrace.Debug("Exit PrepareReservation of EventDispatcher:", "[VM:EventDispatcher]");
                    break;

                // StartUpForReservation and StartUpForReservationICommand, near the end, are
                // distinct values and events. Listening to one does not catch the other.
                case AppEvent.StartUpForReservation:
                    if (StartUpForReservation != null)
                    {
                        StartUpForReservation(sender, args);
                    }
                    break;

                // DuplicatedExecutableReservation is forwarded without any duplicate check of its
                // own. Deciding what to do about the duplicates is left to subscribers.
                case AppEvent.DuplicatedExecutableReservation:
                    if (DuplicatedExecutableReservation != null)
                    {
                        DuplicatedExecutableReservation(sender, args);
                    }
                    break;

                // RequestStopRecord is a request, not a report, yet it is handled like every other
                // case. Subscribers receive it, and this method gives nothing back to the model.
                case AppEvent.RequestStopRecord:
                    if (RequestStopRecord != null)
                    {
                        RequestStopRecord(sender, args);
                    }
                    break;

                // ReservationAdd, ReservationUpdate and ReservationDeleted are routed
                // independently. No reservation list is kept here to check that an update or
                // delete refers to a known reservation.
                case AppEvent.ReservationAdd:
                    if (ReservationAdd != null)
                    {
                        ReservationAdd(sender, args);
                    }
                    break;

                // ReservationUpdate reaches only its own subscriber list; handlers for
                // ReservationAdd are not called.
                case AppEvent.ReservationUpdate:
                    if (ReservationUpdate != null)
                    {
                        ReservationUpdate(sender, args);
                    }
                    break;

                // ReservationDeleted and ReservationsDeleted, next, differ by one letter but are
                // separate AppEvent values and events. Subscribing to one does not catch the
                // other.
                case AppEvent.ReservationDeleted:
                    if (ReservationDeleted != null)
                    {
                        ReservationDeleted(sender, args);
                    }
                    break;

                // ReservationsDeleted is not expanded into one ReservationDeleted per item.
                // Subscribers receive it once, with whatever list the model supplied.
                case AppEvent.ReservationsDeleted:
                    if (ReservationsDeleted != null)
                    {
                        ReservationsDeleted(sender, args);
                    }
                    break;

                // ProgramScanStart, Progress, Abort and Complete are dispatched without state. A
                // view model showing scan progress must pair them itself and cope with a Complete
                // or Abort arriving without a Start.
                case AppEvent.ProgramScanStart:
                    if (ProgramScanStart != null)
                    {
                        ProgramScanStart(sender, args);
                    }
                    break;

                // ProgramScanProgress may arrive many times. Each call runs the subscribers
                // synchronously, so heavy handlers slow the scan notifications.
                case AppEvent.ProgramScanProgress:
                    if (ProgramScanProgress != null)
                    {
                        ProgramScanProgress(sender, args);
                    }
                    break;

                // The case label is ProgramScanAbort, but the event raised is ProgramScanAborted.
                // A search for one name will not find the other.
                case AppEvent.ProgramScanAbort:
                    if (ProgramScanAborted != null)
                    {
                        ProgramScanAborted(sender, args);
                    }
                    break;

                // ProgramScanComplete is forwarded as it is; no scan state is cleared here.
                case AppEvent.ProgramScanComplete:
                    if (ProgramScanComplete != null)
                    {
                        ProgramScanComplete(sender, args);
                    }
                    break;

                // The EMM collection events follow the same stateless Start, Complete and Abort
                // shape as the program scan, with no Progress event of their own.
                case AppEvent.EmmCollectionStart:
                    if (EmmCollectionStart != null)
                    {
                        EmmCollectionStart(sender, args);
                    }
                    break;

                // EmmCollectionComplete is raised only if someone is attached at that moment.
                case AppEvent.EmmCollectionComplete:
                    if (EmmCollectionComplete != null)
                    {
                        EmmCollectionComplete(sender, args);
                    }
                    break;

                // EmmCollectionAbort is forwarded even if no EmmCollectionStart was dispatched.
                case AppEvent.EmmCollectionAbort:
                    if (EmmCollectionAbort != null)
                    {
                        EmmCollectionAbort(sender, args);
                    }
                    break;

                // The frequency auto-tuning events use their own subscriber lists, distinct from
                // ProgramScan and EmmCollection, even though the three sets have the same shape.
                case AppEvent.FrequencyAutoTuningStart:
                    if (FrequencyAutoTuningStart != null)
                    {
                        FrequencyAutoTuningStart(sender, args);
                    }
                    break;

                // FrequencyAutoTuningComplete passes the model's list through unchanged.
                case AppEvent.FrequencyAutoTuningComplete:
                    if (FrequencyAutoTuningComplete != null)
                    {
                        FrequencyAutoTuningComplete(sender, args);
                    }
                    break;

                // FrequencyAutoTuningAbort keeps no record, so a later Start is dispatched
                // normally.
                case AppEvent.FrequencyAutoTuningAbort:
                    if (FrequencyAutoTuningAbort != null)
                    {
                        FrequencyAutoTuningAbort(sender, args);
                    }
                    break;

                // NewMail is forwarded once per model notification. Unread counts, if needed, are
                // kept by subscribers.
                case AppEvent.NewMail:
                    if (NewMail != null)
                    {
                        NewMail(sender, args);
                    }
                    break;

                // SignalLevelRecovered has no paired loss event in this dispatcher. Subscribers
                // learn of recovery only from this event.
                case AppEvent.SignalLevelRecovered:
                    if (SignalLevelRecovered != null)
                    {
                        SignalLevelRecovered(sender, args);
                    }
                    break;

                // UpperLayerSwitched is handled identically to LowerLayerSwitched but on its own
                // subscriber list.
                case AppEvent.UpperLayerSwitched:
                    if (UpperLayerSwitched != null)
                    {
                        UpperLayerSwitched(sender, args);
                    }
                    break;

                // ServiceUpdate, ServiceAppeared and ServiceDisappeared are routed independently.
                // No service list is kept here, so subscribers must build their own view from
                // these events.
                case AppEvent.ServiceUpdate:
                    if (ServiceUpdate != null)
                    {
                        ServiceUpdate(sender, args);
                    }
                    break;

                // ServiceAppeared may be raised for a service already announced. No duplicate
                // check is done.
                case AppEvent.ServiceAppeared:
                    if (ServiceAppeared != null)
                    {
                        ServiceAppeared(sender, args);
                    }
                    break;

                // ServiceDisappeared is forwarded even if no matching ServiceAppeared was
                // dispatched.
                case AppEvent.ServiceDisappeared:
                    if (ServiceDisappeared != null)
                    {
                        ServiceDisappeared(sender, args);
                    }
                    break;

                // RequireChannelScan only notifies subscribers. This method does not start a scan
                // itself.
                case AppEvent.RequireChannelScan:
                    if (RequireChannelScan != null)
                    {
                        RequireChannelScan(sender, args);
                    }
                    break;

                // VideoProtectionError is the one case that changes the argument list. Subscribers
                // receive the model's items followed by one extra callback element.
                case AppEvent.VideoProtectionError:
                    // The copy is built only when someone is listening, so no allocation happens
                    // for an unobserved notification.
                    if (VideoProtectionError != null)
                    {
                        // The handled flag starts as false for each dispatch. A fresh closure is
                        // made per notification, so a value set during one error never carries
                        // over to the next.
                        bool handled = false;
                        // The callback both reads and writes handled. Passing null leaves it
                        // unchanged and returns it; passing a value stores and returns it. Trace:
                        // arg(null) returns false, then arg(true) sets and returns true, and a
                        // later arg(null) returns true. All VideoProtectionError handlers share
                        // this one closure, so each handler can see what earlier ones stored.
                        var arg = new Func<bool?, bool>(p => handled = p ?? handled);
                        // Concat appends the callback after the model's items, and ToList
                        // materializes the result at once. With three items in args, copy has
                        // four, and the callback is copy[3], the last element. AsReadOnly keeps
                        // the same collection type the other cases pass, and the model's own list
                        // is left unchanged.
                        var copy = args.Concat(Enumerable.Repeat<object>(arg, 1)).ToList().AsReadOnly();

                        // Subscribers find the callback as the last element; they should cast it
                        // to Func<bool?, bool> before calling it.
                        VideoProtectionError(sender, copy);
                    }
                    break;

                // AudioProtectionError receives the model's list unchanged, with no trailing
                // callback. A handler written for VideoProtectionError cannot assume the same
                // layout here.
                case AppEvent.AudioProtectionError:
                    if (AudioProtectionError != null)
                    {
                        AudioProtectionError(sender, args);
                    }
                    break;

                // DisplayModeChanged is forwarded with no record of the previous mode.
                case AppEvent.DisplayModeChanged:
                    if (DisplayModeChanged != null)
                    {
                        DisplayModeChanged(sender, args);
                    }
                    break;

                // SessionLocked does not pause dispatch. Notifications that arrive while the
                // session is locked are still raised to subscribers.
                case AppEvent.SessionLocked:
                    if (SessionLocked != null)
                    {
                        SessionLocked(sender, args);
                    }
                    break;

                // SessionUnlocked is not required to follow SessionLocked; each is raised whenever
                // the model reports it.
                case AppEvent.SessionUnlocked:
                    if (SessionUnlocked != null)
                    {
                        SessionUnlocked(sender, args);
                    }
                    break;

                // ConsoleDisconnected and ConsoleConnected are independent events. No connection
                // state is tracked here.
                case AppEvent.ConsoleDisconnected:
                    if (ConsoleDisconnected != null)
                    {
                        ConsoleDisconnected(sender, args);
                    }
                    break;

                // ConsoleConnected is dispatched even when no disconnection was seen before it.
                case AppEvent.ConsoleConnected:
                    if (ConsoleConnected != null)
                    {
                        ConsoleConnected(sender, args);
                    }
                    break;

                // RemoteDisconnected has no matching connected event in this dispatcher.
                case AppEvent.RemoteDisconnected:
                    if (RemoteDisconnected != null)
                    {
                        RemoteDisconnected(sender, args);
                    }
                    break;

                // AudioVolumeChanged forwards the model's list. The dispatcher does not read or
                // clamp any volume value.
                case AppEvent.AudioVolumeChanged:
                    if (AudioVolumeChanged != null)
                    {
                        AudioVolumeChanged(sender, args);
                    }
                    break;

                // AudioDecodeModeChanged uses its own subscriber list, separate from
                // AudioInfoUpdate.
                case AppEvent.AudioDecodeModeChanged:
                    if (AudioDecodeModeChanged != null)
                    {
                        AudioDecodeModeChanged(sender, args);
                    }
                    break;

                // UvpShort is forwarded like any other notification, with no special handling or
                // trace.
                case AppEvent.UvpShort:
                    if (UvpShort != null)
                    {
                        UvpShort(sender, args);
                    }
                    break;

                // RequestSetAwayMode and RequestCancelAwayMode are separate requests. Nothing here
                // prevents a cancel without a preceding set.
                case AppEvent.RequestSetAwayMode:
                    if (RequestSetAwayMode != null)
                    {
                        RequestSetAwayMode(sender, args);
                    }
                    break;

                // RequestCancelAwayMode is raised synchronously, so its handlers finish before the
                // model's call returns.
                case AppEvent.RequestCancelAwayMode:
                    if (RequestCancelAwayMode != null)
                    {
                        RequestCancelAwayMode(sender, args);
                    }
                    break;

                // PartitionListUpdate passes the list by reference. Subscribers see the same items
                // the model holds.
                case AppEvent.PartitionListUpdate:
                    if (PartitionListUpdate != null)
                    {
                        PartitionListUpdate(sender, args);
                    }
                    break;

                // FatalError does not stop the dispatcher. Later notifications are still routed to
                // their subscribers as usual.
                case AppEvent.FatalError:
                    if (FatalError != null)
                    {
                        FatalError(sender, args);
                    }
                    break;

                // VideoDimensionChange is forwarded with no comparison against earlier dimensions,
                // so repeated sizes reach subscribers again.
                case AppEvent.VideoDimensionChange:
                    if (VideoDimensionChange != null)
                    {
                        VideoDimensionChange(sender, args);
                    }
                    break;

                // RequestFinishSDK only notifies. This method does not detach handlers or shut
                // anything down.
                case AppEvent.RequestFinishSDK:
                    if (RequestFinishSDK != null)
                    {
                        RequestFinishSDK(sender, args);
                    }
                    break;

                // RequestAppShutdownforLowMemory and RequestFinishSDK are separate events, so a
                // shutdown routine must subscribe to each one that applies.
                case AppEvent.RequestAppShutdownforLowMemory:
                    if (RequestAppShutdownforLowMemory != null)
                    {
                        RequestAppShutdownforLowMemory(sender, args);
                    }
                    break;
                // DetectRemoteScreenApp is raised whenever the model reports it, with no check for
                // repeats.
                case AppEvent.DetectRemoteScreenApp:
                    if (DetectRemoteScreenApp != null)
                    {
                        DetectRemoteScreenApp(sender, args);
                    }
                    break;
                // StartExtract, ExtractProgress and ExtractComplete form another stateless set.
                // Nothing ensures Complete follows Start, and there is no abort event for
                // extraction here.
                case AppEvent.StartExtract:
                    if (StartExtract != null)
                    {
                        StartExtract(sender, args);
                    }
                    break;
                // ExtractProgress may arrive many times, and each call runs every handler
                // synchronously.
                case AppEvent.ExtractProgress:
                    if (ExtractProgress != null)
                    {
                        ExtractProgress(sender, args);
                    }
                    break;
                // ExtractComplete is raised only if a subscriber is present at that moment.
                case AppEvent.ExtractComplete:
                    if (ExtractComplete != null)
                    {
                        ExtractComplete(sender, args);
                    }
                    break;
                // EditorUpdatedDB is a separate event from the editor start and stop notices that
                // follow.
                case AppEvent.EditorUpdatedDB:
                    if (EditorUpdatedDB != null)
                    {
                        EditorUpdatedDB(sender, args);
                    }
                    break;
                // EditorProcessStarted and EditorProcessTerminated are not paired here. A
                // terminate is forwarded even without a recorded start.
                case AppEvent.EditorProcessStarted:
                    if (EditorProcessStarted != null)
                    {
                        EditorProcessStarted(sender, args);
                    }
                    break;
                // EditorProcessTerminated passes the model's list through unchanged.
                case AppEvent.EditorProcessTerminated:
                    if (EditorProcessTerminated != null)
                    {
                        EditorProcessTerminated(sender, args);
                    }
                    break;
                // The thumbnail events follow the same Start, Progress and Complete shape as
                // extraction, without an abort case.
                case AppEvent.ThumbnailCreateStart:
                    if (ThumbnailCreateStart != null)
                    {
                        ThumbnailCreateStart(sender, args);
                    }
                    break;
                // ThumbnailCreateProgress subscribers share one args instance per notification.
                case AppEvent.ThumbnailCreateProgress:
                    if (ThumbnailCreateProgress != null)
                    {
                        ThumbnailCreateProgress(sender, args);
                    }
                    break;
                // ThumbnailCreateComplete is dispatched without any check that creation was
                // started.
                case AppEvent.ThumbnailCreateComplete:
                    if (ThumbnailCreateComplete != null)
                    {
                        ThumbnailCreateComplete(sender, args);
                    }
                    break;
                // TunerDetached is a distinct AppEvent from BoardLostError near the top. Each
                // reaches only its own subscribers.
                case AppEvent.TunerDetached:
                    if (TunerDetached != null)
                    {
                        TunerDetached(sender, args);
                    }
                    break;
                // LNBPowerRecover has no matching power-loss event in this dispatcher.
                case AppEvent.LNBPowerRecover:
                    if (LNBPowerRecover != null)
                    {
                        LNBPowerRecover(sender, args);
                    }
                    break;
                // ChangeExternalLNAState forwards the model's list; the dispatcher does not read
                // the state value.
                case AppEvent.ChangeExternalLNAState:
                    if (ChangeExternalLNAState != null)
                    {
                        ChangeExternalLNAState(sender, args);
                    }
                    break;
                // SdkDisposed does not clear any subscriber list. Handlers stay attached until
                // they remove themselves, and notifications arriving afterwards are still
                // dispatched.
                case AppEvent.SdkDisposed:
                    if (SdkDisposed != null)
                    {
                        SdkDisposed(sender, args);
                    }
                    break;
                // EventSourceUpdate is separate from EventUpdate and EventScheduleUpdate, and
                // needs its own subscription.
                case AppEvent.EventSourceUpdate:
                    if (EventSourceUpdate != null)
                    {
                        EventSourceUpdate(sender, args);
                    }
                    break;
                // The reservation sync events are stateless here. A ReservationSyncError can
                // arrive without a Start, and Complete and Error are not mutually excluded by this
                // code.
                case AppEvent.ReservationSyncStart:
                    if (ReservationSyncStart != null)
                    {
                        ReservationSyncStart(sender, args);
                    }
                    break;
                // ReservationSyncComplete is raised only when a handler is attached.
                case AppEvent.ReservationSyncComplete:
                    if (ReservationSyncComplete != null)
                    {
                        ReservationSyncComplete(sender, args);
                    }
                    break;
                // ReservationSyncError is forwarded like the other notifications, with no extra
                // trace.
                case AppEvent.ReservationSyncError:
                    if (ReservationSyncError != null)
                    {
                        ReservationSyncError(sender, args);
                    }
                    break;
                // SyncReservationAdd and ReservationAdd are separate AppEvent values. A handler
                // for one is not called for the other.
                case AppEvent.SyncReservationAdd:
                    if (SyncReservationAdd != null)
                    {
                        SyncReservationAdd(sender, args);
                    }
                    break;
                // StartUpForReservationICommand reaches a different subscriber list than
                // StartUpForReservation.
                case AppEvent.StartUpForReservationICommand:
                    if (StartUpForReservationICommand != null)
                    {
                        StartUpForReservationICommand(sender, args);
                    }
                    break;
                // SettingSyncStart, SettingSyncComplete and SettingSyncError mirror the
                // reservation sync set but use their own events.
                case AppEvent.SettingSyncStart:
                    if (SettingSyncStart != null)
                    {
                        SettingSyncStart(sender, args);
                    }
                    break;
                // SettingSyncComplete is dispatched without any record of a prior start.
                case AppEvent.SettingSyncComplete:
                    if (SettingSyncComplete != null)
                    {
                        SettingSyncComplete(sender, args);
                    }
                    break;
                // SettingSyncError does not halt later dispatches.
                case AppEvent.SettingSyncError:
                    if (SettingSyncError != null)
                    {
                        SettingSyncError(sender, args);
                    }
                    break;
                // DeviceDeleted, DeviceDetected and DeviceRemoved are three separate events. No
                // device list is kept here.
                case AppEvent.DeviceDeleted:
                    if (DeviceDeleted != null)
                    {
                        DeviceDeleted(sender, args);
                    }
                    break;
                // DeviceDetected may repeat for the same device; no duplicate filtering is done.
                case AppEvent.DeviceDetected:
                    if (DeviceDetected != null)
                    {
                        DeviceDetected(sender, args);
                    }
                    break;
                // DeviceRemoved and DeviceDeleted are distinct values, and a subscriber must
                // attach to each one it cares about.
                case AppEvent.DeviceRemoved:
                    if (DeviceRemoved != null)
                    {
                        DeviceRemoved(sender, args);
                    }
                    break;
                // AppSettingChanged forwards the model's list. The dispatcher neither stores nor
                // compares setting values.
                case AppEvent.AppSettingChanged:
                    if (AppSettingChanged != null)
                    {
                        AppSettingChanged(sender, args);
                    }
                    break;
                // ChangeRecordingLEDEnabled only passes the request on; this method applies
                // nothing itself.
                case AppEvent.ChangeRecordingLEDEnabled:
                    if (ChangeRecordingLEDEnabled != null)
                    {
                        ChangeRecordingLEDEnabled(sender, args);
                    }
                    break;
                // ChangeLnbSetting is forwarded to its own subscribers, separate from
                // LNBPowerRecover.
                case AppEvent.ChangeLnbSetting:
                    if (ChangeLnbSetting != null)
                    {
                        ChangeLnbSetting(sender, args);
                    }
                    break;
                // ChangeAutoBootSetting uses the same null-guarded raise as the other setting
                // events.
                case AppEvent.ChangeAutoBootSetting:
                    if (ChangeAutoBootSetting != null)
                    {
                        ChangeAutoBootSetting(sender, args);
                    }
                    break;
                // WriterProcessStarted and WriterProcessTerminated are not paired here, just like
                // the editor events.
                case AppEvent.WriterProcessStarted:
                    if (WriterProcessStarted != null)
                    {
                        WriterProcessStarted(sender, args);
                    }
                    break;
                // WriterProcessTerminated is raised synchronously on the caller's thread.
                case AppEvent.WriterProcessTerminated:
                    if (WriterProcessTerminated != null)
                    {
                        WriterProcessTerminated(sender, args);
                    }
                    break;
                // FavoriteChannelUpdated subscribers get the model's list by reference.
                case AppEvent.FavoriteChannelUpdated:
                    if (FavoriteChannelUpdated != null)
                    {
                        FavoriteChannelUpdated(sender, args);
                    }
                    break;
                // FirstPreferViewVisibleChanged is forwarded without storing the visibility value.
                case AppEvent.FirstPreferViewVisibleChanged:
                    if (FirstPreferViewVisibleChanged != null)
                    {
                        FirstPreferViewVisibleChanged(sender, args);
                    }
                    break;
                // ReceiverInitialized is separate from InitializeComplete at the top, and the two
                // are routed to different subscribers.
                case AppEvent.ReceiverInitialized:
                    if (ReceiverInitialized != null)
                    {
                        ReceiverInitialized(sender, args);
                    }
                    break;
                // EventScheduleUpdate is the only event started with an empty delegate. Outside
                // code can only add or remove handlers, and nobody else holds that anonymous
                // delegate to remove it, so the list stays non-empty and the call needs no null
                // check.
                case AppEvent.EventScheduleUpdate:
                    // The empty delegate runs first, then any handlers attached with +=. With no
                    // other subscribers, the call does nothing and does not throw.
                    EventScheduleUpdate(sender, args);
                    // This is the last case; values not matched above fall out of the switch to
                    // the exit trace.
                    break;
            }

            // Reached after the switch for both dispatched and unmatched AppEvent values. It is
            // not reached if a subscriber threw.
            AppTrace.Debug("Exit ModelEventHandler", "[VM:EventDispatcher]");
        }
    }
}
