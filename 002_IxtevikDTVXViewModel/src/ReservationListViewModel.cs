/*
 * Keeps an in-memory cache of pending reservations taken from the reservation layer reached
 * through LayerManager, and serves it to views as the full list, a search result list and a count.
 * The public methods create, change, copy and delete timer and program reservations. Each first
 * checks SDK initialization, whether the service can be recorded, program timing, copy control and
 * count limits, and can show a five-second dialog for each refusal. The cache is filled on demand
 * by GetAllReservationList and then kept current by the dispatcher handlers that the constructor
 * registers; those handlers also recompute the per-reservation duplicate flags. Every read or
 * write of the cached sets happens under MainWindowViewModel.s_syncModel. Views learn of changes
 * through NotifyReservationListChanged, which the InhibitNotifyReservationListChanged flag can
 * hold back. A few helpers save selection and timing values to the settings database before a
 * reboot and clear each value once it has been read back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using System.Threading;
using System.Threading.Tasks;
using Ixtevik.DTV_X.Types;
using Ixtevik.DTV_X.Model;
using Ixtevik.DigitalTV;
using Ixtevik.Tracer;
using Ixtevik.WebSocket.Data;
using Ixtevik.DTV_X.Config;
using Ixtevik.DTV_X.DB;
using Ixtevik.DigitalTV.Type;
using ReservationState = Ixtevik.DigitalTV.Type.ReservationState;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 予約リストダイアログのViewModel
    /// </summary>
    public class ReservationListViewModel : WorkspaceViewModel
    {
        /// <summary>
        /// CUSTOM_TITLE表示文字列
        /// </summary>
        public static string CUSTOM_TITLE = "カスタム予約";

        #region private const
        /// <summary>
        /// Limit on reservations that are not AutoRecord. The set methods count the cache and
        /// subtract the AutoRecord entries, then refuse at 300 or more. Example: 320 cached with 25
        /// automatic gives 295, which passes; 330 with 30 automatic gives 300, which is refused.
        /// </summary>
        private const int RESERVATION_MAX_NUM = 300;
        /// <summary>
        /// Separate limit for AutoRecord entries, checked only when SetProgramReservation registers
        /// an AutoRecord reservation. Automatic and manual reservations are therefore capped
        /// independently and do not compete for the same 300 slots.
        /// </summary>
        private const int AUTORESERVATION_MAX_NUM = 300;
        /// <summary>
        /// Compared with ContentsListViewModel.AllRecordContentsCount. A new timer or program
        /// reservation is refused once the recorded contents already number 10000 or more, whatever
        /// the reservation count is.
        /// </summary>
        private const int RECORD_MAX_NUM = 10000;
        /// <summary>
        /// Code that SkipRepeatReservation returns when the SDK is not initialized, in place of the
        /// AppResult.STATE_NOT_ACTIVATED value that the other methods return for the same
        /// condition.
        /// </summary>
        private const int RESULT_SKIP_NOT_INITIALIZED = 54;
        /// <summary>
        /// Returned by DeleteFile when the path does not exist. SetIEPGReservation only logs it and
        /// carries on.
        /// </summary>
        private const int RESULT_FILE_NOT_FOUND = 8195;
        /// <summary>
        /// Returned by DeleteFile when File.Delete throws. Like the not-found code, the caller only
        /// logs it.
        /// </summary>
        private const int RESULT_FILE_DELETE_FAILED = 4096;
        #endregion

        /// <summary>
        /// Signature of PrepareReservation, so that the prepare event handler can start it through
        /// BeginInvoke and return without waiting for the update.
        /// </summary>
        private delegate void PrepareReservationDelegate(uint reservationId);
        /// <summary>
        /// Assigned only when the constructor gets a non-null sub window. The paths that show
        /// dialogs, or that read ContentsListViewModel without an override, reach the main window
        /// through this field.
        /// </summary>
        private SubWindowViewModel m_subWindowViewModel;
        /// <summary>
        /// Created on the first read of the SearchReservationListViewModel property and kept
        /// afterwards, with this instance passed as its owner.
        /// </summary>
        private SearchReservationListViewModel m_searchReservationListViewModel;

        /// <summary>
        /// Cache of every reservation except those in CompleteExecute state. It stays null until
        /// GetAllReservationList succeeds and becomes null again after ClearAllCacheData. Most
        /// event handlers return early while it is null, so events that arrive before the first
        /// load change nothing.
        /// </summary>
        private HashSet<ContentMetadata> m_allReservationMetadatas;
        /// <summary>
        /// Holds the entries last given to ShowSearchResultList. Deletion handlers remove entries
        /// from it, and EventDispatcher_EventSourceUpdate refreshes program data in it alongside
        /// the full cache.
        /// </summary>
        private HashSet<ContentMetadata> m_searchReservationMetadatas;
        /// <summary>
        /// Refers to one of the two sets above, not to a copy. Changes to whichever set it points
        /// at therefore appear the next time ReservationMetadatas is read.
        /// </summary>
        private HashSet<ContentMetadata> m_reservationMetadatasforShow;

        /// <summary>
        /// Sorted ids from the last duplicated-executable event that got past the sameness test. An
        /// event with the same sorted ids shows no dialog again. Handlers remove single ids after
        /// updates, and CheckAndClearPreviousDuplicatedReservationIds empties the list once none of
        /// the ids are cached any more.
        /// </summary>
        private List<uint> m_previousDuplicatedReservationIds = new List<uint>();

        /// <summary>
        /// Bound to ShowReservationListForCommand. It is created only in the constructor branch
        /// that has a sub window; otherwise it stays null.
        /// </summary>
        private ICommand m_showReservationListCommand;

        /// <summary>
        /// Optional override for the recorded-contents view model. When it is unset, the
        /// ContentsListViewModel property falls back to the sub window's list.
        /// </summary>
        private ContentsListViewModel m_contentsListViewModel;
        
        /// <summary>
        /// Becomes true after GetAllDuplicatedReservation has queried duplicates for every cached
        /// entry. The setter raises PropertyChanged only on an actual change.
        /// </summary>
        private bool m_isStartDuplicateSearch;
        /// <summary>
        /// Plain stored flag. Its setter raises no PropertyChanged, unlike the neighbouring flags.
        /// </summary>
        private bool m_doUpdateSearchResult;
        private bool m_isMultipleSelectMode;
        /// <summary>
        /// While true, NotifyReservationListChanged raises nothing. Cache changes made in that time
        /// become visible only when the flag is cleared.
        /// </summary>
        private bool m_inhibitNotifyReservationListChanged;
        private bool isDisposed;
    
        /// <summary>
        /// Log category for most traces in this class. Some methods pass their own literal
        /// categories instead, such as the event and reserve-list ones.
        /// </summary>
        private readonly string CATEGORY = "[VM:ReservationList]";

        /// <summary>
        /// SubWindowのViewModelのプロパティ
        /// </summary>
        public SubWindowViewModel SubWindowViewModel
        {
            get { return m_subWindowViewModel; }
        }
        /// <summary>
        /// 予約検索のViewModel
        /// </summary>
        public SearchReservationListViewModel SearchReservationListViewModel
        {
            get
            {
                // Created lazily on the first read, with this instance passed in, and the same
                // object is returned on every later read.
                if (m_searchReservationListViewModel == null)
                {
                    m_searchReservationListViewModel = new SearchReservationListViewModel(this);
                }
                return m_searchReservationListViewModel;
            }
        }

        /// <summary>
        /// 設定されている場合は、録画一覧のViewModelを返します。
        /// 外部で個別に新規作成して設定してください。ないとき・NULLのときは、
        /// 画面情報のViewModelの録画一覧情報を返します。
        /// </summary>
        public ContentsListViewModel ContentsListViewModel
        {
            get
            {
                // An explicitly assigned list takes precedence. Otherwise the sub window's list is
                // used, which is what the record-count limits in the set methods then read.
                if (m_contentsListViewModel != null)
                {
                    return m_contentsListViewModel;
                }
                // 画面情報のViewModelの録画一覧情報を返す。
                return this.SubWindowViewModel.ContentsListViewModel;
            }
            set
            {
                this.m_contentsListViewModel = value;
            }
        }

        /// <summary>
        /// 表示用予約リストのプロパティ
        /// </summary>
        public ObservableCollection<ContentMetadata> ReservationMetadatas
        {
            get
            {
                // Built under the shared lock as a fresh ObservableCollection on every read.
                // Binders get a snapshot in HashSet order, not in a sorted order, and later cache
                // edits need another PropertyChanged to show.
                lock (MainWindowViewModel.s_syncModel)
                {
                    if (m_reservationMetadatasforShow != null)
                    {
                        return new ObservableCollection<ContentMetadata>(m_reservationMetadatasforShow);
                    }

                    // Null until ShowReservationList or ShowSearchResultList has run, and again
                    // after ClearAllCacheData.
                    return null;
                }
            }
        }

        /// <summary>
        /// 全予約数のプロパティ
        /// </summary>
        public int AllReservationsCount
        {
            get
            {
                lock (MainWindowViewModel.s_syncModel)
                {
                    // Counts the full cache, not the displayed set, so it does not shrink when a
                    // search result is shown. It is 0 while the cache is unloaded.
                    if (m_allReservationMetadatas != null)
                    {
                        return m_allReservationMetadatas.Count;
                    }

                    return 0;
                }
            }
        }

        /// <summary>
        /// 予約リストの表示コマンドのプロパティ
        /// </summary>
        public ICommand ShowReservationListCommand
        {
            get { return m_showReservationListCommand; }
        }

        /// <summary>
        /// 全予約重複検索したかのプロパティ
        /// </summary>
        public bool IsStartDuplicateSearch
        {
            get
            {
                return m_isStartDuplicateSearch;
            }
            set
            {
                // Avoids raising PropertyChanged when the value does not change.
                if (m_isStartDuplicateSearch != value)
                {
                    m_isStartDuplicateSearch = value;
                    OnPropertyChanged("IsStartDuplicateSearch");
                }
            }
        }

        /// <summary>
        /// 検索結果一覧を更新するかのプロパティ
        /// </summary>
        public bool DoUpdateSearchResult
        {
            get
            {
                return m_doUpdateSearchResult;
            }
            set
            {
                // Assigned without any change notification.
                m_doUpdateSearchResult = value;
            }
        }

        /// <summary>
        /// 複数項目選択中かのプロパティ
        /// </summary>
        public bool IsMultipleSelectMode
        {
            get
            {
                return m_isMultipleSelectMode;
            }
            set
            {
                // Notifies only when the value actually changes.
                if (m_isMultipleSelectMode != value)
                {
                    m_isMultipleSelectMode = value;
                    OnPropertyChanged("IsMultipleSelectMode");
                }
            }
        }

        /// <summary>
        /// 予約リスト変更の通知を抑制するフラグ
        /// </summary>
        public bool InhibitNotifyReservationListChanged
        {
            get
            {
                return this.m_inhibitNotifyReservationListChanged;
            }
            set
            {
                if (this.m_inhibitNotifyReservationListChanged != value)
                {
                    this.m_inhibitNotifyReservationListChanged = value;
                    // Turning suppression off sends one catch-up notification for everything that
                    // changed in the meantime. Turning it on only stores the flag.
                    if (value == false)
                    {
                        this.NotifyReservationListChanged();
                    }
                }
            }
        }

        #region コンストラクタ

        /// <summary>
        /// 予約リスト用のViewModelのコンストラクタ
        /// </summary>
        /// <param name="subWindowViewModel">サブウィンドウのViewModel</param>
        public ReservationListViewModel(SubWindowViewModel subWindowViewModel):base()
        {
            // The constructor runs in two modes. With a null sub window it wires LayerManager's
            // NotifyAppEvent and registers only the four reservation list events. With a sub
            // window it stores it, creates the show command and registers the full set of
            // handlers.
            lock (MainWindowViewModel.s_syncModel)
            {
                if (subWindowViewModel == null)
                {
                    // Only the mode without a sub window connects LayerManager.NotifyAppEvent to
                    // EventDispatcher.ModelEventHandler.
                    LayerManager.GetInstance().NotifyAppEvent += new EventHandler<AppEventArgs>(EventDispatcher.ModelEventHandler<AppEventArgs>);
                }
                else
                {
                    m_subWindowViewModel = subWindowViewModel;
                    // The command simply calls ShowReservationList, so it exists only when there
                    // is a sub window whose dialogs ShowReservationList can use.
                    m_showReservationListCommand = new RelayCommand(ShowReservationListForCommand);
                }
                // 予約のイベントを登録する
                RegistAppEvent(subWindowViewModel == null);
            }
        }
        #endregion コンストラクタ

        /// <summary>
        /// 再起動直前の見たい番組をセット
        /// </summary>
        /// <param name="metadata">再起動直前の見たい番組</param>
        /// <returns>結果</returns>
        public int SetFocusedContentMetadataBeforeReboot(ContentMetadata metadata)
        {
            // A null metadata stores nothing and returns kProcFailed. The warning is logged under
            // the search-program category string.
            if (metadata == null)
            {
                AppTrace.Warn("metadata == null", "[VM:SearchProgramList]");
                return AppConst.kProcFailed;
            }

            // Only the reservation id is kept, in record 0 of ViewModelSettingInfo, for
            // GetFocusedContentMetadataBeforeReboot to read back after a restart.
            object[] properties = new object[] { metadata.ReservationId };
            return DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0, Record.FocusedReservationIdOnReservationList, properties);
        }

        /// <summary>
        /// 再起動直前に見たい番組を予約一覧から取得
        /// </summary>
        /// <returns>予約メタデータ</returns>
        public ContentMetadata GetFocusedContentMetadataBeforeReboot()
        {
            object[] properties = new object[1];
            // Reads back the id saved before the reboot. The first element is then cast straight
            // to uint.
            int result = DBManager.GetInstance().GetValue(DBInfo.ViewModelSettingInfo, 0, Record.FocusedReservationIdOnReservationList, ref properties);

            uint focusedId = (uint)properties[0];
            
            // uint.MaxValue marks that no focused reservation was saved. It is also the value
            // written back below once the id has been read.
            if (focusedId == uint.MaxValue)
            {
                AppTrace.Info("programId is not found", "[VM:SearchProgramList]");
                return null;
            }
            // Resets the saved id before the lookup, so the value is used once even when the
            // reservation can no longer be found.
            DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0, Record.FocusedReservationIdOnReservationList, new object[] { uint.MaxValue });

            // Placeholder only; GetReservationInfo overwrites it through its out parameter.
            ReservationInfoEx resEx = new ReservationInfoEx(null);
            lock (MainWindowViewModel.s_syncModel)
            {
                // まだ初期化されていない場合はスキップ
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("GetSearchResultContentMetadataList : SDK isn't initialized", "[VM:Search]");
                    return null;
                }

                // Asks the SDK whether the reservation still exists. A failure or null result
                // returns null without touching the cache.
                result = LayerManager.GetInstance().IReserve.GetReservationInfo(focusedId, out resEx);
                if (!PixResult.IsSuccess(result) || resEx == null)
                {
                    return null;
                }
            }

            ContentMetadata res = null;
            // Looks the id up in the cache, loading the cache if needed, without fetching details.
            // A reservation that is known to the SDK but missing from the cache gives null.
            result = GetReservationMetadata(resEx.ReservationId, out res, false);
            if (!PixResult.IsSuccess(result) || res == null)
            {
                return null;
            }
            return res;
        }

        /// <summary>
        /// 破棄処理
        /// </summary>
        /// <param name="disposing">リソース開放を明示的に行うかどうか</param>
        protected override void OnDispose(bool disposing)
        {
            base.OnDispose(disposing);

            this.isDisposed = true;
        }

        /// <summary>
        /// サムネイル、メニュー情報、番組予約のエピソード数を取得する
        /// </summary>
        /// <param name="contentMetadata">取得対象</param>
        /// <param name="isGetDuplicateInfo">重複予約情報取得を行ったかどうか</param>
        /// <param name="isUpdated">余分な情報を取得してでも最新を取得するかどうか（Dmsからのイベント通知、対象の予約が先に取得済みでUpdateDuplicateが必要な時）</param>
        /// <param name="isGetDetailFlag">詳細情報取得かどうか</param>
        /// <returns>結果</returns>
        public int GetDetailInfoinContentMetadataWithoutChannelInfo(ContentMetadata contentMetadata, bool isGetDuplicateInfo, bool isUpdated, bool isGetDetailFlag)
        {
            // First half of the detail fetch: program data for program reservations, plus the
            // duplicate flag when asked. It changes the given metadata in place and returns a
            // result code.
            if (contentMetadata == null)
            {
                AppTrace.Debug("GetDetailInfoinContentMetadata : contentMetadataList == null", CATEGORY);
                return AppConst.kProcFailed;
            }

            int result = PixResult.EDTV_SUCCESS;
            bool isProgramReservation = contentMetadata.IsProgramReservation;
            // Skip rule for entries already marked detailed. Program reservations are always
            // skipped. Other types are fetched again only when isUpdated is true. Example: a
            // detailed timer reservation with isUpdated false returns success at once.
            if (contentMetadata.IsGetDetailReserveInfo)
            {
                if (isProgramReservation || !isUpdated)
                {
                    return PixResult.EDTV_SUCCESS;
                }
            }

            // Any exception from the SDK calls below ends as STATE_NOT_ACTIVATED, not as
            // kProcFailed.
            try
            {
                // まだ初期化されていない場合はスキップ
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("SetTimerReservation:SDK isn't initialized", CATEGORY);
                    return AppResult.STATE_NOT_ACTIVATED;
                }

                // 番組情報取得
                if (isProgramReservation)
                {
                    // For program reservations the record parameter's TargetId holds the program
                    // id.
                    uint programId = contentMetadata.ReserveRecordParameter.TargetId;
                    ProgramInfo programInfo = null;
                    result = LayerManager.GetInstance().IProgram.GetProgramInfo(programId, out programInfo);
                    if (result != PixResult.EDTV_SUCCESS || programInfo == null)
                    {
                        AppTrace.Debug("GetDetailInfoinContentMetadata : errGetProgramInfo=" + result + ", programId=" + programId, CATEGORY);
                        return AppConst.kProcFailed;
                    }

                    // Overwrites the program-related fields of the metadata with the freshly
                    // fetched program info.
                    contentMetadata.UpdateContentMetadata(programInfo);
                }

                // 重複予約情報取得
                if (isGetDuplicateInfo)
                {
                    // Queries the SDK for overlapping reservations and sets the flag through
                    // SetDuplicatedReservation. A failure there is not passed on to this method's
                    // result.
                    this.GetDuplicatedReservation(contentMetadata);
                }


                // Stores the caller's flag, not true. GetDetailInfoinContentMetadata passes false
                // so that its channel step still runs and marks the entry complete only when that
                // step succeeds.
                contentMetadata.IsGetDetailReserveInfo = isGetDetailFlag;
            }
            catch (Exception e)
            {
                AppTrace.Debug("[EXCEPTION] GetDetailInfoinContentMetadata : " + e.ToString(), CATEGORY);
                return AppResult.STATE_NOT_ACTIVATED;
            }

            // Success, or the success code of GetProgramInfo; every failure has already returned.
            return result;
        }

        /// <summary>
        /// サムネイル、メニュー情報、番組予約のエピソード数を取得する
        /// </summary>
        /// <param name="contentMetadata">取得対象</param>
        /// <param name="isGetDuplicateInfo">重複予約情報取得を行ったかどうか</param>
        /// <param name="isUpdated">余分な情報を取得してでも最新を取得するかどうか（Dmsからのイベント通知、対象の予約が先に取得済みでUpdateDuplicateが必要な時）</param>
        /// <returns>結果</returns>
        public int GetDetailInfoinContentMetadata(ContentMetadata contentMetadata, bool isGetDuplicateInfo, bool isUpdated)
        {
            // Detail fetch in two steps. The program step runs first with the detailed flag forced
            // to false, then the channel step below marks completion. A failure in the first step
            // returns before any channel lookup.
            int result = this.GetDetailInfoinContentMetadataWithoutChannelInfo(contentMetadata, isGetDuplicateInfo, isUpdated, false);
            if (!PixResult.IsSuccess(result))
            {
                AppTrace.Debug("GetDetailInfoinContentMetadata : GetDetailInfoinContentMetadataWithoutChannelInfo returned " + result.ToString(), CATEGORY);
                return result;
            }

            // Timer and PreChangeTimer reservations keep the channel service id in TargetId, so
            // they are looked up by that id. All other types are looked up by broadcast type plus
            // service id.
            bool isChannelReservation = true;
            if (contentMetadata.AppReservationType == AppReservationType.PreChangeTimerRecord ||
                            contentMetadata.AppReservationType == AppReservationType.TimerRecord)
            {
                isChannelReservation = false;
            }

            // The flag can still be true here only when the first step returned early. The same
            // rule then applies: non-timer types return at once, and timer types go on only when
            // isUpdated is true.
            if (contentMetadata.IsGetDetailReserveInfo)
            {
                if (isChannelReservation || !isUpdated)
                {
                    return PixResult.EDTV_SUCCESS;
                }
            }

            ChannelInfo channelInfo = null;
            try
            {
                // チャンネル情報取得
                if (isChannelReservation)
                {
                    // Converts the metadata's broadcasting type to the SDK's BroadcastTypes before
                    // the lookup by service id.
                    Ixtevik.DigitalTV.Type.BroadcastTypes types = ProgramListUtility.ConvertBroadcastingTypeToBroadcastTypes(contentMetadata.BroadcastingType);
                    result = LayerManager.GetInstance().IProgram.GetChannelInfo(types, contentMetadata.ServiceId, out channelInfo);
                    if (result != PixResult.EDTV_SUCCESS || channelInfo == null)
                    {
                        AppTrace.Debug("GetDetailInfoinContentMetadata : errGetChannelInfo=" + result, CATEGORY);
                        return AppConst.kProcFailed;
                    }
                }
                else
                {
                    uint channelServiceId = contentMetadata.ReserveRecordParameter.TargetId;
                    // Uses the GetChannelInfo overload keyed by the single channel service id.
                    result = LayerManager.GetInstance().IProgram.GetChannelInfo(channelServiceId, out channelInfo);
                    if (result != PixResult.EDTV_SUCCESS || channelInfo == null)
                    {
                        AppTrace.Debug("GetDetailInfoinContentMetadata : errGetChannelInfo=" + result + ", channelServiceId=" + channelServiceId, CATEGORY);
                        return AppConst.kProcFailed;
                    }
                }
            }
            catch (Exception e)
            {
                AppTrace.Debug("[EXCEPTION] GetDetailInfoinContentMetadata : " + e.ToString(), CATEGORY);
                // An exception here returns kProcFailed, while the program step maps exceptions to
                // STATE_NOT_ACTIVATED.
                return AppConst.kProcFailed;
            }

            // The entry is marked complete only after both steps succeed. A channel failure leaves
            // the flag false, so the next call tries again.
            contentMetadata.UpdateContentMetadata(channelInfo);
            contentMetadata.IsGetDetailReserveInfo = true;

            return result;
        }

        /// <summary>
        /// サムネイル、メニュー情報、番組予約のエピソード数を取得する
        /// </summary>
        /// <param name="contentMetadataList">取得対象の一覧</param>
        /// <param name="isGetDuplicateInfo">重複予約情報取得を行ったかどうか</param>
        /// <returns>結果</returns>
        public int GetDetailInfoinContentMetadataList(List<ContentMetadata> contentMetadataList, bool isGetDuplicateInfo)
        {

            // Batch form used after initialization. It makes one service-list call and one
            // program-info call for the whole list, then matches each item in memory instead of
            // calling the SDK per item.
            if (contentMetadataList == null)
            {
                AppTrace.Debug("GetDetailInfoinContentMetadataList : contentMetadataList == null", CATEGORY);
                return AppConst.kProcFailed;
            }

            // チャンネル一覧取得
            List<ChannelInfo> channelServiceList;
            // The full channel list is fetched once and searched with Find for every item below.
            int result = LayerManager.GetInstance().IProgram.GetServiceList(out channelServiceList);
            if (!PixResult.IsSuccess(result))
            {
                AppTrace.Debug("GetDetailInfoinContentMetadataList : GetServiceList returned " + result.ToString(), CATEGORY);
                return result;
            }

            // 番組予約の場合の処理：番組情報取得
            List<uint> programIds = contentMetadataList.Where(p => p.IsProgramReservation).Select(p => p.ReserveRecordParameter.TargetId).ToList();
            Dictionary<uint, ProgramInfo> programInfos = null;
            // The batch program call is skipped when no program reservations are present.
            // programInfos then stays null, and only program reservations read it.
            if (programIds != null && programIds.Count > 0)
            {
                result = LayerManager.GetInstance().IProgram.GetProgramInfo(programIds, out programInfos);
                // One failed batch call aborts the whole list; no item gets updated.
                if (!PixResult.IsSuccess(result) || programInfos == null)
                {
                    AppTrace.Debug("GetDetailInfoinContentMetadataList : GetProgramInfo returned " + result.ToString(), CATEGORY);
                    return result;
                }
            }

            foreach (ContentMetadata contentMetadata in contentMetadataList)
            {
                // 取得済みかチェックする
                if (contentMetadata.IsGetDetailReserveInfo && contentMetadata.IsProgramReservation)
                {
                    continue;
                }

                ChannelInfo channelInfo = null;

                // 番組予約の場合の処理：番組情報取得
                if (contentMetadata.IsProgramReservation)
                {
                    uint programId = contentMetadata.ReserveRecordParameter.TargetId;
                    // A program id missing from the batch result leaves that item's program data
                    // unchanged, but its channel is still matched below.
                    if (programInfos.ContainsKey(programId))
                    {
                        contentMetadata.UpdateContentMetadata(programInfos[programId]);
                    }

                    // チャンネルサービスID取得
                    BroadcastTypes type = ProgramListUtility.ConvertBroadcastingTypeToBroadcastTypes(contentMetadata.BroadcastingType);
                    // Matched on both ServiceId and BroadcastTypes, the same key the single-item
                    // path uses.
                    channelInfo = channelServiceList.Find(c => c.ServiceId == contentMetadata.ServiceId && c.BroadcastTypes == type);
                }
                else
                {
                    // Timer-style entries are matched by ChannelServiceId against the TargetId of
                    // the record parameter.
                    channelInfo = channelServiceList.Find(c => c.ChannelServiceId == contentMetadata.ReserveRecordParameter.TargetId);
                }

                // チャンネルサービス情報更新
                if (channelInfo != null)
                {
                    // The flag is set only when a channel was found. Unmatched items stay
                    // undetailed and are retried by later detail calls.
                    contentMetadata.UpdateContentMetadata(channelInfo);
                    contentMetadata.IsGetDetailReserveInfo = true;
                }

                // 重複予約情報取得
                if (isGetDuplicateInfo)
                {
                    // The duplicate query runs whether or not a channel matched.
                    this.GetDuplicatedReservation(contentMetadata);
                }
            }

            // Returns success even when some items found no channel or program data.
            return PixResult.EDTV_SUCCESS;
        }

        /// <summary>
        /// タイマ予約を設定する
        /// </summary>
        /// <param name="channelServiceId">チャンネルサービスID</param>
        /// <param name="startTime">開始時刻</param>
        /// <param name="duration">継続時間</param>
        /// <param name="repeatType">リピートタイプ</param>
        /// <param name="recordMode">記録モード</param>
        /// <param name="isDetachable">完了時にデバイスの切り離しにするか</param>
        /// <param name="reservationId">予約ID</param>
        /// <returns>結果</returns>
        public int SetTimerReservation(uint channelServiceId, DateTime startTime, TimeSpan duration, AppRepeatType repeatType, RecordMode recordMode, bool isDetachable, out uint reservationId)
        {
            // Convenience form: always TimerRecord, the custom title, no event tracking and
            // dialogs shown.
            string title = CUSTOM_TITLE;
            bool trackEvent = false;
            return this.SetTimerReservation(AppReservationType.TimerRecord,
                channelServiceId, startTime, duration, repeatType, recordMode, isDetachable, title, trackEvent, true, out reservationId);
        }


        /// <summary>
        /// タイマ予約の登録
        /// </summary>
        /// <param name="channelServiceId">チャンネルサービスID</param>
        /// <param name="startTime">開始時刻</param>
        /// <param name="duration">継続時間</param>
        /// <param name="repeatType">リピートタイプ</param>
        /// <param name="recordMode">記録モード</param>
        /// <param name="isDetachable">完了時にデバイスの切り離しにするか</param>
        /// <param name="title">予約作成時に決められたタイトル</param>
        /// <param name="trackEvent">TRUE：途中で番組が切り替わると、次にスタートする番組のIDで予約が作られ、録画を続ける</param>
        /// <param name="isShowMessage">メッセージボックスを表示するかどうか</param>
        /// <param name="reservationId">予約ID</param>
        /// <returns>結果</returns>
        public int SetTimerReservation(AppReservationType appReservationType, uint channelServiceId, DateTime startTime, TimeSpan duration, AppRepeatType repeatType, RecordMode recordMode, bool isDetachable, string title, bool trackEvent, bool isShowMessage, out uint reservationId)
        {
            AppTrace.Debug("Enter SetTimerReservation:appReservationType=" + appReservationType + ", channelServiceId=" + channelServiceId + ", startTime=" + startTime + ", duration=" + duration + ", repeatType=" + repeatType + ", recordMode=" + recordMode + ", isDetachable=" + isDetachable + ", title=" + title + ", trackEvent=" + trackEvent + ", isShowMessage=" + isShowMessage, CATEGORY);

            // Preset to uint.MaxValue so that every early return hands back the same "no
            // reservation" value.
            reservationId = UInt32.MaxValue;
            // Only the two timer types are accepted; program and automatic types belong to
            // SetProgramReservation.
            if (appReservationType != AppReservationType.TimerRecord && appReservationType != AppReservationType.PreChangeTimerRecord)
            {
                AppTrace.Debug("SetTimerReservation:appReservationType != TimerRecord", CATEGORY);
                return PixResult.EDTV_ERR_INVALID_ARGUMENT;
            }

            int result = PixResult.EDTV_SUCCESS;
            DialogViewModel diag = null;

            // All checks and the SDK call run under the shared lock. The dialogs for SDK result
            // codes are shown after the lock is released.
            lock (MainWindowViewModel.s_syncModel)
            {
                // The service check runs before the SDK initialization check and makes its own
                // GetChannelInfo call.
                if (!IsRecordableService(channelServiceId, isShowMessage))
                {
                    AppTrace.Debug("[ERROR] SetTimerReservation, IsRecordableService returned = false.", CATEGORY);
                    return PixResult.E_PIXERROR_NOT_RECORDABLE_SERVICE;
                }

                // まだ初期化されていない場合はスキップ
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("SetTimerReservation:SDK isn't initialized", CATEGORY);
                    return AppResult.STATE_NOT_ACTIVATED;
                }

                // Loads the cache if needed so that the reservation count limit below has data to
                // count.
                if (m_allReservationMetadatas == null)
                {
                    result = GetAllReservationList();
                    if (!PixResult.IsSuccess(result))
                    {
                        AppTrace.Debug("SetTimerReservation:errGetAllReservationList=" + result, CATEGORY);
                        return result;
                    }
                }

                // Only PreChangeTimerRecord checks the program on air at startTime. A plain
                // TimerRecord skips the end-time and copy-control checks entirely.
                if (appReservationType == AppReservationType.PreChangeTimerRecord)
                {
                    //番組情報を取得して、開始時刻から継続時間を計算する
                    ProgramInfo programInfo;
                    // Finds the program on that channel whose airing includes startTime.
                    result = LayerManager.GetInstance().IProgram.GetProgramInfoIncludingTime(startTime, channelServiceId, out programInfo);
                    // 番組情報が取れた場合にチェックを行う
                    if (PixResult.IsSuccess(result) && programInfo != null)
                    {
                        // When no program is found, the code below is skipped and the reservation
                        // goes ahead unchecked.
                        AppTrace.Debug("SetTimerReservation：番組情報を取得できた, ProgramId = " + programInfo.ProgramId, CATEGORY);

                        DateTime programStartTime = programInfo.StartTime;
                        TimeSpan programduration = programInfo.Duration;
                        // End is start plus duration. Example: a start of 20:00 with 54 minutes
                        // gives 20:54.
                        DateTime programEndTime = programStartTime.Add(programduration);

                        //番組の終了時刻が過ぎている
                        if (programEndTime <= DateTime.Now)
                        {
                            // A program that has already ended is refused with INVALID_ENDTIME.
                            if (isShowMessage)
                            {
                                diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG10_15, DialogType.Close); // タイマー予約できません。指定した番組はすでに終了しています。
                                if (diag != null)
                                {
                                    diag.SetTimer(new TimeSpan(0, 0, 5));
                                    diag.ShowMessageAsync(null);
                                }
                            }
                            AppTrace.Debug("SetTimerReservation:INVALID_ENDTIME, programInfo.StartTime=" + programInfo.StartTime + ", programInfo.Duration=" + programInfo.Duration + ", programEndTime=" + programEndTime, CATEGORY);
                            return PixResult.E_PIXERROR_INVALID_ENDTIME;
                        }

                        //番組の終了時刻の1分30秒前以降になっている
                        TimeSpan timeJudgeSpan = new TimeSpan(0, 1, 30);
                        // Refuses from 90 seconds before the end onward. Example: for a program
                        // ending at 21:00, calls at or after 20:58:30 are rejected.
                        if (programEndTime.Subtract(timeJudgeSpan) <= DateTime.Now)
                        {
                            if (isShowMessage)
                            {
                                diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG10_29, DialogType.Close); // タイマー予約できません。現在時刻が番組終了時刻の1分30秒前以降になっています。
                                if (diag != null)
                                {
                                    diag.SetTimer(new TimeSpan(0, 0, 5));
                                    diag.ShowMessageAsync(null);
                                }
                            }
                            AppTrace.Debug("SetTimerReservation:現在時刻が番組終了時刻の1分30秒前以降(INVALID_ENDTIME), programInfo.StartTime=" + programInfo.StartTime + ", programInfo.Duration=" + programInfo.Duration + ", programEndTime=" + programEndTime, CATEGORY);
                            return PixResult.E_PIXERROR_INVALID_ENDTIME;
                        }

                        // Copy control from the program decides the next step. CopyNever and
                        // Unknown refuse the reservation; any other type falls through to the
                        // count checks.
                        CopyControlDetector detector = new CopyControlDetector(programInfo.DigitalCopyControl);
                        if (detector != null)
                        {
                            CopyControlDetector.CopyControlType copyControlType = detector.GetCopyControlType();
                            switch (copyControlType)
                            {
                                case CopyControlDetector.CopyControlType.CopyNever:
                                case CopyControlDetector.CopyControlType.Unknown:
                                    if (isShowMessage)
                                    {
                                        diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG10_17, DialogType.Close); // タイマー予約できません。指定した番組は録画禁止になっています。
                                        if (diag != null)
                                        {
                                            diag.SetTimer(new TimeSpan(0, 0, 5));
                                            diag.ShowMessageAsync(null);
                                        }
                                    }
                                    AppTrace.Debug("SetTimerReservation:COPY_NEVER, copyControlType=" + copyControlType, CATEGORY);
                                    return PixResult.E_PIXERROR_CLOSED_FOR_RECORDING;
                            }
                        }
                        else
                        {
                            AppTrace.Debug("SetTimerReservation:detector == null", CATEGORY);
                        }
                    }
                    else
                    {
                        AppTrace.Debug("SetTimerReservation：番組情報を取得できなかった", CATEGORY);
                    }
                }

                if (m_allReservationMetadatas != null)
                {
                    // Count of non-automatic reservations. Example: 310 cached with 12 automatic
                    // gives 298, which is allowed; reaching 300 is refused.
                    var autoReservations = m_allReservationMetadatas.Where(metadata => (metadata.AppReservationType == AppReservationType.AutoRecord)).ToList();
                    if ((m_allReservationMetadatas.Count - autoReservations.Count) >= RESERVATION_MAX_NUM)
                    {
                        if (isShowMessage)
                        {
                            diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG10_19, DialogType.Close); // タイマー予約できません。登録できる予約件数の上限を越えています。
                            if (diag != null)
                            {
                                diag.SetTimer(new TimeSpan(0, 0, 5));
                                diag.ShowMessageAsync(null);
                            }
                        }
                        AppTrace.Debug("SetTimerReservation:LIMIT_NUMBER_RESERVATION, m_allReservationMetadatas.Count=" + m_allReservationMetadatas.Count, CATEGORY);
                        return PixResult.E_RESERVE_MAXIMUM_RESERVATION;
                    }
                }
                else
                {
                    AppTrace.Debug("SetTimerReservation:m_allReservationMetadatas == null", CATEGORY);
                }

                // Read through the property, so an explicitly set ContentsListViewModel supplies
                // the count when present.
                int allRecordContentsCount = this.ContentsListViewModel.AllRecordContentsCount;
                if (allRecordContentsCount >= RECORD_MAX_NUM)
                {
                    if (isShowMessage)
                    {
                        diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG10_18, DialogType.Close); // タイマー予約できません。登録できる録画件数の上限を越えています。
                        if (diag != null)
                        {
                            diag.SetTimer(new TimeSpan(0, 0, 5));
                            diag.ShowMessageAsync(null);
                        }
                    }
                    AppTrace.Debug("SetTimerReservation:LIMIT_NUMBER_RECORD, allRecordContentsCount=" + allRecordContentsCount, CATEGORY);
                    return PixResult.E_MAX_RECODE_COUNT;
                }

                IReserve reserve = LayerManager.GetInstance().IReserve;
                // The SDK call is the last step inside the lock; its result is mapped to dialogs
                // below.
                result = reserve.SetTimerReservation(appReservationType, channelServiceId, startTime, duration, repeatType, recordMode, isDetachable, title, trackEvent, 0, out reservationId);
            }

            // Each known SDK error gets its own message and is returned unchanged to the caller.
            if (result == PixResult.E_PIXERROR_INVALID_STARTTIME)
            {
                if (isShowMessage)
                {
                    diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG10_25, DialogType.Close); // タイマー予約できません。開始時刻が過去の時刻になっています。
                    if (diag != null)
                    {
                        diag.SetTimer(new TimeSpan(0, 0, 5));
                        diag.ShowMessageAsync(null);
                    }
                }
                AppTrace.Debug("SetTimerReservation:INVALID_STARTTIME, errSetTimerReservation=" + result, CATEGORY);
                return result;
            }
            else if (result == PixResult.E_PIXERROR_NOT_CONTRACTED_PROGRAM)
            {
                if (isShowMessage)
                {
                    diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG10_16, DialogType.Close); // タイマー予約できません。指定した番組は未契約です。
                    if (diag != null)
                    {
                        diag.SetTimer(new TimeSpan(0, 0, 5));
                        diag.ShowMessageAsync(null);
                    }
                }
                AppTrace.Debug("SetTimerReservation:NOT_CONTRACTED_PROGRAM, errSetTimerReservation=" + result, CATEGORY);
                return result;
            }
            else if (result == PixResult.E_PIXERROR_INVALID_DURATION)
            {
                if (isShowMessage)
                {
                    diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG10_28, DialogType.Close); // タイマー予約できません。録画残量不足です。
                    if (diag != null)
                    {
                        diag.SetTimer(new TimeSpan(0, 0, 5));
                        diag.ShowMessageAsync(null);
                    }
                }
                AppTrace.Debug("SetTimerReservation:INVALID_DURATION, errSetTimerReservation=" + result, CATEGORY);
                return result;
            }
            else if (result == PixResult.E_INVALID_DATABASE_COLUMN)
            {
                if (isShowMessage)
                {
                    diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG11_28, DialogType.Close); // 予約できません。データベースのカラム構成に問題があります。データベースにカラムを追加してください。
                    if (diag != null)
                    {
                        diag.SetTimer(new TimeSpan(0, 0, 5));
                        diag.ShowMessageAsync(null);
                    }
                }
                AppTrace.Debug("SetTimerReservation:INVALID_DATABASE_COLUMN, errSetTimerReservation=" + result, CATEGORY);
                return result;
            }
            else if (result == PixResult.E_RESERVATION_INTERNAL_ERROR)
            {
                if (isShowMessage)
                {
                    diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG11_27, DialogType.Close); // 予約が登録できませんが起動します。再度操作してください。
                    if (diag != null)
                    {
                        diag.SetTimer(new TimeSpan(0, 0, 5));
                        diag.ShowMessageAsync(null);
                    }
                }
                AppTrace.Debug("SetTimerReservation:RESERVATION_INTERNAL_ERROR, errSetTimerReservation=" + result, CATEGORY);
                return result;
            }
            else if (!PixResult.IsSuccess(result))
            {
                // Any other failure code shows the generic retry message.
                if (isShowMessage)
                {
                    diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG11_27, DialogType.Close); // 予約が登録できませんが起動します。再度操作してください。
                    if (diag != null)
                    {
                        diag.SetTimer(new TimeSpan(0, 0, 5));
                        diag.ShowMessageAsync(null);
                    }
                }
                AppTrace.Debug("SetTimerReservation:errSetTimerReservation=" + result, CATEGORY);
                return result;
            }
            //予約リスト一覧の情報は更新イベントで取得する

            AppTrace.Debug("Exit SetTimerReservation", CATEGORY);
            // The cache is not changed here. The new entry arrives through the ReservationAdd
            // event.
            return PixResult.EDTV_SUCCESS;
        }

        /// <summary>
        /// タイマ予約を変更する
        /// </summary>
        /// <param name="reservationId">予約ID</param>
        /// <param name="channelServiceId">チャンネルサービスID</param>
        /// <param name="startTime">開始時刻</param>
        /// <param name="duration">継続時間</param>
        /// <param name="repeatType">リピートタイプ</param>
        /// <param name="recordMode">記録モード</param>
        /// <param name="isDetachable">完了時にデバイスの切り離しにするか</param>
        /// <returns>結果</returns>
        public int ChangeTimerReservation(uint reservationId, uint channelServiceId, DateTime startTime, TimeSpan duration, AppRepeatType repeatType, RecordMode recordMode, bool isDetachable)
        {
            // Fixed values for the short change form. The title is reset to the custom title and
            // the program-end checks are skipped because enableAutoChange is false.
            string title = CUSTOM_TITLE;
            bool trackEvent = false; // ChangeTimerReservation時はtrackEventの情報がないのでfalseとする
            bool enableAutoChange = false; // タイマ予約時に番組切り替わり予想を行う場合はfalseとする。行わない場合はtrueとする
            return this.ChangeTimerReservation(reservationId, channelServiceId, startTime, duration, repeatType, recordMode, isDetachable, title, trackEvent, enableAutoChange, true);
        }

        /// <summary>
        /// タイマ予約を変更する
        /// </summary>
        /// <param name="reservationId">予約ID</param>
        /// <param name="channelServiceId">チャンネルサービスID</param>
        /// <param name="startTime">開始時刻</param>
        /// <param name="duration">継続時間</param>
        /// <param name="repeatType">リピートタイプ</param>
        /// <param name="recordMode">記録モード</param>
        /// <param name="isDetachable">完了時にデバイスの切り離しにするか</param>
        /// <param name="title">予約作成時に決められたタイトル</param>
        /// <param name="trackEvent">TRUE：途中で番組が切り替わると、次にスタートする番組のIDで予約が作られ、録画を続ける</param>
        /// <param name="enableAutoChange">タイマ予約時に番組切り替わり予想を行うかどうか</param>
        /// <returns>結果</returns>
        public int ChangeTimerReservation(uint reservationId, uint channelServiceId, DateTime startTime, TimeSpan duration, AppRepeatType repeatType, RecordMode recordMode, bool isDetachable, string title, bool trackEvent, bool enableAutoChange)
        {
            // Same values as given, with dialogs always shown.
            return this.ChangeTimerReservation(reservationId, channelServiceId, startTime, duration, repeatType, recordMode, isDetachable, title, trackEvent, enableAutoChange, true);
        }

        /// <summary>
        /// タイマ予約を変更する
        /// </summary>
        /// <param name="reservationId">予約ID</param>
        /// <param name="channelServiceId">チャンネルサービスID</param>
        /// <param name="startTime">開始時刻</param>
        /// <param name="duration">継続時間</param>
        /// <param name="repeatType">リピートタイプ</param>
        /// <param name="recordMode">記録モード</param>
        /// <param name="isDetachable">完了時にデバイスの切り離しにするか</param>
        /// <param name="title">予約作成時に決められたタイトル</param>
        /// <param name="trackEvent">TRUE：途中で番組が切り替わると、次にスタートする番組のIDで予約が作られ、録画を続ける</param>
        /// <param name="enableAutoChange">タイマ予約時に番組切り替わり予想を行うかどうか</param>
        /// <param name="isShowMessage">メッセージボックスを表示するかどうか</param>
        /// <returns>結果</returns>
        public int ChangeTimerReservation(uint reservationId, uint channelServiceId, DateTime startTime, TimeSpan duration, AppRepeatType repeatType, RecordMode recordMode, bool isDetachable, string title, bool trackEvent, bool enableAutoChange, bool isShowMessage)
        {
            AppTrace.Debug("Enter ChangeTimerReservation", CATEGORY);

            int result = PixResult.EDTV_SUCCESS;
            DialogViewModel diag = null;

            // Checks and the SDK call run under the lock. The SDK result mapping happens after the
            // lock is released.
            lock (MainWindowViewModel.s_syncModel)
            {
                // まだ初期化されていない場合はスキップ
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("ChangeTimerReservation:SDK isn't initialized", CATEGORY);
                    return AppResult.STATE_NOT_ACTIVATED;
                }

                ContentMetadata metadata = null;
                // Loads the cache if needed and fetches details, so the state and fields checked
                // below are current.
                result = GetReservationMetadata(reservationId, out metadata, true);
                if (result != PixResult.EDTV_SUCCESS || metadata == null)
                {
                    if (isShowMessage)
                    {
                        diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG11_18, DialogType.Close); // 予約が見つかりません。
                        if (diag != null)
                        {
                            diag.SetTimer(new TimeSpan(0, 0, 5));
                            diag.ShowMessageAsync(null);
                        }
                    }
                    AppTrace.Debug("ChangeTimerReservation: errGetReservationMetadata=" + result, CATEGORY);
                    return result;
                }

                // Here the program-end checks run only when enableAutoChange is true, whereas
                // SetTimerReservation runs them only for PreChangeTimerRecord.
                if (enableAutoChange)
                {
                    // 番組名は録画中に切り替わる可能性のある。タイマ予約時に番組切り替わり予想を行う場合のみチェックを行う。行わない場合はチェックしない。
                    // 番組切り替わり予想を行えば、録画番組を途中から切り替えて作成する事は無いため、画面から変更で例え終了時間が過ぎた番組でも、再度録画したい場合があるため
                    //番組情報を取得して、開始時刻から継続時間を計算する
                    ProgramInfo programInfo;
                    result = LayerManager.GetInstance().IProgram.GetProgramInfoIncludingTime(startTime, channelServiceId, out programInfo);
                    // 番組情報が取れた場合にチェックを行う
                    if (PixResult.IsSuccess(result) && programInfo != null)
                    {
                        AppTrace.Debug("ChangeTimerReservation：番組情報を取得できた, ProgramId = " + programInfo.ProgramId, CATEGORY);

                        DateTime programStartTime = programInfo.StartTime;
                        TimeSpan programduration = programInfo.Duration;
                        // End is start plus duration, the same as in SetTimerReservation.
                        DateTime programEndTime = programStartTime.Add(programduration);

                        //番組の終了時刻が過ぎている
                        if (programEndTime <= DateTime.Now)
                        {
                            if (isShowMessage)
                            {
                                diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG10_15, DialogType.Close); // タイマー予約できません。指定した番組はすでに終了しています。
                                if (diag != null)
                                {
                                    diag.SetTimer(new TimeSpan(0, 0, 5));
                                    diag.ShowMessageAsync(null);
                                }
                            }
                            AppTrace.Debug("ChangeTimerReservation:INVALID_ENDTIME, programInfo.StartTime=" + programInfo.StartTime + ", programInfo.Duration=" + programInfo.Duration + ", programEndTime=" + programEndTime, CATEGORY);
                            return PixResult.E_PIXERROR_INVALID_ENDTIME;
                        }

                        //番組の終了時刻の1分30秒前以降になっている
                        TimeSpan timeJudgeSpan = new TimeSpan(0, 1, 30);
                        // Same 90-second rule as SetTimerReservation, but it shows MSG11_22
                        // instead of MSG10_29.
                        if (programEndTime.Subtract(timeJudgeSpan) <= DateTime.Now)
                        {
                            if (isShowMessage)
                            {
                                diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG11_22, DialogType.Close); // タイマー予約できません。現在時刻が番組終了時刻の1分30秒前以降になっています。
                                if (diag != null)
                                {
                                    diag.SetTimer(new TimeSpan(0, 0, 5));
                                    diag.ShowMessageAsync(null);
                                }
                            }
                            AppTrace.Debug("ChangeTimerReservation:現在時刻が番組終了時刻の1分30秒前以降(INVALID_ENDTIME), programInfo.StartTime=" + programInfo.StartTime + ", programInfo.Duration=" + programInfo.Duration + ", programEndTime=" + programEndTime, CATEGORY);
                            return PixResult.E_PIXERROR_INVALID_ENDTIME;
                        }

                        CopyControlDetector detector = new CopyControlDetector(programInfo.DigitalCopyControl);
                        if (detector != null)
                        {
                            CopyControlDetector.CopyControlType copyControlType = detector.GetCopyControlType();
                            switch (copyControlType)
                            {
                                case CopyControlDetector.CopyControlType.CopyNever:
                                case CopyControlDetector.CopyControlType.Unknown:
                                    if (isShowMessage)
                                    {
                                        diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG10_17, DialogType.Close); // タイマー予約できません。指定した番組は録画禁止になっています。
                                        if (diag != null)
                                        {
                                            diag.SetTimer(new TimeSpan(0, 0, 5));
                                            diag.ShowMessageAsync(null);
                                        }
                                    }
                                    AppTrace.Debug("ChangeTimerReservation:COPY_NEVER, copyControlType=" + copyControlType, CATEGORY);
                                    return PixResult.E_PIXERROR_CLOSED_FOR_RECORDING;
                            }
                        }
                        else
                        {
                            AppTrace.Debug("ChangeTimerReservation:detector == null", CATEGORY);
                        }
                    }
                    else
                    {
                        AppTrace.Debug("ChangeTimerReservation：番組情報を取得できなかった", CATEGORY);
                    }
                }

                // State gate based on the cached state. Only Waiting may be changed.
                // CompleteExecute and Execute get their own messages, and every other state is
                // treated as busy.
                Ixtevik.DigitalTV.Type.ReservationState reservationState = metadata.ReservationInfo.ReservationState;
                if (reservationState == Ixtevik.DigitalTV.Type.ReservationState.CompleteExecute)
                {
                    if (isShowMessage)
                    {
                        diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG11_16, DialogType.Close); // 予約終了した録画は変更できません。
                        if (diag != null)
                        {
                            diag.SetTimer(new TimeSpan(0, 0, 5));
                            diag.ShowMessageAsync(null);
                        }
                    }
                    AppTrace.Debug("ChangeTimerReservation:FINISH_RESERVATION, reservationState=" + reservationState, CATEGORY);
                    return PixResult.E_PIXERROR_FINISH_RESERVATION;
                }
                if (reservationState == Ixtevik.DigitalTV.Type.ReservationState.Execute)
                {
                    if (isShowMessage)
                    {
                        diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG11_13, DialogType.Close); // 録画中には変更できません。
                        if (diag != null)
                        {
                            diag.SetTimer(new TimeSpan(0, 0, 5));
                            diag.ShowMessageAsync(null);
                        }
                    }
                    AppTrace.Debug("ChangeTimerReservation:DURING_RESERVATION, reservationState=" + reservationState, CATEGORY);
                    return PixResult.E_PIXERROR_DURING_RESERVATION;
                }
                else if (reservationState != Ixtevik.DigitalTV.Type.ReservationState.Waiting)
                {
                    if (isShowMessage)
                    {
                        diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG11_11, DialogType.Close); // 予約設定中です。しばらく待って再度操作してください。
                        if (diag != null)
                        {
                            diag.SetTimer(new TimeSpan(0, 0, 5));
                            diag.ShowMessageAsync(null);
                        }
                    }
                    AppTrace.Debug("ChangeTimerReservation:DURING_RESERVATION, reservationState=" + reservationState, CATEGORY);
                    return PixResult.E_PIXERROR_DURING_RESERVATION;
                }


                IReserve reserve = LayerManager.GetInstance().IReserve;
                // SDK overload that updates the existing reservation id, unlike the registering
                // call in SetTimerReservation.
                result = reserve.SetTimerReservation(reservationId, channelServiceId, startTime, duration, repeatType, recordMode, isDetachable, title, trackEvent, enableAutoChange);
            }

            // Same style of mapping as SetTimerReservation, with extra cases for
            // DURING_RESERVATION and INVALID_ENDTIME and different message ids.
            if (result == PixResult.E_PIXERROR_INVALID_STARTTIME)
            {
                if (isShowMessage)
                {
                    diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG11_24, DialogType.Close); // タイマー予約できません。開始時刻が過去の時刻になっています。
                    if (diag != null)
                    {
                        diag.SetTimer(new TimeSpan(0, 0, 5));
                        diag.ShowMessageAsync(null);
                    }
                }
                AppTrace.Debug("ChangeTimerReservation:INVALID_STARTTIME, errSetTimerReservation=" + result, CATEGORY);
                return result;
            }
            else if (result == PixResult.E_PIXERROR_DURING_RESERVATION)
            {
                if (isShowMessage)
                {
                    diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG11_11, DialogType.Close); // 予約設定中です。しばらく待って再度操作してください。
                    if (diag != null)
                    {
                        diag.SetTimer(new TimeSpan(0, 0, 5));
                        diag.ShowMessageAsync(null);
                    }
                }
                AppTrace.Debug("ChangeTimerReservation:DURING_RESERVATION, errSetTimerReservation=" + result, CATEGORY);
                return result;
            }
            else if (result == PixResult.E_PIXERROR_NOT_CONTRACTED_PROGRAM)
            {
                if (isShowMessage)
                {
                    diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG10_16, DialogType.Close); // タイマー予約できません。指定した番組は未契約です。
                    if (diag != null)
                    {
                        diag.SetTimer(new TimeSpan(0, 0, 5));
                        diag.ShowMessageAsync(null);
                    }
                }
                AppTrace.Debug("ChangeTimerReservation:NOT_CONTRACTED_PROGRAM, errSetTimerReservation=" + result, CATEGORY);
                return result;
            }
            else if (result == PixResult.E_PIXERROR_INVALID_ENDTIME)
            {
                if (isShowMessage)
                {
                    diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG10_27, DialogType.Close); // タイマー予約できません。継続時間が0での予約になっているため キャンセルされました。
                    if (diag != null)
                    {
                        diag.SetTimer(new TimeSpan(0, 0, 5));
                        diag.ShowMessageAsync(null);
                    }
                }
                AppTrace.Debug("ChangeTimerReservation:INVALID_ENDTIME, errSetTimerReservation=" + result, CATEGORY);
                return result;
            }
            else if (result == PixResult.E_PIXERROR_INVALID_DURATION)
            {
                if (isShowMessage)
                {
                    diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG11_23, DialogType.Close); // タイマー予約できません。録画残量が不足しています。
                    if (diag != null)
                    {
                        diag.SetTimer(new TimeSpan(0, 0, 5));
                        diag.ShowMessageAsync(null);
                    }
                }
                AppTrace.Debug("SetTimerReservation:INVALID_DURATION, errSetTimerReservation=" + result, CATEGORY);
                return result;
            }
            else if (result == PixResult.E_INVALID_DATABASE_COLUMN)
            {
                if (isShowMessage)
                {
                    diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG11_28, DialogType.Close); // 予約できません。データベースのカラム構成に問題があります。データベースにカラムを追加してください。
                    if (diag != null)
                    {
                        diag.SetTimer(new TimeSpan(0, 0, 5));
                        diag.ShowMessageAsync(null);
                    }
                }
                AppTrace.Debug("ChangeTimerReservation:errSetTimerReservation=" + result, CATEGORY);
                return result;
            }
            else if (result == PixResult.E_RESERVATION_INTERNAL_ERROR)
            {
                if (isShowMessage)
                {
                    diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG11_27, DialogType.Close); // 予約が登録できませんが起動します。再度操作してください。
                    if (diag != null)
                    {
                        diag.SetTimer(new TimeSpan(0, 0, 5));
                        diag.ShowMessageAsync(null);
                    }
                }
                AppTrace.Debug("ChangeTimerReservation:errSetTimerReservation=" + result, CATEGORY);
                return result;
            }
            else if (!PixResult.IsSuccess(result))
            {
                if (isShowMessage)
                {
                    diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG11_27, DialogType.Close); // 予約が登録できませんが起動します。再度操作してください。
                    if (diag != null)
                    {
                        diag.SetTimer(new TimeSpan(0, 0, 5));
                        diag.ShowMessageAsync(null);
                    }
                }
                AppTrace.Debug("ChangeTimerReservation:errSetTimerReservation=" + result, CATEGORY);
                return result;
            }
            //予約リスト一覧の情報は更新イベントで取得する

            AppTrace.Debug("Exit ChangeTimerReservation", CATEGORY);
            // As with creation, the cache refresh comes from the update event, not from this
            // method.
            return PixResult.EDTV_SUCCESS;
        }

        /// <summary>
        /// プログラム予約を設定する
        /// </summary>
        /// <param name="programId">プログラムID</param>
        /// <param name="repeatType">リピートタイプ</param>
        /// <param name="recordMode">記録モード</param>
        /// <param name="isDetachable">完了時にデバイスの切り離しにするか</param>
        /// <param name="isFollowRelayProgram">リレー番組を追随するかどうか</param>
        /// <returns>結果</returns>
        public int SetProgramReservation(uint programId, AppRepeatType repeatType, RecordMode recordMode, bool isDetachable, bool isFollowRelayProgram, out uint reservationId)
        {
            // Manual program reservation: condition id 0, dialogs shown, not marked as a copy. The
            // new id is returned through the out parameter.
            return this.SetProgramReservation(
                AppReservationType.ProgramRecord, programId, repeatType, recordMode, isDetachable, 0, true, false, isFollowRelayProgram, out reservationId);
        }

        /// <summary>
        /// プログラム予約の登録
        /// </summary>
        /// <param name="appReservationType">予約タイプ</param>
        /// <param name="programId">プログラムID</param>
        /// <param name="repeatType">リピートタイプ</param>
        /// <param name="recordMode">記録モード</param>
        /// <param name="isDetachable">完了時にデバイスの切り離しにするか</param>
        /// <param name="autoRecordReserveConditionId">自動予約条件ID</param>
        /// <param name="isShowMessage">メッセージボックスを表示するかどうか</param>
        /// <returns>結果</returns>
        public int SetProgramReservation(
            AppReservationType appReservationType, uint programId, AppRepeatType repeatType, RecordMode recordMode, bool isDetachable, int autoRecordReserveConditionId, bool isShowMessage)
        {
            uint reservationId = UInt32.MaxValue;
            // Relay-program following is fixed to true in this form, and the new reservation id is
            // discarded.
            return this.SetProgramReservation(appReservationType, programId, repeatType, recordMode, isDetachable, autoRecordReserveConditionId, isShowMessage, false, true, out reservationId);
        }

        /// <summary>
        /// プログラム予約の登録
        /// </summary>
        /// <param name="appReservationType">予約タイプ</param>
        /// <param name="programId">プログラムID</param>
        /// <param name="repeatType">リピートタイプ</param>
        /// <param name="recordMode">記録モード</param>
        /// <param name="isDetachable">完了時にデバイスの切り離しにするか</param>
        /// <param name="autoRecordReserveConditionId">自動予約条件ID</param>
        /// <param name="isShowMessage">メッセージボックスを表示するかどうか</param>
        /// <param name="isDuplicate">複製による登録かどうか</param>
        /// <param name="isFollowRelayProgram">リレー番組を追随するかどうか</param>
        /// <param name="reservationId">予約ID</param>
        /// <returns>結果</returns>
        public int SetProgramReservation(
            AppReservationType appReservationType, uint programId, AppRepeatType repeatType, RecordMode recordMode, bool isDetachable, int autoRecordReserveConditionId, bool isShowMessage, bool isDuplicate, bool isFollowRelayProgram, out uint reservationId)
        {
            AppTrace.Debug("Enter SetProgramReservation:appReservationType=" + appReservationType + ", programId=" + programId + ", repeatType=" + repeatType + ", recordMode=" + recordMode + ", isDetachable=" + isDetachable + ", autoRecordReserveConditionId=" + autoRecordReserveConditionId + ", isShowMessage=" + isShowMessage + ", isDuplicate=" + isDuplicate, CATEGORY);

            DialogViewModel diag = null;
            ProgramInfo programInfo = null;

            reservationId = UInt32.MaxValue;
            int result = PixResult.EDTV_SUCCESS;
            // Only ProgramRecord and AutoRecord pass. Any other type reaches the final else and
            // returns INVALID_ARGUMENT.
            if (appReservationType == AppReservationType.ProgramRecord ||
                appReservationType == AppReservationType.AutoRecord)
            {
                // 自動予約の場合は条件IDが1以上のはずなので、チェックする
                if (appReservationType == AppReservationType.AutoRecord && autoRecordReserveConditionId <= 0)
                {
                    // An AutoRecord call needs a positive condition id; 0 or less is rejected
                    // before any lock or SDK call.
                    AppTrace.Debug("SetProgramReservation:INVALID_PARAMETER, autoRecordReserveConditionId=" + autoRecordReserveConditionId, CATEGORY);
                    return PixResult.EDTV_ERR_INVALID_ARGUMENT;
                }

                // Validation and the SDK call run under the lock. The result mapping afterwards
                // happens outside it.
                lock (MainWindowViewModel.s_syncModel)
                {
                    // まだ初期化されていない場合はスキップ
                    if (!LayerManager.GetInstance().IsSdkInitialized)
                    {
                        AppTrace.Debug("SetProgramReservation:SDK isn't initialized", CATEGORY);
                        return AppResult.STATE_NOT_ACTIVATED;
                    }

                    if (m_allReservationMetadatas == null)
                    {
                        result = GetAllReservationList();
                        if (!PixResult.IsSuccess(result))
                        {
                            AppTrace.Debug("SetProgramReservation:errGetAllReservationList=" + result, CATEGORY);
                            return result;
                        }
                    }

                    // The program info drives the service, timing and copy-control checks and is
                    // passed to the SDK as is.
                    result = LayerManager.GetInstance().IProgram.GetProgramInfo(programId, out programInfo);
                    if (result != PixResult.EDTV_SUCCESS || programInfo == null)
                    {
                        AppTrace.Debug("SetProgramReservation:errGetProgramInfo=" + result, CATEGORY);
                        return result;
                    }

                    // Checked by broadcast type and service id, because only the program id was
                    // given.
                    if (!IsRecordableService(programInfo.BroadcastTypes, programInfo.ServiceId, isShowMessage))
                    {
                        AppTrace.Debug("[ERROR] SetProgramReservation, IsRecordableService returned = false.", CATEGORY);
                        return PixResult.E_PIXERROR_NOT_RECORDABLE_SERVICE;
                    }

                    DateTime programStartTime = programInfo.StartTime;
                    TimeSpan programduration = programInfo.Duration;
                    DateTime programEndTime = programStartTime.Add(programduration);

                    // Automatic reservations use a start-based rule that returns S_FALSE silently.
                    // Manual ones use the end-based rules with dialogs.
                    if (appReservationType == AppReservationType.AutoRecord)
                    {
                        // Example: a program starting at 21:00 is not auto-reserved at or after
                        // 20:58.
                        if (programInfo.StartTime - new TimeSpan(0, 2, 0) <= DateTime.Now)
                        {
                            LogOutputWithProgramInfo("SetProgramReservation:S_FALSE, 番組開始2分前を過ぎた番組なので、おまかせ予約を登録しない。", programInfo);
                            return PixResult.S_FALSE;
                        }
                    }
                    else
                    {
                        //番組の終了時刻が過ぎている
                        if (programEndTime <= DateTime.Now)
                        {
                            if (isShowMessage)
                            {
                                diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG10_15, DialogType.Close); // タイマー予約できません。指定した番組はすでに終了しています。
                                if (diag != null)
                                {
                                    diag.SetTimer(new TimeSpan(0, 0, 5));
                                    diag.ShowMessageAsync(null);
                                }
                            }
                            LogOutputWithProgramInfo("SetProgramReservation:INVALID_ENDTIME, すでに終了時刻が過ぎているので、予約を登録しない。", programInfo);
                            return PixResult.E_PIXERROR_INVALID_ENDTIME;
                        }

                        // Only in tunerless mode, a manual reservation within 30 seconds of the
                        // start is refused. Example: for a 21:00 start, 20:59:45 returns S_FALSE.
                        if (programInfo.StartTime - new TimeSpan(0, 0, 30) <= DateTime.Now && this.m_subWindowViewModel.MainWindowViewModel.IsTunerlessMode)
                        {
                            if (isShowMessage)
                            {
                                diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG08_26, DialogType.Close); // 番組開始30秒前までを過ぎているので録画予約できない。
                                if (diag != null)
                                {
                                    diag.SetTimer(new TimeSpan(0, 0, 5));
                                    diag.ShowMessageAsync(null);
                                }
                            }
                            LogOutputWithProgramInfo("SetProgramReservation:S_FALSE, オフラインモードかつ番組開始30秒前なので、予約を登録しない。", programInfo);
                            return PixResult.S_FALSE;
                        }

                        //番組の終了時刻の1分30秒前以降になっている
                        TimeSpan timeJudgeSpan = new TimeSpan(0, 1, 30);
                        // Same 90-second end rule as the timer path. Example: for an end at 22:00,
                        // calls from 21:58:30 on are refused.
                        if (programEndTime.Subtract(timeJudgeSpan) <= DateTime.Now)
                        {
                            if (isShowMessage)
                            {
                                diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG10_29, DialogType.Close); // タイマー予約できません。現在時刻が番組終了時刻の1分30秒前以降になっています。
                                if (diag != null)
                                {
                                    diag.SetTimer(new TimeSpan(0, 0, 5));
                                    diag.ShowMessageAsync(null);
                                }
                            }
                            LogOutputWithProgramInfo("SetProgramReservation:INVALID_ENDTIME, 現在時刻が番組終了時刻の1分30秒前以降なので、予約を登録しない。", programInfo);
                            return PixResult.E_PIXERROR_INVALID_ENDTIME;
                        }
                    }

                    // Copy control applies to both automatic and manual reservations. Automatic
                    // calls with isShowMessage false refuse without a dialog.
                    CopyControlDetector detector = new CopyControlDetector(programInfo.DigitalCopyControl);
                    if (detector != null)
                    {
                        CopyControlDetector.CopyControlType copyControlType = detector.GetCopyControlType();
                        switch (copyControlType)
                        {
                            case CopyControlDetector.CopyControlType.CopyNever:
                            case CopyControlDetector.CopyControlType.Unknown:
                                if (isShowMessage)
                                {
                                    diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG10_17, DialogType.Close); // タイマー予約できません。指定した番組は録画禁止になっています。
                                    if (diag != null)
                                    {
                                        diag.SetTimer(new TimeSpan(0, 0, 5));
                                        diag.ShowMessageAsync(null);
                                    }
                                }
                                LogOutputWithProgramInfo("SetProgramReservation:COPY_NEVER, コピー禁止なので、予約を登録しない。copyControlType=" + copyControlType, programInfo);
                                return PixResult.E_PIXERROR_CLOSED_FOR_RECORDING;
                        }
                    }
                    else
                    {
                        AppTrace.Debug("SetProgramReservation:detector == null", CATEGORY);
                    }

                    if (m_allReservationMetadatas != null)
                    {
                        // The AutoRecord entries are counted once and used by both limit checks
                        // below.
                        List<ContentMetadata> autoReservations = m_allReservationMetadatas.Where(metadata => (metadata.AppReservationType == AppReservationType.AutoRecord)).ToList();

                        // 自動予約
                        if (appReservationType == AppReservationType.AutoRecord)
                        {
                            // Only the automatic count is compared here, so manual reservations do
                            // not block automatic ones.
                            if (autoReservations.Count >= AUTORESERVATION_MAX_NUM)
                            {
                                LogOutputWithProgramInfo("SetProgramReservation:LIMIT_NUMBER_RESERVATION, おまかせ予約件数の制限を越えているので、おまかせ予約を登録しない。allAutoReservationMetadatas.Count=" + autoReservations.Count, programInfo);
                                return PixResult.E_RESERVE_MAXIMUM_RESERVATION;
                            }
                        }
                        else
                        {
                            // Manual limit: the total minus the automatic entries, as in
                            // SetTimerReservation.
                            if ((m_allReservationMetadatas.Count - autoReservations.Count) >= RESERVATION_MAX_NUM)
                            {
                                if (isShowMessage)
                                {
                                    diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG10_19, DialogType.Close); // タイマー予約できません。登録できる予約件数の上限を越えています。
                                    if (diag != null)
                                    {
                                        diag.SetTimer(new TimeSpan(0, 0, 5));
                                        diag.ShowMessageAsync(null);
                                    }
                                }
                                LogOutputWithProgramInfo("SetProgramReservation:LIMIT_NUMBER_RESERVATION, 予約件数の制限を越えているので、予約を登録しない。m_allReservationMetadatas.Count=" + m_allReservationMetadatas.Count, programInfo);
                                return PixResult.E_RESERVE_MAXIMUM_RESERVATION;
                            }
                        }
                    }
                    else
                    {
                        AppTrace.Debug("SetProgramReservation:m_allReservationMetadatas == null", CATEGORY);
                    }

                    // The same recorded-contents limit applies to both automatic and manual
                    // reservations.
                    int allRecordContentsCount = this.ContentsListViewModel.AllRecordContentsCount;
                    if (allRecordContentsCount >= RECORD_MAX_NUM)
                    {
                        if (isShowMessage)
                        {
                            diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG10_18, DialogType.Close); // タイマー予約できません。登録できる録画件数の上限を越えています。
                            if (diag != null)
                            {
                                diag.SetTimer(new TimeSpan(0, 0, 5));
                                diag.ShowMessageAsync(null);
                            }
                        }
                        LogOutputWithProgramInfo("SetProgramReservation:LIMIT_NUMBER_RECORD, 録画件数の制限を越えているので、予約を登録しない。allRecordContentsCount=" + allRecordContentsCount, programInfo);
                        return PixResult.E_MAX_RECODE_COUNT;
                    }

                    // False only for AutoRecord; the value is handed to the SDK registration call.
                    bool isPossibleRecording = true;
                    if (appReservationType == AppReservationType.AutoRecord)
                    {
                        isPossibleRecording = false;
                    }

                    IReserve reserve = LayerManager.GetInstance().IReserve;
                    result = reserve.SetProgramReservation(appReservationType, programInfo, repeatType, recordMode, isPossibleRecording, isDetachable, autoRecordReserveConditionId, isFollowRelayProgram, out reservationId);
                }
            }
            else
            {
                AppTrace.Debug("SetProgramReservation:INVALID_PARAMETER, appReservationType=" + appReservationType, CATEGORY);
                return PixResult.EDTV_ERR_INVALID_ARGUMENT;
            }

            // The error mapping is logged together with the program info captured earlier.
            if (result == PixResult.E_PIXERROR_NOT_CONTRACTED_PROGRAM)
            {
                if (isShowMessage)
                {
                    diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG10_16, DialogType.Close); // タイマー予約できません。指定した番組は未契約です。
                    if (diag != null)
                    {
                        diag.SetTimer(new TimeSpan(0, 0, 5));
                        diag.ShowMessageAsync(null);
                    }
                }
                LogOutputWithProgramInfo("SetProgramReservation:NOT_CONTRACTED_PROGRAM, 非契約番組なので、予約を登録しない。errSetProgramReservation=" + result, programInfo);
                return result;
            }
            else if (result == PixResult.E_INVALID_DATABASE_COLUMN)
            {
                if (isShowMessage)
                {
                    diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG11_28, DialogType.Close); // 予約できません。データベースのカラム構成に問題があります。データベースにカラムを追加してください。
                    if (diag != null)
                    {
                        diag.SetTimer(new TimeSpan(0, 0, 5));
                        diag.ShowMessageAsync(null);
                    }
                }
                LogOutputWithProgramInfo("SetProgramReservation:INVALID_DATABASE_COLUMN, データベースのカラム構成に問題があるので、予約を登録しない。errSetProgramReservation=" + result, programInfo);
                return result;
            }
            else if (result == PixResult.E_RESERVATION_INTERNAL_ERROR)
            {
                if (isShowMessage)
                {
                    diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG11_27, DialogType.Close); // 予約が登録できませんが起動します。再度操作してください。
                    if (diag != null)
                    {
                        diag.SetTimer(new TimeSpan(0, 0, 5));
                        diag.ShowMessageAsync(null);
                    }
                }
                LogOutputWithProgramInfo("SetProgramReservation:RESERVATION_INTERNAL_ERROR, 内部エラー発生のため、予約を登録しない。errSetProgramReservation=" + result, programInfo);
                return result;
            }
            else if (!PixResult.IsSuccess(result))
            {
                if (isShowMessage)
                {
                    diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG11_27, DialogType.Close); // 予約が登録できませんが起動します。再度操作してください。
                    if (diag != null)
                    {
                        diag.SetTimer(new TimeSpan(0, 0, 5));
                        diag.ShowMessageAsync(null);
                    }
                }
                LogOutputWithProgramInfo("SetProgramReservation:予約登録時にエラーが発生したので、予約を登録しない。errSetProgramReservation=" + result, programInfo);
                return result;
            }
            //予約リスト一覧の情報は更新イベントで取得する

            AppTrace.Debug("Exit SetProgramReservation", CATEGORY);
            // The new reservation reaches the cache through the ReservationAdd event.
            return PixResult.EDTV_SUCCESS;
        }

        /// <summary>
        /// タイマ予約を変更する
        /// </summary>
        /// <param name="reservationId">予約ID</param>
        /// <param name="repeatType">リピートタイプ</param>
        /// <param name="recordMode">記録モード</param>
        /// <param name="isDetachable">完了時にデバイスの切り離しにするか</param>
        /// <param name="isFollowRelayProgram">リレー番組を追随するかどうか</param>
        /// <param name="isSwitchAutoRecordToProgram">自動予約を番組予約に切り替えるかどうか</param>
        /// <returns>結果</returns>
        public int ChangeProgramReservation(uint reservationId, AppRepeatType repeatType, RecordMode recordMode, bool isDetachable, bool isFollowRelayProgram, bool isSwitchAutoRecordToProgram)
        {
            // Forwards with dialogs shown.
            return this.ChangeProgramReservation(reservationId, repeatType, recordMode, isDetachable, isFollowRelayProgram, isSwitchAutoRecordToProgram, true);
        }

        /// <summary>
        /// タイマ予約を変更する
        /// </summary>
        /// <param name="reservationId">予約ID</param>
        /// <param name="repeatType">リピートタイプ</param>
        /// <param name="recordMode">記録モード</param>
        /// <param name="isDetachable">完了時にデバイスの切り離しにするか</param>
        /// <param name="isSwitchAutoRecordToProgram">自動予約を番組予約に切り替えるかどうか</param>
        /// <returns>結果</returns>
        public int ChangeProgramReservation(uint reservationId, AppRepeatType repeatType, RecordMode recordMode, bool isDetachable, bool isSwitchAutoRecordToProgram)
        {
            // Relay-program following is fixed to true in this form.
            return this.ChangeProgramReservation(reservationId, repeatType, recordMode, isDetachable, true, isSwitchAutoRecordToProgram, true);
        }

        /// <summary>
        /// 番組予約を変更する
        /// </summary>
        /// <param name="reservationId">予約ID</param>
        /// <param name="repeatType">リピートタイプ</param>
        /// <param name="recordMode">記録モード</param>
        /// <param name="isDetachable">完了時にデバイスの切り離しにするか</param>
        /// <param name="isFollowRelayProgram">リレー番組を追随するかどうか</param>
        /// <param name="isSwitchAutoRecordToProgram">自動予約を番組予約に切り替えるかどうか</param>
        /// <param name="isShowMessage">メッセージボックスを表示するかどうか</param>
        /// <returns>結果</returns>
        public int ChangeProgramReservation(uint reservationId, AppRepeatType repeatType, RecordMode recordMode, bool isDetachable, bool isFollowRelayProgram, bool isSwitchAutoRecordToProgram, bool isShowMessage)
        {
            // Unlike the timer methods, this whole method, including dialogs and the result
            // mapping, runs under the shared lock.
            lock (MainWindowViewModel.s_syncModel)
            {
                // まだ初期化されていない場合はスキップ
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("ChangeProgramReservation:SDK isn't initialized", CATEGORY);
                    return AppResult.STATE_NOT_ACTIVATED;
                }

                int result = PixResult.EDTV_SUCCESS;
                DialogViewModel diag = null;

                ContentMetadata metadata = null;
                // Loads the cache if needed and fetches details before checking type and state.
                result = GetReservationMetadata(reservationId, out metadata, true);
                if (result != PixResult.EDTV_SUCCESS || metadata == null)
                {
                    if (isShowMessage)
                    {
                        diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG11_18, DialogType.Close); // 予約が見つかりません。
                        if (diag != null)
                        {
                            diag.SetTimer(new TimeSpan(0, 0, 5));
                            diag.ShowMessageAsync(null);
                        }
                    }
                    return result;
                }

                AppReservationType appReservationType = metadata.AppReservationType;
                // Timer reservations cannot be converted into program reservations, so they are
                // refused before the state check.
                if (appReservationType == AppReservationType.TimerRecord)
                {
                    if (isShowMessage)
                    {
                        diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG11_21, DialogType.Close); // プログラム予約にできません。
                        if (diag != null)
                        {
                            diag.SetTimer(new TimeSpan(0, 0, 5));
                            diag.ShowMessageAsync(null);
                        }
                    }
                    return PixResult.E_PIXERROR_INVALID_RESERVATION_TYPE;
                }

                // Same state gate as ChangeTimerReservation: only Waiting continues.
                Ixtevik.DigitalTV.Type.ReservationState reservationState = metadata.ReservationInfo.ReservationState;
                if (reservationState == Ixtevik.DigitalTV.Type.ReservationState.CompleteExecute)
                {
                    if (isShowMessage)
                    {
                        diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG11_16, DialogType.Close); // 予約終了した録画は変更できません。
                        if (diag != null)
                        {
                            diag.SetTimer(new TimeSpan(0, 0, 5));
                            diag.ShowMessageAsync(null);
                        }
                    }
                    return PixResult.E_PIXERROR_FINISH_RESERVATION;
                }
                if (reservationState == Ixtevik.DigitalTV.Type.ReservationState.Execute)
                {
                    if (isShowMessage)
                    {
                        diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG11_13, DialogType.Close); // 録画中には変更できません。
                        if (diag != null)
                        {
                            diag.SetTimer(new TimeSpan(0, 0, 5));
                            diag.ShowMessageAsync(null);
                        }
                    }
                    return PixResult.E_PIXERROR_DURING_RESERVATION;
                }
                else if (reservationState != Ixtevik.DigitalTV.Type.ReservationState.Waiting)
                {
                    if (isShowMessage)
                    {
                        diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG11_11, DialogType.Close); // 予約設定中です。しばらく待って再度操作してください。
                        if (diag != null)
                        {
                            diag.SetTimer(new TimeSpan(0, 0, 5));
                            diag.ShowMessageAsync(null);
                        }
                    }
                    return PixResult.E_PIXERROR_DURING_RESERVATION;
                }

                IReserve reserve = LayerManager.GetInstance().IReserve;
                // The switch path passes only the cached ReservationInfo. The repeat, mode, detach
                // and relay arguments are then not used.
                if (isSwitchAutoRecordToProgram)
                {
                    result = reserve.SwitchAutoRecordReservationToProgramReservation(metadata.ReservationInfo);
                }
                else
                {
                    result = reserve.SetProgramReservation(reservationId, repeatType, recordMode, isDetachable, isFollowRelayProgram);
                }
                // Each SDK error shows its dialog and is returned unchanged.
                if (result == PixResult.E_PIXERROR_DURING_RESERVATION)
                {
                    if (isShowMessage)
                    {
                        diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG11_11, DialogType.Close); // 予約設定中です。しばらく待って再度操作してください。
                        if (diag != null)
                        {
                            diag.SetTimer(new TimeSpan(0, 0, 5));
                            diag.ShowMessageAsync(null);
                        }
                    }
                    return result;
                }
                else if (result == PixResult.E_INVALID_DATABASE_COLUMN)
                {
                    if (isShowMessage)
                    {
                        diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG11_28, DialogType.Close); // 予約できません。データベースのカラム構成に問題があります。データベースにカラムを追加してください。
                        if (diag != null)
                        {
                            diag.SetTimer(new TimeSpan(0, 0, 5));
                            diag.ShowMessageAsync(null);
                        }
                    }
                    return result;
                }
                else if (result == PixResult.E_RESERVATION_INTERNAL_ERROR)
                {
                    if (isShowMessage)
                    {
                        diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG11_27, DialogType.Close); // 予約が登録できませんが起動します。再度操作してください。
                        if (diag != null)
                        {
                            diag.SetTimer(new TimeSpan(0, 0, 5));
                            diag.ShowMessageAsync(null);
                        }
                    }
                    return result;
                }
                else if (!PixResult.IsSuccess(result))
                {
                    if (isShowMessage)
                    {
                        diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG11_27, DialogType.Close); // 予約が登録できませんが起動します。再度操作してください。
                        if (diag != null)
                        {
                            diag.SetTimer(new TimeSpan(0, 0, 5));
                            diag.ShowMessageAsync(null);
                        }
                    }
                    return result;
                }
                //予約リスト一覧の情報は更新イベントで取得する
                return PixResult.EDTV_SUCCESS;
            }
        }

        /// <summary>
        /// IEPG予約を登録する
        /// </summary>
        /// <param name="path">ファイルパス</param>
        /// <returns>結果</returns>
        public int SetIEPGReservation(string path)
        {
            AppTrace.Debug("Enter SetIEPGReservation: path = " + path, CATEGORY);

            // Preset to failure; it is overwritten by the parse result inside the lock.
            int result = AppConst.kProcFailed;
            RecordMode recordMode = RecordMode.DR;
            bool isDetachable = false;
            List<ProgramInfo> programInfoList = null;

            lock (MainWindowViewModel.s_syncModel)
            {
                // まだ初期化されていない場合はスキップ
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("SetIEPGReservation: SDK isn't initialized", CATEGORY);
                    return AppResult.STATE_NOT_ACTIVATED;
                }

                // Mode and detach setting come from the application settings. Detach stays false
                // unless offline recording is enabled.
                recordMode = LayerManager.GetInstance().IAppSetting.RecordMode;
                if (AppConfig.IsEnableOfflineRecord)
                {
                    isDetachable = LayerManager.GetInstance().IAppSetting.IsDetachableContents;
                }

                // EPGファイルを解析して番組情報取得
                result = LayerManager.GetInstance().IProgram.GetProgramListFromIEPG(path, out programInfoList);
            }

            // EPGファイル削除
            int resultEpg = DeleteFile(path);
            // The file is deleted whether parsing succeeded or not. A delete failure is only
            // logged and does not change the outcome.
            if (!PixResult.IsSuccess(resultEpg))
            {
                AppTrace.Debug("SetIEPGReservation: errDeleteFile = " + resultEpg, CATEGORY);
            }

            // Mapping order: specific parse errors first, then more than one program, then any
            // other failure or an empty list. Example: a successful parse with 3 programs gives
            // MSG10_37; exactly 1 program goes on to registration.
            MessageID messageId = MessageID.NONE;
            if (result == PixResult.E_PIXERROR_INVALID_ENCODE_TYPE)
            {
                messageId = MessageID.MSG10_33; // EPGの予約登録ができません。
            }
            else if (result == PixResult.E_PIXERROR_INVALID_HANDLE)
            {
                messageId = MessageID.MSG10_34; // EPGの予約登録にて内部エラーが発生しました。再度実施して下さい。
            }
            else if (result == PixResult.E_PIXERROR_NOT_CONTRACTED)
            {
                messageId = MessageID.MSG10_35; // 指定した番組は未契約なので登録に失敗しました。
            }
            else if (result == PixResult.E_PIXERROR_NOT_WATCHED)
            {
                messageId = MessageID.MSG10_36; // 指定した番組は視聴できないので登録に失敗しました。
            }
            else if (result == PixResult.E_PIXERROR_INVALID_ENDTIME)
            {
                messageId = MessageID.MSG10_15; // タイマー予約できません。指定した番組はすでに終了しています。
            }
            else if (programInfoList != null && programInfoList.Count >= 2)
            {
                // IEPGの情報が2つ以上ある場合は番組情報が取得できない
                messageId = MessageID.MSG10_37; // 複数番組情報をもつIEPGなので登録に失敗しました
            }
            else if (!PixResult.IsSuccess(result) || programInfoList == null || programInfoList.Count == 0)
            {
                // それ以外のエラーの場合は予約登録ができない
                messageId = MessageID.MSG10_32; // このEPGの予約登録ができません
            }

            // Any chosen message shows one dialog and returns the parse result.
            if (messageId != MessageID.NONE)
            {
                DialogViewModel diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(messageId, DialogType.Close);
                if (diag != null)
                {
                    diag.SetTimer(new TimeSpan(0, 0, 5));
                    diag.ShowMessageAsync(null);
                }
                AppTrace.Debug("SetIEPGReservation: errGetProgramListFromIEPG = " + result, CATEGORY);
                return result;
            }

            // Exactly one program remains at this point.
            ProgramInfo programInfo = programInfoList[0];
            // Registers it as a one-time manual program reservation, so all the checks and dialogs
            // of SetProgramReservation apply.
            result = this.SetProgramReservation(AppReservationType.ProgramRecord, programInfo.ProgramId, AppRepeatType.Once, recordMode, isDetachable, 0, true);
            if (!PixResult.IsSuccess(result))
            {
                AppTrace.Debug("SetIEPGReservation: errSetProgramReservation = " + result, CATEGORY);
                return result;
            }

            AppTrace.Debug("Exit SetIEPGReservation", CATEGORY);
            return PixResult.EDTV_SUCCESS;
        }

        /// <summary>
        /// 繰り返し予約をスキップする
        /// </summary>
        /// <param name="reservationId">予約ID</param>
        /// <returns>結果</returns>
        public int SkipRepeatReservation(uint reservationId)
        {
            // Takes no lock and uses its own log category string.
            AppTrace.Debug(string.Format("Enter SkipRepeatReservation(reservationId:{0})", reservationId), "[VM:ReserveList]");

            int result = AppConst.kProcFailed;
            
            try
            {
                // The SDK skip call is made only after initialization. Exceptions from it become
                // kProcFailed.
                if (LayerManager.GetInstance().IsSdkInitialized)
                {
                    result = LayerManager.GetInstance().IReserve.SkipRepeatReservation(reservationId);
                }
                else
                {
                    AppTrace.Debug("[ERROR] SkipRepeatReservation, isSdkInitialized:false.", "[VM:ReserveList]");
                    result = RESULT_SKIP_NOT_INITIALIZED;
                }
            }
            catch (Exception e)
            {
                AppTrace.Debug(string.Format("[EXCEPTION] SkipRepeatReservation, {0}", e.ToString()), "[VM:ReserveList]");
                result = AppConst.kProcFailed;
            }

            AppTrace.Debug("Leave SkipRepeatReservation", "[VM:ReserveList]");

            return result;
        }

        /// <summary>
        /// 予約を複製する
        /// </summary>
        /// <param name="reservationId">複製対象の予約ID</param>
        /// <returns>結果</returns>
        public int CopyReservation(uint reservationId)
        {
            int result = PixResult.EDTV_SUCCESS;

            ContentMetadata metadata;
            // Detail fetch is requested so that the tracking and title fields used for the copy
            // are filled.
            result = this.GetReservationMetadata(reservationId, out metadata, true);
            if (!PixResult.IsSuccess(result))
            {
                AppTrace.Info("CopyReservation:GetReservationMetadata failed, result = " + result, CATEGORY);
                return result;
            }
            if (metadata == null)
            {
                AppTrace.Info("CopyReservation:ReservationInfo is null", CATEGORY);
                return AppConst.kProcFailed;
            }

            // The copy follows the original type. Program copies are flagged as duplicates and
            // keep the original's tracking setting as the relay option.
            if (metadata.ReservationInfo.AppReservationType == AppReservationType.ProgramRecord)
            {
                // The new id is written into the by-value parameter, so the caller receives only
                // the result code.
                result = this.SetProgramReservation(AppReservationType.ProgramRecord, metadata.ProgramId, metadata.ReserveRepeatType,
                    metadata.ReserveRecordMode, metadata.ReserveIsDetachable, 0, true, true, metadata.ReservationInfo.RecordParameter.TrackingEvent, out reservationId);
            }
            else if (metadata.ReservationInfo.AppReservationType == AppReservationType.TimerRecord ||
                    metadata.ReservationInfo.AppReservationType == AppReservationType.PreChangeTimerRecord)
            {
                string newTitle = String.Empty;
                newTitle = metadata.ReservationInfo.Title;
                // The original type is kept, so copying a PreChangeTimerRecord repeats its
                // program-end and copy-control checks.
                result = this.SetTimerReservation(metadata.ReservationInfo.AppReservationType, metadata.ChannelServiceId, metadata.ReserveStartTime,
                    metadata.ReserveDuration, metadata.ReserveRepeatType, metadata.ReserveRecordMode, metadata.ReserveIsDetachable, metadata.ReserveTitle, metadata.ReserveRecordParameter.TrackingEvent, true, out reservationId);
            }
            else if (metadata.ReservationInfo.AppReservationType == AppReservationType.AutoRecord)
            {
                // Automatic reservations are refused; they come only from their conditions.
                AppTrace.Info("CopyReservation : おまかせ予約は複製できない", CATEGORY);
                return AppConst.kProcFailed;
            }
            else
            {
                AppTrace.Info("CopyReservation:Invalid AppReservationType, type = " + metadata.ReservationInfo.AppReservationType, CATEGORY);
                return AppConst.kProcFailed;
            }
            AppTrace.Info("CopyReservation:result = " + result, CATEGORY);
            return result;
        }

        /// <summary>
        /// アプリケーションリストにある情報から予約番組の詳細情報を得る
        /// </summary>
        /// <param name="reservationId">対象予約番組ID</param>
        /// <param name="reservationMetadata">予約メタデータ</param>
        /// <param name="isGetDetailInfo">詳細情報保持かどうか</param>
        /// <returns>結果</returns>
        public int GetReservationMetadata(uint reservationId, out ContentMetadata reservationMetadata, bool isGetDetailInfo)
        {
            // Linear search of the cache by ReservationInfo.ReservationId. The cache is loaded
            // first if it is null. The cached object itself is returned, so changes made by
            // callers change the cache.
            lock (MainWindowViewModel.s_syncModel)
            {
                reservationMetadata = null;
                // Loads only when nothing is cached. A failed load returns kProcFailed rather than
                // kProcNoData.
                if (this.m_allReservationMetadatas == null && !PixResult.IsSuccess(this.GetAllReservationList()))
                {
                    return AppConst.kProcFailed;
                }

                int result = AppConst.kProcNoData;
                foreach (ContentMetadata metadata in m_allReservationMetadatas)
                {
                    if (reservationId == metadata.ReservationInfo.ReservationId)
                    {
                        reservationMetadata = metadata;
                        // Details are fetched only the first time, and only when asked. Its result
                        // is ignored and the entry is returned anyway.
                        if (reservationMetadata.IsGetDetailReserveInfo == false)
                        {
                            if (isGetDetailInfo)
                            {
                                this.GetDetailInfoinContentMetadata(reservationMetadata, true, false);
                            }
                        }
                        result = PixResult.EDTV_SUCCESS;
                        break;
                    }
                }
                // kProcNoData when the id is not cached.
                return result;
            }
        }

        /// <summary>
        /// 指定した日時以降の開始予約で、一番早い予約番組の予約情報を取得する
        /// </summary>
        /// <param name="dateTime">対象日時</param>
        /// <param name="reservationMetadata">予約メタデータ</param>
        /// <returns>結果</returns>
        public int GetReservationMetadata(DateTime dateTime, out ContentMetadata reservationMetadata)
        {
            // Picks the earliest start at or after dateTime. Example: for 20:00 with starts at
            // 19:30, 21:00 and 20:15, it returns 20:15. With no match it returns kProcFailed.
            lock (MainWindowViewModel.s_syncModel)
            {
                reservationMetadata = null;
                int result = AppConst.kProcFailed;
                if (this.m_allReservationMetadatas == null && !PixResult.IsSuccess(this.GetAllReservationList()))
                {
                    return AppConst.kProcFailed;
                }
                foreach (ContentMetadata metadata in m_allReservationMetadatas)
                {
                    if (metadata.ReservationInfo.StartTime >= dateTime)
                    {
                        // Strict less-than keeps the first entry met for equal start times,
                        // following HashSet order.
                        if (reservationMetadata == null || metadata.ReservationInfo.StartTime < reservationMetadata.ReservationInfo.StartTime)
                        {
                            reservationMetadata = metadata;
                            result = PixResult.EDTV_SUCCESS;
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// 検索後の予約リストの予約番組の予約情報を取得する
        /// </summary>
        /// <param name="reservationId">対象予約番組ID</param>
        /// <param name="reservationMetadata">予約メタデータ</param>
        /// <returns>結果</returns>
        public int GetReservationMetadataInSearchResultList(uint reservationId, out ContentMetadata reservationMetadata)
        {
            // Searches only the last search result. It does not load anything, so a null set
            // returns kProcFailed.
            AppTrace.Debug("Enter GetReservationMetadataInSearchResultList", CATEGORY);

            reservationMetadata = null;
            if (m_searchReservationMetadatas == null)
            {
                AppTrace.Debug("GetReservationMetadataInSearchResultList : m_searchReservationMetadatas == null", CATEGORY);
                return AppConst.kProcFailed;
            }

            int result = AppConst.kProcNoData;
            lock (MainWindowViewModel.s_syncModel)
            {
                foreach (ContentMetadata metadata in m_searchReservationMetadatas)
                {
                    if (reservationId == metadata.ReservationId)
                    {
                        reservationMetadata = metadata;
                        if (reservationMetadata.IsGetDetailReserveInfo == false)
                        {
                            // Unlike the cache lookup, there is no option here: an undetailed
                            // entry is always fetched.
                            this.GetDetailInfoinContentMetadata(reservationMetadata, true, false);
                        }
                        result = PixResult.EDTV_SUCCESS;
                        break;
                    }
                }
            }

            AppTrace.Debug("Exit GetReservationMetadataInSearchResultList", CATEGORY);
            return result;
        }

        /// <summary>
        /// 全予約のメタデータ一覧を返す
        /// </summary>
        /// <returns>結果</returns>
        public List<ContentMetadata> GetAllReservationMedatas()
        {
            // Never returns null. The result is an empty list when loading fails, otherwise a copy
            // of the cache that callers can walk without the lock.
            lock (MainWindowViewModel.s_syncModel)
            {
                AppTrace.Debug("Enter GetAllReservationMedatas", CATEGORY);

                if (this.m_allReservationMetadatas == null)
                {
                    int result = this.GetAllReservationList();
                    if (!PixResult.IsSuccess(result))
                    {
                        AppTrace.Debug("GetAllReservationMedatas: errGetAllReservationList = " + result, CATEGORY);
                        return new List<ContentMetadata>();
                    }
                }

                AppTrace.Debug("Exit GetAllReservationMedatas", CATEGORY);
                return new List<ContentMetadata>(this.m_allReservationMetadatas);
            }
        }

        /// <summary>
        ///全予約リストを表示する
        /// </summary>
        /// <returns>結果</returns>
        public int ShowReservationList()
        {
            // Closes an open MSG01_10 dialog before switching the list.
            if (this.SubWindowViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG01_10))
            {
                DialogViewModel dviewmodel = this.SubWindowViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG01_10);
                dviewmodel.CloseDialog();
            }
            int result = PixResult.EDTV_SUCCESS;
            lock (MainWindowViewModel.s_syncModel)
            {
                if (this.m_allReservationMetadatas == null)
                {
                    result = this.GetAllReservationList();
                    if (!PixResult.IsSuccess(result))
                    {
                        return result;
                    }
                }

                // The displayed set now points at the cache itself, so later cache changes show
                // after the next notification.
                this.m_reservationMetadatasforShow = this.m_allReservationMetadatas;
            }

            // Notification is raised after the lock is released.
            this.NotifyReservationListChanged();
            return result;
        }
        /// <summary>
        /// 検索結果を表示する
        /// </summary>
        /// <param name="reservationMetadata">予約リスト情報</param>
        /// <returns>結果</returns>
        public int ShowSearchResultList(List<ContentMetadata> reservationMetadata)
        {
            // Same dialog closing as ShowReservationList.
            if (this.SubWindowViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG01_10))
            {
                DialogViewModel dviewmodel = this.SubWindowViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG01_10);
                dviewmodel.CloseDialog();
            }
            lock (MainWindowViewModel.s_syncModel)
            {
                // The existing set is reused and cleared, so m_reservationMetadatasforShow keeps
                // pointing at the same object across searches.
                if (m_searchReservationMetadatas == null)
                {
                    m_searchReservationMetadatas = new HashSet<ContentMetadata>();
                }
                else if (m_searchReservationMetadatas.Count > 0)
                {
                    m_searchReservationMetadatas.Clear();
                }
                // Entries are added as given; equal items collapse according to ContentMetadata's
                // equality.
                foreach (ContentMetadata metadata in reservationMetadata)
                {
                    m_searchReservationMetadatas.Add(metadata);
                }

                this.m_reservationMetadatasforShow = this.m_searchReservationMetadatas;

                // Unlike ShowReservationList, this notifies while still holding the lock.
                this.NotifyReservationListChanged();
            }

            return PixResult.EDTV_SUCCESS;
        }
        /// <summary>
        /// 複数の選択した予約をSDKのメモリから削除する
        /// </summary>
        /// <param name="reservationIds">予約ID一覧</param>
        /// <param name="isDeleteByUser">ユーザ操作での削除かどうか</param>
        /// <param name="isMultipleSelection">複数選択かどうか</param>
        /// <returns>結果</returns>
        public int DeleteReservationsFromSDK(uint[] reservationIds, bool isDeleteByUser, bool isMultipleSelection)
        {
            AppTrace.Debug("Enter DeleteReservationsFromSDK, isDeleteByUser = " + isDeleteByUser + ", isMultipleSelection = " + isMultipleSelection, CATEGORY);

            // A null or empty id array fails before any SDK work.
            if (reservationIds == null || reservationIds.Length <= 0)
            {
                AppTrace.Debug("DeleteReservationsFromSDK: reservationIds == null || reservationIds.Length <= 0", CATEGORY);
                return AppConst.kProcFailed;
            }

            if (!isMultipleSelection)
            {
                // A single deletion passes isDeleteByUser as the show-message flag too, so user
                // deletions show dialogs and others run silently.
                return this.DeleteReservationFromSDK(reservationIds[0], isDeleteByUser, isDeleteByUser);
            }

            // 複数の場合はプログレスに委任
            List<uint> list = new List<uint>(reservationIds);
            // Several ids are handed to a progress view model that reports to the sub window on
            // completion. The result returned is only the task start result.
            MultipleSelectionProgressViewModel progressViewModel = new MultipleSelectionProgressViewModel(
                MultipleSelectionTaskType.DeleteReservation, list, m_subWindowViewModel, m_subWindowViewModel.MultipleSelectionTaskCompleted);

            int result = progressViewModel.StartTask();
            if (!PixResult.IsSuccess(result))
            {
                AppTrace.Debug("DeleteReservationsFromSDK: errStartTask = " + result, CATEGORY);
                return result;
            }

            AppTrace.Debug("Exit DeleteReservationsFromSDK", CATEGORY);
            return result;
        }

        /// <summary>
        /// DMS起動から選択された予約をSDKのメモリから削除する
        /// </summary>
        /// <param name="reservationId">予約ID</param>
        /// <returns>結果</returns>
        public int DeleteReservationByDMS(uint reservationId)
        {
            // Counts as a user deletion, so an AutoRecord program is remembered, but no dialogs
            // are shown.
            return this.DeleteReservationFromSDK(reservationId, true, false);
        }

        /// <summary>
        /// 選択した予約をSDKのメモリから削除する
        /// </summary>
        /// <param name="reservationId">予約ID</param>
        /// <param name="isDeleteByUser">ユーザ操作での削除かどうか</param>
        /// <param name="isShowMessage">メッセージボックスを表示するかどうか</param>
        /// <returns>結果</returns>
        internal int DeleteReservationFromSDK(uint reservationId, bool isDeleteByUser, bool isShowMessage)
        {
            // The state checks, the SDK deletion and the dialogs all run under the shared lock.
            lock (MainWindowViewModel.s_syncModel)
            {
                // まだ初期化されていない場合はスキップ
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("DeleteReservationFromSDK:SDK isn't initialized", CATEGORY);
                    return AppResult.STATE_NOT_ACTIVATED;
                }

                AppTrace.Debug("DeleteReservationFromSDK:reservationId=" + reservationId + ", isDeleteByUser=" + isDeleteByUser + ", isShowMessage=" + isShowMessage, CATEGORY);

                int result = AppConst.kProcFailed;
                ContentMetadata metadata = null;
                DialogViewModel diag = null;

                result = GetReservationMetadata(reservationId, out metadata, false); // 予約キャンセルの判定のため、取得処理をここで行わない。設定する場合はeventDispatcher_ReservationDeletedに取得処理が必要
                if (result != PixResult.EDTV_SUCCESS || metadata == null)
                {
                    if (isShowMessage)
                    {
                        diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG11_18, DialogType.Close); // 予約が見つかりません。
                        if (diag != null)
                        {
                            diag.SetTimer(new TimeSpan(0, 0, 5));
                            diag.ShowMessageAsync(null);
                        }
                    }
                    AppTrace.Debug("DeleteReservationFromSDK:errGetReservationMetadata=" + result, CATEGORY);
                    return result;
                }

                // Only Waiting may be deleted. CompleteExecute, Execute and every other state are
                // refused with their own messages.
                Ixtevik.DigitalTV.Type.ReservationState reservationState = metadata.ReservationInfo.ReservationState;
                if (reservationState == Ixtevik.DigitalTV.Type.ReservationState.CompleteExecute)
                {
                    if (isShowMessage)
                    {
                        diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG11_17, DialogType.Close); // 予約終了した録画は削除できません。  
                        if (diag != null)
                        {
                            diag.SetTimer(new TimeSpan(0, 0, 5));
                            diag.ShowMessageAsync(null);
                        }
                    }
                    return PixResult.E_PIXERROR_FINISH_RESERVATION;
                }
                if (reservationState == Ixtevik.DigitalTV.Type.ReservationState.Execute)
                {
                    if (isShowMessage)
                    {
                        diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG11_14, DialogType.Close); // 録画中には削除できません。
                        if (diag != null)
                        {
                            diag.SetTimer(new TimeSpan(0, 0, 5));
                            diag.ShowMessageAsync(null);
                        }
                    }
                    return PixResult.E_PIXERROR_DURING_RESERVATION;
                }
                else if (reservationState != Ixtevik.DigitalTV.Type.ReservationState.Waiting)
                {
                    if (isShowMessage)
                    {
                        diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG11_12, DialogType.Close); //予約設定中です。しばらく待って再度操作してください。
                        if (diag != null)
                        {
                            diag.SetTimer(new TimeSpan(0, 0, 5));
                            diag.ShowMessageAsync(null);
                        }
                    }
                    return PixResult.E_PIXERROR_DURING_RESERVATION;
                }



                // Removes the reservation in the SDK only. The cache entry goes when the
                // ReservationDeleted event arrives.
                result = LayerManager.GetInstance().IReserve.DeleteReservation(reservationId);
                if (result == PixResult.E_PIXERROR_DURING_RESERVATION)
                {
                    if (isShowMessage)
                    {
                        diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG11_12, DialogType.Close); // 予約設定中です。しばらく待って再度操作してください。
                        if (diag != null)
                        {
                            diag.SetTimer(new TimeSpan(0, 0, 5));
                            diag.ShowMessageAsync(null);
                        }
                    }
                    return result;
                }
                else if (result == AppConst.kProcNoData)
                {
                    // The SDK reports the id as not found.
                    if (isShowMessage)
                    {
                        diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG11_18, DialogType.Close); // 予約が見つかりません。
                        if (diag != null)
                        {
                            diag.SetTimer(new TimeSpan(0, 0, 5));
                            diag.ShowMessageAsync(null);
                        }
                    }
                    return result;
                }
                else if (!PixResult.IsSuccess(result))
                {
                    if (isShowMessage)
                    {
                        diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG11_17, DialogType.Close); // 予約終了した録画はキャンセルできません。
                        if (diag != null)
                        {
                            diag.SetTimer(new TimeSpan(0, 0, 5));
                            diag.ShowMessageAsync(null);
                        }
                    }
                    return result;
                }

                // Only user deletions of AutoRecord reservations record the program in the
                // database. A failure there is logged, and the deletion still reports success.
                if (isDeleteByUser)
                {
                    if (metadata.AppReservationType == AppReservationType.AutoRecord) // 番組予約
                    {
                        // 自動予約をユーザがキャンセルした場合の処理を行う
                        result = SetUserDeleteAutoRecordReserveProgramIdAndEndTimeToDB(metadata);
                        if (!PixResult.IsSuccess(result))
                        {
                            AppTrace.Debug("DeleteReservationFromSDK:errSetUserDeleteAutoRecordReserveProgramIdAndEndTimeToDB=" + result, CATEGORY);
                        }
                    }
                }

                if (isShowMessage)
                {
                    // The completion notice uses DialogType.Yes, unlike the error dialogs.
                    diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG11_10, DialogType.Yes); // 削除しました。
                    if (diag != null)
                    {
                        diag.SetTimer(new TimeSpan(0, 0, 5));
                        diag.ShowMessageAsync(null);
                    }
                }
                //予約リスト一覧の情報は更新イベントで取得する
                return PixResult.EDTV_SUCCESS;
            }
        }

        /// <summary>
        /// 複数の選択した予約をSDKのメモリから削除する
        /// </summary>
        /// <param name="reservationIds">予約ID一覧</param>
        /// <returns>結果</returns>
        internal int DeleteReservationsFromSDK(uint[] reservationIds)
        {
            lock (MainWindowViewModel.s_syncModel)
            {
                // Batch SDK deletion with no per-reservation state checks or dialogs; the cache is
                // updated by the ReservationsDeleted event.
                AppTrace.Debug("Enter DeleteReservationsFromSDK, reservationIds.Length:" + reservationIds.Length, CATEGORY);

                int result = PixResult.EDTV_SUCCESS;

                // まだ初期化されていない場合はスキップ
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("DeleteReservationsFromSDK:SDK isn't initialized", CATEGORY);
                    return AppResult.STATE_NOT_ACTIVATED;
                }

                // Returns the SDK's batch result unchanged.
                result = LayerManager.GetInstance().IReserve.DeleteReservations(reservationIds);
                AppTrace.Debug("Exit DeleteReservationsFromSDK, result:" + result, CATEGORY);
                return result;
            }
        }

        /// <summary>
        /// 予約Excutorやタイマー録画から受け取ったを予約からメタデータを作成する
        /// </summary>
        /// <param name="reservationInfo">SDKから貰う予約情報</param>
        /// <returns>予約の付加情報が詰まったメタデータ</returns>
        public ContentMetadata GetDetailInfofromReservationInfo(ReservationInfoEx reservationInfo)
        {
            // Builds a new metadata outside the cache from SDK data, adding details and the
            // duplicate flag. It returns null only when the SDK is not initialized.
            lock (MainWindowViewModel.s_syncModel)
            {
                AppTrace.Debug("Enter GetDetailInfofromReservationInfo", CATEGORY);
                System.Diagnostics.Stopwatch s = new System.Diagnostics.Stopwatch();
                s.Start();

                // まだ初期化されていない場合はスキップ
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("GetDetailInfofromReservationInfo : SDK isn't initialized", CATEGORY);
                    return null;
                }

                AppTrace.Debug("GetDetailInfofromReservationInfo : reservationId=" + reservationInfo.ReservationId + ", StartTime=" + reservationInfo.StartTime + ", Duration=" + reservationInfo.Duration + ", ReservationState=" + reservationInfo.ReservationState + ", AppReservationType=" + reservationInfo.AppReservationType + ", RepeatType=" + reservationInfo.RepeatType + ", RegisterTime=" + reservationInfo.RegisterTime + ", TargetId=" + reservationInfo.RecordParameter.TargetId + ", RecordType=" + reservationInfo.RecordParameter.RecordType, CATEGORY);
                ContentMetadata res = new ContentMetadata();
                // Copies the reservation fields first, because the detail fetch reads TargetId and
                // the type from them.
                res.UpdateContentMetadata(reservationInfo);

                // Detail failures are ignored; the partly filled metadata is still returned.
                this.GetDetailInfoinContentMetadata(res, true, false);

                AppTrace.Debug("Exit GetDetailInfofromReservationInfo", CATEGORY);
                return res;
            }
        }

        /// <summary>
        /// 全予約から重複予約一覧を取得する
        /// </summary>
        /// <returns>結果</returns>
        public int GetAllDuplicatedReservation()
        {
            // Does not load the cache; it fails when nothing is cached. The SDK queries run on a
            // copy, outside the lock.
            AppTrace.Debug("Enter GetAllDuplicatedReservation()", CATEGORY);

            List<ContentMetadata> contentMetadataList = null;

            lock (MainWindowViewModel.s_syncModel)
            {
                if (this.m_allReservationMetadatas == null)
                {
                    AppTrace.Debug("予約一覧リスト未作成", CATEGORY);
                    return AppConst.kProcFailed;
                }
                contentMetadataList = new List<ContentMetadata>(this.m_allReservationMetadatas);
            }

            foreach (ContentMetadata metadata in contentMetadataList)
            {
                this.GetDuplicatedReservation(metadata);
            }

            // Set only after every cached entry has been queried.
            this.IsStartDuplicateSearch = true;
            AppTrace.Debug("Exit GetAllDuplicatedReservation()", CATEGORY);
            return PixResult.EDTV_SUCCESS;
        }

        /// <summary>
        /// 直前に取得した予約に関する情報を削除する
        /// </summary>
        public void ClearAllCacheData()
        {
            // Drops all three sets at once. The next access reloads the cache, and until then the
            // event handlers ignore their events.
            AppTrace.Debug("Enter ClearAllCacheData", CATEGORY);
            lock (MainWindowViewModel.s_syncModel)
            {
                this.m_allReservationMetadatas = null;
                this.m_searchReservationMetadatas = null;
                this.m_reservationMetadatasforShow = null;
            }
            AppTrace.Debug("Exit ClearAllCacheData", CATEGORY);
        }

        /// <summary>
        /// 入力リストから予約リストに重複があるものだけを返す
        /// </summary>
        /// <param name="contents">入力一覧</param>
        /// <returns>予約リストに重複があるもの</returns>
        public List<ContentMetadata> ExtractDuplicatedReservationFromInputList(List<ContentMetadata> contents)
        {
            // Returns cached entries that are flagged as duplicated and whose id also appears in
            // contents. The items are the cache objects, not the inputs. Example: input ids {3, 8}
            // with flagged ids {8, 9} gives the entry with id 8.
            AppTrace.Debug("Enter ExtractDuplicatedReservationFromInputList", CATEGORY);
            List<ContentMetadata> duplicatedContents = new List<ContentMetadata>();

            if (contents == null || contents.Count == 0)
            {
                AppTrace.Debug("ExtractDuplicatedReservationFromInputList: contents is empty", CATEGORY);
                return duplicatedContents;
            }

            // May trigger a cache load; a failed load comes back as an empty list.
            List<ContentMetadata> allReservationMedatas = this.GetAllReservationMedatas();
            if (allReservationMedatas == null || allReservationMedatas.Count == 0)
            {
                AppTrace.Debug("ExtractDuplicatedReservationFromInputList: allReservationMedatas is empty", CATEGORY);
                return duplicatedContents;
            }

            List<ContentMetadata> duplicateReservationMedatas = allReservationMedatas.FindAll(metadata => metadata.IsDuplicatedReservation);
            if (duplicateReservationMedatas == null || duplicateReservationMedatas.Count == 0)
            {
                AppTrace.Debug("ExtractDuplicatedReservationFromInputList: duplicateReservationMedatas is empty", CATEGORY);
                return duplicatedContents;
            }

            // 入力にも予約リストに重複のある番組があるなら追加
            foreach (var duplicateContent in duplicateReservationMedatas)
            {
                // Matched by ReservationId only.
                bool exists = contents.Exists(content => content.ReservationId == duplicateContent.ReservationId);
                if (exists)
                {
                    duplicatedContents.Add(duplicateContent);
                }
            }
            AppTrace.Debug("Exit ExtractDuplicatedReservationFromInputList", CATEGORY);
            return duplicatedContents;
        }

        /// <summary>
        /// 再起動後に保持している並びIDを取得
        /// </summary>
        /// <param name="index">選択していた並びの番号</param>
        /// <returns>結果</returns>
        public int SetSelectedSortItemBeforeReboot(int index)
        {
            // Stored in record 0 of ViewModelSettingInfo for GetSelectedSortItemBeforeReboot to
            // read back.
            object[] properties = new object[] { index };
            return DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0, Record.SelectedSortItemOnReservationList, properties);
        }

        /// <summary>
        /// 再起動後に保持している並びIDを取得
        /// </summary>
        /// <returns>選択していた並びの番号</returns>
        public int GetSelectedSortItemBeforeReboot()
        {
            object[] properties = new object[1];
            // The stored value is read and then reset to -1, so it is used once.
            DBManager.GetInstance().GetValue(DBInfo.ViewModelSettingInfo, 0, Record.SelectedSortItemOnReservationList, ref properties);
            int selectedSortItemIndex = (int)properties[0];

            DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0,
                Record.SelectedSortItemOnReservationList, new object[] { -1 });  // 遷移したら消去します。
            return selectedSortItemIndex;
        }

        /// <summary>
        /// 再起動後に保持している検索条件を取得
        /// </summary>
        /// <param name="index">選択していた検索条件の番号</param>
        /// <returns>結果</returns>
        public int SetSelectedSearchConditionBeforeReboot(int index)
        {
            // Companion to GetSelectedSearchConditionBeforeReboot and stored in the same settings
            // record.
            object[] properties = new object[] { index };
            return DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0, Record.SelectedSearchConditionOnReservationList, properties);
        }

        /// <summary>
        /// 再起動後に保持している検索条件を取得
        /// </summary>
        /// <returns>選択していた検索条件の番号</returns>
        public int GetSelectedSearchConditionBeforeReboot()
        {
            object[] properties = new object[1];
            // Same read-once pattern as the sort item, reset to -1.
            DBManager.GetInstance().GetValue(DBInfo.ViewModelSettingInfo, 0, Record.SelectedSearchConditionOnReservationList, ref properties);
            int selectedSearchConditionIndex = (int)properties[0];

            DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0,
                Record.SelectedSearchConditionOnReservationList, new object[] { -1 });  // 遷移したら消去します。
            return selectedSearchConditionIndex;
        }

        /// <summary>
        /// 再起動候補に挙がっている直近の予約時間を再起動前に取得
        /// </summary>
        /// <returns>結果</returns>
        public int SetNearestReservationStartTimeBeforeReboot()
        {
            // DateTime.MaxValue is stored when LayerManager knows of no nearest reservation.
            ReservationInfoEx nearestReserve = LayerManager.GetInstance().NearestReservation;
            object[] properties = new object[] { nearestReserve == null ? DateTime.MaxValue : nearestReserve.StartTime };
            return DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0, Record.NearestReservationStartTime, properties);
        }

        /// <summary>
        /// 再起動候補に挙がっている直近の予約時間を再起動前に取得
        /// </summary>
        /// <returns>結果</returns>
        public int GetNearestReservationStartTimeBeforeReboot()
        {
            object[] properties = new object[1];

            // Only after a successful read: a time that is not yet past is handed to LayerManager,
            // and the stored value is reset to MaxValue. A stored MaxValue also passes the check
            // and is assigned as is. Example: 23:00 read at 22:00 is kept, and at 23:30 it is
            // dropped.
            int result = DBManager.GetInstance().GetValue(DBInfo.ViewModelSettingInfo, 0, Record.NearestReservationStartTime, ref properties);
            if (result == PixResult.EDTV_SUCCESS)
            {
                DateTime rightAfterReservationStartTime = (DateTime)properties[0];
                if (rightAfterReservationStartTime >= DateTime.Now)
                {
                    LayerManager.GetInstance().NearestReservationStartTimeBeforeReboot = rightAfterReservationStartTime;
                }
                DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0,
                    Record.NearestReservationStartTime, new object[] { DateTime.MaxValue });  // 遷移したら消去します。
            }
            return result;
        }

        #region public
        // 録画可能なサービスかチェックする
        public bool IsRecordableService(uint channelServiceId, bool isShowMessage)
        {
            // A failed channel lookup returns false without any dialog.
            ChannelInfo channelInfo = null;
            int ret = LayerManager.GetInstance().IProgram.GetChannelInfo(channelServiceId, out channelInfo);
            if (ret != PixResult.EDTV_SUCCESS)
            {
                AppTrace.Debug("[ERROR] SetProgramReservation, GetChannelInfo returned =" + ret, CATEGORY);
                return false;
            }

            return this.IsRecordableService(channelInfo, isShowMessage);
        }

        // 録画可能なサービスかチェックする
        public bool IsRecordableService(BroadcastTypes type, ushort serviceId, bool isShowMessage)
        {
            // Same check keyed by broadcast type and service id, for callers that only have
            // program data.
            ChannelInfo channelInfo = null;
            int ret = LayerManager.GetInstance().IProgram.GetChannelInfo(type, serviceId, out channelInfo);
            if (ret != PixResult.EDTV_SUCCESS)
            {
                AppTrace.Debug("[ERROR] SetProgramReservation, GetChannelInfo returned =" + ret, CATEGORY);
                return false;
            }

            return IsRecordableService(channelInfo, isShowMessage);
        }

        /// <summary>
        /// 録画可能なサービスかチェックする
        /// </summary>
        /// <param name="channelInfo">情報一覧</param>
        /// <param name="isShowMessage">メッセージボックスの表示フラグ</param>
        private bool IsRecordableService(ChannelInfo channelInfo, bool isShowMessage)
        {
            // Only TV, TempTV and PromotionTV services can be recorded. Any other ServiceType
            // returns false, with a dialog when asked.
            switch (channelInfo.ServiceType)
            {
                case ServiceType.TV:
                case ServiceType.TempTV:
                case ServiceType.PromotionTV:
                    return true;
            }

            if (isShowMessage)
            {
                DialogViewModel diag = m_subWindowViewModel.MainWindowViewModel.CreateDialog(MessageID.MSG07_20, DialogType.Close); // 予約に失敗しました。4k8k衛星放送の番組は録画できません。
                if (diag != null)
                {
                    diag.SetTimer(new TimeSpan(0, 0, 5));
                    diag.ShowMessageAsync(null);
                }
            }

            return false;
        }

        #endregion public

        #region private method
        /// <summary>
        /// 予約リストの表示を行うコマンド
        /// </summary>
        /// <param name="sender">送信者</param>
        private void ShowReservationListForCommand(object sender)
        {
            // 予約リストを表示
            this.ShowReservationList();
        }
        /// <summary>
        /// アプリケーションイベント登録
        /// </summary>
        /// <param name="isReservationEventOnly">予約イベントだけを登録する</param>
        private void RegistAppEvent(bool isReservationEventOnly)
        {
            // The full handler set is registered only in the sub-window mode. The four reservation
            // list handlers below are registered in both modes.
            if (isReservationEventOnly == false)
            {
                EventDispatcher.InitializeComplete += new EventDispatcherHandler(this.EventDispatcher_InitializeComplete);
                EventDispatcher.PrepareReservation += new EventDispatcherHandler(this.EventDispatcher_PrepareReservation);
                EventDispatcher.StartRecord += new EventDispatcherHandler(this.EventDispatcher_StartRecord);
                EventDispatcher.StopRecord += new EventDispatcherHandler(this.EventDispatcher_StopRecord);
                EventDispatcher.StartUpForReservation += new EventDispatcherHandler(this.EventDispatcher_StartUpForReservation);
                EventDispatcher.DuplicatedExecutableReservation += new EventDispatcherHandler(this.EventDispatcher_DuplicatedExecutableReservation);
                EventDispatcher.StartTrackingEvent += new EventDispatcherHandler(this.EventDispatcher_StartTrackingEvent);
                EventDispatcher.RecordEventRelay += new EventDispatcherHandler(this.EventDispatcher_RecordEventRelay);
                EventDispatcher.EventSourceUpdate += new EventDispatcherHandler(this.EventDispatcher_EventSourceUpdate);
                EventDispatcher.DeviceDetected += new EventDispatcherHandler(this.EventDispatcher_DeviceDetectOrRemoved);
                EventDispatcher.DeviceRemoved += new EventDispatcherHandler(this.EventDispatcher_DeviceDetectOrRemoved);
            }
            // Add, update and single or batch deletion events keep the cache in step with the SDK.
            EventDispatcher.ReservationAdd += new EventDispatcherHandler(this.EventDispatcher_ReservationAdd);
            EventDispatcher.ReservationUpdate += new EventDispatcherHandler(this.EventDispatcher_ReservationUpdate);
            EventDispatcher.ReservationDeleted += new EventDispatcherHandler(this.EventDispatcher_ReservationDeleted);
            EventDispatcher.ReservationsDeleted += new EventDispatcherHandler(this.EventDispatcher_ReservationsDeleted);
        }

        /// <summary>
        /// SDKのメモリから予約一覧取得
        /// </summary>
        /// <returns>結果</returns>
        private int GetAllReservationList()
        {
            // Rebuilds the cache from the SDK. Every caller depends on it setting
            // m_allReservationMetadatas.
            lock (MainWindowViewModel.s_syncModel)
            {
                AppTrace.Debug("Enter GetAllReservationList", CATEGORY);

                System.Diagnostics.Stopwatch s = new System.Diagnostics.Stopwatch();
                s.Start();

                // まだ初期化されていない場合はスキップ
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("GetAllReservationList:SDK isn't initialized", CATEGORY);
                    return AppResult.STATE_NOT_ACTIVATED;
                }

                // The cache is cleared before the fetch, so a failed fetch leaves it null and the
                // next caller tries again.
                m_allReservationMetadatas = null;
                LayerManager layerManager = LayerManager.GetInstance();
                List<ReservationInfoEx> reservationInfoList = null;
                // Passes null for both filter arguments.
                int result = layerManager.IReserve.GetReservationList(null, null, out reservationInfoList);                
                if (result != PixResult.EDTV_SUCCESS || reservationInfoList == null)
                {
                    AppTrace.Debug("GetAllReservationList:errGetReservationList=" + result, CATEGORY);
                    return result;
                }
                s.Stop();
                AppTrace.Debug("予約一覧取得: " + s.ElapsedMilliseconds + "[ms]", CATEGORY);
                s.Reset();
                s.Start();
                // Completed reservations are dropped during conversion; see
                // CreateContentMetadataList.
                m_allReservationMetadatas = CreateContentMetadataList(reservationInfoList);
                s.Stop();
                
                AppTrace.Debug("メタデータに格納: " + s.ElapsedMilliseconds + "[ms]", CATEGORY);
                AppTrace.Debug("コンテンツ数: " + m_allReservationMetadatas.Count, CATEGORY);

                AppTrace.Debug("Exit GetAllReservationList", CATEGORY);
                return PixResult.EDTV_SUCCESS;
            }
        }

        /// <summary>
        /// SDKからの予約情報を画面表示用に変換する
        /// </summary>
        /// <param name="reservationInfos">入力</param>
        /// <returns>結果</returns>
        public HashSet<ContentMetadata> CreateContentMetadataList(List<ReservationInfoEx> reservationInfos)
        {
            // Public converter. Entries in CompleteExecute state are left out, and the rest are
            // wrapped without details or duplicate data.
            AppTrace.Debug("Enter CreateContentMetadataList", CATEGORY);
            HashSet<ContentMetadata> res = new HashSet<ContentMetadata>();
            foreach (ReservationInfoEx reservation in reservationInfos)
            {
                // 完了した予約は除く
                Ixtevik.DigitalTV.Type.ReservationState reservationState = reservation.ReservationState;
                if (reservationState != Ixtevik.DigitalTV.Type.ReservationState.CompleteExecute)
                {
                    ContentMetadata metadata = new ContentMetadata(reservation);
                    res.Add(metadata);
                }
            }
            AppTrace.Debug("Exit CreateContentMetadataList", CATEGORY);
            return res;
        }

        /// <summary>
        /// SDKのメモリから予約一覧を更新
        /// </summary>
        /// <param name="reservationId">予約ID</param>
        /// <returns>結果</returns>
        private int UpdateReservation(uint reservationId)
        {
            // Refreshes one cached entry in place from the SDK. An id that is not cached returns
            // an error and is not added.
            lock (MainWindowViewModel.s_syncModel)
            {
                int result = PixResult.EDTV_SUCCESS;

                ContentMetadata metadata = null;
                ReservationInfoEx reservationInfo = null;

                // まだ初期化されていない場合はスキップ
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("UpdateReservation:SDK isn't initialized", CATEGORY);
                    return AppResult.STATE_NOT_ACTIVATED;
                }

                AppTrace.Debug("UpdateReservation", CATEGORY);

                reservationInfo = null;
                IReserve reserve = LayerManager.GetInstance().IReserve;
                result = reserve.GetReservationInfo(reservationId, out reservationInfo);
                if (result != PixResult.EDTV_SUCCESS || reservationInfo == null)
                {
                    AppTrace.Debug("UpdateReservation:errGetReservationInfo=" + result, CATEGORY);
                    return result;
                }
                AppTrace.Debug("UpdateReservation: reservationId=" + reservationInfo.ReservationId + ", StartTime=" + reservationInfo.StartTime + ", Duration=" + reservationInfo.Duration + ", ReservationState=" + reservationInfo.ReservationState + ", AppReservationType=" + reservationInfo.AppReservationType + ", RepeatType=" + reservationInfo.RepeatType + ", RegisterTime=" + reservationInfo.RegisterTime, CATEGORY);

                // The lookup may load the cache, but it never fetches details.
                result = GetReservationMetadata(reservationInfo.ReservationId, out metadata, false); // 予約で番組が切り替わった時の更新では番組情報取得処理を行わない
                if (result != PixResult.EDTV_SUCCESS || metadata == null)
                {
                    AppTrace.Debug("UpdateReservation:errGetReservationMetadata=" + result, CATEGORY);
                    return result;
                }

                // The same object is updated, so any set holding it shows the new values.
                metadata.UpdateContentMetadata(reservationInfo);
                // isUpdated is true, so timer-style entries fetch their channel again and
                // duplicates are queried.
                this.GetDetailInfoinContentMetadata(metadata, true, true);
            }
            // Notification is raised outside the lock.
            this.NotifyReservationListChanged();
            return PixResult.EDTV_SUCCESS;
        }
        /// <summary>
        /// 予約リスト変更の通知する
        /// </summary>
        private void NotifyReservationListChanged()
        {
            AppTrace.Debug("NotifyReservationListChanged", CATEGORY);

            // Both the list and the count are announced, since either may have changed.
            if (!this.InhibitNotifyReservationListChanged)
            {
                this.OnPropertyChanged("ReservationMetadatas");
                this.OnPropertyChanged("AllReservationsCount");
            }
        }

        /// <summary>
        /// SDKのメモリから予約一覧から削除
        /// </summary>
        /// <param name="reservationId">予約ID</param>
        /// <returns>結果</returns>
        private int DeleteReservationFromReservationList(uint reservationId)
        {
            int result = PixResult.EDTV_SUCCESS;
            ContentMetadata deleteMetadata = null;

            lock (MainWindowViewModel.s_syncModel)
            {
                AppTrace.Debug("DeleteReservationFromReservationList", CATEGORY);
                // Nothing is cached, so there is nothing to remove; this counts as success.
                if (m_allReservationMetadatas == null)
                {
                    AppTrace.Debug("DeleteReservationFromReservationList:this.m_allReservationMetadatas == null", CATEGORY);
                    return PixResult.EDTV_SUCCESS;
                }
                result = GetReservationMetadata(reservationId, out deleteMetadata, true); // 重複予約判定のため、取得処理をここで行う。必要ない場合は、リファクタリングを行う
                if (result != PixResult.EDTV_SUCCESS || deleteMetadata == null)
                {
                    AppTrace.Debug("DeleteReservationFromReservationList:errGetReservationMetadata=" + result, CATEGORY);
                    // An id that is not cached returns the lookup error, and the search set is
                    // left unchanged.
                    return result;
                }
                AppTrace.Debug("DeleteReservationFromReservationList: reservationId=" + deleteMetadata.ReservationId + ", StartTime=" + deleteMetadata.ReserveStartTime + ", Duration=" + deleteMetadata.ReserveDuration + ", ReservationState=" + deleteMetadata.ReservationState + ", AppReservationType=" + deleteMetadata.AppReservationType + ", RepeatType=" + deleteMetadata.ReserveRepeatType + ", RegisterTime=" + deleteMetadata.ReserveRegisterTime + ", IsDuplicatedReservation=" + deleteMetadata.IsDuplicatedReservation + ", ReserveEndTime=" + deleteMetadata.ReserveEndTime, CATEGORY);

                // Removes the cached object itself.
                this.m_allReservationMetadatas.Remove(deleteMetadata);
                // 検索結果中にある場合は削除
                if (m_searchReservationMetadatas != null)
                {
                    ContentMetadata searchResultMetadata = null;
                    // The search lookup may fetch details for the search entry before it is
                    // removed.
                    result = GetReservationMetadataInSearchResultList(reservationId, out searchResultMetadata);
                    if (PixResult.IsSuccess(result) && searchResultMetadata != null)
                    {
                        this.m_searchReservationMetadatas.Remove(searchResultMetadata);
                    }
                    else
                    {
                        AppTrace.Debug("DeleteReservationFromReservationList:errGetReservationMetadataInSearchResultList=" + result, CATEGORY);
                    }
                }
            }

            // 予約一覧削除後、重複予約情報を更新する。
            result = this.UpdateDuplicatedReservation(reservationId, deleteMetadata.ReserveStartTime, deleteMetadata.ReserveEndTime);
            // Rechecks the flagged neighbours of the deleted entry's window. The deleted id itself
            // is no longer found, so only the other entries change.
            if (result != PixResult.EDTV_SUCCESS)
            {
                AppTrace.Debug("DeleteReservationFromReservationList:errUpdateDuplicatedReservation=" + result, CATEGORY);
                return result;
            }
            // Empties the remembered duplicate ids once none of them remain cached, then notifies
            // again.
            this.CheckAndClearPreviousDuplicatedReservationIds();
            this.NotifyReservationListChanged();
            return PixResult.EDTV_SUCCESS;
        }

        /// <summary>
        /// SDKのメモリから予約一覧から削除
        /// </summary>
        /// <param name="reservationIds">予約ID</param>
        /// <returns>結果</returns>
        private int DeleteReservationsFromReservationList(uint[] reservationIds)
        {
            AppTrace.Debug("Enter DeleteReservationsFromReservationList", CATEGORY);

            // A null array, which the batch event handler produces when args[0] is not a uint
            // array, fails here.
            if (reservationIds == null)
            {
                AppTrace.Debug("DeleteReservationsFromReservationList, reservationIds is null.", CATEGORY);
                return AppConst.kProcFailed;
            }

            int result = PixResult.EDTV_SUCCESS;
            List<ContentMetadata> metadatas = null;

            AppTrace.Debug("DeleteReservationsFromReservationList, MainWindowViewModel.s_syncModel locking", CATEGORY);
            lock (MainWindowViewModel.s_syncModel)
            {
                AppTrace.Debug("DeleteReservationsFromReservationList, MainWindowViewModel.s_syncModel locked", CATEGORY);
                if (m_allReservationMetadatas == null)
                {
                    AppTrace.Debug("DeleteReservationsFromReservationList:this.m_allReservationMetadatas == null", CATEGORY);
                    return PixResult.EDTV_SUCCESS;
                }

                // The removed entries are kept first because their time windows are needed for the
                // later duplicate rechecks.
                metadatas = m_allReservationMetadatas.Where(m => reservationIds.Contains(m.ReservationId)).ToList();

                // Removes them from the cache and from the search result in the same locked step.
                m_allReservationMetadatas.RemoveWhere(m => reservationIds.Contains(m.ReservationId));
                // 検索結果中にある場合は削除
                if (m_searchReservationMetadatas != null)
                {
                    m_searchReservationMetadatas.RemoveWhere(m => reservationIds.Contains(m.ReservationId));
                }
            }
            AppTrace.Debug("Enter DeleteReservationsFromReservationList, MainWindowViewModel.s_syncModel unlocked", CATEGORY);

            // The view is updated before the slower work queued below.
            this.CheckAndClearPreviousDuplicatedReservationIds();
            this.NotifyReservationListChanged();

            // 予約一覧削除後、重複予約情報はスレッドから更新する。
            ThreadPool.QueueUserWorkItem((_) =>
            {
                AppTrace.Debug("Enter DeleteReservationsFromReservationList(ThreadPool)", CATEGORY);
                try
                {
                    // Database rows are deleted for every requested id, cached or not.
                    foreach (var reservationId in reservationIds)
                    {
                        DBManager.GetInstance().DeleteReservationInfo(reservationId);
                    }

                    if (metadatas != null)
                    {
                        foreach (ContentMetadata metadata in metadatas)
                        {
                            // No notification per entry; the list was already announced above.
                            result = this.UpdateDuplicatedReservation(metadata.ReservationId, metadata.ReserveStartTime, metadata.ReserveEndTime, false); // 上の通知で呼び出しているので呼ばれない
                            if (result != PixResult.EDTV_SUCCESS)
                            {
                                AppTrace.Debug("DeleteReservationsFromReservationList:errUpdateDuplicatedReservation=" + result, CATEGORY);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Exceptions are logged and the work item ends quietly.
                    AppTrace.Error("[EXCEPTION] DeleteReservationsFromReservationList(ThreadPool), " + e.ToString(), CATEGORY);
                }
                AppTrace.Debug("Exit DeleteReservationsFromReservationList(ThreadPool)", CATEGORY);
            });

            AppTrace.Debug("Exit DeleteReservationsFromReservationList", CATEGORY);
            return PixResult.EDTV_SUCCESS;
        }

        /// <summary>
        /// SDKのメモリから重複予約一覧を更新
        /// </summary>
        /// <param name="changedReservationId">更新対象予約ID</param>
        /// <param name="oldReserveStartTime">変更前の予約開始時間</param>
        /// <param name="oldReserveEndTime">変更前の予約終了時間</param>
        /// <returns>結果</returns>
        private int UpdateDuplicatedReservation(uint changedReservationId, DateTime oldReserveStartTime, DateTime oldReserveEndTime)
        {
            // Notifying form used by the single-reservation paths.
            return UpdateDuplicatedReservation(changedReservationId, oldReserveStartTime, oldReserveEndTime, true);
        }

        /// <summary>
        /// SDKのメモリから重複予約一覧を更新
        /// </summary>
        /// <param name="changedReservationId">更新対象予約ID</param>
        /// <param name="oldReserveStartTime">変更前の予約開始時間</param>
        /// <param name="oldReserveEndTime">変更前の予約終了時間</param>
        /// <param name="notifyChanged">変更通知を行うかどうか(EventDespatcherからのイベント通知で全部回収すれば通知不要のため)</param>
        /// <returns>結果</returns>
        private int UpdateDuplicatedReservation(uint changedReservationId, DateTime oldReserveStartTime, DateTime oldReserveEndTime, bool notifyChanged)
        {
            // Re-evaluates flagged entries that overlapped the changed reservation's old window,
            // then flags the reservation's current duplicates.
            AppTrace.Debug("Enter UpdateDuplicatedReservation, changedReservationId=" + changedReservationId + ", oldReserveStartTime" + oldReserveStartTime + ", oldReserveEndTime" + oldReserveEndTime + ", notifyChanged" + notifyChanged, CATEGORY);

            List<ContentMetadata> contentMetadataList = null;
            int result = 0;
            List<uint> duplicatedReservationIds = null;

            lock (MainWindowViewModel.s_syncModel)
            {
                // Without a cache no flags can be kept, so it fails; DeviceDetectOrRemoved stops
                // its loop on that.
                if (m_allReservationMetadatas == null)
                {
                    AppTrace.Debug("UpdateDuplicatedReservation:this.m_allReservationMetadatas == null", CATEGORY);
                    // 予約一覧を保持していないとき、重複予約情報が更新できないので終了します
                    return AppConst.kProcFailed;
                }
                // Walks a copy so the SDK can be queried per entry without holding the lock the
                // whole time.
                contentMetadataList = new List<ContentMetadata>(this.m_allReservationMetadatas);
            }
            AppTrace.Debug("UpdateDuplicatedReservation", CATEGORY);

            foreach (ContentMetadata metadata in contentMetadataList)
            {
                // 現在重複予約になっているものだけを対象とする
                if (!metadata.IsDuplicatedReservation)
                {
                    // Only flagged entries can become unflagged in this pass. New duplicates come
                    // from the changed reservation's list further down.
                    continue;
                }
                // 通知があった予約より前の予約
                if (metadata.ReserveStartTime <= oldReserveStartTime &&
                    metadata.ReserveEndTime <= oldReserveStartTime)
                {
                    // Skips entries that ended before the old window began. Example: with an old
                    // window of 20:00–21:00, an entry of 19:00–20:00 is skipped and one of
                    // 19:30–20:30 is rechecked.
                    continue;
                }
                // 通知があった予約より後の予約
                if (metadata.ReserveStartTime >= oldReserveEndTime &&
                    metadata.ReserveEndTime >= oldReserveEndTime)
                {
                    // Skips entries that start after the old window. With both bounds at
                    // DateTime.MinValue every entry lands here, so nothing in the loop is
                    // rechecked.
                    continue;
                }

                bool isDuplicated = false;

                lock (MainWindowViewModel.s_syncModel)
                {
                    // まだ初期化されていない場合はスキップ
                    if (!LayerManager.GetInstance().IsSdkInitialized)
                    {
                        AppTrace.Debug("UpdateDuplicatedReservation:SDK isn't initialized", CATEGORY);
                        return AppResult.STATE_NOT_ACTIVATED;
                    }

                    IReserve reserve = LayerManager.GetInstance().IReserve;
                    // The lock is held only around the SDK query.
                    result = reserve.GetDuplicatedReservation(metadata.ReservationId, out duplicatedReservationIds);
                }
                // 予約一覧から削除した時点で、IsDuplicatedがtrueのやつはそれ自身も重複予約にはならないのでコールバック自体が呼ばれない。
                // 存在しません（42）になることは不適当なので基本的にないはずだが、今起こると原因がよくわからなくなってしまう変な終了をしてしまうので見送り
                if ((result != PixResult.EDTV_SUCCESS && result != PixResult.E_NO_DUPLICATED_RESERVATION_EXISTS) || duplicatedReservationIds == null)
                {
                    // "No duplicate exists" counts as an empty list. Any other error ends the
                    // whole pass and leaves the remaining entries unchecked.
                    AppTrace.Debug("UpdateDuplicatedReservation:errGetDuplicatedReservation=" + result + ", reservationId=" + metadata.ReservationId, CATEGORY);
                    return result;
                }
                // 存在しました
                if (duplicatedReservationIds.Count > 0)
                {
                    isDuplicated = true;
                }
                // The flag changes, and is published, only when the SDK answer differs from it.
                SetDuplicatedReservation(metadata, isDuplicated);
            }

            ContentMetadata changedMetadata = null;
            // The changed reservation's own duplicates are all flagged as duplicated; its own flag
            // is not set here.
            result = GetReservationMetadata(changedReservationId, out changedMetadata, false);
            if (PixResult.IsSuccess(result) && changedMetadata != null)
            {
                lock (MainWindowViewModel.s_syncModel)
                {
                    // まだ初期化されていない場合はスキップ
                    if (!LayerManager.GetInstance().IsSdkInitialized)
                    {
                        AppTrace.Debug("UpdateDuplicatedReservation:SDK isn't initialized", CATEGORY);
                        return AppResult.STATE_NOT_ACTIVATED;
                    }

                    IReserve reserve = LayerManager.GetInstance().IReserve;
                    result = reserve.GetDuplicatedReservation(changedMetadata.ReservationId, out duplicatedReservationIds);
                }
                if ((result != PixResult.EDTV_SUCCESS && result != PixResult.E_NO_DUPLICATED_RESERVATION_EXISTS) || duplicatedReservationIds == null)
                {
                    AppTrace.Debug("UpdateDuplicatedReservation:errGetDuplicatedReservation=" + result + ", changedReservationId=" + changedMetadata.ReservationId, CATEGORY);
                    return result;
                }

                // Marks each listed id true; ids that are not cached are skipped.
                this.UpdateDuplicatedReservations(duplicatedReservationIds);
            }
            else
            {
                // 主に予約一覧削除後に起こる
                AppTrace.Debug("UpdateDuplicatedReservation:changedReservationId was deleted, resultGetReservationMetadata=" + result, CATEGORY);
            }
            // False from the batch deletion path, which has already notified.
            if (notifyChanged)
            {
                this.NotifyReservationListChanged();
            }
            AppTrace.Debug("Exit UpdateDuplicatedReservation", CATEGORY);
            return PixResult.EDTV_SUCCESS;
        }

        /// <summary>
        /// 重複予約一覧が分かっているときに、まとめて更新する。
        /// コールバックで取得できる重複予約情報で呼び出して通知しているため、通知を行わない
        /// </summary>
        /// <param name="duplicatedReservationIds">重複しています</param>
        private void UpdateDuplicatedReservations(List<uint> duplicatedReservationIds)
        {
            // Can only set flags to true; clearing happens in UpdateDuplicatedReservation.
            foreach (uint reservationId in duplicatedReservationIds)
            {
                ContentMetadata metadata = null;
                int result = GetReservationMetadata(reservationId, out metadata, false);
                if (!PixResult.IsSuccess(result) || metadata == null)
                {
                    AppTrace.Debug("UpdateDuplicatedReservations:errGetReservationMetadata=" + result + ", duplicatedReservationId=" + reservationId, CATEGORY);
                    continue;
                }
                SetDuplicatedReservation(metadata, true);
            }
        }

        /// <summary>
        /// 重複予約変更通知を行っていなかった場合に備えて、古い重複予約一覧は古いフラグに更新する
        /// コールバックイベント待ちにしているが、コールバックは確実に来る上、長時間放置すると通知できないために実装
        /// </summary>
        private void CheckAndClearPreviousDuplicatedReservationIds()
        {
            // Empties the whole list only when none of its ids are still cached; one surviving id
            // keeps all of them. Example: with [5, 7] and 7 still cached the list stays, and once
            // both are gone a repeat event for the same ids shows the dialog again.
            lock (MainWindowViewModel.s_syncModel)
            {
                if (m_previousDuplicatedReservationIds.Count() > 0)
                {
                    bool exists = false;
                    foreach (ContentMetadata metadata in this.m_allReservationMetadatas)
                    {
                        bool contains = m_previousDuplicatedReservationIds.Contains(metadata.ReservationInfo.ReservationId);
                        if (contains)
                        {
                            exists = true;
                            break;
                        }
                    }
                    if (!exists)
                    {
                        m_previousDuplicatedReservationIds.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// 重複予約一覧を取得する
        /// </summary>
        /// <param name="contentMetadata">取得対象</param>
        /// <returns>結果</returns>
        private int GetDuplicatedReservation(ContentMetadata contentMetadata)
        {
            // Takes no lock; callers in the detail paths already hold it or work on their own
            // objects.
            List<uint> duplicatedReservationIds = null;

            int result = 0;
            try
            {
                // まだ初期化されていない場合はスキップ
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("GetDuplicatedReservation : SDK isn't initialized", CATEGORY);
                    return AppResult.STATE_NOT_ACTIVATED;
                }

                IReserve reserve = LayerManager.GetInstance().IReserve;
                result = reserve.GetDuplicatedReservation(contentMetadata.ReservationId, out duplicatedReservationIds);
            }
            catch (Exception e)
            {
                AppTrace.Error("[EXCEPTION] GetDuplicatedReservation : " + e.ToString(), CATEGORY);
                return AppConst.kProcFailed;
            }
            // "No duplicate exists" comes with an empty list and is accepted; other errors return
            // kProcFailed.
            if ((result != PixResult.EDTV_SUCCESS && result != PixResult.E_NO_DUPLICATED_RESERVATION_EXISTS) || duplicatedReservationIds == null)
            {
                AppTrace.Debug("GetDuplicatedReservation : errGetDuplicatedReservation=" + result, CATEGORY);
                return AppConst.kProcFailed;
            }

            // True when the SDK lists at least one overlapping reservation.
            SetDuplicatedReservation(contentMetadata, duplicatedReservationIds.Count > 0); // 存在したかどうか

            return result;
        }

        /// <summary>
        /// // 留守予約でユーザ削除操作した時に行う処理
        /// 自動予約をユーザがキャンセルした場合の処理を行う
        /// </summary>
        /// <param name="reservationMetadata">対象プログラム情報</param>
        /// <returns>結果</returns>
        private int SetUserDeleteAutoRecordReserveProgramIdAndEndTimeToDB(ContentMetadata reservationMetadata)
        {
            AppTrace.Debug("Enter SetUserDeleteAutoRecordReserveProgramIdAndEndTimeToDB", CATEGORY);

            // ProgramId uint.MaxValue means there is no program to remember, so the call is
            // rejected.
            if (reservationMetadata == null || reservationMetadata.ProgramId == uint.MaxValue)
            {
                AppTrace.Debug("SetUserDeleteAutoRecordReserveProgramIdAndEndTimeToDB: reservationMetadata == null || reservationMetadata.ProgramId == uint.MaxValue, ProgramId = " + (reservationMetadata == null ? "null" : reservationMetadata.ProgramId.ToString()), CATEGORY);
                return PixResult.EDTV_ERR_INVALID_ARGUMENT;
            }

            AppTrace.Debug("SetUserDeleteAutoRecordReserveProgramIdAndEndTimeToDB: programId = " + reservationMetadata.ProgramId, CATEGORY);

            // The read-modify-write of the stored dictionary runs under the shared lock.
            lock (MainWindowViewModel.s_syncModel)
            {
                // 以下5行はDictinary削除時に必要な情報
                object[] properties = new object[1];
                int result = DBManager.GetInstance().GetValue(DBInfo.ViewModelSettingInfo, 0,
                    Record.UserDeleteAutoRecordReserveProgramIdAndEndTimes, ref properties);
                if (result != PixResult.EDTV_SUCCESS)
                {
                    AppTrace.Debug("SetUserDeleteAutoRecordReserveProgramIdAndEndTimeToDB: errGetValue = " + result, CATEGORY);
                    return AppConst.kProcFailed;
                }
                Dictionary<uint, DateTime> hasHasAutoRecordReserveProgramIdAndEndTimeDictionary
                    = (Dictionary<uint, DateTime>)properties[0];
                // A missing dictionary starts empty.
                if (hasHasAutoRecordReserveProgramIdAndEndTimeDictionary == null)
                {
                    hasHasAutoRecordReserveProgramIdAndEndTimeDictionary = new Dictionary<uint, DateTime>();
                }
                // Dictinaryからデリート情報を削除
                bool isContain = hasHasAutoRecordReserveProgramIdAndEndTimeDictionary.Remove(reservationMetadata.ProgramId);
                if (isContain)
                {
                    AppTrace.Debug("SetUserDeleteAutoRecordReserveProgramIdAndEndTimeToDB: 既存のDictionaryにプログラムIDが含まれていた。programId = " + reservationMetadata.ProgramId, CATEGORY);
                }

                // ユーザが削除した番組の情報を追加
                hasHasAutoRecordReserveProgramIdAndEndTimeDictionary.Add(reservationMetadata.ProgramId, reservationMetadata.ProgramEndTime);

                // 取得したDictionaryを保存
                properties = new object[] { hasHasAutoRecordReserveProgramIdAndEndTimeDictionary };
                // Saves the whole dictionary back as a single value.
                result = DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0,
                    Record.UserDeleteAutoRecordReserveProgramIdAndEndTimes, properties);
                if (result != PixResult.EDTV_SUCCESS)
                {
                    AppTrace.Debug("SetUserDeleteAutoRecordReserveProgramIdAndEndTimeToDB: errSetValue = " + result, CATEGORY);
                    return AppConst.kProcFailed;
                }
            }

            AppTrace.Debug("Exit SetUserDeleteAutoRecordReserveProgramIdAndEndTimeToDB", CATEGORY);
            return PixResult.EDTV_SUCCESS;
        }

        /// <summary>
        /// 番組情報を付加してログを出力する
        /// </summary>
        /// <param name="logMessage">ログメッセージ</param>
        /// <param name="programInfo">番組情報</param>
        private void LogOutputWithProgramInfo(string logMessage, ProgramInfo programInfo)
        {
            // A null message logs a fixed note instead.
            if (logMessage == null)
            {
                AppTrace.Debug("LogOutputWithProgramInfo: logMessage == null", CATEGORY);
                return;
            }

            // Without program info, only the message is written.
            if (programInfo == null)
            {
                AppTrace.Debug(logMessage, CATEGORY);
                return;
            }

            AppTrace.Debug(logMessage + ", ProgramId = " + programInfo.ProgramId + ", BroadcastTypes = " + programInfo.BroadcastTypes + ", ServiceId = " + programInfo.ServiceId + ", StartTime = " + programInfo.StartTime + ", Duration = " + programInfo.Duration + ", EventName = " + programInfo.EventName, CATEGORY);
        }

        /// <summary>
        /// ファイルを削除する
        /// </summary>
        /// <param name="path">ファイルパス</param>
        /// <returns>結果</returns>
        private int DeleteFile(string path)
        {
            AppTrace.Debug("Enter DeleteFile: path = " + path, CATEGORY);

            // An empty path fails before the file system is touched.
            if (String.IsNullOrEmpty(path))
            {
                AppTrace.Debug("DeleteFile: IsNullOrEmpty == true", CATEGORY);
                return AppConst.kProcFailed;
            }

            // A missing file returns its own code, so callers can tell it apart from a failed
            // delete.
            if (!System.IO.File.Exists(path))
            {
                AppTrace.Debug("DeleteFile: File.Exists == false", CATEGORY);
                return RESULT_FILE_NOT_FOUND;
            }

            try
            {
                // Any I/O or access exception becomes RESULT_FILE_DELETE_FAILED.
                System.IO.File.Delete(path);
            }
            catch (Exception e)
            {
                AppTrace.Debug("DeleteFile: File.Delete exception = " + e.ToString(), CATEGORY);
                return RESULT_FILE_DELETE_FAILED;
            }

            AppTrace.Debug("Exit DeleteFile", CATEGORY);
            return PixResult.EDTV_SUCCESS;
        }

        /// <summary>
        /// 重複予約の判定を行った際に、予約リストも合わせて更新を行う
        /// </summary>
        /// <param name="reservation">予約情報</param>
        /// <param name="isDuplicated">重複したかどうか</param>
        private void SetDuplicatedReservation(ContentMetadata reservation, bool isDuplicated)
        {
            // Returns when the flag is unchanged, so no update is pushed for a no-op.
            if (reservation.IsDuplicatedReservation == isDuplicated)
            {
                return;
            }
            reservation.IsDuplicatedReservation = isDuplicated;
            List<uint> reservationIds = new List<uint>() { reservation.ReservationId };

            // Tells the web socket reservation control about the change for this one id. View
            // PropertyChanged is left to the callers.
            Ixtevik.WebSocket.DTVAccess.DtvControl.IReservationControl.OnReservationUpdate(
                UpdateType.Reservation_Duplicate, reservationIds);
        }

        /// <summary>
        /// イベントにより予約一覧情報を更新する
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="args">引数</param>
        private void EventDispatcher_ReservationUpdate(object sender, ReadOnlyCollection<object> args)
        {
            // The event carries the reservation id as its first argument.
            uint reservationId = (uint)args[0];
            int result = PixResult.EDTV_SUCCESS;
            ReservationInfoEx info = null;

            AppTrace.Debug("Enter EventDispatcher_ReservationUpdate: reservationId=" + reservationId, CATEGORY);

            lock (MainWindowViewModel.s_syncModel)
            {
                // Updates are ignored until the cache exists, because there is no entry to
                // refresh.
                if (m_allReservationMetadatas == null)
                {
                    AppTrace.Debug("EventDispatcher_ReservationUpdate:m_allReservationMetadatas == null", CATEGORY);
                    return;
                }

                // まだ初期化されていない場合はスキップ
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("EventDispatcher_ReservationUpdate:SDK isn't initialized", CATEGORY);
                    return;
                }

                // Fetches the new SDK state under the lock before any waiting.
                result = LayerManager.GetInstance().IReserve.GetReservationInfo(reservationId, out info);
                if (!PixResult.IsSuccess(result) || info == null)
                {
                    AppTrace.Debug("EventDispatcher_ReservationUpdate:errGetReservationInfo=" + result, CATEGORY);
                    return;
                }
            }

            if (info.AppReservationType == AppReservationType.AutoRecord)
            {
                // AutoRecord updates pause for 1.5 seconds outside the lock, so other threads can
                // use the cache meanwhile.
                Thread.Sleep(1500);
            }

            // 番組終了で  ReservationUpdate できてしまうと
            // 直接的間接的に呼び出される地点での例外を生んでいるので
            // とりあえず消す
            if (info != null
                && info.ReservationState == ReservationState.CompleteExecute)
            {
                AppTrace.Debug("EventDispatcher_ReservationUpdate:ReservationState == CompleteExecute", CATEGORY);
                // Uses the info read before the pause. Removal also rechecks duplicates and
                // notifies.
                result = DeleteReservationFromReservationList(reservationId);
                AppTrace.Debug("EventDispatcher_ReservationUpdate:resultDeleteReservationFromReservationList=" + result, CATEGORY);
                return;
            }

            // 変わる前の予約時間を取得する
            DateTime oldReserveStartTime = DateTime.MinValue;
            // The old times are captured before UpdateReservation overwrites the entry. If the
            // entry is missing, both stay MinValue and only the reservation's current duplicates
            // get flagged.
            DateTime oldReserveEndTime = DateTime.MinValue;
            ContentMetadata nowMetadata = null;
            result = GetReservationMetadata(reservationId, out nowMetadata, false); // 予約一覧を持っていないと重複予約情報が消せないので持つ
            if (result != PixResult.EDTV_SUCCESS || nowMetadata == null)
            {
                AppTrace.Debug("UpdateReservation:errGetReservationMetadata=" + result, CATEGORY);
            }
            else
            {
                oldReserveStartTime = nowMetadata.ReserveStartTime;
                oldReserveEndTime = nowMetadata.ReserveEndTime;
            }
            // Fails when the id is not cached, so later duplicate handling is skipped.
            result = UpdateReservation(reservationId);
            if (result != PixResult.EDTV_SUCCESS)
            {
                AppTrace.Debug("EventDispatcher_ReservationUpdate:errUpdateReservation=" + result, CATEGORY);
                return;
            }
            // Rechecks around the old window, then flags the new duplicates.
            result = UpdateDuplicatedReservation(reservationId, oldReserveStartTime, oldReserveEndTime);
            if (result != PixResult.EDTV_SUCCESS)
            {
                AppTrace.Debug("EventDispatcher_ReservationUpdate:errUpdateDuplicatedReservation=" + result, CATEGORY);
                return;
            }
            lock (MainWindowViewModel.s_syncModel)
            {
                // Forgetting this id makes a later duplicate event that includes it count as new.
                m_previousDuplicatedReservationIds.Remove(reservationId);
            }
            AppTrace.Debug("Exit EventDispatcher_ReservationUpdate: reservationId=" + reservationId, CATEGORY);
        }

        /// <summary>
        /// 直前に選択した予約を削除し、予約情報を更新する
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="args">引数</param>
        private void EventDispatcher_ReservationDeleted(object sender, ReadOnlyCollection<object> args)
        {
            // Deletions are ignored until a cache exists.
            lock (MainWindowViewModel.s_syncModel)
            {
                if (m_allReservationMetadatas == null)
                {
                    AppTrace.Debug("EventDispatcher_ReservationDeleted:m_allReservationMetadatas == null", "[VM:Event]");
                    return;
                }
            }

            uint reservationId = (uint)args[0];
            AppTrace.Debug("EventDispatcher_ReservationDeleted: reservationId=" + reservationId, "[VM:Event]");
            // Removes the entry, rechecks its neighbours and notifies.
            int result = DeleteReservationFromReservationList(reservationId);
            if (result != PixResult.EDTV_SUCCESS)
            {
                AppTrace.Debug("EventDispatcher_ReservationDeleted:errDeleteReservationFromReservationList=" + result, "[VM:Event]");
            }
        }

        /// <summary>
        /// 複数の選択した予約を削除し、予約情報を更新する
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="args">引数</param>
        private void EventDispatcher_ReservationsDeleted(object sender, ReadOnlyCollection<object> args)
        {
            // Same null-cache guard as the single deletion.
            lock (MainWindowViewModel.s_syncModel)
            {
                if (m_allReservationMetadatas == null)
                {
                    AppTrace.Debug("EventDispatcher_ReservationDeleted:m_allReservationMetadatas == null", "[VM:Event]");
                    return;
                }
            }

            // A non-array argument arrives as null and is logged as a failure.
            int result = DeleteReservationsFromReservationList(args[0] as uint[]);
            if (result != PixResult.EDTV_SUCCESS)
            {
                AppTrace.Debug("EventDispatcher_ReservationDeleted:errDeleteReservationFromReservationList=" + result, "[VM:Event]");
            }
        }

        /// <summary>
        /// トラッキングイベント開始のメッセージイベントを受けて、予約一覧情報を更新する
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="args">引数</param>
        private void EventDispatcher_StartTrackingEvent(object sender, ReadOnlyCollection<object> args)
        {
            // Tracking events are ignored until a cache exists.
            lock (MainWindowViewModel.s_syncModel)
            {
                if (m_allReservationMetadatas == null)
                {
                    AppTrace.Debug("EventDispatcher_StartTrackingEvent:m_allReservationMetadatas == null", "[VM:Event]");
                    return;
                }
            }

            // The arguments are device id, reservation id and tracking event, in that order.
            uint deviceId = (uint)args[0];
            uint reservationId = (uint)args[1];
            TrackingEvent trackingEvent = (TrackingEvent)args[2];

            AppTrace.Debug("EventDispatcher_StartTrackingEvent: deviceId=" + deviceId + ", reservationId=" + reservationId + ", trackingEvent=" + trackingEvent, "[VM:Event]");
            // 別の番組情報に切り替わった時
            if (trackingEvent == TrackingEvent.ReservationTransferred || trackingEvent == TrackingEvent.WaitingScheduleUpdate)
            {
                // 変わる前の予約時間を取得する
                DateTime oldReserveStartTime = DateTime.MinValue;
                DateTime oldReserveEndTime = DateTime.MinValue;
                ContentMetadata nowMetadata = null;
                // The old window is taken before the refresh; see the update handler for the
                // MinValue case.
                int result = GetReservationMetadata(reservationId, out nowMetadata, false);  // 予約一覧を持っていないと重複予約情報が消せないので持つ
                if (result != PixResult.EDTV_SUCCESS || nowMetadata == null)
                {
                    AppTrace.Debug("UpdateReservation:errGetReservationMetadata=" + result, CATEGORY);
                }
                else
                {
                    oldReserveStartTime = nowMetadata.ReserveStartTime;
                    oldReserveEndTime = nowMetadata.ReserveEndTime;
                }

                // Only a transfer or a schedule-update wait refreshes the entry; other tracking
                // events are only logged.
                result = UpdateReservation(reservationId);
                if (result != PixResult.EDTV_SUCCESS)
                {
                    AppTrace.Debug("EventDispatcher_StartTrackingEvent:errUpdateReservation=" + result, "[VM:Event]");
                    return;
                }
                result = UpdateDuplicatedReservation(reservationId, oldReserveStartTime, oldReserveEndTime);
                if (result != PixResult.EDTV_SUCCESS)
                {
                    AppTrace.Debug("EventDispatcher_StartTrackingEvent:errUpdateDuplicatedReservation=" + result, "[VM:Event]");
                }
            }
        }

        /// <summary>
        /// イベントロックのメッセージイベントを受けて、予約一覧情報を更新する
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="args">引数</param>
        private void EventDispatcher_RecordEventRelay(object sender, ReadOnlyCollection<object> args)
        {
            // Needs both the SDK and the cache; otherwise the relay is ignored.
            lock (MainWindowViewModel.s_syncModel)
            {
                // まだ初期化されていない場合はスキップ
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("EventDispatcher_RecordEventRelay:SDK isn't initialized", "[VM:Event]");
                    return;
                }

                if (m_allReservationMetadatas == null)
                {
                    AppTrace.Debug("EventDispatcher_RecordEventRelay:m_allReservationMetadatas == null", "[VM:Event]");
                    return;
                }
            }

            int result = PixResult.EDTV_SUCCESS;
            // Replaced by the id from the next content's record info below.
            uint reservationId = UInt32.MaxValue;

            // 予約ID取得用の番組ID（contentId）を元に予約IDを取得する

            uint deviceId = (uint)args[0];
            uint previousContentId = (uint)args[1]; // 切り替わる前の番組のID
            uint nextContentId = (uint)args[2]; // 切り替わった後の番組のID
            DateTime timeEventRelayOccured = (DateTime)args[3]; // 切り替わりが発生した時刻
            uint targetChannelSeviceId = (uint)args[4]; // 対象のチャンネルサービスID

            AppTrace.Debug("EventDispatcher_RecordEventRelay: deviceId=" + deviceId + ", previousContentId=" + previousContentId + ", nextContentId=" + nextContentId + ", timeEventRelayOccured=" + timeEventRelayOccured + ", targetChannelSeviceId=" + targetChannelSeviceId, "[VM:Event]");

            Model.RecordInfo recordInfo = null;
            // The next content's record details give the reservation that now covers the
            // recording.
            result = LayerManager.GetInstance().IContent.GetRecordDetailInfo(nextContentId, out recordInfo);
            if (result != PixResult.EDTV_SUCCESS)
            {
                AppTrace.Debug("EventDispatcher_RecordEventRelay:errGetRecordDetailInfo=" + result, "[VM:Event]");
                return;
            }

            // Refers to the reservation that recorded nextContentId, not to a program id.
            reservationId = recordInfo.ReservationId;
            AppTrace.Debug("EventDispatcher_RecordEventRelay: reservationId from nextContentId =" + reservationId, "[VM:Event]");

            // 変わる前の予約時間を取得する
            DateTime oldReserveStartTime = DateTime.MinValue;
            DateTime oldReserveEndTime = DateTime.MinValue;
            ContentMetadata nowMetadata = null;
            // The old window is read before the refresh, as in the other update handlers.
            result = GetReservationMetadata(reservationId, out nowMetadata, false);  // 予約一覧を持っていないと重複予約情報が消せないので持つ
            if (result != PixResult.EDTV_SUCCESS || nowMetadata == null)
            {
                AppTrace.Debug("UpdateReservation:errGetReservationMetadata=" + result, CATEGORY);
            }
            else
            {
                oldReserveStartTime = nowMetadata.ReserveStartTime;
                oldReserveEndTime = nowMetadata.ReserveEndTime;
            }

            // Refresh and duplicate recheck follow the same order as the update handler.
            result = UpdateReservation(reservationId);
            if (result != PixResult.EDTV_SUCCESS)
            {
                AppTrace.Debug("EventDispatcher_RecordEventRelay:errUpdateReservation=" + result, "[VM:Event]");
                return;
            }
            result = UpdateDuplicatedReservation(reservationId, oldReserveStartTime, oldReserveEndTime);
            if (result != PixResult.EDTV_SUCCESS)
            {
                AppTrace.Debug("EventDispatcher_RecordEventRelay:errUpdateDuplicatedReservation=" + result, "[VM:Event]");
            }
        }

        /// <summary>
        /// イベント追従処理の終了を受けて、取得できるようになった最新のサムネイルパスを更新する
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="args">引数</param>
        private void EventDispatcher_EventSourceUpdate(object sender, ReadOnlyCollection<object> args)
        {
            // Polls up to 50 times, 6 seconds apart, for at most about 5 minutes on the calling
            // thread. It stops early once an extended item has text, or when the SDK or the
            // program lookup fails.
            AppTrace.Debug("Enter EventDispatcher_EventSourceUpdate", CATEGORY);
            uint programId = (uint)args[0];
            for (int i = 0; i < 50; i++)
            {
                // Sleeps before taking the lock, so the lock is not held while waiting.
                Thread.Sleep(6000);

                lock (MainWindowViewModel.s_syncModel)
                {
                    if (!LayerManager.GetInstance().IsSdkInitialized)
                    {
                        AppTrace.Debug("EventDispatcher_EventSourceUpdate: SDK isn't initialized", CATEGORY);
                        return;
                    }

                    ProgramInfo programInfo = null;
                    // A failed lookup ends the polling without further retries.
                    int result = LayerManager.GetInstance().IProgram.GetProgramInfo(programId, out programInfo);
                    if (!PixResult.IsSuccess(result) || programInfo == null)
                    {
                        AppTrace.Debug("EventDispatcher_EventSourceUpdate: errGetProgramInfo=" + result, CATEGORY);
                        return;
                    }
                    AppTrace.Debug("EventDispatcher_EventSourceUpdate: programId=" + programId + ", retryCount=" + i + ", EventDescription=" + programInfo.EventDescription, CATEGORY);

                    bool isExistExtendItems = false;
                    ReadOnlyCollection<ExtendItemInfo> extendItems = programInfo.ExtendItems;
                    if (extendItems != null && extendItems.Count > 0)
                    {            
                        foreach (ExtendItemInfo extendItemInfo in extendItems)
                        {
                            if (extendItemInfo != null)
                            {
                                AppTrace.Debug("EventDispatcher_EventSourceUpdate: extendItemInfo.ItemName=" + extendItemInfo.ItemName + ", extendItemInfo.ExtendText=" + extendItemInfo.ExtendText, CATEGORY);

                                // A single item with a name or text is enough; the retry loop
                                // stops after this pass.
                                if (!String.IsNullOrEmpty(extendItemInfo.ItemName) ||
                                    !String.IsNullOrEmpty(extendItemInfo.ExtendText))
                                {
                                    isExistExtendItems = true;
                                }  
                            }
                            else
                            {
                                AppTrace.Debug("EventDispatcher_EventSourceUpdate: extendItemInfo == null", CATEGORY);
                            }
                        }
                    }
                    else
                    {
                        AppTrace.Debug("EventDispatcher_EventSourceUpdate: extendItems == null || extendItems.Count == 0", CATEGORY);
                    }

                    // Matching entries in the cache get the current program info on every pass,
                    // whether or not extended items have arrived.
                    if (m_allReservationMetadatas != null)
                    {
                        foreach (ContentMetadata metadata in m_allReservationMetadatas)
                        {
                            if (metadata.ProgramId == programId)
                            {
                                metadata.UpdateContentMetadata(programInfo);
                                AppTrace.Debug("EventDispatcher_EventSourceUpdate: UpdateContentMetadata of m_allReservationMetadatas was called", CATEGORY);
                            }
                        }
                    }
                    // The search results are refreshed the same way, so they match the cache.
                    if (m_searchReservationMetadatas != null)
                    {
                        foreach (ContentMetadata metadata in m_searchReservationMetadatas)
                        {
                            if (metadata.ProgramId == programId)
                            {
                                metadata.UpdateContentMetadata(programInfo);
                                AppTrace.Debug("EventDispatcher_EventSourceUpdate: UpdateContentMetadata of m_searchReservationMetadatas was called", CATEGORY);
                            }
                        }
                    }

                    
                    // Breaks out of the retry loop. This handler raises no PropertyChanged.
                    if (isExistExtendItems)
                    {
                        AppTrace.Debug("EventDispatcher_EventSourceUpdate: isExistExtendItems == true", CATEGORY);
                        break;
                    }
                }
            }
            AppTrace.Debug("Exit EventDispatcher_EventSourceUpdate", CATEGORY);
        }

        /// <summary>
        /// TerrestrialSettingViewModelの更新処理か、起動時おまかせ予約の確認タイミングを待って起動する
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="args">引数</param>
        private void EventDispatcher_InitializeComplete(object sender, ReadOnlyCollection<object> args)
        {
            // Runs on a background task so the dispatcher thread is not blocked.
            Task.Factory.StartNew(() => {
                Thread.Sleep(1000 * 5); // テレビの起動を優先
                Stopwatch s = new Stopwatch();
                s.Start();
                // Loads the cache; an empty list means the load failed.
                List<ContentMetadata> contentMetadataList = GetAllReservationMedatas();
                AppTrace.Debug("[計測] GetAllReservationMedatas:" + s.ElapsedMilliseconds, CATEGORY);
                if (contentMetadataList != null)
                {
                    // One batch detail and duplicate pass for every cached reservation.
                    this.GetDetailInfoinContentMetadataList(contentMetadataList, true);
                    AppTrace.Debug("[計測] GetDetailInfoinContentMetadataList:" + s.ElapsedMilliseconds, CATEGORY);
                }
            });
        }

        /// <summary>
        /// 録画予約の準備に移行したというメッセージイベントを受けて、予約一覧情報を更新する
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="args">引数</param>
        private void EventDispatcher_PrepareReservation(object sender, ReadOnlyCollection<object> args)
        {
            AppTrace.Debug("Enter EventDispatcher_PrepareReservation", CATEGORY);

            // The reservation id is the second argument.
            uint reservationId = (uint)args[1];
            AppTrace.Debug("EventDispatcher_PrepareReservation: reservationId=" + reservationId, CATEGORY);
            PrepareReservationDelegate prepareReservationDelegate = new PrepareReservationDelegate(this.PrepareReservation);
            // Runs the update on a delegate thread, so the handler returns before the cache
            // changes.
            prepareReservationDelegate.BeginInvoke(reservationId, null, null);

            AppTrace.Debug("Exit EventDispatcher_PrepareReservation", CATEGORY);
        }

        /// <summary>
        /// 準備予約に移行する
        /// </summary>
        /// <param name="reservationId">指定予約ID</param>
        private void PrepareReservation(uint reservationId)
        {
            AppTrace.Debug("Enter PrepareReservation: reservationId=" + reservationId, CATEGORY);
            // The update is dropped when nothing is cached.
            lock (MainWindowViewModel.s_syncModel)
            {
                if (m_allReservationMetadatas == null)
                {
                    AppTrace.Debug("PrepareReservation:this.m_allReservationMetadatas == null", CATEGORY);
                    return;
                }
            }

            // Refreshes details with isUpdated true and notifies.
            int result = UpdateReservation(reservationId);
            if (result != PixResult.EDTV_SUCCESS)
            {
                AppTrace.Debug("PrepareReservation:errUpdateReservation=" + result, CATEGORY);
                return;
            }

            AppTrace.Debug("Exit PrepareReservation: reservationId=" + reservationId, CATEGORY);
        }

        /// <summary>
        /// 録画開始のメッセージイベントを受けて、予約一覧情報を更新する
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="args">引数</param>
        private void EventDispatcher_StartRecord(object sender, ReadOnlyCollection<object> args)
        {
            // Recording start updates the cached entry only after a cache exists.
            lock (MainWindowViewModel.s_syncModel)
            {
                AppTrace.Debug("Enter EventDispatcher_StartRecord", CATEGORY);

                if (m_allReservationMetadatas == null)
                {
                    AppTrace.Debug("EventDispatcher_StartRecord:this.m_allReservationMetadatas == null", CATEGORY);
                    return;
                }
            }

            // The reservation id is the second argument.
            uint reservationId = (uint)args[1];
            AppTrace.Debug("EventDispatcher_StartRecord: reservationId=" + reservationId, CATEGORY);

            // The entry stays cached; only its fields are refreshed.
            int result = UpdateReservation(reservationId);
            if (result != PixResult.EDTV_SUCCESS)
            {
                AppTrace.Debug("EventDispatcher_StartRecord:errUpdateReservation=" + result, CATEGORY);
                return;
            }

            AppTrace.Debug("Exit EventDispatcher_StartRecord", CATEGORY);
        }

        /// <summary>
        /// 録画終了のメッセージイベントを受けて、予約一覧情報を更新する
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="args">引数</param>
        private void EventDispatcher_StopRecord(object sender, ReadOnlyCollection<object> args)
        {
            // Maps the stopped content to its reservation and removes that reservation from the
            // cache.
            AppTrace.Debug("Enter EventDispatcher_StopRecord", CATEGORY);

            int result = PixResult.EDTV_SUCCESS;
            uint reservationId = UInt32.MaxValue;

            lock (MainWindowViewModel.s_syncModel)
            {
                // まだ初期化されていない場合はスキップ
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("EventDispatcher_StopRecord:SDK isn't initialized", CATEGORY);
                    return;
                }

                if (m_allReservationMetadatas == null)
                {
                    AppTrace.Debug("EventDispatcher_StopRecord:this.m_allReservationMetadatas == null", CATEGORY);
                    return;
                }

                // The arguments are device id and content id.
                uint deviceId = (uint)args[0];
                uint contentId = (uint)args[1];

                AppTrace.Debug("EventDispatcher_StopRecord: deviceId=" + deviceId + ", contentId=" + contentId, CATEGORY);

                Model.RecordInfo recordInfo = null;
                // The record details give the reservation that produced this content.
                result = LayerManager.GetInstance().IContent.GetRecordDetailInfo(contentId, out recordInfo);
                if (result != PixResult.EDTV_SUCCESS)
                {
                    AppTrace.Debug("EventDispatcher_StopRecord:errGetRecordDetailInfo=" + result, CATEGORY);
                    return;
                }

                reservationId = recordInfo.ReservationId;
                AppTrace.Debug("EventDispatcher_StopRecord: reservationId from contentId=" + reservationId, CATEGORY);
            }

            // Removal runs outside the lock; it then rechecks duplicates and notifies.
            int deleteResult = DeleteReservationFromReservationList(reservationId);
            if (deleteResult != PixResult.EDTV_SUCCESS)
            {
                AppTrace.Debug("EventDispatcher_StopRecord:errDeleteReservationFromReservationList=" + deleteResult, CATEGORY);
                return;
            }

            AppTrace.Debug("Exit EventDispatcher_StopRecord", CATEGORY);
        }

        /// <summary>
        /// 録画予約の立ち上げを行
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="args">引数</param>
        private void EventDispatcher_StartUpForReservation(object sender, ReadOnlyCollection<object> args)
        {
            // アプリ自体の立ち上げに移ったという、イベントハンドル
            AppTrace.Debug("EventDispatcher_StartUpForReservation(do nothing)", "[VM:Event]");
        }

        /// <summary>
        /// 重複した実行予約が見つかったメッセージイベントを受けて、予約リスト情報を更新する
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="args">引数</param>
        private void EventDispatcher_DuplicatedExecutableReservation(object sender, ReadOnlyCollection<object> args)
        {
            // Everything, including dialog creation, runs under the shared lock.
            lock (MainWindowViewModel.s_syncModel)
            {
                // まだ初期化されていない場合はスキップ
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("EventDispatcher_DuplicatedExecutableReservation:SDK isn't initialized", "[VM:Event]");
                    return;
                }

                int result = PixResult.EDTV_SUCCESS;

                // The second argument is the target reservation and the third is the array of
                // duplicated ids.
                uint reservationId = (uint)args[1];

                if (args[2] == null)
                {
                    AppTrace.Debug("EventDispatcher_DuplicatedExecutableReservation:args[2] == null", "[VM:Event]");
                    return;
                }
                // The ids are copied and then sorted, so the element-wise comparison below ignores
                // arrival order. Example: [9, 4] followed by [4, 9] counts as the same set.
                List<uint> newDuplicatedReservationIds = new List<uint>((uint[])args[2]);

                // 送られてくる値にばらつきがある
                newDuplicatedReservationIds.Sort();
                AppTrace.Debug("EventDispatcher_DuplicatedExecutableReservation:targetReservationId=" + reservationId +
                    ", newDuplicatedReservationIds.Count=" + newDuplicatedReservationIds.Count, "[VM:Event]");
                // First pass only logs each duplicate's state; failures are skipped.
                foreach (uint duplicatedReservationId in newDuplicatedReservationIds)
                {
                    ReservationInfoEx info = null;
                    result = LayerManager.GetInstance().IReserve.GetReservationInfo(duplicatedReservationId, out info);
                    if (result != PixResult.EDTV_SUCCESS || info == null)
                    {
                        AppTrace.Debug("EventDispatcher_DuplicatedExecutableReservation(for log):errGetReservationInfo=" + result, "[VM:Event]");
                        continue;
                    }

                    // デバックのため一部追加している
                    // 着目点：ReservationState,AllowRepeatDelete
                    AppTrace.Debug("EventDispatcher_DuplicatedExecutableReservation: reservationId=" + info.ReservationId + ", StartTime=" + info.StartTime + ", Duration=" + info.Duration + ", ReservationState=" + info.ReservationState + ", AppReservationType=" + info.AppReservationType + ", RepeatType=" + info.RepeatType + ", RegisterTime=" + info.RegisterTime, "[VM:Event]");
                }

                ReservationInfoEx targetInfo = null;
                // The target must still exist; otherwise nothing is shown.
                result = LayerManager.GetInstance().IReserve.GetReservationInfo(reservationId, out targetInfo);
                if (!PixResult.IsSuccess(result) || targetInfo == null)
                {
                    AppTrace.Debug("EventDispatcher_DuplicatedExecutableReservation:errGetTargetReservationInfo=" + result, "[VM:Event]");
                    return;
                }

                // 情報は取得した、同じメッセージが2重に来る可能性があるので
                // 重複したやつが同じかどうか・同じやつでなかったら
                // 新たに確認を表示する
                bool isSameDuplicatedReservationIds = true;
                // A different count means a new set; with equal counts the sorted ids are compared
                // in order.
                if (newDuplicatedReservationIds.Count != m_previousDuplicatedReservationIds.Count)
                {
                    isSameDuplicatedReservationIds = false;
                }
                else
                {
                    for (int i = 0; i < newDuplicatedReservationIds.Count; i++)
                    {
                        if (newDuplicatedReservationIds[i] != m_previousDuplicatedReservationIds[i])
                        {
                            isSameDuplicatedReservationIds = false;
                            break;
                        }
                    }
                }

                //対象の予約が自動予約の場合と、番組予約の対象の予約が未契約で再契約したことで番組予約も再起動した場合は表示しない
                if (!isSameDuplicatedReservationIds && !(targetInfo.AppReservationType == AppReservationType.AutoRecord || (int)targetInfo.AppReservationType == int.MaxValue))
                {
                    // Reached for a new set whose target is not AutoRecord and whose type, cast to
                    // int, is not int.MaxValue. The remembered ids are replaced before the dialog,
                    // so repeats stay suppressed even if a later step returns early.
                    AppTrace.Debug("EventDispatcher_DuplicatedExecutableReservation:isSameDuplicatedReservationIds == false", "[VM:Event]");
                    // 現在のIdを更新
                    m_previousDuplicatedReservationIds = new List<uint>(newDuplicatedReservationIds);

                    // Picks the duplicate with the earliest start. A lookup failure returns
                    // without a dialog, though the ids are already remembered.
                    ReservationInfoEx firstInfo = null;
                    foreach (uint duplicatedReservationId in newDuplicatedReservationIds)
                    {
                        ReservationInfoEx info = null;
                        result = LayerManager.GetInstance().IReserve.GetReservationInfo(duplicatedReservationId, out info);
                        if (result != PixResult.EDTV_SUCCESS || info == null)
                        {
                            AppTrace.Debug("EventDispatcher_DuplicatedExecutableReservation:errGetReservationInfo=" + result, "[VM:Event]");
                            return;
                        }

                        if (firstInfo == null || firstInfo.StartTime > info.StartTime)
                        {
                            firstInfo = info;
                        }
                    }

                    // Builds fresh metadata for the dialog; the cache is not changed.
                    ContentMetadata metadata = GetDetailInfofromReservationInfo(firstInfo);
                    if (metadata == null)
                    {
                        AppTrace.Debug("EventDispatcher_DuplicatedExecutableReservation: GetDetailInfofromReservationInfo == null", "[VM:Event]");
                        return;
                    }

                    ChannelInfoforDialog info2 = new ChannelInfoforDialog();
                    info2.BroadCastingType = metadata.BroadcastingType;
                    info2.DigitalNumber = metadata.DigitalNumber;
                    info2.BranchNumber = metadata.BranchNumber;
                    info2.ServiceName = metadata.ServiceName;
                    info2.ProgramStartTime = metadata.ReserveStartTime;
                    // End is start plus duration.
                    info2.ProgramEndTime = metadata.ReserveStartTime + metadata.ReserveDuration;
                    info2.EventName = metadata.EventName;
                    // Closes an already open MSG10_14 before the message is chosen.
                    if (this.SubWindowViewModel.MainWindowViewModel.CheckSameDialogCreated(MessageID.MSG10_14))
                    {
                        DialogViewModel dviewmodel = this.SubWindowViewModel.MainWindowViewModel.GetDialogViewModelInstance(MessageID.MSG10_14);
                        dviewmodel.CloseDialog();
                    }

                    MainWindowViewModel mainWindowViewModel = this.SubWindowViewModel.MainWindowViewModel;

                    DialogViewModel diag;
                    // The contract check on the earliest duplicate decides which of the two
                    // messages is shown.
                    if (LayerManager.GetInstance().IReserve.IsDuplicatedContractReservationId(firstInfo.ReservationId))
                    {
                        diag = mainWindowViewModel.CreateDialog(MessageID.MSG10_44, DialogType.Close); // 重複したままですが未契約の番組の予約が実行されるため、番組切り替え時に予約が切れる可能性があります。(タイトル, 開始日時, サービス名, 週間番組表への ボタン)
                    }
                    else
                    {
                        diag = mainWindowViewModel.CreateDialog(MessageID.MSG10_20, DialogType.Close); // 重複予約で番組切り替え時に予約が切れる予約があります。(タイトル, 開始日時, サービス名, 週間番組表への ボタン)
                    }
                    if (diag != null)
                    {
                        // 既存のダイアログが表示されていればクローズ
                        this.CloseSomeDialog(MessageID.MSG10_14);
                        // MSG10_14 and MSG11_15 are closed only when the new dialog was created.
                        this.CloseSomeDialog(MessageID.MSG11_15);

                        diag.SetTimer(new TimeSpan(0, 0, 5));
                        // The dialog gets the channel and time data gathered above.
                        diag.SetChannelInfoforDialog(info2);
                        diag.ShowMessageAsync(null);
                        AppTrace.Debug("EventDispatcher_DuplicatedExecutableReservation: ShowMessageAsync was called" +
                            ", info.BroadCastingType=" + info2.BroadCastingType +
                            ", info.DigitalNumber=" + info2.DigitalNumber +
                            ", info.BranchNumber=" + info2.BranchNumber +
                            ", info.ServiceName=" + info2.ServiceName +
                            ", info.ProgramStartTime=" + info2.ProgramStartTime +
                            ", info.ProgramEndTime=" + info2.ProgramEndTime +
                            ", info.EventName=" + info2.EventName, "[VM:Event]");
                    }
                }
            }
        }

        /// <summary>
        /// 指定したダイアログがあれば既存のダイアログはクローズ　
        /// </summary>
        /// <param name="messageId">対象のダイアログのメッセージID</param>
        private void CloseSomeDialog(MessageID messageId)
        {
            // Closes only an existing, non-null instance of that message's dialog.
            MainWindowViewModel mainWindowViewModel = this.SubWindowViewModel.MainWindowViewModel;

            // 目的のダイアログが表示されていればクローズ
            if (mainWindowViewModel.CheckSameDialogCreated(messageId))
            {
                DialogViewModel dviewmodel = mainWindowViewModel.GetDialogViewModelInstance(messageId);
                if (dviewmodel != null)
                {
                    dviewmodel.CloseDialog();
                }
            }
        }

        /// <summary>
        /// デバイスの検出・または除去メッセージイベントを受けて、予約一覧情報を更新する
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="args">引数</param>
        private void EventDispatcher_DeviceDetectOrRemoved(object sender, ReadOnlyCollection<object> args)
        {
            int result = PixResult.EDTV_SUCCESS;
            List<ContentMetadata> allReservationMetadatas;
            AppTrace.Debug("Enter EventDispatcher_DeviceDetectOrRemoved", CATEGORY);
            // The guards and the snapshot share one lock section.
            lock (MainWindowViewModel.s_syncModel)
            {
                if (m_allReservationMetadatas == null)
                {
                    AppTrace.Debug("EventDispatcher_DeviceDetectOrRemoved:m_allReservationMetadatas == null", CATEGORY);
                    return;
                }

                // まだ初期化されていない場合はスキップ
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("EventDispatcher_DeviceDetectOrRemoved:SDK isn't initialized", CATEGORY);
                    return;
                }
                allReservationMetadatas = new List<ContentMetadata>(m_allReservationMetadatas);
            }

            // Rechecks every cached reservation over its own window, because attached devices can
            // change which reservations overlap. A copy taken under the lock is walked, as other
            // event threads add, delete and clear the cache meanwhile.
            foreach (ContentMetadata metadata in allReservationMetadatas)
            {
                // Each entry's own window is rechecked.
                uint reservationId = metadata.ReservationId;

                // 重複予約情報が変わる可能性があるので、一応更新
                result = UpdateDuplicatedReservation(reservationId, metadata.ReserveStartTime, metadata.ReserveEndTime);
                // The first failure ends the loop, so later entries keep their old flags. Each
                // successful call notifies.
                if (result != PixResult.EDTV_SUCCESS)
                {
                    AppTrace.Debug("EventDispatcher_DeviceDetectOrRemoved:errUpdateDuplicatedReservation=" + result, CATEGORY);
                    return;
                }

                lock (MainWindowViewModel.s_syncModel)
                {
                    // Makes a later duplicate event that includes this id count as new.
                    m_previousDuplicatedReservationIds.Remove(reservationId);
                }
            }
            AppTrace.Debug("Exit EventDispatcher_DeviceDetectOrRemoved", CATEGORY);
        }

        /// <summary>
        /// 予約情報追加メッセージイベントを受けて、予約一覧情報を更新する
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="args">引数</param>
        private void EventDispatcher_ReservationAdd(object sender, ReadOnlyCollection<object> args)
        {
            // The reservation id is the first argument.
            uint reservationId = (uint)args[0];
            int result = PixResult.EDTV_SUCCESS;
            ReservationInfoEx info = null;
            ContentMetadata searchResultMetadata = null;

            AppTrace.Debug("EventDispatcher_ReservationAdd: reservationId=" + reservationId, "[VM:Event]");

            // Initialization is checked in a separate lock from the cache check.
            lock (MainWindowViewModel.s_syncModel)
            {
                // まだ初期化されていない場合はスキップ
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("EventDispatcher_ReservationAdd:SDK isn't initialized", "[VM:Event]");
                    return;
                }
            }

            lock (MainWindowViewModel.s_syncModel)
            {
                if (m_allReservationMetadatas == null)
                {
                    AppTrace.Debug("EventDispatcher_ReservationAdd:m_allReservationMetadatas == null", "[VM:Event]");
                    return;
                }

                // Fetches the new reservation; a failure drops the event.
                result = LayerManager.GetInstance().IReserve.GetReservationInfo(reservationId, out info);
                if (result != PixResult.EDTV_SUCCESS || info == null)
                {
                    AppTrace.Debug("EventDispatcher_ReservationAdd:errGetReservationInfo=" + result, "[VM:Event]");
                    return;
                }
            }

            // 取得が早くて番組情報が取れないことがあるので、0.5秒待つ
            if (info.AppReservationType == AppReservationType.AutoRecord)
            {
                Thread.Sleep(500);
            }

            // Checked again because the lock was released during the pause.
            lock (MainWindowViewModel.s_syncModel)
            {
                // まだ初期化されていない場合はスキップ
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    AppTrace.Debug("EventDispatcher_ReservationAdd:SDK isn't initialized(2)", "[VM:Event]");
                    return;
                }

                // 終了した予約は追加しない
                // タイマー予約でOneTimeリダイヤル設定した録画のための対処
                if (info.ReservationState == Ixtevik.DigitalTV.Type.ReservationState.CompleteExecute)
                {
                    // Completed reservations are not added, matching CreateContentMetadataList.
                    AppTrace.Debug("EventDispatcher_ReservationAdd:reservationInfo.ReservationState == ReservationState.CompleteExecute", "[VM:Event]");
                    return;
                }

                // 既存の予約情報を取得（変更の場合の対処）
                result = this.GetReservationMetadata(reservationId, out searchResultMetadata, false);  // あくまでも既存に存在するかどうかの確認なので、健在の状態を見ていれば良く、番組情報取得処理はしない
                if (result == PixResult.EDTV_SUCCESS && searchResultMetadata != null)
                {
                    AppTrace.Debug("EventDispatcher_ReservationAdd:The same reservation already exists, result=" + result, "[VM:Event]");
                    // A repeated add for an id that is already cached is ignored.
                    return;
                }

                // The metadata comes back with details and the duplicate flag; it is null only
                // when the SDK is not initialized.
                ContentMetadata metadata = this.GetDetailInfofromReservationInfo(info);
                if (metadata == null)
                {
                    AppTrace.Debug("EventDispatcher_ReservationAdd:CreateReservationMetadata == null", "[VM:Event]");
                    return;
                }
                
                // Added to the full cache only, not to the search result.
                m_allReservationMetadatas.Add(metadata);

                // 自分自身に重複判定の要求が来ない
                List<uint> duplicatedReservationIds = null;
                // Queries the new reservation's duplicates so that the reservations it overlaps
                // get flagged.
                result = LayerManager.GetInstance().IReserve.GetDuplicatedReservation(info.ReservationId, out duplicatedReservationIds);
                if ((result != PixResult.EDTV_SUCCESS && result != PixResult.E_NO_DUPLICATED_RESERVATION_EXISTS) || duplicatedReservationIds == null)
                {
                    AppTrace.Debug("EventDispatcher_ReservationAdd:errGetDuplicatedReservation=" + result, "[VM:Event]");
                    return;
                }
                // Flags the listed ids true; the new entry's own flag came from the detail fetch.
                this.UpdateDuplicatedReservations(duplicatedReservationIds);
                // Makes a later duplicate event that includes this id count as new.
                m_previousDuplicatedReservationIds.Remove(reservationId);
            }
            // Reached only when the duplicate query succeeded; it is raised outside the lock.
            this.NotifyReservationListChanged();
        }

        #endregion private method
    }
}
