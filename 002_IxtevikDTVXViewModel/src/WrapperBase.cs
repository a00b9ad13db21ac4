/*
 * Keeps a reference to the main window view model and uses it to reach the sub-window's contents,
 * program and reservation list view models, including their search variants. It also raises a
 * search-condition update event and turns integer SDK result codes into a success flag and a
 * readable message. Derived classes get the view models through the protected properties. Each
 * property walks the chain again on every read, so nothing is cached. Handlers are added and
 * removed without a lock through a compare-and-swap loop. Disposal only marks the instance as
 * disposed and releases nothing itself.
 */
using Ixtevik.WebSocket;
using Ixtevik.WebSocket.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 各controller
    /// </summary>
    public class WrapperBase : IDisposable
    {
        /// <summary>
        /// mainwindowviewmodel
        /// </summary>
        private MainWindowViewModel mainWindowVM_;

        /// <summary>
        /// イベント
        /// </summary>
        private DtvEventHandler searchConditionUpdate;

        /// <summary>
        /// 破棄判定
        /// </summary>
        private bool isDisposed;

        /// <summary>
        /// 破棄
        /// </summary>
        public void Dispose()
        {
            // Passing true tells OnDispose that the call comes from Dispose and not from a
            // finalizer path; overrides in derived classes receive this flag to decide what to
            // release.
            OnDispose(true);
            // Tells the runtime not to run a finalizer for this object, including one a derived
            // class may declare, since disposal has already been done explicitly.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 破棄
        /// </summary>
        /// <param name="disposing">マネージドリソース破棄判定</param>
        protected virtual void OnDispose(bool disposing)
        {
            // The guard on isDisposed has an empty body, so in this base class disposal does
            // nothing but record the state below.
            if (!this.isDisposed) { }
            // The flag is set on every call, so calling Dispose more than once has no further
            // effect here; the field is private, so derived classes that override this method
            // cannot read it and must track their own state if they need a guard.
            isDisposed = true;
        }

        /// <summary>
        /// サーチコンディション更新イベント
        /// </summary>
        public event DtvEventHandler SearchConditionUpdate
        {
            // Subscription is lock-free: the new handler is combined with a snapshot of the
            // current invocation list, and the result is stored only if the field still holds that
            // snapshot.
            add
            {
                // Take a snapshot of the field. If another thread changes the field before the
                // exchange, the snapshot is stale and the loop below retries with the value
                // actually found.
                DtvEventHandler WorkHandler = searchConditionUpdate;
                DtvEventHandler ExchangeHandler;
                do
                {
                    ExchangeHandler = WorkHandler;
                    // Delegate.Combine returns a new delegate whose invocation list is the
                    // snapshot followed by value; if the snapshot is null the result is value
                    // itself.
                    DtvEventHandler SetHandler = (DtvEventHandler)Delegate.Combine(ExchangeHandler, value);
                    // CompareExchange writes SetHandler only if the field still equals
                    // ExchangeHandler and returns what it found. For example, if this thread read
                    // null while another stored h2, the call returns h2, the loop repeats, and the
                    // stored result becomes h2 followed by the new handler, so neither
                    // subscription is lost.
                    WorkHandler = System.Threading.Interlocked.CompareExchange(ref searchConditionUpdate, SetHandler, ExchangeHandler);
                } while (WorkHandler != ExchangeHandler);
            }
            // Removal uses the same compare-and-swap retry as add, so concurrent add and remove
            // calls cannot overwrite each other's result.
            remove
            {
                DtvEventHandler WorkHandler = searchConditionUpdate;
                DtvEventHandler ExchangeHandler;
                do
                {
                    ExchangeHandler = WorkHandler;
                    // Delegate.Remove drops the last occurrence of value from the invocation list.
                    // If value is not subscribed, the same list comes back and the exchange
                    // succeeds without a change; removing the only handler leaves null, which
                    // OnSearchConditionUpdate treats as having no subscribers.
                    DtvEventHandler SetHandler = (DtvEventHandler)Delegate.Remove(ExchangeHandler, value);
                    WorkHandler = System.Threading.Interlocked.CompareExchange(ref searchConditionUpdate, SetHandler, ExchangeHandler);
                } while (WorkHandler != ExchangeHandler);
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="vm">mainwindowvm</param>
        public WrapperBase(MainWindowViewModel vm)
        {
            // The view model is stored without a null check. A null vm only shows up later, as a
            // NullReferenceException when one of the derived view model properties is read;
            // MainWindowVM itself would just return null.
            this.mainWindowVM_ = vm;
        }

        /// <summary>
        /// mainwindowvm
        /// </summary>
        protected MainWindowViewModel MainWindowVM
        {
            get
            {
                // Every other view model property starts from this value, so the whole class
                // depends on the reference passed to the constructor.
                return this.mainWindowVM_;
            }
        }

        /// <summary>
        /// contentlistvm
        /// </summary>
        protected ContentsListViewModel ContentsListVM
        {
            get
            {
                // The chain is resolved again on every access through SubWindowViewModel. If a sub
                // view model is replaced, the wrapper sees the new instance, and if any link is
                // null the read throws.
                return this.MainWindowVM.SubWindowViewModel.ContentsListViewModel;
            }
        }

        /// <summary>
        /// 検索コンテントリストvm
        /// </summary>
        protected SearchContentsListViewModel SearchContentsListVM
        {
            get
            {
                // Builds on ContentsListVM, so it goes through main window, sub window and
                // contents list before reaching the search list.
                return this.ContentsListVM.SearchContentsListViewModel;
            }
        }

        /// <summary>
        /// プログラムリストvm
        /// </summary>
        protected ProgramListViewModel ProgramListVM
        {
            get
            {
                // Resolved fresh on each read through the same sub-window object as the contents
                // and reservation lists.
                return this.MainWindowVM.SubWindowViewModel.ProgramListViewModel;
            }
        }

        /// <summary>
        /// 検索プログラムリストVM
        /// </summary>
        protected SearchProgramListViewModel SearchProgramListVM
        {
            get
            {
                // Goes through ProgramListVM, so it fails the same way if the program list view
                // model is missing.
                return this.ProgramListVM.SearchProgramListViewModel;
            }
        }

        /// <summary>
        /// 予約リストvm
        /// </summary>
        protected ReservationListViewModel ReservationListVM
        {
            get
            {
                // Like the other list properties, this returns whatever the sub window currently
                // holds and caches nothing in the wrapper.
                return this.MainWindowVM.SubWindowViewModel.ReservationListViewModel;
            }
        }

        /// <summary>
        /// サーチコンディション更新を通知する
        /// </summary>
        /// <param name="conditionType">コンディションタイプ</param>
        /// <param name="updateType">更新タイプ</param>
        /// <param name="key">key</param>
        /// <param name="newKey">newkey</param>
        protected void OnSearchConditionUpdate(SearchConditionType conditionType, UpdateType updateType, string key, string newKey = null)
        {
            // The payload always holds exactly one update record. Handlers receive it as a
            // collection of objects and have to cast the element back to
            // SearchConditionUpdateInfo.
            List<object> list = new List<object>();
            // Note the argument order: updateType comes before conditionType here, the reverse of
            // this method's own parameters. newKey stays null unless the caller supplies it, for
            // updates that carry a replacement key.
            list.Add(new SearchConditionUpdateInfo(updateType, conditionType, key, newKey));
            // With no subscribers nothing is raised, though the list and record above have already
            // been built.
            if (searchConditionUpdate != null)
            {
                // Handlers run synchronously on the caller's thread, in the order they subscribed,
                // with this wrapper as sender. The ReadOnlyCollection wrapper stops handlers from
                // adding or removing items through the argument.
                searchConditionUpdate(this, new ReadOnlyCollection<object>(list));
            }
        }

        /// <summary>
        /// DTVSDKのERRORCODEを判定する関数
        /// </summary>
        /// <param name="pixRes">判定するエラーコード</param>
        /// <param name="errorInfo">エラー情報</param>
        /// <returns>判定結果がS_OKだったらtrue, 他はfalse</returns>
        protected bool ConvertPixResult(int pixRes, out string errorInfo)
        {
            // Starts as false so that only the S_OK branch turns it true; every other code, known
            // or not, reports failure.
            bool ret = false;
            // Success leaves the message as an empty string and never null, so callers can use it
            // without a null check.
            errorInfo = string.Empty;
            // Each case compares the raw integer to an SDK enum member cast to int. If two members
            // shared one value, the duplicate case labels would stop this switch from compiling.
            switch (pixRes)
            {
                // S_OK is the only code treated as success, and the only branch that leaves
                // errorInfo empty.
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.S_OK:
                    ret = true;
                    break;
                // S_FALSE is grouped with the failures, so a call returning it gives false and a
                // message even though its name carries the S_ prefix.
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.S_FALSE:
                    errorInfo = "[ERROR] S_FALSE";
                    break;
                // Each message is the enum member's name after a fixed "[ERROR] " prefix. The
                // texts are literal strings, so renaming an enum member does not change the text
                // produced here.
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.ARGUMENT_NULL:
                    errorInfo = "[ERROR] ARGUMENT_NULL";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.ALREADY_EXIST_ERROR:
                    errorInfo = "[ERROR] ALREADY_EXIST_ERROR";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.BOOT_FAILURE:
                    errorInfo = "[ERROR] BOOT_FAILURE";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.NOT_SUPPORT_FOR_SLAVE:
                    errorInfo = "[ERROR] NOT_SUPPORT_FOR_SLAVE";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.NOT_RECORDING:
                    errorInfo = "[ERROR] NOT_RECORDING";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.RECORDING:
                    errorInfo = "[ERROR] RECORDING";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.INVALID_PARTITION:
                    errorInfo = "[ERROR] INVALID_PARTITION";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.NO_WINDOW_HANDLE:
                    errorInfo = "[ERROR] NO_WINDOW_HANDLE";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.AUDIO_DEVICE_CREATION_FAILURE:
                    errorInfo = "[ERROR] AUDIO_DEVICE_CREATION_FAILURE";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.INVALID_DEVICE:
                    errorInfo = "[ERROR] INVALID_DEVICE";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.RESERVATION_RECORDING:
                    errorInfo = "[ERROR] RESERVATION_RECORDING";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.DEVICE_ACTIVE:
                    errorInfo = "[ERROR] DEVICE_ACTIVE";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.NOT_SUPPORT_BROADCAST_TYPE:
                    errorInfo = "[ERROR] NOT_SUPPORT_BROADCAST_TYPE";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.NO_SERVICE_LIST:
                    errorInfo = "[ERROR] NO_SERVICE_LIST";
                    break;
                // Status-related codes such as this one are mapped the same way as argument
                // errors; the method makes no distinction of severity and leaves that to the
                // caller.
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.INVALID_STATUS:
                    errorInfo = "[ERROR] INVALID_STATUS";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.INVALID_SEARCH_ITEM:
                    errorInfo = "[ERROR] INVALID_SEARCH_ITEM";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.NO_CONTENT:
                    errorInfo = "[ERROR] NO_CONTENT";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.CONTENT_PROTECTED:
                    errorInfo = "[ERROR] CONTENT_PROTECTED";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.CONTENT_BUSY:
                    errorInfo = "[ERROR] CONTENT_BUSY";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.NO_EIT:
                    errorInfo = "[ERROR] NO_EIT";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.INVALID_PARAMETER:
                    errorInfo = "[ERROR] INVALID_PARAMETER";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.NO_COMPONENT:
                    errorInfo = "[ERROR] NO_COMPONENT";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.INVALID_PASSWORD:
                    errorInfo = "[ERROR] INVALID_PASSWORD";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.NO_VIDEO_RENDERER:
                    errorInfo = "[ERROR] NO_VIDEO_RENDERER";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.NO_AUDIO_DECODER:
                    errorInfo = "[ERROR] NO_AUDIO_DECODER";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.NO_GRAPH:
                    errorInfo = "[ERROR] NO_GRAPH";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.NO_FILTER:
                    errorInfo = "[ERROR] NO_FILTER";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.LIMIT_NUMBER_DEVICE:
                    errorInfo = "[ERROR] LIMIT_NUMBER_DEVICE";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.INVALID_CONTENT:
                    errorInfo = "[ERROR] INVALID_CONTENT";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.NO_CHANNEL_INFO:
                    errorInfo = "[ERROR] NO_CHANNEL_INFO";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.DEVICE_BUSY:
                    errorInfo = "[ERROR] DEVICE_BUSY";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.SCANNING:
                    errorInfo = "[ERROR] SCANNING";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.INVALID_AREA:
                    errorInfo = "[ERROR] INVALID_AREA";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.NOT_SCANNING:
                    errorInfo = "[ERROR] NOT_SCANNING";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.NOT_PLAYING:
                    errorInfo = "[ERROR] NOT_PLAYING";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.NOT_CONTRACTED_PROGRAM:
                    errorInfo = "[ERROR] NOT_CONTRACTED_PROGRAM";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.INVALID_STARTTIME:
                    errorInfo = "[ERROR] INVALID_STARTTIME";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.INVALID_DURATION:
                    errorInfo = "[ERROR] INVALID_DURATION";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.INVALID_CHANNEL:
                    errorInfo = "[ERROR] INVALID_CHANNEL";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.NO_RESERVATION:
                    errorInfo = "[ERROR] NO_RESERVATION";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.DURING_RESERVATION:
                    errorInfo = "[ERROR] DURING_RESERVATION";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.LIMIT_NUMBER_RESERVATION:
                    errorInfo = "[ERROR] LIMIT_NUMBER_RESERVATION";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.NO_BML_DATA:
                    errorInfo = "[ERROR] NO_BML_DATA";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.DUPLICATE_AUTO_RECORD:
                    errorInfo = "[ERROR] DUPLICATE_AUTO_RECORD";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.VERIFY_ERROR:
                    errorInfo = "[ERROR] VERIFY_ERROR";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.PREVIEWING:
                    errorInfo = "[ERROR] PREVIEWING";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.ALREADY_NOT_EXIST_ERROR:
                    errorInfo = "[ERROR] ALREADY_NOT_EXIST_ERROR";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.INVALID_BML_KEY:
                    errorInfo = "[ERROR] INVALID_BML_KEY";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.SDK_INITIALIZING:
                    errorInfo = "[ERROR] SDK_INITIALIZING";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.SDK_INITIALIZE_FAILED:
                    errorInfo = "[ERROR] SDK_INITIALIZE_FAILED";
                    break;
                // S_DEVICE_RELEASED is also prefixed S_ but yields false and an error message,
                // like every code other than S_OK.
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.S_DEVICE_RELEASED:
                    errorInfo = "[ERROR] S_DEVICE_RELEASED";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.NOT_INITIALIZED:
                    errorInfo = "[ERROR] NOT_INITIALIZED";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.NO_BOARD:
                    errorInfo = "[ERROR] NO_BOARD";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.USER_ABORT:
                    errorInfo = "[ERROR] USER_ABORT";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.BOARD_COUNT_OVER:
                    errorInfo = "[ERROR] BOARD_COUNT_OVER";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.NO_PROGRAM_INFO:
                    errorInfo = "[ERROR] NO_PROGRAM_INFO";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.INVALID_RESERVATION:
                    errorInfo = "[ERROR] INVALID_RESERVATION";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.BROWSER_INACTIVE:
                    errorInfo = "[ERROR] BROWSER_INACTIVE";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.BROWSER_ACCEPT_FAILURE:
                    errorInfo = "[ERROR] BROWSER_ACCEPT_FAILURE";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.EXTRACTING:
                    errorInfo = "[ERROR] EXTRACTING";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.NOT_EXTRACTING:
                    errorInfo = "[ERROR] NOT_EXTRACTING";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.EXTRACT_PROTECTED:
                    errorInfo = "[ERROR] EXTRACT_PROTECTED";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.NO_FEATURE_VALUE:
                    errorInfo = "[ERROR] NO_FEATURE_VALUE";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.INVALID_PLAYTIME:
                    errorInfo = "[ERROR] INVALID_PLAYTIME";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.INVALID_GENRE:
                    errorInfo = "[ERROR] INVALID_GENRE";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.INVALID_INDEX:
                    errorInfo = "[ERROR] INVALID_INDEX";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.INVALID_POSITION:
                    errorInfo = "[ERROR] INVALID_POSITION";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.LIMIT_NUMBER_INTERVAL:
                    errorInfo = "[ERROR] LIMIT_NUMBER_INTERVAL";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.LIMIT_NUMBER_CHAPTER:
                    errorInfo = "[ERROR] LIMIT_NUMBER_CHAPTER";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.NO_INTERVAL:
                    errorInfo = "[ERROR] NO_INTERVAL";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.NO_CHAPTER:
                    errorInfo = "[ERROR] NO_CHAPTER";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.NO_SEEK_UNIT:
                    errorInfo = "[ERROR] NO_SEEK_UNIT";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.INVALID_INTERVAL_LIST:
                    errorInfo = "[ERROR] INVALID_INTERVAL_LIST";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.NO_DATA_IN_DATABASE:
                    errorInfo = "[ERROR] NO_DATA_IN_DATABASE";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.NO_INTERVAL_LIST:
                    errorInfo = "[ERROR] NO_INTERVAL_LIST";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.ABORT_EXTRACT:
                    errorInfo = "[ERROR] ABORT_EXTRACT";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.TUNERLESSMODE:
                    errorInfo = "[ERROR] TUNERLESSMODE";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.BAD_GROUP_TABLE_NUM_ERROR:
                    errorInfo = "[ERROR] BAD_GROUP_TABLE_NUM_ERROR";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.INVALID_RECEIVER_TIME:
                    errorInfo = "[ERROR] INVALID_RECEIVER_TIME";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.ABORT_EXTRACT_TUNERDETACHED:
                    errorInfo = "[ERROR] ABORT_EXTRACT_TUNERDETACHED";
                    break;
                // Lifecycle codes reported while the SDK is disposing or still initializing are
                // treated as plain failures here; no retry or wait happens in this method.
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.SDK_DISPOSING:
                    errorInfo = "[ERROR] SDK_DISPOSING";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.SDK_INITIAL_BLOCKING:
                    errorInfo = "[ERROR] SDK_INITIAL_BLOCKING";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.INVALID_MOVEKEY_STATE:
                    errorInfo = "[ERROR] INVALID_MOVEKEY_STATE";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.VIDEO_PROTECTION_ERROR:
                    errorInfo = "[ERROR] VIDEO_PROTECTION_ERROR";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.INVALID_SERVICE_ID:
                    errorInfo = "[ERROR] INVALID_SERVICE_ID";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.NO_EVENT_ID:
                    errorInfo = "[ERROR] NO_EVENT_ID";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.INVALID_DATABASE_COLUMN:
                    errorInfo = "[ERROR] INVALID_DATABASE_COLUMN";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.RESERVATION_INTERNAL_ERROR:
                    errorInfo = "[ERROR] RESERVATION_INTERNAL_ERROR";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.NO_CONNECT_VIDEO_RENDERER:
                    errorInfo = "[ERROR] NO_CONNECT_VIDEO_RENDERER";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.NOT_SUPPORT_IEPG_ICOMMAND:
                    errorInfo = "[ERROR] NOT_SUPPORT_IEPG_ICOMMAND";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.INVALID_SYNC_TIME:
                    errorInfo = "[ERROR] INVALID_SYNC_TIME";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.PREPARE_RECORDING:
                    errorInfo = "[ERROR] PREPARE_RECORDING";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.DATA_BROADCASTING_WITHOUT_VIDEO_STREAM:
                    errorInfo = "[ERROR] DATA_BROADCASTING_WITHOUT_VIDEO_STREAM";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.START_INIT_PREFERENCE_FOR_MULTI_BOARDS:
                    errorInfo = "[ERROR] START_INIT_PREFERENCE_FOR_MULTI_BOARDS";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.THUMBNAIL_CREATING:
                    errorInfo = "[ERROR] THUMBNAIL_CREATING";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.ABORT_THUMBNAIL_CREATE_TUNERDETACHED:
                    errorInfo = "[ERROR] ABORT_THUMBNAIL_CREATE_TUNERDETACHED";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.THUMBNAIL_NOT_CREATING:
                    errorInfo = "[ERROR] THUMBNAIL_NOT_CREATING";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.ALREADY_START_SIGNAL_LEVEL:
                    errorInfo = "[ERROR] ALREADY_START_SIGNAL_LEVEL";
                    break;
                // The file deletion failures are mapped one by one, so callers can tell a
                // protected file, a file in use or other causes apart only by comparing the
                // message text.
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.FILEDELETE_ERROR:
                    errorInfo = "[ERROR] FILEDELETE_ERROR";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.FILEDELETE_ERROR_USING:
                    errorInfo = "[ERROR] FILEDELETE_ERROR_USING";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.FILEDELETE_ERROR_PROTECTED:
                    errorInfo = "[ERROR] FILEDELETE_ERROR_PROTECTED";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.FILEPLAYSTART_ERROR:
                    errorInfo = "[ERROR] FILEPLAYSTART_ERROR";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.FILEPLAY_UNABLE:
                    errorInfo = "[ERROR] FILEPLAY_UNABLE";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.SHOWWINDOW_ERROR_PREVIEW:
                    errorInfo = "[ERROR] SHOWWINDOW_ERROR_PREVIEW";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.CANNOT_GOTOTASKTRAY:
                    errorInfo = "[ERROR] CANNOT_GOTOTASKTRAY";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.LIMIT_NUMBER_RECORD:
                    errorInfo = "[ERROR] LIMIT_NUMBER_RECORD";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.INVALID_ENDTIME:
                    errorInfo = "[ERROR] INVALID_ENDTIME";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.FILEPLAYING_ERROR:
                    errorInfo = "[ERROR] FILEPLAYING_ERROR";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.RECORDING_ERROR:
                    errorInfo = "[ERROR] RECORDING_ERROR";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.COPY_NEVER:
                    errorInfo = "[ERROR] COPY_NEVER";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.FINISH_RESERVATION:
                    errorInfo = "[ERROR] FINISH_RESERVATION";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.TEMP_RESERVATION:
                    errorInfo = "[ERROR] TEMP_RESERVATION";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.PARTITION_NOT_CONNECTED:
                    errorInfo = "[ERROR] PARTITION_NOT_CONNECTED";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.PREVIEW_INVALID_OPERATION:
                    errorInfo = "[ERROR] PREVIEW_INVALID_OPERATION";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.FILEDELETE_ERROR_EXTRACTING:
                    errorInfo = "[ERROR] FILEDELETE_ERROR_EXTRACTING";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.FILEDELETE_ERROR_DTCPIP:
                    errorInfo = "[ERROR] FILEDELETE_ERROR_DTCPIP";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.NON_BROADCAST_CHANNEL:
                    errorInfo = "[ERROR] NON_BROADCAST_CHANNEL";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.SUSPENDING:
                    errorInfo = "[ERROR] SUSPENDING";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.TASK_EXECUTING:
                    errorInfo = "[ERROR] TASK_EXECUTING";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.FILEDELETE_ERROR_DTCPIPMOVE:
                    errorInfo = "[ERROR] FILEDELETE_ERROR_DTCPIPMOVE";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.NOT_DMS_RECORDING:
                    errorInfo = "[ERROR] NOT_DMS_RECORDING";
                    break;
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.LIMIT_NUMBER_SEARCH_CONDITION:
                    errorInfo = "[ERROR] LIMIT_NUMBER_SEARCH_CONDITION";
                    break;
                // A code the SDK adds later without a matching case here does not fail; it falls
                // through to the default branch below.
                case (int)Ixtevik.PxDTVSDK.ERRORCODE.FATAL_ERROR_OCCURRED:
                    errorInfo = "[ERROR] FATAL_ERROR_OCCURRED";
                    break;
                // Any integer with no matching case, including values outside the SDK enum, lands
                // here and still returns false.
                default:
                    // The raw code is formatted in decimal, so for example a pixRes of -5 gives
                    // "[ERROR] Undefined error code:-5", and the number is kept for diagnosis.
                    errorInfo = string.Format("[ERROR] Undefined error code:{0}", pixRes);
                    break;
            }
            // The result and the message always match: true comes with an empty message, false
            // always comes with a non-empty one.
            return ret;
        }
    }
}
