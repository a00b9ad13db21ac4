/*
 * Holds MainWindowViewModel operations for dialogs and for persisted UI and application state. The
 * feature, channel and program queries take the shared s_syncModel lock, check LayerManager's
 * IsSdkInitialized, and return int result codes tested with PixResult.IsSuccess. Dialog view
 * models are kept in m_dialogViewModelList, which CreateDialog, DeleteDialog and the lookups guard
 * with that same lock, so creating a dialog can wait behind a locked SDK call. Tab queries scan
 * TabViewModels. The settings and window geometry methods read and write single-value records at
 * index 0 of DBInfo.ViewModelSettingInfo through DBManager, wrapping each value in a one-element
 * object array.
 */
#pragma warning disable 0414
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.DB;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Ixtevik.Tracer;
using System.Threading;

#pragma warning restore 0414

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// The MainWindow ViewModel.
    /// </summary>
    public partial class MainWindowViewModel : WorkspaceViewModel
    {
        #region PCF API

        #region 特徴量拡張

        /// <summary>
        /// 特徴量削除
        /// </summary>
        /// <param name="contentId">コンテンツ</param>
        /// <returns>0:成功 0以外:失敗</returns>
        public int DeleteFeatureValue(uint contentId)
        {
            // Holding s_syncModel for the whole method keeps the state check, the SDK deletion and
            // the DB update together, so other locked model calls such as the dialog list
            // operations cannot interleave with them.
            lock (s_syncModel)
            {
                var layerMgr = LayerManager.GetInstance();
                // Without an initialized SDK, none of the IExtract or IContent calls are made and
                // the caller gets kProcFailed.
                if (!layerMgr.IsSdkInitialized)
                {
                    AppTrace.Debug($"DeleteFeatureValue({contentId}):SDK isn't initialized", "[VM:Extract]");
                    return AppConst.kProcFailed;
                }

                // 抽出状態取得
                bool isEnable;
                ExtractState state;
                // The extraction state is read first so that feature values are never deleted
                // while extraction for this content is running; only the returned state decides
                // whether to continue.
                int result = layerMgr.IExtract.GetExtractState(contentId, out isEnable, out state);
                if (state == ExtractState.Extracting)
                {
                    AppTrace.Debug($"DeleteFeatureValue({contentId}):failed. state ={(int)state}", "[VM:Extract]");
                    // Returns the code 16 instead of kProcFailed, so a caller can tell a refusal
                    // during extraction apart from a failed SDK or DB call.
                    return 16;
                }

                // 特徴量削除
                result = layerMgr.IExtract.DeleteFeatureValue(contentId);
                // If the SDK deletion fails, the DB extraction state is left untouched and
                // kProcFailed is returned.
                if (!PixResult.IsSuccess(result))
                {
                    AppTrace.Debug($"DeleteFeatureValue({contentId}):failed. IExtract.DeleteFeatureValue result ={result}", "[VM:Extract]");
                    return AppConst.kProcFailed;
                }

                // DBの特徴量抽出状態更新
                result = layerMgr.IContent.SetAppExtractionState(contentId, AppExtractionState.NotExtracted);
                // The DB flag is reset to NotExtracted only after the SDK deletion has succeeded.
                // If this update fails, the deleted feature values are not restored, so
                // kProcFailed here means the features are already gone while the DB state is
                // unchanged.
                if (!PixResult.IsSuccess(result))
                {
                    AppTrace.Debug($"DeleteFeatureValue :failed result={result}", "[VM:Extract]");
                    return AppConst.kProcFailed;
                }

                return PixResult.EDTV_SUCCESS;
            }
        }

        #endregion 特徴量拡張

        #endregion PCF API

        #region API

        #region IntervalList

        /// <summary>
        /// 対応するCMインターバルかどうかチェックする
        /// </summary>
        /// <param name="intervalsListViewModel"></param>
        /// <returns></returns>
        /// <remarks>UpdateIntervalsMetadatasの前に呼び出す。IsCorrespondedIntervalの中でUpdateIntervalsListを呼び出すので、
        /// 判定後にUpdateIntervalsMetadatasを呼び出せばインターバルが更新される。</remarks>
        public bool IsCorrespondedCMInterval(IntervalsListViewModel intervalsListViewModel)
        {
            // A null view model or a null metadata list answers false before DetectInterval is
            // called, so no detection runs in that case.
            if (intervalsListViewModel == null || intervalsListViewModel.IntervalMetadatas == null)
            {
                AppTrace.Error("IsCorrespondedCMInterval: intervalsListViewModel or IntervalMetadatas is null", CATEGORY);
                return false;
            }

            // Receives the intervals detected for the content currently opened for editing
            // (m_contentIdForEdit) with PlayType.Skip. IsCorrespondedInterval then compares the
            // UI's list against this separate model.
            IntervalsListModel intervalListViewModeTmp = null;
            // DetectIntervalを使うとUI側で持っているインターバルがクリアされるので、別に取得する
            DetectInterval(m_contentIdForEdit, PlayType.Skip, out intervalListViewModeTmp);

            // 対応する区間でない場合に、NOを返す。
            return intervalsListViewModel.IsCorrespondedInterval(intervalListViewModeTmp);
        }

        #endregion IntervalList

        /// <summary>
        /// 録画中・プレビュー中のタブから信号パラメータを取得する
        /// </summary>
        /// <param name="signalParameter">信号パラメータ</param>
        /// <returns>処理結果</returns>
        public int GetSiganalParameter(out SignalParameter signalParameter)
        {
            // The accepted states are the recording, reserve-record preparation and preview
            // states. Unlike IsRecording(), TimeShiftRecordState is not among them, so a tab that
            // is only time-shift recording supplies no signal parameters.
            Predicate<TabViewModel> match = (TabViewModel obj) =>
            {
                TabViewModel.State state = obj.TabViewModelState;
                return state == TabViewModel.State.BackgroundRecordState ||
                       state == TabViewModel.State.LiveRecordState ||
                       state == TabViewModel.State.LiveReserveRecordState ||
                       state == TabViewModel.State.PrepareBackgroundReserveRecordState ||
                       state == TabViewModel.State.PrepareLiveReserveRecordState ||
                       state == TabViewModel.State.PreviewState ||
                       state == TabViewModel.State.PreviewStopState;
            };
            // Find returns the first matching tab in TabViewModels order, so when several tabs
            // qualify, the earliest one supplies the parameters.
            TabViewModel tabVM = TabViewModels.Find(match);
            if (tabVM != null)
            {
                return tabVM.GetSiganalParameter(out signalParameter);
            }

            // With no qualifying tab, the output is null and the method returns 32, so callers
            // must check the result before using signalParameter.
            signalParameter = null;
            return 32;
        }

        /// <summary>
        /// 画面サイズを取得する
        /// </summary>
        /// <param name="width">幅</param>
        /// <param name="height">高さ</param>
        public void GetSystemMetrics(out int width, out int height)
        {
            width = int.MaxValue;
            height = int.MaxValue;
            // The width and height the caller receives are whatever AppUtility.GetSystemMetrics
            // writes into its out parameters.
            AppUtility.GetSystemMetrics(out width, out height);
        }

        /// <summary>
        /// 編集アプリのプロセスが存在するか確認する
        /// </summary>
        /// <returns>存在すればtrue</returns>
        public bool IsSTVXEditorExists()
        {
            // The model keeps the editor it started (under Mono its process is not named after the
            // program); before the model is up, any process with the program's name counts.
            IChapterEditor editor = LayerManager.GetInstance().IChapterEditor;
            if (editor != null)
            {
                return editor.IsEditorActive();
            }
            // Fallback used only while the model has no chapter editor. GetProcessesByName returns
            // an empty array when no process has that name, so the length test then yields false.
            Process[] processes = Process.GetProcessesByName(STVXEDITOR_NAME);
            if (processes != null && processes.Length > 0)
            {
                return true;
            }
            return false;
        }

        #region 編集中止

        /// <summary>
        /// Reset Inactivate Timer.
        /// </summary>
        public void ResetSdkInactivateTimer()
        {
            // Setting both due time and period to -1 stops further callbacks before Dispose.
            // Clearing the field makes a second call do nothing.
            if (m_timerSdkInactivate != null)
            {
                m_timerSdkInactivate.Change(-1, -1);
                m_timerSdkInactivate.Dispose();
                m_timerSdkInactivate = null;
            }
        }
        #endregion 編集中止

        /// <summary>
        /// 分割保存書き出し終了した旨のメッセージ表示のセット.
        /// </summary>
        /// <param name="displaying">true:表示/false:非表示</param>
        /// <returns>処理結果</returns>
        public int SetDisplayingWriteEndBalloon(bool displaying)
        {
            // The flag is stored as a one-element object array in record index 0 of
            // ViewModelSettingInfo, and the DBManager result is returned unchanged.
            object[] boolList = new object[] { displaying };
            return DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0, Record.DisplayingWriteEndBalloon, boolList);
        }

        /// <summary>
        /// 分割保存書き出し終了した旨のメッセージ参照.
        /// </summary>
        /// <returns>true:表示/false:非表示</returns>
        /// <remarks>取得したら非表示にする</remarks>
        public bool GetDisplayingWriteEndBalloon()
        {
            object[] boolList = new object[1];
            DBManager.GetInstance().GetValue(DBInfo.ViewModelSettingInfo, 0, Record.DisplayingWriteEndBalloon, ref boolList);
            // Reading consumes the flag. After SetDisplayingWriteEndBalloon(true), the first call
            // returns true and writes false, so a second call returns false until the flag is set
            // again.
            bool displaying = (bool)boolList[0];

            // 取得したら非表示にする
            DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0, Record.DisplayingWriteEndBalloon, new object[] { false });
            // The result of the clearing write does not affect the value returned.
            return displaying;
        }
        #region CreateDialog

        /// <summary>
        /// Dialog Undisplay Can Close Create Method.
        /// </summary>
        /// <param name="id">MessageID</param>
        /// <param name="dialogType">DialogType(OKCancel(OK/Cancel),OK(OK),CancelOnly(Cancel only))</param>
        /// <param name="userInfo">lastUpdate(string)</param>
        public DialogViewModel CreateDialog(MessageID id, DialogType dialogType, object[] userInfo = null)
        {
            // The default overload always checks for a duplicate, so a second request for a
            // MessageID already in the list returns null instead of a new dialog.
            return CreateDialog(id, dialogType, userInfo, true);
        }

        /// <summary>
        /// Dialog Undisplay Can Close Create Method.
        /// </summary>
        /// <param name="id">MessageID</param>
        /// <param name="dialogType">DialogType(OKCancel(OK/Cancel),OK(OK),CancelOnly(Cancel only))</param>
        /// <param name="userInfo">lastUpdate(string)</param>
        /// <param name="isCheckSameDialog">同じ内容のダイアログがあるかをチェックするならtrue,チェックしないならfalse</param>
        public DialogViewModel CreateDialog(MessageID id, DialogType dialogType, object[] userInfo,bool isCheckSameDialog)
        {
            AppTrace.Debug($"Enter CreateDialog: MessageID = {id}, dialogType = {dialogType}, isCheckSameDialog = {isCheckSameDialog}", CATEGORY);
            DialogViewModel dialogViewModel = null;
            // The duplicate check and the Add happen inside one hold of s_syncModel, so two
            // threads asking for the same MessageID cannot both register a dialog.
            lock (s_syncModel)
            {
                // 指定されたDialogがすでに表示されているか確認、すでに指定されたIDのダイアログがあるなら何もせず次のロックへ
                if (isCheckSameDialog && CheckSameDialogCreated(id))
                {
                    AppTrace.Debug("CreateDialog: 同じメッセージが表示されている場合は何もしない", CATEGORY);
                    // Callers get null both here and on the failed-creation branch below, so a
                    // null result means no new dialog was registered.
                    return null;
                }
                // The dialog is given this view model as its owner together with the id, type and
                // userInfo. userInfo may stay null through the default overload.
                dialogViewModel = new DialogViewModel(this, id, dialogType, userInfo);
                if (dialogViewModel == null)
                {
                    AppTrace.Debug("CreateDialog: dialogViewModel == null", CATEGORY);
                    return null;
                }
                // Registration in m_dialogViewModelList is what CheckSameDialogCreated,
                // GetDialogViewModelInstance and CloseAllDialog search. No change notification is
                // raised here; see NotifyDialogViewModelListChanged.
                m_dialogViewModelList.Add(dialogViewModel);
            }
            AppTrace.Debug($"Exit CreateDialog: MessageID = {id}, dialogType = {dialogType}, isCheckSameDialog = {isCheckSameDialog}", CATEGORY);
            return dialogViewModel;
        }

        /// <summary>
        /// Dialog削除メソッド
        /// </summary>
        /// <param name="dialog">Dialog</param>
        public void DeleteDialog(DialogViewModel dialog)
        {
            // dialog must not be null, because its MessageID is read for tracing both before and
            // after the removal.
            AppTrace.Debug($"Enter DeleteDialog: MessageID = {dialog.MessageID}", CATEGORY);
            lock (s_syncModel)
            {
                // The removal happens under s_syncModel, the same lock that CreateDialog and the
                // lookup methods use.
                m_dialogViewModelList.Remove(dialog);
            }
            AppTrace.Debug($"Exit DeleteDialog: MessageID = {dialog.MessageID}", CATEGORY);
        }



        #endregion

        #region ダイアログ
        /// <summary>
        /// 表示中のダイアログをすべて削除する。
        /// </summary>
        public void CloseAllDialog()
        {
            AppTrace.Debug("Enter CloseAllDialog", CATEGORY);
            // Walks every value of MessageID except MSG02_07 and MSG02_08, so dialogs with those
            // two IDs stay registered after this call.
            foreach (MessageID messageId in Enum.GetValues(typeof(MessageID)))
            {
                if (MessageID.MSG02_07 == messageId)
                {
                    continue;
                }
                if (MessageID.MSG02_08 == messageId)
                {
                    continue;
                }
                // 指定されたMessageIDを持つダイアログが存在する間は削除を続ける
                while (CheckSameDialogCreated(messageId))
                {
                    // The existence check and this lookup each take s_syncModel separately, and
                    // this method holds no lock across CloseDialog. The while loop ends only once
                    // CloseDialog has led to this dialog being taken out of m_dialogViewModelList.
                    DialogViewModel dialogVm = GetDialogViewModelInstance(messageId);
                    AppTrace.Debug($"CloseAllDialog: MessageID = {dialogVm.MessageID}, IsShowDialog = {dialogVm.IsShowDialog}", CATEGORY);
                    dialogVm.CloseDialog();
                }
            }
            AppTrace.Debug("Exit CloseAllDialog", CATEGORY);
        }
        #endregion

        #region ダイヤログ

        /// <summary>
        /// ダイヤログが作成されているかチェックする。
        /// </summary>
        /// <param name="id">MessageID</param>
        /// <returns>存在すればtrue</returns>
        public bool CheckSameDialogCreated(MessageID id)
        {
            var isSame = false;
            lock (s_syncModel)
            {
                // A linear scan that stops at the first registered dialog with the id. The dialog
                // counts whether or not it is shown; IsShowDialog is only traced.
                foreach (var dialog in m_dialogViewModelList)
                {
                    // 同じ内容のダイアログがある場合
                    if (id == dialog.MessageID)
                    {
                        AppTrace.Debug($"CheckSameDialogCreated: 同じメッセージが見つかった。MessageID = {dialog.MessageID}, IsShowDialog = {dialog.IsShowDialog}", CATEGORY);
                        isSame = true;
                        break;
                    }
                }
            }
            return isSame;
        }
        /// <summary>
        /// ダイアログが作成されているかチェックする。
        /// </summary>
        /// <returns>存在すればtrue</returns>
        public bool CheckDialogCreated()
        {
            // True when at least one dialog of any MessageID is registered, whether shown or not.
            return m_dialogViewModelList.Count > 0;
        }
        /// <summary>
        /// s_syncModelが誰かにロックされているかどうか確認する
        /// テスト用ダイアログを作成する前に確認する。s_syncModelがUI操作終わるのを待つため。
        /// </summary>
        public void CheckSyncModel()
        {
            AppTrace.Debug("[INFO] try s_syncModel locking.", CATEGORY);
            // Acquiring and immediately releasing the lock makes the caller wait until the current
            // holder of s_syncModel lets go; nothing is done while holding it.
            lock (s_syncModel)
            {
                AppTrace.Debug("[INFO] s_syncModel locked.", CATEGORY);
            }
        }
        /// <summary>
        /// ダイヤログのViewmodelを取得する。
        /// </summary>
        /// <param name="id">MessageID</param>
        /// <returns>INTERFACE実体/null</returns>
        public DialogViewModel GetDialogViewModelInstance(MessageID id)
        {
            AppTrace.Debug($"Enter GetDialogViewModelInstance: MessageID = {id}", CATEGORY);
            DialogViewModel dialogViewModel = null;
            lock (s_syncModel)
            {
                // Returns the first registered dialog with the id, or null when none exists, so
                // callers such as CloseAllDialog test with CheckSameDialogCreated first.
                foreach (var dialog in m_dialogViewModelList)
                {
                    if (id == dialog.MessageID)
                    {
                        AppTrace.Debug($"GetDialogViewModelInstance: 指定されたメッセージが見つかった。MessageID = {dialog.MessageID}, IsShowDialog = {dialog.IsShowDialog}", CATEGORY);
                        dialogViewModel = dialog;
                        break;
                    }
                }
            }
            AppTrace.Debug($"Exit GetDialogViewModelInstance: MessageID = {id}", CATEGORY);
            return dialogViewModel;
        }
        #endregion
        /// <summary>
        /// m_dialogViewModelListの変更通知
        /// </summary>
        public void NotifyDialogViewModelListChanged()
        {
            // Raises PropertyChanged for "DialogViewModelList". CreateDialog and DeleteDialog
            // change m_dialogViewModelList without raising it, so bindings refresh only when this
            // is called.
            OnPropertyChanged("DialogViewModelList");
        }

        #endregion API

        #region ProgramStandby

        /// <summary>
        /// プレビュー中のタブがあるか確認する関数
        /// </summary>
        public bool IsPreview()
        {
            // This query and the next two return true as soon as any tab reports the flag, and
            // false when TabViewModels is empty.
            return TabViewModels.Any(tab => tab.IsPreview);
        }

        /// <summary>
        /// プレビュー中または再生中のタブがあるか確認する関数
        /// </summary>
        public bool IsPreviewOrPlaying()
        {
            return TabViewModels.Any(tab => tab.IsPreviewingOrPlaying);
        }

        /// <summary>
        /// 再生中のタブがあるか確認する関数
        /// </summary>
        public bool IsPlaying()
        {
            return TabViewModels.Any(tab => tab.IsPlaying);
        }

        /// <summary>
        /// 録画中か確認する関数
        /// </summary>
        public bool IsRecording()
        {
            // Decides by state rather than by the tab's IsRecording property. The two
            // reserve-record preparation states and TimeShiftRecordState count as recording, while
            // the preview states do not.
            foreach (var tabVM in TabViewModels)
            {
                switch (tabVM.TabViewModelState)
                {
                    case TabViewModel.State.LiveRecordState:
                    case TabViewModel.State.LiveReserveRecordState:
                    case TabViewModel.State.BackgroundRecordState:
                    case TabViewModel.State.PrepareLiveReserveRecordState:
                    case TabViewModel.State.PrepareBackgroundReserveRecordState:
                    case TabViewModel.State.TimeShiftRecordState:
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 録画中か確認する関数(配信録画可能な機種の場合、配信録画中かどうか取得)
        /// </summary>
        /// <param name="normal">通常録画中のタブの数</param>
        /// <param name="delivary">配信録画中のタブの数</param>
        /// <returns>true:録画中</returns>
        public bool IsRecording(out uint normal, out uint delivary)
        {
            // Each tab whose IsRecording is true lands in exactly one counter: IsDMSRecording
            // sends it to delivary, otherwise it goes to normal. For three recording tabs of which
            // one is DMS-recording, normal is 2, delivary is 1, and the method returns true.
            normal = 0;
            delivary = 0;

            foreach (var tabVM in TabViewModels)
            {
                if (tabVM.IsRecording)
                {
                    // 配信録画中
                    if (tabVM.IsDMSRecording)
                    {
                        delivary++;
                    }
                    // 通常録画中
                    else
                    {
                        normal++;
                    }
                }
            }

            return normal > 0 || delivary != 0;
        }

        #endregion ProgramStandby

        #region その他メソッド

        /// <summary>
        /// SDKが初期化済み且つ、最後に見たBroadcastTypeを取得する。
        /// 初期化されていなければATVを返す 
        /// </summary>
        /// <returns>最後に見ていたBroadcastType</returns>
        public BroadcastTypes GetLastBroadcastType()
        {
            // The initialization check and the IAppSetting read happen under one hold of
            // s_syncModel.
            lock (s_syncModel)
            {
                var layerMgr = LayerManager.GetInstance();

                if (layerMgr.IsSdkInitialized)
                {
                    return LayerManager.GetInstance().IAppSetting.LastBroadcastType;
                }
                else
                {
                    // Before the SDK is initialized, the method answers BroadcastTypes.TR rather
                    // than a stored value.
                    return BroadcastTypes.TR;
                }
            }
        }


        /// <summary>
        /// 最後に見たチャンネルのサービスIDを取得する。
        /// </summary>
        /// <param name="channelServiceId">最後に見たチャンネルのサービスID</param>
        /// <param name="broadcastType">最後に見たチャンネルのBroadcastType</param>
        /// <param name="serviceId">最後に見たチャンネルのサービスID</param>
        /// <returns></returns>
        public int GetLastChannelServiceId(out uint channelServiceId, out BroadcastTypes broadcastType, out ushort serviceId)
        {
            AppTrace.Debug("Enter GetLastChannelServiceId", CATEGORY);

            // These defaults (0xFFFFFFFF, None and 0xffff) are what the caller sees on each early
            // return, unless the first lookup has already written channelServiceId.
            channelServiceId = 0XFFFFFFFF;
            broadcastType = BroadcastTypes.None;
            serviceId = 0xffff;

            //最後に見たチャンネルのChannelServiceIdを取得
            int errGetLastChannelServiceId = GetLastChannelServiceId(out channelServiceId);

            // The single-out overload runs before the lock is taken. A channel id of 0xFFFFFFFF
            // counts as no last channel: if that overload succeeded but gave 0xFFFFFFFF, its
            // success code is returned with broadcastType None and serviceId 0xffff, so callers
            // must test the values as well as the result.
            if (!PixResult.IsSuccess(errGetLastChannelServiceId) || channelServiceId == 0XFFFFFFFF)
            {
                AppTrace.Debug($"GetLastChannelServiceId: errGetLastChannelServiceId = {errGetLastChannelServiceId}", CATEGORY);
                return errGetLastChannelServiceId;
            }

            lock (s_syncModel)
            {
                var layerMgr = LayerManager.GetInstance();
                // The SDK check comes after the first lookup. Without an initialized SDK,
                // STATE_NOT_ACTIVATED is returned while channelServiceId keeps the value already
                // found.
                if (!layerMgr.IsSdkInitialized)
                {
                    AppTrace.Debug("GetLastChannelServiceId: SDK isn't initialized", CATEGORY);
                    return AppResult.STATE_NOT_ACTIVATED;
                }

                //最後に見たチャンネルの情報
                ChannelInfo channelInfo = null;
                // GetChannelInfo maps the channel service id to its ChannelInfo. On failure or a
                // null info, that call's code is returned with broadcastType and serviceId still
                // at their defaults.
                errGetLastChannelServiceId = layerMgr.IProgram.GetChannelInfo(channelServiceId, out channelInfo);
                if (!PixResult.IsSuccess(errGetLastChannelServiceId) || channelInfo == null)
                {
                    AppTrace.Debug($"GetLastChannelServiceId: errGetChannelInfo = {errGetLastChannelServiceId}", CATEGORY);
                    return errGetLastChannelServiceId;
                }

                //最後に見たチャンネルのBroadcastType,ServiceIdを代入
                broadcastType = channelInfo.BroadcastTypes;
                // broadcastType and serviceId are written only after both lookups have succeeded.
                serviceId = channelInfo.ServiceId;
            }
            AppTrace.Debug("Exit GetLastChannelServiceId", CATEGORY);
            return PixResult.EDTV_SUCCESS;
        }

        /// <summary>
        /// 他ユーザー番組を含む番組表から指定したチャンネルの番組情報を取得する
        /// 取得番組がないor取得に失敗した場合はΦを返す
        /// </summary>
        /// <param name="broadcastType"></param>
        ///  <param name="serviceId"></param>
        ///  <param name="programInfo"></param>
        ///  <returns></returns>
        public int GetOnAirProgramInfoFromCompeting(BroadcastTypes broadcastType, uint serviceId, out ProgramInfo programInfo)
        {
            AppTrace.Debug("Enter GetOnAirProgramInfoFromCompeting", CATEGORY);
            // Set to null up front so that every exit, including the not-initialized one, leaves a
            // defined output.
            programInfo = null;

            lock (s_syncModel)
            {
                var layerMgr = LayerManager.GetInstance();
                if (!layerMgr.IsSdkInitialized)
                {
                    AppTrace.Debug("GetOnAirProgramInfoFromCompeting: SDK isn't initialized", CATEGORY);
                    return AppResult.STATE_NOT_ACTIVATED;
                }

                List<ProgramInfo> onAirProgramList = null;
                // The first list call passes true and the fallback passes false. The match
                // requires both ServiceId and BroadcastTypes to equal the arguments, so a program
                // with the same service id but another broadcast type is not taken.
                layerMgr.IProgram.GetCompetingProgramList(true, broadcastType, out onAirProgramList);

                // 自ユーザーON_AIR番組でサービスID・BroadcastTypeが一致する番組を探す
                Predicate<ProgramInfo> match = (ProgramInfo obj) =>
                {
                    return obj.ServiceId == serviceId &&
                           obj.BroadcastTypes == broadcastType;
                };
                programInfo = onAirProgramList.Find(match);

                // The second list is fetched only when the first has no match, so a program found
                // in the first list wins even if the second also holds one.
                if (programInfo == null)
                {
                    // 自ユーザー番組からONAIR番組が見つからなかったら他ユーザー番組から探す
                    onAirProgramList = null;
                    layerMgr.IProgram.GetCompetingProgramList(false, broadcastType, out onAirProgramList);
                    programInfo = onAirProgramList.Find(match);
                }
            }
            AppTrace.Debug("Exit GetOnAirProgramInfoFromCompeting", CATEGORY);

            // Once the SDK is initialized, the result is EDTV_SUCCESS whether or not a program was
            // found; a null programInfo is the only not-found signal.
            return PixResult.EDTV_SUCCESS;
        }

        /// <summary>
        /// 全インスタンスが見るインスタンスが0であった場合、all live out とみなしProgramStandbyを呼ぶ
        /// </summary>
        public void OnProgramStandbyIfFilePlaying()
        {
            // Only the first playing tab in TabViewModels order is reported, even when several
            // tabs are playing.
            if (IsPlaying())
            {
                TabViewModel tabVM = TabViewModels.Find(t => t.IsPlaying);
                // Find runs as a separate scan from IsPlaying, and the null check covers a tab
                // that stopped playing between the two scans.
                if (tabVM != null)
                {
                    // programstandby 通知
                    Ixtevik.WebSocket.DTVAccess.DtvControl.OnProgramStandby(tabVM.ContentMetadata.ContentId);

                    // The standby notice, which carries the playing tab's ContentId, is sent
                    // before the current-event update.
                    Ixtevik.WebSocket.DTVAccess.DtvControl.OnCurrentEventUpdate();
                }
            }
        }

        #region AppSetting
        /// <summary>
        /// 初回起動フラグをDBにセットする。
        /// </summary>
        /// <param name="isFirstLaunchApp">初回起動フラグ</param>
        /// <returns>エラーコード</returns>
        public int SetIsFirstLaunchApp(bool isFirstLaunchApp)
        {
            object[] boolList = new object[1];
            boolList[0] = isFirstLaunchApp;

            AppTrace.Debug($"初回起動フラグをDBにセット: isFirstLaunchApp = {isFirstLaunchApp}", CATEGORY);
            // The DBManager result is returned unchanged; success or failure only changes which
            // trace line is written.
            var result = DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0, Record.FirstLaunchApp, boolList);
            if (PixResult.IsSuccess(result))
            {
                AppTrace.Debug("初回起動フラグをDBにセット成功", CATEGORY);
            }
            else
            {
                AppTrace.Debug("初回起動フラグをDBにセット失敗", CATEGORY);
            }

            return result;
        }

        /// <summary>
        /// 初回起動フラグをDBから取得する。
        /// </summary>
        /// <param name="isFirstLaunchApp">初回起動フラグ</param>
        /// <returns>エラーコード</returns>
        public int GetIsFirstLauchApp(out bool isFirstLaunchApp)
        {
            object[] boolList = new object[1];

            AppTrace.Debug($"初回起動フラグをDBから取得", CATEGORY);
            var result = DBManager.GetInstance().GetValue(DBInfo.ViewModelSettingInfo, 0, Record.FirstLaunchApp, ref boolList);
            // isFirstLaunchApp is taken from the array on every path, so the caller must look at
            // the returned code to know whether the value came from the DB.
            isFirstLaunchApp = (bool)boolList[0];
            if (PixResult.IsSuccess(result))
            {
                AppTrace.Debug($"初回起動フラグをDBから取得成功: isFirstLaunchApp = {isFirstLaunchApp}", CATEGORY);
            }
            else
            {
                AppTrace.Debug("初回起動フラグをDBから取得失敗", CATEGORY);
            }

            return result;
        }

        /// <summary>
        /// 初回設定完了フラグをDBにセットする。
        /// </summary>
        /// <param name="isFinishFirstSetting">初回設定完了フラグ</param>
        /// <returns>エラーコード</returns>
        public int SetIsFinishFirstSetting(bool isFinishFirstSetting)
        {
            object[] boolList = new object[1];
            boolList[0] = isFinishFirstSetting;

            AppTrace.Debug($"初回設定フラグをDBにセット: isFinishFirstSetting = {isFinishFirstSetting}", CATEGORY);
            // FinishFirstSetting is a separate record from FirstLaunchApp; the two flags are
            // written and read independently.
            var result = DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0, Record.FinishFirstSetting, boolList);
            if (PixResult.IsSuccess(result))
            {
                AppTrace.Debug("初回設定フラグをDBにセット成功", CATEGORY);
            }
            else
            {
                AppTrace.Debug("初回設定フラグをDBにセット失敗", CATEGORY);
            }

            return result;
        }

        /// <summary>
        /// 初回設定完了フラグをDBから取得する。
        /// </summary>
        /// <param name="isFinishFirstSetting">初回設定完了フラグ</param>
        /// <returns>エラーコード</returns>
        public int GetIsFinishFirstSetting(out bool isFinishFirstSetting)
        {
            object[] boolList = new object[1];

            AppTrace.Debug($"初回設定フラグをDBから取得", CATEGORY);
            var result = DBManager.GetInstance().GetValue(DBInfo.ViewModelSettingInfo, 0, Record.FinishFirstSetting, ref boolList);
            // As with the first-launch flag, the output is assigned from the array before the
            // result is tested, so only the returned code says whether it was read.
            isFinishFirstSetting = (bool)boolList[0];
            if (PixResult.IsSuccess(result))
            {
                AppTrace.Debug($"初回設定フラグをDBから取得成功: isFinishFirstSetting = {isFinishFirstSetting}", CATEGORY);
            }
            else
            {
                AppTrace.Debug("初回設定フラグをDBから取得失敗", CATEGORY);
            }

            return result;
        }
        #endregion

        #region メインウィンドウ情報

        /// <summary>
        /// DBからメインウィンドウに関する情報を取得し引数に示したデータへ渡す
        /// </summary>
        /// <param name="winPoint">ウィンドウの左上某標データ</param>
        /// <param name="winSize">ウィンドウのサイズデータ</param>
        /// <param name="state">windowの状態を示す値</param>
        /// <returns></returns>
        public int GetMainWindowInfofromDB(out Point winPoint, out Size winSize, out WindowState state)
        {
            // When any read fails, the outputs stay at these defaults: point (0,0), Size.Empty and
            // WindowState.Normal.
            winPoint = new Point();
            winSize = Size.Empty;
            state = new WindowState();

            object[] pointList = new object[1];
            object[] sizeList = new object[1];
            object[] stateList = new object[1];

            // Reads run in the order point, size, state, and stop at the first nonzero result.
            int result = DBManager.GetInstance().GetValue(DBInfo.ViewModelSettingInfo, 0, Record.LastMainWindowPoint, ref pointList);
            if (result != 0)
            {
                return result;
            }
            result = DBManager.GetInstance().GetValue(DBInfo.ViewModelSettingInfo, 0, Record.LastMainWindowSize, ref sizeList);
            if (result != 0)
            {
                return result;
            }
            result = DBManager.GetInstance().GetValue(DBInfo.ViewModelSettingInfo, 0, Record.LastWindowState, ref stateList);
            if (result != 0)
            {
                return result;
            }

            // The three outputs are assigned together only after all three reads have returned 0,
            // so a caller never gets a mix of stored and default values. The records must hold
            // boxed Point, Size and WindowState values for these casts.
            winPoint = (Point)pointList[0];
            winSize = (Size)sizeList[0];
            state = (WindowState)stateList[0];

            return result;
        }

        /// <summary>
        /// 引数に示したメインウィンドウに関する情報をDBにセットする
        /// </summary>
        /// <param name="winPoint">ウィンドウの左上某標データ</param>
        /// <param name="winSize">ウィンドウのサイズデータ</param>
        /// <param name="state">メインウィンドウの状態</param>
        /// <returns></returns>
        public int SetMainWindowInfoinDB(Point winPoint, Size winSize, WindowState state)
        {
            object[] pointList = new object[1];
            object[] sizeList = new object[1];
            object[] stateList = new object[1];

            pointList[0] = winPoint;
            sizeList[0] = winSize;
            stateList[0] = state;

            // Writes run in the order point, size, state. A failure stops the later writes, but
            // earlier ones stay in the DB, so a failed call can leave a new point stored beside
            // the previously stored size and state.
            int result = DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0, Record.LastMainWindowPoint, pointList);
            if (result != 0)
            {
                return result;
            }

            result = DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0, Record.LastMainWindowSize, sizeList);
            if (result != 0)
            {
                return result;
            }

            result = DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0, Record.LastWindowState, stateList);

            return result;
        }
        #endregion

        #region 字幕情報ウィンドウ

        /// <summary>
        /// DBから字幕情報ウィンドウに関する情報を取得し引数に示したデータへ渡す
        /// </summary>
        /// <param name="winPoint">ウィンドウの左上某標データ</param>
        /// <param name="winSize">ウィンドウのサイズデータ</param>
        /// <returns></returns>
        public int GetSubWindowInfofromDB(out Point winPoint, out Size winSize)
        {
            winPoint = new Point();
            winSize = Size.Empty;

            object[] pointList = new object[1];
            object[] sizeList = new object[1];

            // The same all-or-nothing read as for the main window, over two records. A failed
            // point read returns before the size is read.
            int result = DBManager.GetInstance().GetValue(DBInfo.ViewModelSettingInfo, 0, Record.LastSubWindowPoint, ref pointList);
            if (result != 0)
            {
                return result;
            }
            result = DBManager.GetInstance().GetValue(DBInfo.ViewModelSettingInfo, 0, Record.LastSubWindowSize, ref sizeList);
            if (result != 0)
            {
                return result;
            }

            winPoint = (Point)pointList[0];
            winSize = (Size)sizeList[0];

            return result;
        }

        /// <summary>
        /// 引数に示した字幕情報ウィンドウに関する情報をDBにセットする
        /// </summary>
        /// <param name="winPoint">ウィンドウの左上某標データ</param>
        /// <param name="winSize">ウィンドウのサイズデータ</param>
        /// <returns></returns>
        public int SetSubWindowInfoinDB(Point winPoint, Size winSize)
        {
            object[] pointList = new object[1];
            object[] sizeList = new object[1];

            pointList[0] = winPoint;
            sizeList[0] = winSize;

            // If the point write fails, the size is not written. If the size write fails, the new
            // point is already stored.
            int result = DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0, Record.LastSubWindowPoint, pointList);
            if (result != 0)
            {
                return result;
            }

            result = DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0, Record.LastSubWindowSize, sizeList);

            return result;
        }
        #endregion

        #region 書き出しウィンドウ

        /// <summary>
        /// DBから書き出しウィンドウに関する情報を取得し引数に示したデータへ渡す
        /// </summary>
        /// <param name="winPoint">ウィンドウの左上某標データ</param>
        /// <returns></returns>
        public int GetWritingWindowInfofromDB(out Point winPoint)
        {
            winPoint = new Point();

            object[] pointList = new object[1];

            // A single record, so the output is either the stored point or the default (0,0)
            // together with the nonzero result.
            int result = DBManager.GetInstance().GetValue(DBInfo.ViewModelSettingInfo, 0, Record.LastWritingWindowPoint, ref pointList);
            if (result != 0)
            {
                return result;
            }

            winPoint = (Point)pointList[0];

            return result;
        }

        /// <summary>
        /// 引数に示した書き出しウィンドウに関する情報をDBにセットする
        /// </summary>
        /// <param name="winPoint">ウィンドウの左上某標データ</param>
        /// <returns></returns>
        public int SetWritingWindowInfoinDB(Point winPoint)
        {
            object[] pointList = new object[] { winPoint };
            return DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0, Record.LastWritingWindowPoint, pointList);
        }

        /// <summary>
        /// DBから録画一覧ウィンドウに含まえる最前面フラグを取得する
        /// </summary>
        /// <param name="isTopmost">録画一覧ウィンドウが最前面かどうか</param>
        /// <returns></returns>
        public int GetTopmostDB(out bool isTopmost)
        {
            isTopmost = false;
            object[] fileList = new object[1];

            //録画一覧ウィンドウに含まれる最前面フラグを受け取る
            var result = DBManager.GetInstance().GetValue(DBInfo.ViewModelSettingInfo, 0, Record.IsTopmost, ref fileList);
            // The value is unboxed only when the result equals EDTV_SUCCESS exactly; otherwise
            // isTopmost stays false.
            if (result == PixResult.EDTV_SUCCESS)
            {
                isTopmost = (bool)fileList[0];
            }
            return result;
        }

        /// <summary>
        /// DBから録画一覧ウィンドウの最前面フラグを取得し設定を更新する
        /// </summary>
        /// <returns></returns>
        public int UpdateTopmostFromDB()
        {
            bool isTopmost = false;

            //録画一覧ウィンドウに含まれる最前面フラグを受け取る
            var result = GetTopmostDB(out isTopmost);
            // On a failed read, the Topmost property keeps its current value instead of being
            // reset to false.
            if (result == PixResult.EDTV_SUCCESS)
            {
                //Topmostを更新する
                Topmost = isTopmost;
            }
            return result;
        }

        /// <summary>
        /// 引数に示した録画一覧ウィンドウの最前面情報をDBにセットする
        /// </summary>
        /// <param name="isTopmost">録画一覧ウィンドウが最前面かどうか</param>
        /// <returns></returns>
        public int SetTopmostDB(bool isTopmost)
        {
            object[] fileList = new object[] { isTopmost };
            // The flag is wrapped in a one-element array and written to the IsTopmost record; the
            // DBManager result is returned unchanged.
            return DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0, Record.IsTopmost, fileList);
        }
        #endregion

        #region 編集ウィンドウ

        /// <summary>
        /// DBから編集ウィンドウに関する情報を取得し引数に示したデータへ渡す
        /// </summary>
        /// <param name="winPoint">ウィンドウの左上某標データ</param>
        /// <param name="winSize">ウィンドウのサイズデータ</param>
        /// <returns></returns>
        public int GetEditWindowInfofromDB(out Point winPoint, out Size winSize)
        {
            winPoint = new Point();
            winSize = Size.Empty;

            object[] pointList = new object[1];
            object[] sizeList = new object[1];

            // The same ordered, all-or-nothing read as for the subtitle window, using the edit
            // window's point and size records.
            int result = DBManager.GetInstance().GetValue(DBInfo.ViewModelSettingInfo, 0, Record.LastEditWindowPoint, ref pointList);
            if (result != 0)
            {
                return result;
            }
            result = DBManager.GetInstance().GetValue(DBInfo.ViewModelSettingInfo, 0, Record.LastEditWindowSize, ref sizeList);
            if (result != 0)
            {
                return result;
            }

            winPoint = (Point)pointList[0];
            winSize = (Size)sizeList[0];

            return result;
        }

        /// <summary>
        /// 引数に示した編集ウィンドウに関する情報をDBにセットする
        /// </summary>
        /// <param name="winPoint">ウィンドウの左上某標データ</param>
        /// <param name="winSize">ウィンドウのサイズデータ</param>
        /// <returns></returns>
        public int SetEditWindowInfoinDB(Point winPoint, Size winSize)
        {
            object[] pointList = new object[1];
            object[] sizeList = new object[1];

            pointList[0] = winPoint;
            sizeList[0] = winSize;

            // A failed point write skips the size write; a failed size write leaves the new point
            // stored.
            int result = DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0, Record.LastEditWindowPoint, pointList);
            if (result != 0)
            {
                return result;
            }

            result = DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0, Record.LastEditWindowSize, sizeList);

            return result;
        }
        #endregion

        #region "書き出し時の進捗表示／書き出し完了時のメッセージ表示設定" 

        /// <summary>
        /// 分割保存書き出し時の進捗表示／書き出し完了時のメッセージ表示.
        /// </summary>
        /// <param name="displayWritingProgress">表示する場合はtrue</param>
        /// <returns>処理結果</returns>
        public int GetShowWritingProgress(out bool displayWritingProgress)
        {
            object[] boolList = new object[1];
            var result = DBManager.GetInstance().GetValue(DBInfo.ViewModelSettingInfo, 0, Record.ShowWritingProgress, ref boolList);
            // The output is read from the array before the result is checked, so the returned code
            // is what tells the caller whether the value came from the DB.
            displayWritingProgress = (bool)boolList[0];

            if (PixResult.IsSuccess(result))
            {
                AppTrace.Debug($"書き出し進捗表示有無をDBから取得成功: isFirstLaunchApp = {displayWritingProgress}", CATEGORY);
            }
            else
            {
                AppTrace.Debug("書き出し進捗表示有無をDBから取得失敗", CATEGORY);
            }

            return result;
        }

        /// <summary>
        /// 分割保存書き出し時の進捗表示／書き出し完了時のメッセージ表示をセット.
        /// </summary>
        /// <param name="displayWritingProgress">表示する場合はtrue</param>
        /// <returns>処理結果</returns>
        public int SetShowWritingProgress(bool displayWritingProgress)
        {
            object[] boolList = new object[1];
            boolList[0] = displayWritingProgress;

            AppTrace.Debug($"書き出し進捗表示有無をDBにセット: displayWritingProgress = {displayWritingProgress}", CATEGORY);
            // The DBManager result is returned unchanged; the branches below only choose the trace
            // text.
            var result = DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0, Record.ShowWritingProgress, boolList);
            if (PixResult.IsSuccess(result))
            {
                AppTrace.Debug("書き出し進捗表示有無をDBにセット成功", CATEGORY);
            }
            else
            {
                AppTrace.Debug("書き出し進捗表示有無をDBにセット失敗", CATEGORY);
            }
            return result;
        }

        /// <summary>
        /// 分割保存書き出し完了メッセージ表示有無の取得.
        /// </summary>
        /// <param name="remainDisplayWritingComplete">表示する場合はtrue</param>
        /// <returns>処理結果</returns>
        public int GetRemainWritingComplete(out bool remainDisplayWritingComplete)
        {
            object[] boolList = new object[1];

            AppTrace.Debug($"書き出し完了表示継続有無をDBから取得", CATEGORY);
            var result = DBManager.GetInstance().GetValue(DBInfo.ViewModelSettingInfo, 0, Record.RemainWritingComplete, ref boolList);
            // RemainWritingComplete is read with the same pattern: the out value comes from the
            // array on every path, and the returned code tells whether it came from the DB.
            remainDisplayWritingComplete = (bool)boolList[0];
            if (PixResult.IsSuccess(result))
            {
                AppTrace.Debug($"書き出し完了表示継続有無をDBから取得成功: isFirstLaunchApp = {remainDisplayWritingComplete}", CATEGORY);
            }
            else
            {
                AppTrace.Debug("書き出し完了表示継続有無をDBから取得失敗", CATEGORY);
            }

            return result;
        }
        #endregion 

        #endregion
    }
}
