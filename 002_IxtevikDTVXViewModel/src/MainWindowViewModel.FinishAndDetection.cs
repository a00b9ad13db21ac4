/*
 * Decides whether the main window's view model may close, tears it down when it does, and runs
 * feature extraction and interval detection for the content held in m_contentIdForEdit. Closing is
 * a check-then-act sequence. CanFinishApplication or its async twin gathers FinishBlockReasonTypes
 * flags from the tabs. Under s_syncModel, the ref overload of IsBlockFinishAppIfNeed either vetoes
 * at once or adds more flags. When flags remain, the second overload asks the user, or vetoes a
 * recording during shutdown, before the writer and chapter editor are closed. FinishApplication
 * then removes every tab and disposes LayerManager. BlockReasonMessageID is shared state: a veto
 * sets it, and a successful check clears it.
 */
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.DB;
using Ixtevik.DTV_X.Model;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using AppConfig = Ixtevik.DTV_X.Config.AppConfig;

namespace Ixtevik.DTV_X.ViewModel
{
    public partial class MainWindowViewModel : WorkspaceViewModel
    {
        /// <summary>
        /// Stores the editorial state that FinishApplication writes back to the edited content in
        /// edit mode. Unknown is refused and only logged, because FinishApplication uses Unknown as
        /// its cleared value.
        /// </summary>
        public void SetEditingContentPreviousEditorialState(Ixtevik.DTV_X.Types.EditorialState state)
        {
            // An Unknown argument leaves the stored value unchanged.
            if (state != Ixtevik.DTV_X.Types.EditorialState.Unknown)
            {
                /* enter trace */
                Ixtevik.Tracer.AppTrace.Debug(String.Format("Enter SetEditingContentPreviousEditorialState({0} → {1})",
                    this.m_editingContentPreviousEditorialState, state), CATEGORY);

                /* set state */
                this.m_editingContentPreviousEditorialState = state;
            }
            else
            {
                /* trace */
                Ixtevik.Tracer.AppTrace.Debug(String.Format("[ERROR] SetEditingContentPreviousEditorialState, Invalid state:{0}", state), CATEGORY);
            }
        }

        /// <summary>
        /// TabViewModelの終了可否確認　※DMS公開録画は、別処理
        /// </summary>
        private FinishBlockReasonTypes CanFinishTabViewModels(out TabViewModel dmsRecordingTab)
        {
            // Starts at Unknown, which the callers test against to mean that nothing blocks. Each
            // matching tab ORs its reason in, so several tabs can add the same flag without harm.
            FinishBlockReasonTypes blockReason = FinishBlockReasonTypes.Unknown;
            // If several tabs are DMS recordings, each overwrites this, so only the last one in
            // list order is returned and later stopped.
            dmsRecordingTab = null;

            // This scan runs outside s_syncModel in both callers.
            foreach (TabViewModel tabViewModel in this.TabViewModels)
            {
                Ixtevik.Tracer.AppTrace.Debug("CanFinishApplication: TabId=" + tabViewModel.TabId +
                    ", State=" + tabViewModel.TabViewModelState +
                    ", ViewRecPlayerDeviceId=" + tabViewModel.ViewRecPlayViewModelDeviceId +
                    ", FilePlayerDeviceId=" + tabViewModel.FilePlayViewModelDeviceId, CATEGORY);

                // Tab states not listed here add nothing and never block closing.
                switch (tabViewModel.TabViewModelState)
                {
                    case TabViewModel.State.LiveRecordState:
                    case TabViewModel.State.LiveReserveRecordState:
                    case TabViewModel.State.BackgroundRecordState:
                    case TabViewModel.State.TimeShiftRecordState:
                        // A DMS recording is not counted as Recording. It gets its own flag, and
                        // the caller stops it with StopDMSRecord once closing is allowed, because
                        // no per-tab dialog appears for it.
                        if (tabViewModel.IsDMSRecording)
                        {
                            dmsRecordingTab = tabViewModel;
                            blockReason |= FinishBlockReasonTypes.DmsRecording;
                        }
                        else
                        {
                            Ixtevik.Tracer.AppTrace.Debug("[INFO] CanFinishApplication: 録画中 TabId:" + tabViewModel.TabId.ToString(), CATEGORY);
                            blockReason |= FinishBlockReasonTypes.Recording;
                        }
                        break;

                    // A reservation is prepared but recording has not started yet. It blocks
                    // unless its start time is far enough in the past.
                    case TabViewModel.State.PrepareLiveReserveRecordState:
                    case TabViewModel.State.PrepareBackgroundReserveRecordState:
                        var reservationInfo = tabViewModel.ReservationInfo;

                        #region 予約情報ログ出力
                        // A null reservation cannot be timed, so it is treated as blocking.
                        if (reservationInfo != null)
                        {
                            Ixtevik.Tracer.AppTrace.Debug("CanFinishApplication: 予約準備中の予約" +
                                        ", reservationId=" + reservationInfo.ReservationId +
                                        ", StartTime=" + reservationInfo.StartTime +
                                        ", Duration=" + reservationInfo.Duration +
                                        ", ReservationState=" + reservationInfo.ReservationState +
                                        ", AppReservationType=" + reservationInfo.AppReservationType +
                                        ", RepeatType=" + reservationInfo.RepeatType +
                                        ", RegisterTime=" + reservationInfo.RegisterTime +
                                        ", TargetId=" + reservationInfo.RecordParameter.TargetId +
                                        ", RecordType=" + reservationInfo.RecordParameter.RecordType, CATEGORY);

                            // 番組開始後、録画開始できていないのであれば、終了される
                            var timeSpan = DateTime.Now - reservationInfo.StartTime;
                            // The threshold is 180 minutes after the start time. Example: a start
                            // of 10:00 checked at 13:30 gives 210 minutes, so 180 < 210, the
                            // reservation is stopped and the tab does not block. A start still in
                            // the future gives a negative span and always blocks.
                            if (3 * 60 < timeSpan.TotalMinutes)
                            {
                                Ixtevik.Tracer.AppTrace.Debug("CanFinishApplication: 番組中止の予約あり, 録画停止前, 時間差(分)=" + timeSpan.TotalMinutes, CATEGORY);
                                // Stopping here is a side effect of merely checking whether
                                // closing is allowed; it happens before any user confirmation.
                                tabViewModel.StopRecord(true);
                                Ixtevik.Tracer.AppTrace.Debug("CanFinishApplication: 番組中止の予約あり, 録画停止後", CATEGORY);
                            }
                            else
                            {
                                Ixtevik.Tracer.AppTrace.Debug("[INFO] CanFinishApplication: 予約準備中 TabId:" + tabViewModel.TabId.ToString(), CATEGORY);
                                blockReason |= FinishBlockReasonTypes.Recording;
                            }
                        }
                        else
                        {
                            // Logged as an error, but still counted as Recording so that closing
                            // is not allowed silently.
                            Ixtevik.Tracer.AppTrace.Error("CanFinishApplication: 予約準備中の予約情報がnull", CATEGORY);
                            Ixtevik.Tracer.AppTrace.Debug("[INFO] CanFinishApplication: 予約準備中 TabId:" + tabViewModel.TabId.ToString(), CATEGORY);
                            blockReason |= FinishBlockReasonTypes.Recording;
                        }
                        #endregion
                        break;
                }
            }

            // Returns the combined flags; dmsRecordingTab is set only when the DmsRecording flag
            // was added.
            return blockReason;
        }

        /// <summary>
        /// アプリケーションの終了を妨げるべき処理があれば、終了を妨げる情報を取得する（開始時刻までの残り時間を超えた場合は、終了できる）
        /// </summary>
        /// <param name="shutdownFlg">True：Modal表示を行わず,BlockReasonMessageIDを使用すること</param>
        /// <returns>false：処理を妨げるものはなかった場合</returns>
        private bool IsBlockFinishAppIfNeed(bool shutdownFlg, ref FinishBlockReasonTypes blockReason)
        {
            // 5分以内に予約が来た場合は、アプリを強制的に閉じない
            var checkTime = GetNearestReservationStartTime();
            // DateTime.MaxValue is treated as no upcoming reservation.
            if (checkTime != DateTime.MaxValue)
            {
                // The Reservation flag is added for any reservation at all, however far away. Only
                // the time test below can turn it into a veto.
                blockReason |= FinishBlockReasonTypes.Reservation;

                var timeSpan = checkTime - DateTime.Now;
                // A reservation whose start has already passed gives a negative span and also
                // passes this test. When shutdownFlg is false nothing is vetoed here; the flag is
                // left for the confirmation dialog to decide.
                if (FINISH_APP_BLOCK_BEFORE_RESERVATION_MINUTE >= timeSpan.TotalMinutes)
                {
                    if (shutdownFlg)
                    {
                        // Only fills the message when none is set yet, so a message set earlier
                        // during the same shutdown is kept.
                        if (shutdownFlg && BlockReasonMessageID == MessageID.NONE)
                        {
                            BlockReasonMessageID = MessageID.MSG02_02;
                        }
                        Ixtevik.Tracer.AppTrace.Debug("Exit CanFinishApplication: " + FINISH_APP_BLOCK_BEFORE_RESERVATION_MINUTE + "分以内の予約あり, returnValue=false, span=" + timeSpan.TotalMinutes, CATEGORY);
                        // true means an immediate veto; the caller returns false without looking
                        // at the flags.
                        return true;
                    }
                }
            }

            // 書き出し中の有無確認
            if (IsWriterActive)
            {
                // Actual writing always vetoes, in both modes. The message ID is set even in
                // interactive mode, where it also feeds the non-modal Close dialog.
                if (Model.LayerManager.GetInstance().IWriter.IsWriting)
                {
                    BlockReasonMessageID = MessageID.MSG02_03;
                    if (!shutdownFlg)
                    {
                        var dialogViewModel = this.CreateDialog(BlockReasonMessageID, DialogType.Close);
                        if (dialogViewModel != null)
                        {
                            // Shown without waiting, so the veto is returned while the dialog is
                            // still open.
                            dialogViewModel.ShowMessageAsync();
                        }
                    }
                    Ixtevik.Tracer.AppTrace.Debug("Exit CanFinishApplication: 書き出し中, returnValue=false", CATEGORY);
                    return true;
                }
                else
                {
                    // A writer that is open but idle is normally a soft block. With
                    // m_ignoreWriterActive it is not flagged, and ForceCloseWriterIfNeed closes it
                    // later instead.
                    if (!m_ignoreWriterActive)
                    {
                        blockReason |= FinishBlockReasonTypes.WriterActive;
                    }
                }
            }

            // 編集中の有無確認
            if (m_applicationMode != ApplicationMode.EditApplicationMode)
            {
                // Editing counts as a block only when the application is not running in edit mode.
                if (IsEditing)
                {
                    blockReason |= FinishBlockReasonTypes.EditorActive;
                }
            }

            // シーン再生成中の有無確認
            if (IsContentsMoving)
            {
                blockReason |= FinishBlockReasonTypes.ContentsMoving;
            }

            // false means no veto; any flags found were added to blockReason through the ref
            // argument.
            return false;
        }

        /// <returns>false:なし true:あり</returns>
        private bool IsBlockFinishAppIfNeed(bool shutdownFlg, FinishBlockReasonTypes blockReason, TabViewModel dmsRecordingTab)
        {
            // Interactive close: one modal Yes/No dialog covers all flags, with Yes as the
            // default. Only an explicit No vetoes; a null dialog or a null result lets closing go
            // ahead.
            if (!shutdownFlg)
            {
                var dialogViewModel = this.CreateDialog(MessageID.MSG02_15, DialogType.YesNo_Modal);
                if (dialogViewModel != null)
                {
                    dialogViewModel.SetDefaultButton(DefaultButton.Yes);
                    dialogViewModel.FinishBlockReason = blockReason;
                    DialogEventArgs e = dialogViewModel.ShowMessageSync();
                    if (e != null)
                    {
                        if (e.IsOKCancel == false)
                        {
                            // 「閉じます。よろしいですか？」ダイアログで「いいえ」を選択したときの処理
                            Ixtevik.Tracer.AppTrace.Debug("Exit CanFinishApplication: 実行中のタスクがあり、ユーザーが中断を拒否", CATEGORY);
                            // The user refused, so nothing below runs and the DMS recording and
                            // content moving are left alone.
                            return true;
                        }
                    }
                }
            }
            else if ((blockReason.HasFlag(FinishBlockReasonTypes.Recording)))
            {
                // シャットダウン時に、録画中の場合は、ユーザー確認が取れなくなるため、終了できない
                BlockReasonMessageID = MessageID.MSG02_02;
                return true;
            }

            // バックグラウンドの場合は、終了の際にタブごとにダイアログは出ないので、ここで止める
            if (dmsRecordingTab != null)
            {
                // Runs only after the dialog was accepted or the shutdown was allowed.
                dmsRecordingTab.StopDMSRecord();
            }

            // The error text from AbortMoveContents is received but not used, and the abort result
            // does not affect the return value.
            string errorMessage = null;

            // シーン再生成処理中止
            Ixtevik.WebSocket.DTVAccess.DtvControl.IContentManageControl.AbortMoveContents(out errorMessage);

            // false lets the caller go on to the wait and close steps.
            return false;
        }

        /// <summary>
        /// Synchronous variant: it blocks the calling thread in Thread.Sleep and in GetResult on
        /// the async CloseEditor. Returns true only when closing may go ahead, and as a side effect
        /// it has then already closed the writer and the editor.
        /// </summary>
        public bool CanFinishApplication(bool shutdownFlg)
        {
            Ixtevik.Tracer.AppTrace.Debug("Enter CanFinishApplication: shutdownFlg=" + shutdownFlg, CATEGORY);

            TabViewModel dmsRecordingTab = null;
            // The tab flags are gathered first, so the ref overload can add to them and its veto
            // can short-circuit everything that follows.
            FinishBlockReasonTypes blockReason = CanFinishTabViewModels(out dmsRecordingTab);
            // Only the application-level check is done under s_syncModel; the dialog and the waits
            // below run outside the lock.
            lock (s_syncModel)
            {
                // ビューモデルからブロックされてしまうケースの排他チェック
                if (IsBlockFinishAppIfNeed(shutdownFlg, ref blockReason))
                {
                    return false;
                }
            }

            // 何かが終了を妨げている場合
            if (blockReason != FinishBlockReasonTypes.Unknown)
            {
                // 処理を終了するのを妨げる何かがある場合
                if (IsBlockFinishAppIfNeed(shutdownFlg, blockReason, dmsRecordingTab))
                {
                    return false;
                }

                /* シーン再生成中は待つ */
                for (int i = 0; i < 10; i++)
                {
                    if (IsContentsMoving == false)
                    {
                        break;
                    }
                    Thread.Sleep(200);
                }

                // 書き出し中の場合止める
                //@since Ver.1.2.0 全力で止めていくスタイル
                Model.LayerManager.GetInstance().IWriter.CloseWriter(false);
                // Blocks until the async CloseEditor finishes.
                Model.LayerManager.GetInstance().IChapterEditor.CloseEditor().GetAwaiter().GetResult();
            }

            // 書き出し中の場合止める
            ForceCloseWriterIfNeed();

            // エラーメッセージ情報のクリア
            BlockReasonMessageID = MessageID.NONE;
            Ixtevik.Tracer.AppTrace.Debug("Exit CanFinishApplication: returnValue=true", CATEGORY);
            return true;
        }

        /// <summary>
        /// Same sequence as CanFinishApplication, except that it yields with Task.Delay and awaits
        /// CloseWriterAsync and CloseEditor. The lock block contains no await, which C# requires.
        /// </summary>
        public async Task<bool> CanFinishApplicationAsync(bool shutdownFlg)
        {
            Ixtevik.Tracer.AppTrace.Debug("Enter CanFinishApplicationAsync: shutdownFlg=" + shutdownFlg, CATEGORY);

            TabViewModel dmsRecordingTab = null;
            FinishBlockReasonTypes blockReason = CanFinishTabViewModels(out dmsRecordingTab);
            lock (s_syncModel)
            {
                // ビューモデルからブロックされてしまうケースの排他チェック
                if (IsBlockFinishAppIfNeed(shutdownFlg, ref blockReason))
                {
                    return false;
                }
            }

            // 何かが終了を妨げている場合
            if (blockReason != FinishBlockReasonTypes.Unknown)
            {
                // 処理を終了するのを妨げる何かがある場合
                if (IsBlockFinishAppIfNeed(shutdownFlg, blockReason, dmsRecordingTab))
                {
                    return false;
                }

                /* シーン再生成中は待つ */
                for (int i = 0; i < 10; i++)
                {
                    if (IsContentsMoving == false)
                    {
                        break;
                    }
                    await Task.Delay(200);
                }

                // 書き出し中の場合止める
                await Model.LayerManager.GetInstance().IWriter.CloseWriterAsync(false);

                //@since Ver.1.2.0 全力で止めていくスタイル
                await Model.LayerManager.GetInstance().IChapterEditor.CloseEditor();
            }
            // 書き出し中の場合止める
            ForceCloseWriterIfNeed();

            // エラーメッセージ情報のクリア
            BlockReasonMessageID = MessageID.NONE;
            Ixtevik.Tracer.AppTrace.Debug("Exit CanFinishApplicationAsync: returnValue=true", CATEGORY);
            return true;
        }


        /// <summary>
        /// 書き出し中の場合止める
        /// </summary>
        private void ForceCloseWriterIfNeed()
        {
            // Forces the writer closed only in the case where its WriterActive flag was
            // suppressed, so such a writer is closed without the user being asked.
            if (IsWriterActive && m_ignoreWriterActive)
            {
                Model.LayerManager.GetInstance().IWriter.CloseWriter(true);
            }
        }

        /// <summary>
        /// アプリケーションが終了する時に呼ばれる
        /// シーン再生成停止、ビューワー系の終了処理、ライブ再生系の終了処理、ファイル再生系の終了処理
        /// </summary>
        /// <param name="force">強制的に終了するか</param>
        public void FinishApplication(bool force)
        {
            // Teardown order: stop tasks, close and remove every tab, abort extraction and
            // thumbnails, restore the editorial state in edit mode, then dispose LayerManager.
            Ixtevik.Tracer.AppTrace.Debug(string.Format("[Enter] FinishApplication(force:{0})", force), CATEGORY);

            // Re-entry guard. IsFinishing is set before any teardown and is never reset here, so a
            // failed finish is not retried through this method.
            if (IsFinishing)
            {
                Ixtevik.Tracer.AppTrace.Debug("[INFO] FinishApplication, Already finishing.", CATEGORY);
                return;
            }
            else
            {
                IsFinishing = true;
                StopVariousTasks();
            }

            // Overwritten before it is read: by the first tab removal, or by the
            // IntervalsListModel constructor.
            int err = 1;

            lock (s_syncModel)
            {
                foreach (TabViewModel tabViewModel in this.TabViewModels)
                {
                    // The first tab that fails to close aborts the whole finish, leaving later
                    // tabs open and LayerManager undisposed.
                    err = this.RemoveTabViewModel(tabViewModel);
                    if (err != PixResult.EDTV_SUCCESS)
                    {
                        return;
                    }
                }

                // Without an initialized SDK, LayerManager is disposed at once, and the extraction
                // aborts and editorial-state restore are skipped.
                if (LayerManager.GetInstance().IsSdkInitialized == false)
                {
                    Ixtevik.Tracer.AppTrace.Debug("FinishApplication:SDK isn't initialized", CATEGORY);
                    LayerManager.GetInstance().Dispose();
                    return;
                }
                LayerManager.GetInstance().IExtract.AbortAllExtract();
                LayerManager.GetInstance().IThumbnail.AbortAllCreate();

                if (m_applicationMode == ApplicationMode.EditApplicationMode)
                {
                    // Defaults to the state saved by SetEditingContentPreviousEditorialState. It
                    // is Unknown if nothing was saved or an earlier finish already cleared it.
                    var editorialState = this.m_editingContentPreviousEditorialState;

                    // 強制終了する場合には、編集中コンテンツのRecordは消さない
                    if (force == false)
                    {
                        // 強制終了しない場合、Recordを消さない条件
                        // ①チャプタ編集用のIntervalListが存在することを確認する
                        var intervalsListModel = new Model.IntervalsListModel(m_contentIdForEdit, false, out err);
                        if (Model.PixResult.IsSuccess(err))
                        {
                            editorialState = Ixtevik.DTV_X.Types.EditorialState.Edited;
                        }
                    }

                    /* 編集中コンテンツは削除させない */
                    m_editingContentPreviousEditorialState = Ixtevik.DTV_X.Types.EditorialState.Unknown;
                    err = LayerManager.GetInstance().IContent.SetEditorialState(m_contentIdForEdit, editorialState);
                    if (Model.PixResult.IsSuccess(err) == false)
                    {
                        // A failure is only logged; teardown continues.
                        Ixtevik.Tracer.AppTrace.Error("FinishApplication : errSetEditorialState=" + err + ", contentId=" + m_contentIdForEdit, CATEGORY);
                    }

                    // Overwrites the stored ContentIdForEdit setting with uint.MaxValue; a failure
                    // is only logged.
                    object[] contentIds = { uint.MaxValue };
                    err = DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0, Record.ContentIdForEdit, contentIds);
                    if (err != (int)DBResult.STVDBED_SUCCESS)
                    {
                        Ixtevik.Tracer.AppTrace.Debug("FinishApplication : errSetValue=" + err + ", contentId=" + m_contentIdForEdit, CATEGORY);
                    }

                    // リソース解放前にGlobalEventを飛ばす
                    var ret = ProcessUtility.ThrowGlobalEvent("Global\\Editor_Event");
                    if (ret == false)
                    {
                        Ixtevik.Tracer.AppTrace.Debug("FinishApplication : fail to ThrowGlobalEvent", CATEGORY);
                        return;
                    }
                }

                // Reached in edit mode only after the global event succeeded; outside edit mode it
                // always runs once the tabs are removed.
                LayerManager.GetInstance().Dispose();
            }

            Ixtevik.Tracer.AppTrace.Debug("[Exit] FinishApplication", CATEGORY);
        }

        /// <summary>
        /// Non-forced finish, so the interval-list check can mark the edited content Edited.
        /// </summary>
        public void FinishApplication()
        {
            FinishApplication(false);
        }

        /// <summary>
        /// 常駐プロセス起動時の終了を通知
        /// </summary>
        public void NotifyAppSessionEnding()
        {
            Ixtevik.DTV_X.Model.LayerManager.GetInstance().NotifyAppSessionEnding();
        }

        /// <summary>
        /// 本体 自動起動登録　＆　異常終了検出ファイル作成
        /// </summary>
        public void NotifyAddRunRegistry()
        {
            Model.LayerManager.GetInstance().NotifyAddRunRegistry();
        }

        /// <summary>
        /// 本体 自動起動解除　＆　[常駐プロセス本体 自動起動解除]
        /// </summary>
        public void NotifyDeleteRunRegistry()
        {
            Model.LayerManager.GetInstance().NotifyDeleteRunRegistry();
        }

        /// <summary>
        /// Creates, or opens if it already exists, a manual-reset, initially unsignaled event in
        /// the Global kernel namespace. The same name is waited on by CreateBackUpBeforeShutdown.
        /// Returns false only when CreateEvent returns a null handle.
        /// </summary>
        public bool CreateBackupGlobalEvent()
        {
            IntPtr handle = Model.WinApi.CreateEvent(IntPtr.Zero, true, false, "Global\\STVX_BackUp_Event");
            if (handle == IntPtr.Zero)
            {
                int error = Marshal.GetLastWin32Error();
                Ixtevik.Tracer.AppTrace.Error("バックアップ作成イベント 生成失敗 = " + error, "[M:]");
                return false;
            }
            Ixtevik.Tracer.AppTrace.Debug("バックアップ作成イベント 生成成功", "[M:]");
            return true;
        }

        /// <summary>
        /// 本体シャットダウン直前のバックアプ処理
        /// </summary>
        public bool CreateBackUpBeforeShutdown(Action action)
        {
            // Blocks the caller for up to 20 seconds. The action callback runs only once the try
            // block is entered; the early returns above it skip it.
            Ixtevik.Tracer.AppTrace.Debug("[Enter] CreateBackUpBeforeShutdown", CATEGORY);

            // Set before any check, so it stays true even when the method returns early.
            IsShutdowning = true;
            // Without an initialized SDK there is nothing to back up, so this counts as success.
            if (LayerManager.GetInstance().IsSdkInitialized == false)
            {
                Ixtevik.Tracer.AppTrace.Debug("CreateBackUpBeforeShutdown:SDK isn't initialized", "[VM:FinishApplication]");
                return true;
            }

            // Opens the same named event as CreateBackupGlobalEvent if that one already exists.
            IntPtr handle = Model.WinApi.CreateEvent(IntPtr.Zero, true, false, "Global\\STVX_BackUp_Event");
            if (handle == IntPtr.Zero)
            {
                int error = Marshal.GetLastWin32Error();
                Ixtevik.Tracer.AppTrace.Error("CreateBackUpBeforeShutdown:バックアップ作成イベント生成失敗 = " + error, CATEGORY);
                return false;
            }

            // Resetting first makes sure that an earlier signal is not taken as completion of this
            // backup. A reset failure returns true without waiting and without running action.
            if (false == Model.WinApi.ResetEvent(handle))
            {
                Ixtevik.Tracer.AppTrace.Error("CreateBackUpBeforeShutdown:ResetEvent失敗", CATEGORY);
                return true;
            }

            try
            {
                // TVが終了するかもしれないので、TVに関連する機器を閉じます
                BlockReasonMessageID = MessageID.MSG02_12;
                SDKInactivate(true);

                IntPtr[] hHandles = new IntPtr[1] { handle };

                Ixtevik.Tracer.AppTrace.Debug("CreateBackUpBeforeShutdown:バックアップ作成イベント監視開始", CATEGORY);
                // Waits on a single handle for up to 20000 ms. Only WAIT_OBJECT_0, meaning the
                // event was signaled, counts as success; timeouts and any other result return
                // false.
                uint ret = Model.WinApi.WaitForMultipleObjects(1, hHandles, true, 20000); // 20秒待機
                if (ret == Model.WinApi.WAIT_OBJECT_0)
                {
                    Ixtevik.Tracer.AppTrace.Debug("CreateBackUpBeforeShutdown:バックアップ作成イベント監視終了", CATEGORY);
                    return true;
                }
                else if (ret == Model.WinApi.WAIT_TIMEOUT)
                {
                    Ixtevik.Tracer.AppTrace.Warn("CreateBackUpBeforeShutdown:バックアップ作成イベントを検知せずタイムアウト", CATEGORY);
                    return false;
                }
                else
                {
                    Ixtevik.Tracer.AppTrace.Warn("CreateBackUpBeforeShutdown:バックアップ作成イベントを検知せず？", CATEGORY);
                    return false;
                }
            }
            finally
            {
                // Runs after success, timeout and exceptions alike, before BlockReasonMessageID is
                // cleared.
                if (action != null)
                {
                    action();
                }
                BlockReasonMessageID = MessageID.NONE;
                Ixtevik.Tracer.AppTrace.Debug("[Leave] CreateBackUpBeforeShutdown", CATEGORY);
            }
        }

        /// <summary>
        /// TabViewModelのリストからTabViewModelを削除します。
        /// </summary>
        public int RemoveTabViewModel(TabViewModel tabViewModel)
        {
            // Non-fatal removal; FinishApplication uses this overload for every tab.
            return RemoveTabViewModel(tabViewModel, false);
        }

        /// <summary>
        /// The tab is closed first. If closing fails it stays in the list and the error code is
        /// returned without any change notification.
        /// </summary>
        public int RemoveTabViewModel(TabViewModel tabViewModel, bool isFatalError)
        {
            Ixtevik.Tracer.AppTrace.Debug("Enter RemoveTabViewModel", CATEGORY);
            int err = tabViewModel.CloseTabViewModel(isFatalError);
            if (err != Ixtevik.DTV_X.Model.PixResult.EDTV_SUCCESS)
            {
                Ixtevik.Tracer.AppTrace.Debug("RemoveTabViewModel: errCloseTabViewModel=" + err, CATEGORY);
                return err;
            }

            lock (s_syncModel)
            {
                // A tab that is not in the list is still closed, reported as success and followed
                // by a notification.
                if (m_tabViewModels.Contains(tabViewModel))
                {
                    bool result = this.m_tabViewModels.Remove(tabViewModel);
                    Ixtevik.Tracer.AppTrace.Debug("RemoveTabViewModel: m_tabViewModels.Add, Count=" + m_tabViewModels.Count, CATEGORY);
                    if (result == false)
                    {
                        Ixtevik.Tracer.AppTrace.Debug("RemoveTabViewModel: errRemove=" + result, CATEGORY);
                        // A failed Remove returns 1 rather than a PixResult code.
                        return 1;
                    }
                }
            }

            // Raised outside s_syncModel after every successful removal, including during
            // FinishApplication.
            NotifyTabViewModelListChanged();
            Ixtevik.Tracer.AppTrace.Debug("Exit RemoveTabViewModel", CATEGORY);
            return Ixtevik.DTV_X.Model.PixResult.EDTV_SUCCESS;
        }

        /// <summary>
        /// タブビューモデルリスト情報の変更通知
        /// </summary>
        public void NotifyTabViewModelListChanged()
        {
            Ixtevik.Tracer.AppTrace.Debug("Enter NotifyTabViewModelListChanged", CATEGORY);
            foreach (var tabViewModel in TabViewModels)
            {
                Ixtevik.Tracer.AppTrace.Debug("NotifyTabViewModelListChanged: TabId=" + tabViewModel.TabId +
                        ", State=" + tabViewModel.TabViewModelState +
                        ", ViewRecPlayerDeviceId=" + tabViewModel.ViewRecPlayViewModelDeviceId +
                        ", FilePlayerDeviceId=" + tabViewModel.FilePlayViewModelDeviceId, CATEGORY);
            }
            // Raises one notification for the list and one for each of the three properties
            // derived from it, so bindings on those properties refresh too.
            OnPropertyChanged("TabViewModels"); // TabViewModelsの変更通知
            OnPropertyChanged("BackgroundTabViewModel_SmallTabId"); // バックグラウンド機能
            OnPropertyChanged("BackgroundTabViewModel_LargeTabId"); // バックグラウンド機能
            OnPropertyChanged("IconViewState"); // Ver.1.2.0 トレイアイコン状態
            Ixtevik.Tracer.AppTrace.Debug("Exit NotifyTabViewModelListChanged", CATEGORY);
        }

        /// <summary>
        /// アプリケーション情報を取得
        /// </summary>
        public int GetApplicationInfo(out string name, out string version)
        {
            // Never fails; both values come straight from AppConfig.
            name = AppConfig.AppName;
            version = AppConfig.AppVersion;
            return Ixtevik.DTV_X.Model.PixResult.EDTV_SUCCESS;
        }

        /// <summary>
        /// 自動チャプター編集開始
        /// </summary>
        public int StartAutoChapter()
        {
            // Starts feature extraction for m_contentIdForEdit only if it has not started yet. In
            // any other extraction state it does nothing and still returns success.
            Ixtevik.Tracer.AppTrace.Debug("Enter StartAutoChatper", CATEGORY);

            lock (s_syncModel)
            {
                var iExtract = Model.LayerManager.GetInstance().IExtract;
                if (iExtract == null)
                {
                    Ixtevik.Tracer.AppTrace.Error("StartAutoChatper: iExtract が null", CATEGORY);
                    return AppConst.kProcFailed;
                }

                //特徴量抽出の状態を取得
                ExtractState extractState = ExtractState.NotExtracted;
                bool isExtracted = true;
                iExtract.GetExtractState(m_contentIdForEdit, out isExtracted, out extractState);

                // スタートダイアログ終了後に特徴量抽出が開始される可能性があるため
                if (isExtracted == false && (extractState == ExtractState.NotExtracted))
                {
                    // 自動で検出を開始したら、再生は止めるべき
                    if (this.TabViewModel != null &&
                        this.TabViewModel.PausePlayCommand != null)
                    {
                        // Pauses the current tab's playback before extraction begins, when that
                        // tab and its command exist.
                        this.TabViewModel.PausePlayCommand.Execute(null);
                    }

                    // The progress view model is registered under the content ID before
                    // StartExtract is called.
                    ExtractProgressViewModel extractProgressViewModel = new ExtractProgressViewModel(m_contentIdForEdit, true, this);
                    this.ExtractViewModelList.Add(m_contentIdForEdit, extractProgressViewModel);
                    int err = (int)iExtract.StartExtract(m_contentIdForEdit, ExtractMode.EM_ALL);
                    if (Model.PixResult.IsSuccess(err) == false)
                    {
                        Ixtevik.Tracer.AppTrace.Error("StartAutoChatper: StartExtract retreive  an invalid value", CATEGORY);
                        return AppConst.kProcFailed;
                    }
                }
            }

            Ixtevik.Tracer.AppTrace.Debug("Exit StartAutoChatper", CATEGORY);
            return PixResult.EDTV_SUCCESS;
        }

        public int AbortAutoChapter(bool isforce)
        {
            Ixtevik.Tracer.AppTrace.Debug("Enter AbortAutoChapter : isforce =" + isforce, CATEGORY);

            // isforce skips the confirmation; otherwise the dialog defaults to No.
            if (isforce == false)
            {
                var dialogViewModel = this.CreateDialog(MessageID.MSG16_04, DialogType.YesNo_Modal); // 特徴量抽出を中断します。よろしいですか？
                if (dialogViewModel == null)
                {
                    Ixtevik.Tracer.AppTrace.Error("AbortAutoChapter: YesNoDialog is null", "[VM:Event]");
                    return AppConst.kProcFailed;
                }

                dialogViewModel.SetDefaultButton(DefaultButton.No);
                var result = dialogViewModel.ShowMessageSync();
                // A null result counts as a cancel here, unlike the finish dialog, where a null
                // result lets closing go ahead.
                if (result == null || result.IsOKCancel == false)
                {
                    return ErrorCode.ERR_OPERATION_CANCEL;
                }
            }
            // Any code that is not a success from AbortExtract is reduced to kProcFailed.
            if (!Model.PixResult.IsSuccess(this.AbortExtract(m_contentIdForEdit)))
            {
                Ixtevik.Tracer.AppTrace.Error("AbortAutoChapter: AbortExtract failed", CATEGORY);
                return AppConst.kProcFailed;
            }

            Ixtevik.Tracer.AppTrace.Debug("Exit AbortAutoChapter", CATEGORY);
            return PixResult.EDTV_SUCCESS;
        }

        /// <summary>
        /// Returns the extractor's own code unchanged, logging failures in hex. The SDK and
        /// extractor checks return kProcFailed first.
        /// </summary>
        public int AbortExtract(uint contentId)
        {
            lock (s_syncModel)
            {
                if (Model.LayerManager.GetInstance().IsSdkInitialized == false)
                {
                    Ixtevik.Tracer.AppTrace.Error("AbortExtract:SDK isn't initialized", CATEGORY);
                    return AppConst.kProcFailed;
                }

                var iExtract = Model.LayerManager.GetInstance().IExtract;
                if (iExtract == null)
                {
                    Ixtevik.Tracer.AppTrace.Error("AbortExtract: iExtract is null", CATEGORY);
                    return AppConst.kProcFailed;
                }

                int err = iExtract.AbortExtract(contentId);
                if (!Model.PixResult.IsSuccess(err))
                {
                    Ixtevik.Tracer.AppTrace.Error("AbortExtract: AbortExtract failed: result = 0x" + err.ToString("X"), CATEGORY);
                }
                return err;
            }
        }

        /// <summary>
        /// 指定した再生モードのCM検出を行う
        /// </summary>
        public int DetectCMInterval(out IntervalsListViewModel intervalsListViewModel)
        {
            Ixtevik.Tracer.AppTrace.Debug("Enter DetectCMInterval", CATEGORY);
            Model.IntervalsListModel intervalsListModel = null;
            // Always uses PlayType.Skip, so CM detection runs. DetectInterval's return code is
            // ignored, and only a null model is treated as failure.
            DetectInterval(m_contentIdForEdit, PlayType.Skip, out intervalsListModel);
            if (intervalsListModel == null)
            {
                Ixtevik.Tracer.AppTrace.Error("intervalsListModel が null", CATEGORY);
                intervalsListViewModel = null;
                return AppConst.kProcFailed;
            }
            // Relies on this.TabViewModel being non-null, since its FilePlayViewModel is passed
            // on.
            intervalsListViewModel = new IntervalsListViewModel(intervalsListModel, this.TabViewModel.FilePlayViewModel);
            Ixtevik.Tracer.AppTrace.Debug("Exit DetectCMInterval", CATEGORY);
            return PixResult.EDTV_SUCCESS;
        }


        /// <summary>
        /// 指定した再生モードのCM検出を行う
        /// </summary>
        internal int DetectInterval(uint contentId, PlayType playType, out Model.IntervalsListModel intervalsListModel)
        {
            // All work runs under s_syncModel, including the non-modal dialog. intervalsListModel
            // is null on every failure path except when digest detection returned a non-null model
            // alongside another error.
            Ixtevik.Tracer.AppTrace.Debug("Enter DetectInterval", CATEGORY);
            intervalsListModel = null;

            int err = 1;
            Model.RecordInfo recordInfo = null;

            lock (s_syncModel)
            {
                if (LayerManager.GetInstance().IsSdkInitialized == false)
                {
                    Ixtevik.Tracer.AppTrace.Debug("DetectInterval:SDK isn't initialized", CATEGORY);
                    return AppResult.STATE_NOT_ACTIVATED;
                }

                // リスト情報を取得
                err = Model.LayerManager.GetInstance().IContent.GetRecordDetailInfo(contentId, out recordInfo);
                if (!Model.PixResult.IsSuccess(err) || recordInfo == null)
                {
                    Ixtevik.Tracer.AppTrace.Debug("DetectInterval:errGetRecordDetailInfo=" + err, CATEGORY);
                    return err;
                }

                // 特徴量抽出の状態を確認
                if (recordInfo.AppExtractionState != Ixtevik.DTV_X.Types.AppExtractionState.Extracted)
                {
                    // 特徴量抽出の状態を取得
                    ExtractState extractState = ExtractState.NotExtracted;
                    bool isExtracted = true;
                    // Only extractState is used; the isExtracted out value is ignored here.
                    Model.LayerManager.GetInstance().IExtract.GetExtractState(contentId, out isExtracted, out extractState);
                    if (extractState == ExtractState.Extracted)
                    {
                        // 特徴量抽出済み状態に変更（因みに無いと落ちる）
                        Model.LayerManager.GetInstance().IContent.SetAppExtractionState(contentId, Ixtevik.DTV_X.Types.AppExtractionState.Extracted);
                    }
                    else
                    {
                        Ixtevik.Tracer.AppTrace.Debug("DetectInterval:特徴量抽出済み状態ではない:AppExtractionState=" + recordInfo.AppExtractionState, CATEGORY);
                        return AppResult.ExtractNotExecuted;
                    }
                }

                // 検出方式を判定（Normal, Skip, Digest）
                if (playType == PlayType.Normal || playType == PlayType.Skip)
                {
                    // CM検出
                    err = Model.LayerManager.GetInstance().IDetect.DetectCmInterval(contentId, out intervalsListModel);
                    if (!Model.PixResult.IsSuccess(err) || (intervalsListModel == null))
                    {
                        Ixtevik.Tracer.AppTrace.Debug("DetectInterval:errDetectCmInterval=" + err, CATEGORY);
                        return err;
                    }
                }
                else if (playType == PlayType.Digest)
                {
                    // フレーム再生秒数取得
                    var digestTime = GetDigestTime(recordInfo.Duration);
                    bool showDialog = false;
                    // 残り録画時間が60秒（1分）以下の場合は長さ0のUnitDataがDBに格納され
                    // ＵＩに表示されるため、ダイアログを表示して、そのまま処理を終了する
                    if (digestTime.TotalSeconds < 60)
                    {
                        showDialog = true;
                    }
                    else
                    {
                        // ダイジェスト再生検出
                        err = Model.LayerManager.GetInstance().IDetect.DetectDigestInterval(contentId, (byte)DigestConstraint.DiscardCmScene, digestTime, out intervalsListModel);
                        // An ExtractFailed result from digest detection takes the same dialog path
                        // as a too-short digest.
                        if (err == AppResult.ExtractFailed)
                        {
                            Ixtevik.Tracer.AppTrace.Debug("DetectInterval:errDetectDigestInterval=" + err, CATEGORY);
                            showDialog = true;
                        }
                        else if (!Model.PixResult.IsSuccess(err) || (intervalsListModel == null))
                        {
                            Ixtevik.Tracer.AppTrace.Debug("DetectInterval:errDetectDigestInterval=" + err, CATEGORY);
                            return err;
                        }
                    }
                    if (showDialog)
                    {
                        var dialogViewModel = this.CreateDialog(MessageID.MSG09_21, DialogType.Close);
                        if (dialogViewModel != null)
                        {
                            // Shown without waiting while s_syncModel is still held.
                            dialogViewModel.ShowMessageAsync();
                        }
                        Ixtevik.Tracer.AppTrace.Debug("DetectInterval:less than 60sec", CATEGORY);
                        return AppResult.ExtractFailed;
                    }
                }
                else
                {
                    // Any other play type is rejected as an invalid argument.
                    return PixResult.EDTV_ERR_INVALID_ARGUMENT;
                }
            }

            Ixtevik.Tracer.AppTrace.Debug("Exit DetectInterval", CATEGORY);
            return PixResult.EDTV_SUCCESS;
        }

        /// <summary>
        /// 特徴量抽出済みか否か
        /// </summary>
        public bool IsExtracted()
        {
            lock (s_syncModel)
            {
                var iExtract = Model.LayerManager.GetInstance().IExtract;
                // The extractor is checked before the SDK state; either missing one gives false
                // rather than an error.
                if (iExtract == null)
                {
                    Ixtevik.Tracer.AppTrace.Error("IsExtracted: iExtract is null", CATEGORY);
                    return false;
                }

                if (LayerManager.GetInstance().IsSdkInitialized == false)
                {
                    Ixtevik.Tracer.AppTrace.Debug("IsExtracted: SDK isn't initialized", CATEGORY);
                    return false;
                }

                // 特徴量抽出の状態を取得して、既に抽出していれば
                ExtractState extractState = ExtractState.NotExtracted;
                bool isExtracted = true;
                iExtract.GetExtractState(m_contentIdForEdit, out isExtracted, out extractState);
                // Only an Extracted state counts; the isExtracted out value is ignored.
                if (extractState == ExtractState.Extracted)
                {
                    return true;
                }
                return false;
            }
        }
    }
}
