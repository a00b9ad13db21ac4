/*
 * Exposes the DTV app's reservation and auto-record functions through IReservationControl by
 * delegating to the reservation, program-list and search view models. Each public operation
 * follows one pattern: it sets its out values, calls a view model, turns the integer result code
 * into a bool and errorInfo through ConvertPixResult, converts any exception into errorInfo, and
 * logs a non-empty errorInfo in its finally block. Reservation add, update and delete events from
 * EventDispatcher are reduced to a list of uint IDs and raised again as ReservationUpdate. Removal
 * paths send the affected programs to cognitive_ before deleting them. Switching the cognitive
 * setting resends every reservation as an add or a delete.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Ixtevik.Common;
using Ixtevik.Tracer;
using Ixtevik.WebSocket;
using Ixtevik.WebSocket.Data;
using Ixtevik.DTV_X.Types;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.ViewModel.Utility;
using ChangedAppSettingType = Ixtevik.DTV_X.Types.ChangedAppSettingType;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 認知エンジン予約連携用のDTVアプリ制御クラス
    /// </summary>
    public class ReservationWrapper : WrapperBase, IReservationControl
    {
        #region Fields
        /// <summary>
        /// Sender for the cognitive engine, supplied at construction. Removal paths call it with
        /// false as the second argument, while the setting-change handler passes true.
        /// </summary>
        private CognitiveWrapper cognitive_;
        #endregion

        #region Events
        /// <summary>
        ///  IReservationControl実装、予約情報が変更されたときに発生するイベント
        /// </summary>
        public event DtvEventHandler ReservationUpdate;

        /// <summary>
        /// IReservationControl実装、AutoRecordConditionが変更されたときに発生するイベント
        /// </summary>
        public event DtvEventHandler AutoRecordConditionUpdate;
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ReservationWrapper(MainWindowViewModel vm, CognitiveWrapper cognitive)
            : base(vm)
        {
            // Stored before the handlers below are attached, because the setting-change handler
            // reads cognitive_.
            cognitive_ = cognitive;

            // The three reservation handlers attached here pass their arguments through
            // GetReservationIds, and OnReservationUpdate then raises the result. The handlers stay
            // attached until OnDispose removes them.
            EventDispatcher.ReservationAdd += new EventDispatcherHandler(EventDispatcher_ReservationAdd);
            EventDispatcher.ReservationUpdate += new EventDispatcherHandler(EventDispatcher_ReservationUpdate);
            EventDispatcher.ReservationDeleted += new EventDispatcherHandler(EventDispatcher_ReservationDeleted);
            EventDispatcher.ReservationsDeleted += new EventDispatcherHandler(EventDispatcher_ReservationsDeleted);

            EventDispatcher.AppSettingChanged += new EventDispatcherHandler(EventDispatcher_AppSettingChanged);
        }

        #region Dispose

        /// <summary>
        /// A delegate built from the same instance method compares equal to the one added in the
        /// constructor, so each -= removes that subscription.
        /// </summary>
        protected override void OnDispose(bool disposing)
        {
            // Handlers are detached only on explicit disposal. The base class is called in both
            // cases.
            if (disposing)
            {
                // 予約情報関連のイベント解除
                EventDispatcher.ReservationAdd -= new EventDispatcherHandler(EventDispatcher_ReservationAdd);
                EventDispatcher.ReservationUpdate -= new EventDispatcherHandler(EventDispatcher_ReservationUpdate);
                EventDispatcher.ReservationDeleted -= new EventDispatcherHandler(EventDispatcher_ReservationDeleted);
                EventDispatcher.ReservationsDeleted -= new EventDispatcherHandler(EventDispatcher_ReservationsDeleted);

                // その他
                EventDispatcher.AppSettingChanged -= new EventDispatcherHandler(EventDispatcher_AppSettingChanged);
            }

            base.OnDispose(disposing);
        }
        #endregion

        #region IReservationControl実装

        /// <summary>
        /// IReservationControl実装、予約情報の一覧を取得する
        /// </summary>
        /// <param name="list">予約情報一覧</param>
        /// <param name="errorInfo">0以外の場合、失敗要因のエラー情報</param>
        /// <returns>リスト取得に成功したかどうか</returns>
        public bool GetReservationList(out List<Reservation> list, out string errorInfo)
        {
            // Every out value is assigned first, so callers get an empty list and an empty
            // errorInfo even when the method fails.
            bool bResult = false;
            errorInfo = string.Empty;
            list = new List<Reservation>();

            try
            {
                // A null result is reported as an error. An empty list is not an error: it yields
                // an empty list and true.
                List<ContentMetadata> contentMetadataList = ReservationListVM.GetAllReservationMedatas();
                if (contentMetadataList == null)
                {
                    errorInfo = string.Format("[ERROR] GetReservationList: Can't get ContentMetadata list.");
                    return false;
                }

                // The metadata objects are completed in place before conversion, so ToReservation
                // sees the detail data.
                ReservationListVM.GetDetailInfoinContentMetadataList(contentMetadataList, false);

                foreach (ContentMetadata content in contentMetadataList)
                {
                    // The output order follows the order of the metadata list.
                    list.Add(content.ToReservation());
                }
                bResult = true;
            }
            catch (Exception ex)
            {
                errorInfo = string.Format("[EXCEPTION] GetReservationList:{0}", ex.ToString());
            }
            finally
            {
                // The finally block also runs on the early return for a null list, so that error
                // is logged too.
                if (!string.IsNullOrEmpty(errorInfo))
                {
                    AppTrace.Error(errorInfo, Category);
                }
            }
            return bResult;
        }

        /// <summary>
        /// IReservationControl実装、指定したIDの予約情報を取得する
        /// </summary>
        /// <param name="reservationId">予約ID</param>
        /// <param name="reservation">予約情報</param>
        /// <param name="errorInfo">0以外の場合、失敗要因のエラー情報</param>
        /// <returns>取得に成功したかどうか</returns>
        public bool GetReservationInfo(uint reservationId, out Reservation reservation, out string errorInfo)
        {
            bool bResult = false;
            errorInfo = string.Empty;
            reservation = null;

            try
            {
                ContentMetadata contentMetadata;
                // Passes true here, while RemoveReservations passes false to the same lookup.
                int pixResult = ReservationListVM.GetReservationMetadata(reservationId, out contentMetadata, true);

                // Converts the result code into the method's result and sets errorInfo.
                bResult = ConvertPixResult(pixResult, out errorInfo);

                if (bResult)
                {
                    // Converted only on success. On failure, reservation stays null.
                    reservation = contentMetadata.ToReservation();
                }
            }
            catch (Exception ex)
            {
                errorInfo = string.Format("[EXCEPTION] GetReservationInfo:{0}", ex.ToString());
            }
            finally
            {
                if (!string.IsNullOrEmpty(errorInfo))
                {
                    AppTrace.Error(errorInfo, Category);
                }
            }

            return bResult;
        }

        /// <summary>
        /// IReservationControl実装、予約を登録する
        /// </summary>
        /// <param name="reservation">登録する予約情報</param>
        /// <param name="reservationId">登録した予約ID</param>
        /// <param name="errorInfo">0以外の場合、失敗要因のエラー情報</param>
        /// <returns>予約登録に成功したかどうか</returns>
        public bool SetReservation(Reservation reservation, out uint reservationId, out string errorInfo)
        {
            bool bResult = false;
            errorInfo = string.Empty;
            reservationId = 0;

            try
            {
                // 設定可能チェック
                AppRepeatType repType;
                RecordMode eMode;
                DateTime startTime;
                TimeSpan duration;
                // Validates the reservation and derives repeat type, record mode and, for timed
                // reservations, start and length. If this fails, errorInfo is already filled in
                // and the finally block logs it.
                if (!GetReservationParameter(
                    reservation, 
                    out repType, 
                    out eMode, 
                    out startTime, 
                    out duration,
                    out errorInfo))
                {
                    return false;
                }

                //設定
                int pixResult = 0;
                // An event reservation needs only the target, the repeat, the mode and the flags.
                // A time reservation also passes startTime and duration from
                // GetReservationParameter. The new ID comes back through reservationId.
                if (reservation.recordType == RecordType.RecordTypeEvent)
                {
                    // 番組指定
                    pixResult = ReservationListVM.SetProgramReservation(
                        reservation.recordTargetId,
                        repType,
                        eMode, 
                        reservation.detachable,
                        reservation.followRelayProgram,
                        out reservationId);
                }
                else if (reservation.recordType == RecordType.RecordTypeTime)
                {
                    //時間指定
                    pixResult = ReservationListVM.SetTimerReservation(
                        reservation.recordTargetId,
                        startTime,
                        duration,
                        repType,
                        eMode,
                        reservation.detachable,
                        out reservationId);
                }

                // reservationId holds whatever the view model wrote, so callers should read it
                // only when the result is true.
                bResult = ConvertPixResult(pixResult, out errorInfo);
            }
            catch (Exception ex)
            {
                errorInfo = string.Format("[EXCEPTION] GetReservationInfo:{0}", ex.ToString());
            }
            finally
            {
                if (!string.IsNullOrEmpty(errorInfo))
                {
                    AppTrace.Error(errorInfo, Category);
                }
            }
            return bResult;
        }

        /// <summary>
        /// IReservationControl実装、予約を変更する
        /// </summary>
        /// <param name="reservation">予約</param>
        /// <param name="isSwitchAutoRecordToProgram">オートレコードが番組指定に切り替わるかどうか</param>
        /// <param name="errorInfo">0以外の場合、失敗要因のエラー情報</param>
        /// <returns>変更に成功したかどうか</returns>
        public bool ChangeReservation(Reservation reservation, bool isSwitchAutoRecordToProgram, out string errorInfo)
        {
            bool bResult = false;
            errorInfo = string.Empty;
            try
            {
                // 設定可能チェック
                AppRepeatType repType;
                RecordMode eMode;
                DateTime startTime;
                TimeSpan duration;
                // Uses the same validation as SetReservation. The reservation is identified by
                // objectId, not created anew.
                if (!GetReservationParameter(
                    reservation,
                    out repType,
                    out eMode,
                    out startTime,
                    out duration,
                    out errorInfo))
                {
                    return false;
                }

                int pixResult = 0;
                switch (reservation.recordType)
                {
                    // isSwitchAutoRecordToProgram is passed on only for event reservations. The
                    // timed branch also passes recordTargetId, startTime and duration, so the
                    // target and times can change.
                    case RecordType.RecordTypeEvent:
                        pixResult = ReservationListVM.ChangeProgramReservation(
                            reservation.objectId, repType, eMode, reservation.detachable, 
                            reservation.followRelayProgram, isSwitchAutoRecordToProgram);
                        break;
                    case RecordType.RecordTypeTime:
                        pixResult = ReservationListVM.ChangeTimerReservation(
                            reservation.objectId, reservation.recordTargetId, startTime, duration, 
                            repType, eMode, reservation.detachable);
                        break;
                }
                bResult = ConvertPixResult(pixResult, out errorInfo);
            }
            catch (Exception ex)
            {
                errorInfo = string.Format("[EXCEPTION] GetReservationInfo:{0}", ex.ToString());
            }
            finally
            {
                if (!string.IsNullOrEmpty(errorInfo))
                {
                    AppTrace.Error(errorInfo, Category);
                }
            }
            return bResult;
        }

        /// <summary>
        /// IReservationControl実装、予約情報を削除する
        /// </summary>
        /// <param name="reservationIds">予約ID一覧</param>
        /// <param name="errorInfo">0以外の場合、失敗要因のエラー情報</param>
        /// <returns>予約の削除に成功したかどうか</returns>
        public bool RemoveReservations(List<uint> reservationIds, out string errorInfo)
        {
            bool bResult = false;
            errorInfo = string.Empty;

            // Rejects null or empty input before the try block, so this error is returned to the
            // caller but not logged by the finally block.
            if (reservationIds == null || reservationIds.Count == 0)
            {
                errorInfo = string.Format("[ERROR] RemoveReservations: Invalid contents list.");
                return false;
            }

            // 予約削除について、EPG再取得を行うため、先に認知エンジン側の予約解除処理を行う。

            // 予約削除対象の取得
            HashSet<ContentMetadata> contentMetadatas = new HashSet<ContentMetadata>();
            // Metadata is collected while the reservations still exist, because the cognitive
            // notification needs it. IDs whose lookup fails are left out of the notification but
            // are still passed to the deletion. The HashSet keeps one entry for metadata objects
            // that compare equal.
            foreach (uint id in reservationIds)
            {
                ContentMetadata content;

                int pixResult = ReservationListVM.GetReservationMetadata(id, out content, false);
                if (Model.PixResult.IsSuccess(pixResult))
                {
                    contentMetadatas.Add(content);
                }
            }

            // 予約解除時はリトライさせない
            cognitive_.SendDeleteReservations(contentMetadatas, false);

            try
            {
                int pixResult = 0;
                // A single ID goes through the single-item delete and several IDs go through the
                // batch delete, with different flag arguments. For example, [7] calls
                // DeleteReservationFromSDK(7, true, false), and [7, 9] calls
                // DeleteReservationsFromSDK({7, 9}, true, true).
                if (reservationIds.Count == 1)
                {
                    pixResult = ReservationListVM.DeleteReservationFromSDK(reservationIds.First(), true, false);
                } 
                else
                {
                    pixResult = ReservationListVM.DeleteReservationsFromSDK(reservationIds.ToArray(), true, true);
                }

                // The cognitive notification above has already been sent, whatever result the
                // deletion returns here.
                bResult = ConvertPixResult(pixResult, out errorInfo);
            }
            catch (Exception ex)
            {
                errorInfo = string.Format("[EXCEPTION] RemoveReservations:{0}", ex.ToString());
            }
            finally
            {
                if (!string.IsNullOrEmpty(errorInfo))
                {
                    AppTrace.Error(errorInfo, Category);
                }
            }
            return bResult;
        }

        /// <summary>
        /// IReservationControl実装、オートレコード条件情報の一覧を取得する
        /// </summary>
        /// <param name="conditions">オートレコード条件情報一覧</param>
        /// <param name="errorInfo">0以外の場合、失敗要因のエラー情報</param>
        /// <returns>取得に成功したかどうか</returns>
        public bool GetAutoRecordConditions(out List<AutoRecordCondition> conditions, out string errorInfo)
        {
            bool bResult = false;
            errorInfo = string.Empty;
            conditions = new List<AutoRecordCondition>();

            try
            {
                // Reads the current conditions from the auto-record view model. The result is a
                // snapshot only.
                ReadOnlyCollection<AutoRecordReserveCondition> allCondition = ProgramListVM.AutoRecordReserveViewModel.AutoRecordReserveConditions;

                if (allCondition == null)
                {
                    errorInfo = string.Format("[EXCEPTION] GetAutoRecordConditions, AutoRecordReserveConditions is null.");
                    return false;
                }

                foreach (AutoRecordReserveCondition autoRecordCondition in allCondition)
                {
                    // Each entry becomes an AutoRecordCondition that holds its ID, cast from int
                    // to uint, and its search condition name.
                    conditions.Add(new AutoRecordCondition(
                        (uint)(autoRecordCondition.Id), autoRecordCondition.SearchConditionName));
                }

                bResult = true;
            }
            catch (Exception ex)
            {
                errorInfo = string.Format("[EXCEPTION] RemoveReservations:{0}", ex.ToString());
            }
            finally
            {
                if (!string.IsNullOrEmpty(errorInfo))
                {
                    AppTrace.Error(errorInfo, Category);
                }
            }
            return bResult;
        }

        /// <summary>
        /// IReservationControl実装、オートレコード条件情報を設定する
        /// </summary>
        /// <param name="searchKey">登録する検索条件名</param>
        /// <param name="autoRecordConditionId">登録したオートレコード条件ID</param>
        /// <param name="errorInfo">0以外の場合、失敗要因のエラー情報</param>
        /// <returns>設定に成功したかどうか</returns>
        public bool SetAutoRecordCondition(string searchKey, out uint autoRecordConditionId, out string errorInfo)
        {
            bool bResult = false;
            errorInfo = string.Empty;
            autoRecordConditionId = 0;

            try
            {
                int id = 0;
                // The new condition ID is returned through id and is used only if the result maps
                // to success.
                int pixResult = ProgramListVM.AutoRecordReserveViewModel.RegistAutoRecordReserveCondition(searchKey, out id);

                // タスク実行中
                if (pixResult == 4116)
                {
                    AppTrace.Debug("[WARN] SetAutoRecordCondition, TASK_EXECUTING", Category);
                    pixResult = 0;
                }

                bResult = ConvertPixResult(pixResult, out errorInfo);

                // On success, a search-condition change is raised first and then
                // AutoRecordConditionUpdate with Add and the new ID. Listeners of both events see
                // the same search key.
                if (bResult)
                {
                    // 成功したら、アップデートイベント送信
                    autoRecordConditionId = (uint)id;
                    this.OnSearchConditionUpdate(SearchConditionType.SCT_AUTO_RECORD, UpdateType.Change, searchKey, null);
                    this.OnAutoRecordConditionUpdate(UpdateType.Add, 
                        new AutoRecordCondition(autoRecordConditionId, searchKey));
                }
            }
            catch (Exception ex)
            {
                errorInfo = string.Format("[EXCEPTION] SetAutoRecordCondition:{0}", ex.ToString());
            }
            finally
            {
                if (!string.IsNullOrEmpty(errorInfo))
                {
                    AppTrace.Error(errorInfo, Category);
                }
            }
            return bResult;
        }

        /// <summary>
        /// IReservationControl実装
        /// オートレコード条件情報を削除することで、オートレコードを解除する
        /// </summary>
        /// <param name="autoRecordConditionId">削除するオートレコード条件ID</param>
        /// <param name="errorInfo">0以外の場合、失敗要因のエラー情報</param>
        /// <returns>削除に成功したかどうか</returns>
        public bool RemoveAutoRecordCondition(uint autoRecordConditionId, out string errorInfo)
        {
            bool bResult = false;
            errorInfo = string.Empty;

            try
            {
                // The uint ID is cast to int for the lookup. An unknown ID returns false before
                // anything is sent or deleted.
                AutoRecordReserveCondition autoRecord = 
                    ProgramListVM.AutoRecordReserveViewModel.GetAutoRecordReserveCondition((int)autoRecordConditionId);
                if (autoRecord == null)
                {
                    errorInfo = string.Format("[ERROR] RemoveAutoRecordCondition, Can't found autoRecordConditionId:{0}",
                        autoRecordConditionId);
                    return false;
                }

                // 予約解除時はリトライさせない

                // 指定の検索条件を取得出来ない場合や、予約取得に失敗場合でも処理続行するため、
                // 結果を取得した場合のみ、予約解除を呼び出す
                CommonSearchCondition searchCondition = SearchProgramListVM.GetRegisteredSearchCondition(autoRecord.SearchConditionName);
                List<ContentMetadata> contentMetadatas;
                // The && ensures GetSearchResult runs only when a registered search condition
                // exists. The programs it finds are sent as deletions to the cognitive engine. If
                // either step fails, the notification is skipped but the condition is still
                // deleted.
                if (searchCondition != null && PixResult.IsSuccess(SearchProgramListVM.GetSearchResult(searchCondition, out contentMetadatas)))
                {
                    cognitive_.SendDeleteReservations(contentMetadatas, false);
                }

                int pixResult = ProgramListVM.AutoRecordReserveViewModel.DeleteAutoRecordReserveCondition(autoRecord);

                // タスク実行中
                if (pixResult == 4116)
                {
                    AppTrace.Debug("[WARN] RemoveAutoRecordCondition, TASK_EXECUTING", Category);
                    pixResult = 0;
                }

                bResult = ConvertPixResult(pixResult, out errorInfo);

                // The events use the ID and name of the looked-up condition. The Remove update
                // carries the ID as uint again.
                if (bResult)
                {
                    // 成功したら、アップデートイベント送信
                    this.OnSearchConditionUpdate(SearchConditionType.SCT_AUTO_RECORD, UpdateType.Change, autoRecord.SearchConditionName, null);
                    this.OnAutoRecordConditionUpdate(UpdateType.Remove,
                        new AutoRecordCondition((uint)autoRecord.Id, autoRecord.SearchConditionName));
                }
            }
            catch (Exception ex)
            {
                errorInfo = string.Format("[EXCEPTION] RemoveAutoRecordCondition:{0}", ex.ToString());
            }
            finally
            {
                if (!string.IsNullOrEmpty(errorInfo))
                {
                    AppTrace.Error(errorInfo, Category);
                }
            }
            return bResult;
        }

        /// <summary>
        /// AutoRecordConditionUpdateイベントで発生させるトリガー
        /// </summary>
        /// <param name="updateType"></param>
        /// <param name="condition"></param>
        public void OnAutoRecordConditionUpdate(UpdateType updateType, AutoRecordCondition condition)
        {
            // Wraps one AutoRecordConditionUpdateInfo in a read-only collection, which is the
            // argument shape DtvEventHandler receives.
            List<object> eventArgs = new List<Object>();
            eventArgs.Add(new AutoRecordConditionUpdateInfo(updateType, condition));

            // Nothing is raised when no handler is attached.
            if (AutoRecordConditionUpdate != null)
            {
                AutoRecordConditionUpdate(this, new ReadOnlyCollection<object>(eventArgs));
            }
        }
        #endregion

        /// <summary>
        /// ReservationUpdateイベントで発生させるトリガー
        /// </summary>
        /// <param name="type"></param>
        /// <param name="reservationIds"></param>
        public void OnReservationUpdate(UpdateType type, List<uint> reservationIds)
        {
            // Raises one ReservationUpdateInfo that carries the update type and all affected IDs.
            // For example, a batch delete of {3, 4} raises Remove with [3, 4].
            if (ReservationUpdate != null)
            {
                ReservationUpdate(this, new ReadOnlyCollection<object>(
                    new List<object>(){ new ReservationUpdateInfo(type, reservationIds) }));
            }
        }

        #region Private Methods

        /// <summary>
        /// uint型の予約IDリストを返す
        /// </summary>
        /// <param name="args"></param>
        /// <param name="reservationIds"></param>
        /// <returns></returns>
        private bool GetReservationIds(ReadOnlyCollection<Object> args, out List<uint> reservationIds)
        {
            // Only the first argument is examined. A uint becomes a one-item list and a uint[] is
            // copied into a list. Any other type, or an empty collection, leaves the list null.
            // For example, [5u] gives [5], and [new uint[]{3, 4}] gives [3, 4].
            reservationIds = null;

            if (args.Count >= 1)
            {
                if (args[0] is uint)
                {
                    reservationIds = new List<uint>();
                    reservationIds.Add((uint)args[0]);
                } 
                else if (args[0] is uint[])
                {
                    // ここは通らないと思うが念のため
                    reservationIds = new List<uint>((uint[])args[0]);                    
                }

            }
            // Returns true exactly when an ID list was built.
            return (!(reservationIds == null));
        }

        /// <summary>
        /// 予約情報に関する値をチェックしてアプリ部品向けの値に変換
        /// </summary>
        /// <param name="reservation"></param>
        /// <param name="repType"></param>
        /// <param name="mode"></param>
        /// <param name="startTime"></param>
        /// <param name="duration"></param>
        /// <param name="errorInfo">失敗要因のエラー情報</param>
        /// <returns>変換に成功したかどうか</returns>
        private bool GetReservationParameter(Reservation reservation, 
            out AppRepeatType repType, out RecordMode mode, 
            out DateTime startTime, out TimeSpan duration,
            out string errorInfo)
        {
            // 戻り値
            repType = AppRepeatType.Once;
            // RECMODE_NUM is the value this method treats as invalid. It stays in mode on the
            // early returns and is checked again after conversion.
            mode = RecordMode.RECMODE_NUM;
            // startTime and duration are recomputed only for time reservations. Event reservations
            // keep these initial values, and the callers pass them on only in the time branch.
            startTime = DateTime.Now;
            duration = TimeSpan.MinValue;
            errorInfo = string.Empty;

            bool bResult = false;
            try
            {
                // 繰り返し指定
                if (reservation.repeatParam != null)
                {
                    // A null result means the day-of-week setting has no AppRepeatType. Without
                    // repeatParam the repeat stays Once.
                    AppRepeatType? type = reservation.repeatParam.reserveDayOfWeek.ToAppRepeatType();

                    if (type == null)
                    {
                        errorInfo = string.Format("[ERROR] GetReservationParameter, Invalid parameter: reserveDayOfWeek");
                        return false;
                    }
                    repType = type.Value;
                }

                // モード(画質)指定
                mode = reservation.recordQuality.ToRecordMode();
                if (mode == RecordMode.RECMODE_NUM)
                {
                    errorInfo = string.Format("[ERROR] GetReservationParameter, Invalid parameter: recordQuality");
                    return false;
                }

                // duration is taken as seconds. For example, 1800 becomes a TimeSpan of 00:30:00.
                // If duration or startDate has no value, .Value throws, and the catch turns that
                // into false with an exception message.
                if (reservation.recordType == RecordType.RecordTypeTime)
                {
                    //開始時刻
                    duration = new TimeSpan(0, 0, (int)reservation.duration.Value);           //時間
                    // The start date is converted to local time by PixUtility before it reaches
                    // the view model.
                    startTime = PixUtility.ToLocalTime(reservation.startDate.Value);          //日時
                }
                bResult = true;
            }
            catch (Exception e)
            {
                errorInfo = string.Format("[EXCEPTION] GetReservationParameter:{0}", e.ToString());
            }
            return bResult;
        }
        #endregion

        #region Handler
        /// <summary>
        /// 予約イベントのハンドラ生成用メソッド（追加時）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void EventDispatcher_ReservationAdd(object sender, ReadOnlyCollection<object> args)
        {
            // An unusable argument is logged, and no event is raised.
            List<uint> ids = null;
            if (!GetReservationIds(args, out ids))
            {
                AppTrace.Error("[ERROR] EventDispatcher_ReservationAdd, Invalid argument.", Category);
                return;
            }
            this.OnReservationUpdate(UpdateType.Add, ids);
        }

        /// <summary>
        /// 予約イベントのハンドラ生成用メソッド（更新時）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void EventDispatcher_ReservationUpdate(object sender, ReadOnlyCollection<object> args)
        {
            List<uint> ids = null;
            if (!GetReservationIds(args, out ids))
            {
                AppTrace.Error("[ERROR] EventDispatcher_ReservationUpdate, Invalid argument.", Category);
                return;
            }
            // An update from the dispatcher is reported as Change.
            this.OnReservationUpdate(UpdateType.Change, ids);
        }

        /// <summary>
        /// 予約イベントのハンドラ生成用メソッド（削除時）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void EventDispatcher_ReservationDeleted(object sender, ReadOnlyCollection<object> args)
        {
            List<uint> ids = null;
            if (!GetReservationIds(args, out ids))
            {
                AppTrace.Error("[ERROR] EventDispatcher_ReservationDeleted, Invalid argument.", Category);
                return;
            }
            this.OnReservationUpdate(UpdateType.Remove, ids);
        }

        /// <summary>
        /// 予約イベントのハンドラ生成用メソッド（複数件削除時）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void EventDispatcher_ReservationsDeleted(object sender, ReadOnlyCollection<object> args)
        {
            // A batch delete is reported as Remove, the same as a single delete. The two differ
            // only in the ID list, which GetReservationIds builds from a uint or a uint[].
            List<uint> ids = null;
            if (!GetReservationIds(args, out ids))
            {
                AppTrace.Error("[ERROR] EventDispatcher_ReservationsDeleted, Invalid argument.", Category);
                return;
            }
            this.OnReservationUpdate(UpdateType.Remove, ids);
        }

        /// <summary>
        /// 設定変更イベント生成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void EventDispatcher_AppSettingChanged(object sender, ReadOnlyCollection<Object> args)
        {
            // Only a ChangedAppSettingType argument equal to CognitiveEnable leads to any action.
            // Anything else is ignored without logging.
            if (args == null || args.Count < 1 || !(args[0] is ChangedAppSettingType))
            {
                return;
            }

            ChangedAppSettingType eSettingType = (ChangedAppSettingType)args[0];
            if (eSettingType != ChangedAppSettingType.CognitiveEnable)
            {
                return;
            }

            // 初回起動時に、DTVAppの設定値が取れる前に呼ばれるため、
            if (!LayerManager.GetInstance().IsSdkInitialized)
            {
                // Returns silently while the SDK is not initialized. That state is reached on
                // first start, as described above.
                return;
            }

            try
            {
                // The new value of the setting decides the direction. When enabled, all current
                // reservations are sent as additions. When disabled, they are sent as deletions.
                // Both calls pass true.
                List<ContentMetadata> contents = ReservationListVM.GetAllReservationMedatas();

                if (LayerManager.GetInstance().IAppSetting.IsCognitiveEnable)
                {
                    // 予約情報の再送(冗長化は今後を想定して送信側に依存させる)
                    cognitive_.SendAddReservations(contents, true);
                } else
                {
                    // 件数より厳格にチェックしているので配列をそのまま送って問題ない
                    cognitive_.SendDeleteReservations(contents, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so the dispatcher that raised the event
                // does not see them.
                AppTrace.Error("[EXCEPTION] EventDispatcher_AppSettingChanged, " + ex.ToString(), Category);
            }
        }

        #endregion

        #region Misc


        /// <summary>
        /// 該当の予約をスキップ設定に更新する
        /// </summary>
        /// <param name="reservationId">登録予約ID</param>
        /// <param name="errorInfo">失敗した場合のエラー情報</param>
        /// <returns>処理の成否</returns>
        public bool SkipRepeatReservation(uint reservationId, out string errorInfo)
        {
            bool bResult = false;
            errorInfo = string.Empty;
            try
            {
                // 対象となる予約をIDから検索
                int pixResult = ReservationListVM.SkipRepeatReservation(reservationId);

                bResult = ConvertPixResult(pixResult, out errorInfo);
            }
            catch (Exception ex)
            {
                errorInfo = string.Format("[EXCEPTION] SkipRepeatReservation:{0}", ex.ToString());
            }
            finally
            {
                if (!string.IsNullOrEmpty(errorInfo))
                {
                    AppTrace.Error(errorInfo, Category);
                }
            }
            return bResult;
        }

        #endregion

        #region Debug
        /// <summary>ログ出力カテゴリ文字列</summary>
        protected static string Category = "[VM:ReserveWrap]";
        #endregion
    }
}
