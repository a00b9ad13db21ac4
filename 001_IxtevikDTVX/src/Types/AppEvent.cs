/*
 * Enumerates the kinds of event the application reports on screen. They are grouped by area with
 * blank lines: SDK initialization, tuning, CAS, recording, downloads, scans, Hybridcast,
 * reservations, disc writing, checkout, sessions, extraction, sync, devices and thumbnails. No
 * member sets a value except through position, so each takes the next integer from zero:
 * InitializeError is 0, InitializeComplete is 1, and so on. Inserting, removing or reordering a
 * member shifts the value of every member after it. That matters to any code that stores, logs or
 * compares these values as integers.
 */
namespace Ixtevik.DTV_X.Types
{
    /// <summary>画面上に通知するイベントの種類を定義する</summary>
    public enum AppEvent
    {
        /// <summary>SDK初期化に失敗した。</summary>
        InitializeError,
        /// <summary>SDKの初期化が完了した(地デジ・BS・CSすべて初期化完了)</summary>
        InitializeComplete,
        /// <summary>SDK未初期化(初期設定完了・チャン一完了・SD再生のみ可能な状態)</summary>
        InitializeCompleteWithoutSdk,
        /// <summary>セッションシャットダウンを通知。</summary>
        SessionEnding,
        /// <summary>ボードの消失を通知。</summary>
        BoardLostError,
        /// <summary>CASの契約状態が不明であることを通知。</summary>
        CasContractUnknown,
        /// <summary>BSアナログ放送の郵便番号桁指定が不正であることを通知。</summary>
        BadGroupTableNumberError,
        /// <summary>SDKによって開放された</summary>
        SdkDisposed,
        /// <summary>デバイス検出完了</summary>
        DeviceDetectionComplete,

        /// <summary>チューナー同期が確立したことを通知。</summary>
        TunerSynchronized,
        /// <summary>番組のビデオ情報が変更されたことを通知。</summary>
        VideoInfoUpdate,
        /// <summary>番組のオーディオ情報が変更されたことを通知。</summary>
        AudioInfoUpdate,
        /// <summary>AWPまたはパススルーが有効となったことを通知。</summary>
        AudioDecodeModeChanged,
        /// <summary>番組の字幕情報が更新されたことを通知。</summary>
        SubtitleLanguageUpdate,
        /// <summary>番組のスーパーインポーズ情報が更新されたことを通知。</summary>
        TextSuperLanguageUpdate,

        /// <summary>チャンネル選局が完了したことを通知。</summary>
        ChannelSelectComplete,
        /// <summary>チャンネル選局が失敗したことを通知。</summary>
        ChannelSelectFailed,
        /// <summary>EPG情報が更新されたことを通知。</summary>
        EventUpdate,
        /// <summary>番組がペアレンタル制限がかけられていることを通知(CAS処理とは無関係)。</summary>
        ParentalControl,
        /// <summary>ペアレンタル制限が外れたことを通知(CAS処理とは無関係)。</summary>
        ParentalLevelUnsetting,
        /// <summary>ペアレンタルレベルセットが完了したことを通知</summary>
        ParentalLevelSetComplete,
        /// <summary>ARIB処理に致命的なエラーが発生したことを通知。</summary>
        AribError,
        /// <summary>CAS処理でCAメッセージの表示要求を受け取ったことを通知。</summary>
        CasError,
        /// <summary>CAS処理で視聴状態の変化を受け取ったことを通知。</summary>
        CasStateChanged,
        /// <summary>カードレスシステムで動作しているときに、受信機のCASIDからカードを利用する際は、コントローラID始まりに置換するイベント。</summary>
        CASubstitution,

        /// <summary>コンテンツが追加されたことを通知。</summary>
        ContentAdd,
        /// <summary>コンテンツ情報が更新されたことを通知。</summary>
        ContentUpdate,

        /// <summary>録画開始が完了したことを通知。</summary>
        StartRecord,
        /// <summary>録画終了が完了したことを通知。</summary>
        StopRecord,
        /// <summary>分割録画(フラグメンテッド録画)の開始が完了したことを通知。</summary>
        StartTrackingEvent,
        /// <summary>なんらかの原因で録画ファイルの分割が行われたことを通知。</summary>
        DivideRecord,
        /// <summary>録画リレー処理が終了したことを通知。</summary>
        ReliefRecord,
        /// <summary>録画リレーが動作しているときに映像を視聴する場合に、映像コンポーネントとストリームタグのリストを含むイベント。</summary>
        ViewEventRelay,
        /// <summary>録画リレーが動作しているときに映像を録画する場合に、映像コンポーネントとストリームタグのリストを含むイベント。</summary>
        RecordEventRelay,
        /// <summary>BSアナログ・地上アナログのレイヤーを切り替えたことを通知。</summary>
        LowerLayerSwitched,
        /// <summary>BSデジタル・地上デジタルのレイヤーを切り替えたことを通知。</summary>
        UpperLayerSwitched,
        /// <summary>禁止されている映像出力を検出したことを通知。</summary>
        VideoProtectionError,
        /// <summary>禁止されている音声出力を検出したことを通知。</summary>
        AudioProtectionError,
        /// <summary>コンテンツの検証エラーを通知。</summary>
        ContentVerificationError,

        /// <summary>ダウンロード処理での通知を通知。</summary>
        DownloadNotification,
        /// <summary>ダウンロード処理が開始されたことを通知。</summary>
        DownloadStart,
        /// <summary>ダウンロード処理が正常終了したことを通知。</summary>
        DownloadComplete,
        /// <summary>ダウンロード処理が中断されたことを通知。</summary>
        DownloadAbort,

        /// <summary>周波数自動チューニングの実行が開始したことを通知。</summary>
        FrequencyAutoTuningStart,
        /// <summary>周波数自動チューニングの実行が完了したことを通知。</summary>
        FrequencyAutoTuningComplete,
        /// <summary>周波数自動チューニングの実行が中断されたことを通知。</summary>
        FrequencyAutoTuningAbort,
        /// <summary>チャンネルスキャン開始したことを通知。</summary>
        ChannelScanStart,
        /// <summary>チャンネルスキャン進捗したことを通知。</summary>
        ChannelScanProgress,
        /// <summary>チャンネルスキャンが完了したことを通知。</summary>
        ChannelScanComplete,
        /// <summary>チャンネルスキャンが中断されたことを通知。</summary>
        ChannelScanAbort,

        /// <summary>ハイブリッドキャストからチャンネル変更要求を受け取ったことを通知。</summary>
        BrowserChangeChannel,
        /// <summary>ハイブリッドキャストからチャンネル変更解除要求を受け取ったことを通知。</summary>
        BrowserAbortChangeChannel,
        /// <summary>ハイブリッドキャストのデータ受信中であることを通知。</summary>
        BrowserDataReceiving,
        /// <summary>ハイブリッドキャストの全データを受け取ったことを通知。</summary>
        BrowserDataReceived,
        /// <summary>ハイブリッドキャストの紐づけが解除されたことを通知。</summary>
        BrowserStateUnlink,
        /// <summary>ハイブリッドキャストからTLSを求められたことを通知。</summary>
        BrowserTlsRequest,
        /// <summary>ハイブリッドキャストから接続要求を求められたことを通知。</summary>
        BrowserConnectRequest,
        /// <summary>ハイブリッドキャストから送信要求を求められたことを通知。</summary>
        BrowserTransmitRequest,
        /// <summary>ハイブリッドキャストでエラーが発生したことを通知。</summary>
        BrowserError,
        /// <summary>ハイブリッドキャストから入力フォーム表示要求を求められたことを通知。</summary>
        BrowserOpenInputText,
        /// <summary>ハイブリッドキャストから入力フォーム表示消去要求を求められたことを通知。</summary>
        BrowserCloseInputText,

        /// <summary>フラグメンテッド録画で終端に達したことを通知。</summary>
        EndOfStream,

        /// <summary>再生倍速を変更したことを通知。</summary>
        PlayRateChanged,
        /// <summary>ユーザーによる画面ガイド設定を変更したことを通知。</summary>
        AutoDisplayMessageUpdate,
        /// <summary>チャンネルロゴ情報を更新したことを通知。</summary>
        LogoUpdate,

        /// <summary>予約機能のアプリが起動したことを通知(予約起動開始前に通知される)。</summary>
        PrepareReservation,
        /// <summary>予約アプリが起動したことを通知(起動完了)</summary>
        StartUpForReservation,
        /// <summary>予約機能のアプリが起動したことを通知(視聴のみ予約)。</summary>
        StartUpForReservationPreview,
        /// <summary>予約機能のアプリが起動したことを通知(録画のみ予約)。</summary>
        StartUpForReservationRecord,
        /// <summary>予約機能のアプリが起動したことを通知(番組スキャン予約)。</summary>
        StartUpForReservationProgramScan,
        /// <summary>予約機能のアプリが起動したことを通知(周波数自動チューニング)。</summary>
        StartUpForReservationFrequencyAutoTuning,
        /// <summary>予約アプリが起動したことを通知(ICommand受信機連携)</summary>
        StartUpForReservationICommand,
        /// <summary>同一時間帯の予約が実行可能か通知</summary>
        DuplicatedExecutableReservation,
        /// <summary>録画停止の要求を通知</summary>
        RequestStopRecord,
        /// <summary>実施されなかった予約(コンフリクト等)を通知</summary>
        NotExecutedReservation,
        /// <summary>予約が追加された</summary>
        ReservationAdd,
        /// <summary>予約が更新された</summary>
        ReservationUpdate,
        /// <summary>予約が削除された</summary>
        ReservationDeleted,
        /// <summary>予約が複数削除された</summary>
        ReservationsDeleted,
        /// <summary>アウェイモードの設定要求を通知</summary>
        RequestSetAwayMode,
        /// <summary>アウェイモードの解除要求を通知</summary>
        RequestCancelAwayMode,
        /// <summary>
        /// Notifies that the type of a reservation changed. It is the last member of the
        /// reservation group that begins at PrepareReservation, so its value is one above
        /// RequestCancelAwayMode.
        /// </summary>
        ReservationTypeChanged,

        /// <summary>地上波のサービススキャンが完了したことを通知。</summary>
        BoardScanComplete,
        /// <summary>地上波のサービススキャンが中断されたことを通知。</summary>
        BoardScanAbort,
        /// <summary>ARIBに準拠した番組表のサービス情報の上書き通知イベント。</summary>
        ServiceUpdate,
        /// <summary>受信機内のサービスリストにサービスが追加されたことを通知。</summary>
        ServiceAppeared,
        /// <summary>受信機内のサービスリストからサービスが削除されたことを通知。</summary>
        ServiceDisappeared,
	    /// <summary>
	    /// Asks for a channel scan. Its name matches ReceiverMessageType.RequireChannelScan, just
	    /// as the ServiceUpdate, ServiceAppeared and ServiceDisappeared members above match that
	    /// enum. The two enums number these members differently: there they are 0 to 3, here they
	    /// sit far down the list. Any mapping between them must therefore go by name, not by
	    /// integer value.
	    /// </summary>
	    RequireChannelScan,
        /// <summary>番組スキャン開始したことを通知。</summary>
        ProgramScanStart,
        /// <summary>番組スキャン進捗したことを通知。</summary>
        ProgramScanProgress,
        /// <summary>番組スキャンが完了したことを通知。</summary>
        ProgramScanComplete,
        /// <summary>番組スキャンが中断されたことを通知。</summary>
        ProgramScanAbort,
        /// <summary>EPG番組表の更新が発生したことを通知するイベント。</summary>
        EventSourceUpdate,

        /// <summary>書き込みの開始に失敗したことを通知。</summary>
        WritingStartError,
        /// <summary>書き込み処理が正常に完了したことを通知。</summary>
        WritingTaskFinish,
        /// <summary>媒体の容量が不足したことを通知。</summary>
        DiscFull,
        /// <summary>書き込み開始を通知。</summary>
        WritingStart,
        /// <summary>媒体のファイナライズが終了したことを通知。</summary>
        DiscFinalized,
        /// <summary>書き込みの進捗状況を通知。</summary>
        WritingProgress,
        /// <summary>書き込み処理が異常終了したことを通知。</summary>
        WritingTaskAbnormalClose,
        /// <summary>ユーザーが中断要求を発行したことを通知。</summary>
        WritingUserAbort,
        /// <summary>媒体の分け目が発生したことを通知。</summary>
        DiscSplitPoint,
        /// <summary>媒体の残り容量情報を通知。</summary>
        DiscFlushInformation,
        /// <summary>オリジナルフォルダに格納できるファイル数が最大値に達したことを通知。</summary>
        OriginalPlayItemOverflow,
        /// <summary>ユーザー定義フォルダに格納できるファイル数が上限値に達したことを通知。</summary>
        UserDefinedPlayItemOverflow,
        /// <summary>オリジナルフォルダとユーザー定義フォルダの合計が格納できるファイル数が上限値に達したことを通知。</summary>
        TotalPlayItemOverflow,
        /// <summary>書き込みドライブのトレイが開いたことを通知。</summary>
        TrayOpened,
        /// <summary>書き込みドライブのトレイが閉じたことを通知。</summary>
        TrayClosed,
        /// <summary>書き込みドライブにディスクが挿入されたことを通知。</summary>
        MediumInserted,
        /// <summary>書き込みドライブのディスクが排出されたことを通知。</summary>
        MediumEjected,
        /// <summary>書き込みドライブが切り離されたことを通知。</summary>
        DriveRemoved,
        /// <summary>ディスクのマウントに失敗したことを通知。</summary>
        MediumMountError,
        /// <summary>鍵交換キーでパッチの適用が完了したことを通知。</summary>
        DownloadKeyPatchComplete,

        /// <summary>ディスクのクローズ処理が完了したことを通知。</summary>
        DiscClosed,
        /// <summary>ディスクの物理フォーマット処理の進捗状況を通知。</summary>
        PhysicalFormatDiscProgress,
        /// <summary>ディスクの論理フォーマット処理の進捗状況を通知。</summary>
        LogicalFormatDiscProgress,
        /// <summary>ディスクのブランク化処理の進捗状況を通知。</summary>
        BlankDiscProgress,
        /// <summary>ディスクのクローズ処理の進捗状況を通知。</summary>
        CloseDiscProgress,
        /// <summary>ディスクのリオープン処理の進捗状況を通知。</summary>
        ReopenDiscProgress,
        /// <summary>書き込みプロセスが起動したことを通知。</summary>
        WriterProcessStarted,
        /// <summary>書き込みプロセスが終了したことを通知。</summary>
        WriterProcessTerminated,
        /// <summary>持ち出しの開始に失敗したことを通知。</summary>
        CheckoutStartError,
        /// <summary>持ち出し開始を通知。</summary>
        MultiplexStart,
        /// <summary>持ち出し処理の進捗状況を通知。</summary>
        MultiplexProgress,
        /// <summary>ファイル転送開始を通知。</summary>
        FileTransferStart,
        /// <summary>ファイル転送処理の進捗状況を通知。</summary>
        FileTransferProgress,
        /// <summary>ファイルの分け目が発生したことを通知。</summary>
        FileSplitPoint,
        /// <summary>ファイルに入り切らない映像があったことを通知。</summary>
        FileSizeFull,
        /// <summary>持ち出し処理が正常に完了したことを通知。</summary>
        CheckoutTaskFinish,
        /// <summary>持ち出し処理が異常終了したことを通知。</summary>
        CheckoutTaskAbnormalClose,
        /// <summary>ユーザーが中断要求を発行したことを通知。</summary>
        CheckoutUserAbort,

        /// <summary>トランスコードの開始に失敗したことを通知。</summary>
        TranscodeError,
        /// <summary>電池切れになったことを通知。</summary>
        LowBattery,
        /// <summary>時刻の整合が取れないことを通知。</summary>
        TimeLagDetected,
        /// <summary>新着メールを受信したことを通知。</summary>
        NewMail,

        /// <summary>現行EMMの収集が開始されたことを通知。</summary>
        EmmCollectionStart,
        /// <summary>現行EMMの収集が完了したことを通知。</summary>
        EmmCollectionComplete,
        /// <summary>現行EMMの収集が中断されたことを通知。</summary>
        EmmCollectionAbort,

        /// <summary>起動に成功したパーティションを通知。</summary>
        PartitionIsActive,
        /// <summary>シグナルレベル機能動作中、別の放送種別への切り替え時に受信に復帰したことを通知。</summary>
        SignalLevelRecovered,

        /// <summary>CAS解除要求に対して上限なしで許可したことを通知。</summary>
        CasRestrictionCleared,
        /// <summary>表示モード(縮小表示 or 通常表示)の状態が変更されたことを通知。</summary>
        DisplayModeChanged,

        /// <summary>セッションがロック状態になったことを通知。</summary>
        SessionLocked,
        /// <summary>セッションがアンロック状態になったことを通知。</summary>
        SessionUnlocked,
        /// <summary>コンソールが切り離されたことを通知。</summary>
        ConsoleDisconnected,
        /// <summary>コンソールが接続されたことを通知。</summary>
        ConsoleConnected,
        /// <summary>リモート接続が行われたことを通知。</summary>
        RemoteConnected,
        /// <summary>リモート接続が解除されたことを通知。</summary>
        RemoteDisconnected,
        /// <summary>音量が変更されたことを通知。</summary>
        AudioVolumeChanged,
        /// <summary>瞬間停電を検知したことを通知。</summary>
        UvpShort,
        /// <summary>パーティション構成一覧が更新されたことを通知。</summary>
        PartitionListUpdate,
        /// <summary>致命的なエラーを検知したことを通知。</summary>
        FatalError,
        /// <summary>起動可能なパーティション不在のため、移動による起動をリクエストするイベント。</summary>
        RequestBootDtvSdMove,
	    /// <summary>
	    /// Notifies that the video dimensions changed. It sits among the session and partition
	    /// events rather than with VideoInfoUpdate in the tuning group, so its value comes right
	    /// after RequestBootDtvSdMove.
	    /// </summary>
	    VideoDimensionChange,

        /// <summary>SDKの終了によるアプリシャットダウン要求を受け取ったことを通知。</summary>
        RequestFinishSDK,
        /// <summary>ボード側の電源状態にエラーが発生したことを通知。</summary>
        BoardPowerStatusError,
        /// <summary>アンテナ電源供給が回復したことを通知。</summary>
        LNBPowerRecover,
        /// <summary>外部LNA(外部増幅器)の状態変化を通知。</summary>
        ChangeExternalLNAState,
        /// <summary>メモリー不足によるアプリシャットダウンを通知。</summary>
        RequestAppShutdownforLowMemory,
        /// <summary>リモート視聴スクリーンを検出したことを通知。</summary>
        DetectRemoteScreenApp,
        /// <summary>ハイブリッドキャストURIの遷移先拒否を通知。</summary>
        HybridcastDenyRedirect,
        /// <summary>デバイスが削除されたことを通知する。</summary>
        DeviceDeleted,
    /// <summary>ハイブリッドキャストエラーを通知</summary>
    HybridcastError,
        /// <summary>展開開始を通知。</summary>
        StartExtract,
        /// <summary>展開の進捗状況を通知。</summary>
        ExtractProgress,
        /// <summary>展開が正常に完了したことを通知。</summary>
        ExtractComplete,
        /// <summary>一括展開開始を通知</summary>
        StartBatchExtract,
        /// <summary>一括展開の進捗状況を通知。</summary>
        BatchExtractProgress,
        /// <summary>一括展開が正常に完了したことを通知</summary>
        BatchExtractComplete,
        /// <summary>データベースの更新を通知。</summary>
        EditorUpdatedDB,
        /// <summary>エディタプロセスが起動したことを通知。</summary>
        EditorProcessStarted,
        /// <summary>エディタプロセスが終了したことを通知。</summary>
        EditorProcessTerminated,

        /// <summary>
        /// Marks the start of wireless tuner setup. WirelessTunerSetupComplete is the matching end
        /// event.
        /// </summary>
        WirelessTunerSetupStart,
        /// <summary>
        /// Marks completion of the wireless tuner setup announced by WirelessTunerSetupStart.
        /// </summary>
        WirelessTunerSetupComplete,
        /// <summary>
        /// Marks the start of Wi-Fi setup, paired with WifiSetupComplete.
        /// </summary>
        WifiSetupStart,
        /// <summary>
        /// Marks completion of the Wi-Fi setup announced by WifiSetupStart.
        /// </summary>
        WifiSetupComplete,
        /// <summary>
        /// Notifies that a tuner was detached. It is a separate member from DeviceDeleted and
        /// DeviceRemoved, so a handler for those will not see it.
        /// </summary>
        TunerDetached,

        /// <summary>AP起動状態をReuseSoftAPで受け取ったことを通知する</summary>
        ReuseSoftAP,
        /// <summary>
        /// Notifies that samples are being dropped continually. It sits between ReuseSoftAP and the
        /// sync group.
        /// </summary>
        SampleContinualDrop,

        /// <summary>
        /// Marks the start of a reservation sync. Together with ReservationSyncComplete and
        /// ReservationSyncError it forms a start, success and failure trio, like the setting sync
        /// events below.
        /// </summary>
        ReservationSyncStart,
        /// <summary>
        /// Reports that a reservation sync finished normally. ReservationSyncError is its failure
        /// counterpart.
        /// </summary>
        ReservationSyncComplete,
        /// <summary>
        /// Reports that a reservation sync failed. It is the failure counterpart of
        /// ReservationSyncComplete.
        /// </summary>
        ReservationSyncError,
        /// <summary>
        /// Marks the start of a setting sync. It pairs with SettingSyncComplete and
        /// SettingSyncError in the same way the reservation sync trio does.
        /// </summary>
        SettingSyncStart,
        /// <summary>
        /// Reports that a setting sync finished normally.
        /// </summary>
        SettingSyncComplete,
        /// <summary>
        /// Reports that a setting sync failed. It is the failure counterpart of
        /// SettingSyncComplete.
        /// </summary>
        SettingSyncError,
        /// <summary>
        /// Notifies that a reservation was added by sync. It is a different member from
        /// ReservationAdd in the reservation group, so handlers of one do not receive the other.
        /// </summary>
        SyncReservationAdd,
        /// <summary>
        /// Notifies that the next sync time changed. IRemoteReserve.GetNextSyncTime is the member
        /// that reads that time.
        /// </summary>
        NextSyncTimeUpdate,
        /// <summary>
        /// Requests clearing the dummy sync reservations that IRemoteReserve creates, lists and
        /// deletes one ID at a time.
        /// </summary>
        RequestClearDummySyncReservations,
        /// <summary>
        /// Notifies a change to whether the recording LED is enabled.
        /// </summary>
        ChangeRecordingLEDEnabled,
        /// <summary>
        /// Requests that the CollaborateModule be booted.
        /// </summary>
        RequestBootCollaborateModule,
        /// <summary>
        /// Notifies a change to the LNB setting. Recovery of antenna power is reported separately
        /// by LNBPowerRecover.
        /// </summary>
        ChangeLnbSetting,
        /// <summary>
        /// Notifies a change to the automatic boot setting.
        /// </summary>
        ChangeAutoBootSetting,


        /// <summary>
        /// Asks for a Run registry entry to be added. DeleteRunRegistry is its opposite.
        /// </summary>
        AddRunRegistry,
        /// <summary>
        /// Asks for the Run registry entry to be deleted, undoing AddRunRegistry.
        /// </summary>
        DeleteRunRegistry,
        /// <summary>
        /// Requests that all settings be initialized.
        /// </summary>
        InitAllSetting,

        /// <summary>
        /// Notifies that the receiver time was updated. TimeLagDetected covers the separate case
        /// where times do not agree.
        /// </summary>
        ReceiverTimeUpdate,
        /// <summary>
        /// Notifies that TOT reception completed. It sits next to ReceiverTimeUpdate in the time
        /// group.
        /// </summary>
        TotReceiveComplete,

        /// <summary>
        /// Notifies that a device was detected. DeviceDetectionComplete is declared near the top of
        /// the enum, far from this group. Code that treats a range of values as the detection
        /// events would therefore miss it.
        /// </summary>
        DeviceDetected,
        /// <summary>
        /// Notifies that a device was removed. DeviceDeleted, declared earlier, is a separate
        /// member with its own value.
        /// </summary>
        DeviceRemoved,
        /// <summary>
        /// Marks the start of device detection. The matching completion event,
        /// DeviceDetectionComplete, is declared among the initialization events.
        /// </summary>
        DeviceDetectionStart,

        /// <summary>ボードに記録された記録可能残数がゼロになったことを通知する</summary>
        RemainRecordableCountZero,

        /// <summary>サムネイル動画の生成開始を通知する</summary>
        ThumbnailCreateStart,
        /// <summary>サムネイル動画の生成進捗を通知する</summary>
        ThumbnailCreateProgress,
        /// <summary>サムネイル動画の生成完了を通知する</summary>
        ThumbnailCreateComplete,
        //認知機能の有効・無効を通知する通知
        CognitiveEnableChanged,
        /// <summary>
        /// Notifies that the favorite channels were updated.
        /// </summary>
        FavoriteChannelUpdated,
        /// <summary>
        /// Notifies that the visibility of FirstPreferView changed.
        /// </summary>
        FirstPreferViewVisibleChanged,
        /// <summary>受信機の各機能が初期化完了したことを通知する</summary>
        ReceiverInitialized,
        /// <summary>アプリ設定変更を通知する</summary>
        AppSettingChanged,
        /// <summary>EPG の番組表の一部 (放送種別、サービスID、日付と時間の区切り) が更新されたことを通知する</summary>
        EventScheduleUpdate,


    }
}
