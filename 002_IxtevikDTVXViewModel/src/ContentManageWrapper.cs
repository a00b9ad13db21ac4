/*
 * Serves content-management requests arriving through the WebSocket control interface by calling
 * the contents-list, search and main-window view models and converting their results into transfer
 * objects. Each request method returns a success flag and an error text, and any error text is
 * written to the trace before returning. Editor, writer and partition-list notifications from the
 * event dispatcher and the writer are forwarded as this class's own events. Moving contents to
 * another partition runs as at most one background task at a time, guarded by a lock. That task
 * copies each content's files, updates the stored location, deletes the source files and raises
 * deduplicated percentage progress events. Disposal cancels a running move, waits briefly for it
 * and removes every subscription made in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Ixtevik.Common;
using Ixtevik.Common.Win32API;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Model.Utility;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.DTV_X.ViewModel.Utility;
using Ixtevik.Tracer;
using Ixtevik.WebSocket;
using Ixtevik.WebSocket.Data;
using Convert = Ixtevik.DTV_X.ViewModel.Utility.Convert;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// Most request methods follow one pattern: the out values and errorInfo are set to defaults
    /// first, the work runs inside try, and the method returns true only when the step that sets
    /// isFinished is reached. Any error text ends up in errorInfo and is written to the trace,
    /// either in finally or in the catch block.
    /// </summary>
    public class ContentManageWrapper : WrapperBase, Ixtevik.WebSocket.IContentManageControl
    {
        #region EventHandler
        /// <summary>
        /// Raised with a single EditorStateInfo that holds the editor's process state and the
        /// content id being edited.
        /// </summary>
        public event DtvEventHandler ChapterEditorStateChanged;

        /// <summary>
        /// Raised with a single ProcessStateInfo; the Preparing, Running and Terminated states come
        /// from the writer process events and from the writer's IsWriting property.
        /// </summary>
        public event DtvEventHandler WriterStateChanged;

        /// <summary>
        /// Raised on a thread-pool thread about 300 ms after the dispatcher's partition-list event,
        /// with the dispatcher's argument collection passed through unchanged.
        /// </summary>
        public event DtvEventHandler PartitionListUpdated;

        public event DtvEventHandler RecordContentThumbnailUpdate = new DtvEventHandler((o, e) => { return; });

        /// <summary>
        /// Starts with an empty handler, so OnMoveContentsProgressChanged can invoke it without a
        /// null check even when nobody has subscribed.
        /// </summary>
        public event DtvEventHandler MoveContentsProgressChanged = new DtvEventHandler((o, e) => { return; });
        #endregion

        #region Constructor/Destructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="vm">MainWindowViewModel オブジェクト</param>
        public ContentManageWrapper(MainWindowViewModel vm)
            : base(vm)
        {
            // Each handler added here is removed again in OnDispose; a new subscription must be
            // added in both places, or the dispatcher keeps calling into a disposed wrapper.
            EventDispatcher.EditorProcessStarted += EventDispatcher_EditorProcessStarted;
            EventDispatcher.EditorProcessTerminated += EventDispatcher_EditorProcessTerminated;
            EventDispatcher.WriterProcessStarted += EventDispatcher_WriterProcessStarted;
            EventDispatcher.WriterProcessTerminated += EventDispatcher_WriterProcessTerminated;
            EventDispatcher.PartitionListUpdate += EventDispatcher_PartitionListUpdate;
            // The writer's own PropertyChanged is not subscribed here; it is attached and detached
            // later, when LayerManager reports a change of IsSdkInitialized.
            LayerManager.GetInstance().PropertyChanged += LayerManager_PropertyChanged;
        }
        #endregion

        #region Protected members
        protected override void OnDispose(bool disposing)
        {
            if (disposing)
            {
                // The lock makes the check and the cancel see the same task that StartMoveContents
                // stored, and the move's continuation clears these fields under the same lock.
                lock (moveContentsTaskLocker_)
                {
                    if (moveContentsTask_ != null)
                    {
                        try
                        {
                            // Cancelling the token also sets cancelCopyFileEx_ through the
                            // registered callback, so a file copy that is still running can stop
                            // as well as the loop between contents.
                            moveContentsCancelTokenSource_.Cancel();
                            // Waits at most 10 seconds; if the move is still running after that,
                            // disposal continues and the task keeps running on its own. An
                            // exception from the wait is only logged.
                            moveContentsTask_.Wait(10000);
                        }
                        catch(Exception ex)
                        {
                            AppTrace.Error(ex.ToString(), Category);
                        }
                    }
                }

                LayerManager.GetInstance().PropertyChanged -= LayerManager_PropertyChanged;
                EventDispatcher.EditorProcessStarted -= EventDispatcher_EditorProcessStarted;
                EventDispatcher.EditorProcessTerminated -= EventDispatcher_EditorProcessTerminated;
                EventDispatcher.WriterProcessStarted -= EventDispatcher_WriterProcessStarted;
                EventDispatcher.WriterProcessTerminated -= EventDispatcher_WriterProcessTerminated;
                EventDispatcher.PartitionListUpdate -= EventDispatcher_PartitionListUpdate;
            }

            // The base class is disposed last, after a running move has been given time to stop.
            base.OnDispose(disposing);
        }
        #endregion

        #region IContentManageControl members

        /// <summary>
        /// Partition一覧を取得する。
        /// </summary>
        /// <param name="list">Partition一覧</param>
        /// <param name="errorInfo">エラー情報</param>
        /// <returns>取得成功の場合はtrue</returns>
        public bool GetPartitionList(out List<Partition> list, out string errorInfo)
        {
            const string MethodName = "GetPartitionList";

            bool isFinished = false;
            errorInfo = string.Empty;
            list = new List<Partition>();
            try
            {

                // The partition list from the application settings drives the result: one
                // Partition is produced for each PartitionInfo, in the same order.
                IAppSetting IAppSetting = LayerManager.GetInstance().IAppSetting;
                List<PartitionInfo> pList = IAppSetting.PartitionList;

                foreach (PartitionInfo info in pList)
                {
                    // Holds the recordable time reported for the last of TR, BS or CS reached in
                    // enum order. If none of them is reached, it stays zero and that zero becomes
                    // the partition's default time.
                    TimeSpan defaultTime = new TimeSpan(0);
                    TimeSpan outTs;
                    List<RecordableTimeInfo> recordableTimeList = new List<RecordableTimeInfo>();

                    // Every value of BroadcastTypes is visited, so a new enum member enters the
                    // list automatically unless it is filtered out below.
                    foreach (BroadcastTypes bt in Enum.GetValues(typeof(BroadcastTypes)))
                    {
                        // The one-segment and UHF flags and NONE have no recordable time of their own
                        // and are left out of the list.
                        if (bt == BroadcastTypes.OneSegment || bt == BroadcastTypes.UHF || bt == BroadcastTypes.None)
                        {
                            continue;
                        }

                        // BS and CS are dropped together when the platform lacks BS support, so
                        // clients never see a recordable time for a broadcast type that cannot be
                        // received.
                        if ((bt == BroadcastTypes.BS || bt == BroadcastTypes.CS)
                            && !LayerManager.GetInstance().IsSupportBS())
                        {
                            continue;
                        }
                        if (bt == BroadcastTypes.ADTV && !LayerManager.GetInstance().IsSupportADTV())
                        {
                            continue;
                        }

                        RecordableTimeInfo rti = new RecordableTimeInfo();
                        // The result is assumed to be written to outTs; the call's return value is
                        // not checked, so whatever outTs holds afterwards is reported.
                        IAppSetting.GetAvailableRecordingTime(bt, IAppSetting.RecordMode, info, out outTs);
                        rti.broadcastType = Convert.ToBroadcastType(bt);
                        switch (bt)
                        {
                            case BroadcastTypes.TR:
                            case BroadcastTypes.BS:
                            case BroadcastTypes.CS:
                                rti.recordQuality = Convert.ToRecordQuality(IAppSetting.RecordMode);
                                defaultTime = outTs;
                                break;
                            case BroadcastTypes.ADTV:
                                rti.recordQuality = RecordQuality.ADTV; // ADTVは放送波の別戸で動画品質を持っていないので、RecordMode値は捨て
                                break;
                        }
                        // The recordable time is sent as whole seconds; any fraction of a second
                        // is truncated by the cast to long.
                        rti.recordableTime = (long)outTs.TotalSeconds;
                        recordableTimeList.Add(rti);
                    }

                    // The Partition is built before the disk query, so it is still added with the
                    // time values even if the drive lookup below throws.
                    Partition pInfo = new Partition(info.PartitionId, info.Path, (long)defaultTime.TotalSeconds, recordableTimeList);
                    if (!string.IsNullOrEmpty(info.Path))
                    {
                        try
                        {
                            // The first character of the path is used as the drive name, so a path
                            // such as "D:\Rec" queries drive D.
                            DriveInfo di = new DriveInfo(info.Path.Substring(0, 1));
                            // Bytes are divided three times by 1024 and truncated to a whole
                            // number. For example, 500,107,862,016 bytes becomes 465.
                            pInfo.totalSpace = (uint)(di.TotalSize / 1024 / 1024 / 1024);
                            pInfo.freeSpace = (uint)(di.TotalFreeSpace / 1024 / 1024 / 1024);
                            pInfo.volumeLabel = di.VolumeLabel;
                        }
                        catch (Exception ee)
                        {
                            AppTrace.Debug("[EXCEPTION] GetPartitionList, " + ee.ToString(), Category);
                        }
                    }
                    list.Add(pInfo);
                }
                // Failures in the disk queries above are logged only at debug level and do not
                // clear this flag; only an exception outside them makes the method return false.
                isFinished = true;
            }
            catch (Exception ex)
            {
                errorInfo = "[EXCEPTION] " + MethodName + ":" + ex.ToString();
            }
            finally
            {
                if (!string.IsNullOrEmpty(errorInfo))
                {
                    AppTrace.Error(errorInfo, Category);
                }
            }
            return isFinished;
        }

        /// <summary>
        /// Content一覧を取得する。
        /// </summary>
        /// <param name="list">Content一覧</param>
        /// <param name="errorInfo">エラー情報</param>
        /// <returns>取得成功の場合はtrue</returns>
        public bool GetContentList(out List<Content> list, out string errorInfo)
        {
            const string MethodName = "GetContentList";

            bool isFinished = false;
            errorInfo = string.Empty;
            list = new List<Content>();
            try
            {
                // A null list is reported as a timeout. Because errorInfo is set before the early
                // return, finally still writes it to the trace.
                List<ContentMetadata> metaDataList = ContentsListVM.GetAllContentMetadatas();
                if (metaDataList == null)
                {
                    errorInfo = "[ERROR] GetAllContentMedatas, timeout occurred.";
                    return false;
                }

                // Detail fields are filled into the same metadata objects before conversion, so
                // ToContent sees the completed data.
                ContentsListVM.GetDetailInfoinContentMetadata(metaDataList);
                foreach (ContentMetadata metaData in metaDataList)
                {
                    // Metadata that ToContent turns into null is skipped silently, so the returned
                    // list can be shorter than the metadata list.
                    Content content = Convert.ToContent(metaData);
                    if (content != null)
                    {
                        list.Add(content);
                    }
                }

                isFinished = true;
            }
            catch (Exception ex)
            {
                errorInfo = "[EXCEPTION] " + MethodName + ":" + ex.ToString();
            }
            finally
            {
                if (!string.IsNullOrEmpty(errorInfo))
                {
                    AppTrace.Error(errorInfo, Category);
                }
            }
            return isFinished;
        }

        /// <summary>
        /// ContentSearchConditionにより、Content一覧を取得する。
        /// </summary>
        /// <param name="searchKey">検索条件をWebSocketサーバー側で保持しているハッシュキー</param>
        /// <param name="list">Content一覧</param>
        /// <param name="errorInfo">エラー情報</param>
        /// <returns>取得成功の場合はtrue</returns>
        public bool SearchContentList(string searchKey, out List<Content> list, out string errorInfo)
        {
            const string MethodName = "SearchContentList";

            bool isFinished = false;
            errorInfo = string.Empty;
            list = new List<Content>();
            try
            {
                // The searchKey is the key under which a condition was registered earlier through
                // SetSearchCondition. An unknown key fails without running any search.
                CommonSearchCondition condition = SearchContentsListVM.GetRegisteredSearchCondition(searchKey);
                if (condition == null)
                {
                    errorInfo = "[ERROR] " + MethodName + ", Not registered searchKey:" + searchKey;
                    return false;
                }

                List<uint> resultList = null;
                // resultList holds content ids in search-result order; ConvertPixResult below
                // turns the return code into the success flag and the error text.
                int ret = SearchContentsListVM.GetSearchResult(condition, out resultList);

                isFinished = ConvertPixResult(ret, out errorInfo);
                if (isFinished)
                {
                    List<ContentMetadata> sortedList = new List<ContentMetadata>();

                    // The full metadata list is fetched again after the search, so ids can be
                    // matched against the current contents.
                    List<ContentMetadata> metaDataList = ContentsListVM.GetAllContentMetadatas();
                    if (metaDataList == null)
                    {
                        errorInfo = "[ERROR] GetAllContentMedatas, timeout occurred.";
                        return false;
                    }

                    // The output follows the search order, not the metadata order. Ids with no
                    // matching metadata are dropped; for example, results [7, 3, 9] with no
                    // content 9 give [7, 3].
                    foreach (uint contentId in resultList)
                    {
                        ContentMetadata tmp = metaDataList.Find(c => c.ContentId == contentId);
                        if (tmp != null)
                        {
                            sortedList.Add(tmp);
                        }
                    }

                    ContentsListVM.GetDetailInfoinContentMetadata(sortedList);
                    foreach (ContentMetadata metaData in sortedList)
                    {
                        Content content = Convert.ToContent(metaData);
                        if (content != null)
                        {
                            list.Add(content);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                errorInfo = "[EXCEPTION] " + MethodName + ":" + ex.ToString();
            }
            finally
            {
                if (!string.IsNullOrEmpty(errorInfo))
                {
                    AppTrace.Error(errorInfo, Category);
                }
            }
            return isFinished;
        }

        /// <summary>
        /// ContentSearchConditionにより、Content一覧数を取得する。
        /// </summary>
        /// <param name="condition">検索条件</param>
        /// <param name="count">Content一覧数</param>
        /// <param name="errorInfo">エラー情報</param>
        /// <returns>取得成功の場合はtrue</returns>
        public bool SearchContentListCount(ContentSearchCondition condition, out uint count, out string errorInfo)
        {
            const string MethodName = "SearchContentListCount";

            bool isFinished = false;
            errorInfo = string.Empty;
            count = 0;
            try
            {
                // Unlike SearchContentList, the condition here comes directly from the request and
                // is converted without being registered.
                CommonSearchCondition convCondition = Convert.ToCommonSearchCondition(condition);

                List<uint> resultList = null;
                int ret = SearchContentsListVM.GetSearchResult(convCondition, out resultList);

                isFinished = ConvertPixResult(ret, out errorInfo);
                if (isFinished)
                {
                    // Only the number of matching ids is returned; no metadata is read for them.
                    count = (uint)resultList.Count;
                }
            }
            catch (Exception ex)
            {
                errorInfo = "[EXCEPTION] " + MethodName + ":" + ex.ToString();
            }
            finally
            {
                if (!string.IsNullOrEmpty(errorInfo))
                {
                    AppTrace.Error(errorInfo, Category);
                }
            }
            return isFinished;
        }

        /// <summary>
        /// 登録している検索条件に対して指定したコンテンツIDが含まれているかを判定する。
        /// </summary>
        /// <param name="searchKey">検索条件をWebSocketサーバー側で保持しているハッシュキー</param>
        /// <param name="contentId">コンテンツID</param>
        /// <param name="isInclude">検索条件に含まれているかの判定の結果</param>
        /// <param name="errorInfo">エラー情報</param>
        /// <returns>true=成功 false=失敗</returns>
        public bool CheckSearchContentInclude(string searchKey, uint contentId, out bool isInclude, out string errorInfo)
        {
            const string MethodName = "CheckSearchContentInclude";

            bool isFinished = false;
            isInclude = false;
            errorInfo = string.Empty;
            try
            {
                CommonSearchCondition condition = SearchContentsListVM.GetRegisteredSearchCondition(searchKey);
                if (condition == null)
                {
                    errorInfo = "[ERROR] " + MethodName + ", Not registered searchKey:" + searchKey;
                    return false;
                }

                // isInclude is written by the search view model; when the code is not a success,
                // the method returns false and whatever that call left in isInclude.
                int ret = SearchContentsListVM.CheckSearchResultInclude(condition, contentId, out isInclude);

                isFinished = ConvertPixResult(ret, out errorInfo);
            }
            catch (Exception ex)
            {
                errorInfo = "[EXCEPTION] " + MethodName + ":" + ex.ToString();
            }
            finally
            {
                if (!string.IsNullOrEmpty(errorInfo))
                {
                    AppTrace.Error(errorInfo, Category);
                }
            }
            return isFinished;
        }

        /// <summary>
        /// 指定したコンテンツの情報を取得する。
        /// </summary>
        /// <param name="contentId">コンテンツID</param>
        /// <param name="content">Content情報</param>
        /// <param name="errorInfo">エラー情報</param>
        /// <returns>取得成功の場合はtrue</returns>
        public bool GetContentInfo(uint contentId, out Content content, out string errorInfo)
        {
            const string MethodName = "GetContentInfo";

            bool isFinished = false;
            errorInfo = string.Empty;
            content = null;
            try
            {
                ContentMetadata cmdata = null;
                // A content id is resolved through the contents-list view model; a non-success
                // code is turned into the error text.
                int ret = ContentsListVM.GetContentMetadata(contentId, out cmdata);
                isFinished = ConvertPixResult(ret, out errorInfo);
                if (isFinished)
                {
                    content = Convert.ToContent(cmdata);
                    // A successful lookup whose metadata cannot be converted still returns false,
                    // but errorInfo stays empty, so nothing is logged.
                    if (content == null)
                    {
                        isFinished = false;
                    }
                }
            }
            catch (Exception ex)
            {
                errorInfo = "[EXCEPTION] " + MethodName + ":" + ex.ToString();
            }
            finally
            {
                if (!string.IsNullOrEmpty(errorInfo))
                {
                    AppTrace.Error(errorInfo, Category);
                }
            }
            return isFinished;
        }

        /// <summary>
        /// 指定リソースのストリームを取得する。
        /// </summary>
        /// <param name="contentId">対象ContentID</param>
        /// <param name="stream">ストリーム</param>
        /// <param name="keyIndex">詳細なリソース情報が不要な場合はUINT32.MaxValueを、そうでない場合はサムネイルの場合はユーザマーク番号を、それ以外の場合は0を指定する</param>
        /// <param name="errorInfo">エラー情報</param>
        /// <returns>取得成功の場合はtrue</returns>
        public bool GetThumbnail(uint contentId, out Stream stream, out uint keyIndex, out string errorInfo)
        {
            const string MethodName = "GetThumbnail";

            bool isFinished = false;
            errorInfo = string.Empty;
            stream = null;
            // MaxValue is what the caller receives when no thumbnail key is read, including on
            // every failure path.
            keyIndex = UInt32.MaxValue;
            try
            {
                ContentMetadata cmdata;
                int ret = ContentsListVM.GetContentMetadata(contentId, out cmdata);
                if (!ConvertPixResult(ret, out errorInfo))
                {
                    return false;
                }

                // Contents that are being deleted are refused with the fixed text
                // "RecordStateFail" instead of an exception text.
                if (cmdata.DeleteState == DeleteState.Deleting)
                {
                    errorInfo = "RecordStateFail";
                    return false;
                }

                // A thumbnail is loaded only when none is cached. The load call receives a list
                // holding this same metadata object, and the check below reads its Thumbnail
                // property again afterwards.
                if (cmdata.Thumbnail == null)
                {
                    List<ContentMetadata> metadatas = new List<ContentMetadata>();
                    metadatas.Add(cmdata);
                    ret = ContentsListVM.GetThumbnail(metadatas);
                    if (!ConvertPixResult(ret, out errorInfo))
                    {
                        return false;
                    }
                }

                // A content without a thumbnail is still a success; the caller gets a null stream
                // together with the MaxValue key.
                if (cmdata.Thumbnail == null)
                {
                    stream = null;
                }
                else
                {
                    // Only the first entry of the thumbnail dictionary is returned. An empty
                    // dictionary makes First throw, which ends in the exception path and returns
                    // false.
                    keyIndex = cmdata.Thumbnail.Keys.First();
                    stream = cmdata.Thumbnail[keyIndex];

                    // A zero-length stream is treated the same as a missing one and returned as
                    // null.
                    if (stream == null || stream.Length == 0)
                    {
                        stream = null;
                    }
                }

                isFinished = true;
            }
            catch (Exception ex)
            {
                errorInfo = "[EXCEPTION] " + MethodName + ":" + ex.ToString();
            }
            finally
            {
                if (!string.IsNullOrEmpty(errorInfo))
                {
                    AppTrace.Error(errorInfo, Category);
                }
            }
            return isFinished;
        }

        /// <summary>
        /// コンテンツに保護設定を行う。
        /// </summary>
        /// <param name="protect">保護状態</param>
        /// <param name="contents">対象コンテンツIDリスト</param>
        /// <param name="errorInfo">エラー情報</param>
        /// <returns>設定成功の場合はtrue</returns>
        public bool SetContentProtect(bool protect, List<uint> contents, out string errorInfo)
        {
            const string MethodName = "SetContentProtect";

            bool isFinished = false;
            errorInfo = string.Empty;

            try
            {
                int ret = 0;
                // Protect and release both take the whole id array in one call, so there is a
                // single result code for all the contents.
                if (protect)
                {
                    ret = ContentsListVM.ProtectRecordContents(contents.ToArray());
                }
                else
                {
                    ret = ContentsListVM.ReleaseProtectRecordContents(contents.ToArray());
                }
                isFinished = ConvertPixResult(ret, out errorInfo);
            }
            catch (Exception ex)
            {
                errorInfo = "[EXCEPTION] " + MethodName + ":" + ex.ToString();
            }
            finally
            {
                if (!string.IsNullOrEmpty(errorInfo))
                {
                    AppTrace.Error(errorInfo, Category);
                }
            }

            return isFinished;
        }

        /// <summary>
        /// コンテンツを削除する。
        /// </summary>
        /// <param name="contents">対象コンテンツIDリスト</param>
        /// <param name="errorInfo">エラー情報</param>
        /// <returns>削除成功の場合はtrue</returns>
        public bool RemoveContents(List<uint> contents, out string errorInfo)
        {
            const string MethodName = "RemoveContents";

            bool isFinished = false;
            errorInfo = string.Empty;

            // An empty or null list is refused before any view-model call. This text is returned
            // without being written to the trace.
            if(contents == null || contents.Count == 0)
            {
                errorInfo = "[ERROR] RemoveContents: Invalid contents list.";
                return false;
            }

            try
            {
                int ret = 0;
                // A single id uses the single-content delete; the fallback for that specific
                // return code applies only on this path, not to batch deletes.
                if (contents.Count == 1)
                {
                    ret = ContentsListVM.DeleteRecordContent(contents.First(), false);

                    // ADTV番組のコンテンツ削除はフォルダ削除に失敗する。
                    // DB情報だけを削除する
                    if (ret == 4110)
                    {
                        ret = ContentsListVM.DeleteRecordInfoFromDB(contents.First(), false);
                    }
                }
                else
                {
                    // A batch delete has no fallback; a failure of any kind comes back as one
                    // result code for the whole array.
                    ret = ContentsListVM.DeleteRecordContents(contents.ToArray(), false);
                }
                isFinished = ConvertPixResult(ret, out errorInfo);
            }
            catch (Exception ex)
            {
                errorInfo = "[EXCEPTION] " + MethodName + ":" + ex.ToString();
            }
            finally
            {
                if (!string.IsNullOrEmpty(errorInfo))
                {
                    AppTrace.Error(errorInfo, Category);
                }
            }

            return isFinished;
        }

        /// <summary>
        /// 指定したコンテンツのチャプター編集を開始する。
        /// </summary>
        /// <param name="contentId">コンテンツID</param>
        /// <param name="errorInfo">エラー情報</param>
        /// <returns>開始成功の場合はtrue</returns>
        public bool StartChapterEditor(uint contentId, out string errorInfo)
        {
            const string MethodName = "StartChapterEditor";

            bool isFinished = false;
            errorInfo = string.Empty;

            try
            {
                // The editability check runs first, so a content that cannot be edited never
                // reaches the editor start call.
                if (!ContentsListVM.CanEdit(contentId))
                {
                    errorInfo = "[ERROR] StartChapterEditor, Can't start chapter editor.";
                    return false;
                }

                int ret = ContentsListVM.StartChapterEditor(contentId);
                isFinished = ConvertPixResult(ret, out errorInfo);
            }
            catch (Exception ex)
            {
                errorInfo = "[EXCEPTION] " + MethodName + ":" + ex.ToString();
                AppTrace.Error(errorInfo, Category);
            }

            return isFinished;
        }

        /// <summary>
        /// チャプター編集のステータスを取得する。
        /// </summary>
        /// <param name="info">エディタステータス</param>
        /// <param name="errorInfo">エラー情報</param>
        /// <returns>取得成功の場合はtrue</returns>
        public bool GetChapterEditorState(out EditorStateInfo info, out string errorInfo)
        {
            const string MethodName = "GetChapterEditorState";

            bool isFinished = false;
            info = null;
            errorInfo = string.Empty;
            try
            {
                // Zero stands for no content being edited, and it is reported as a terminated
                // editor with content id 0.
                uint targetContentId = ContentsListVM.GetEditingContentId();
                if (targetContentId != 0)
                {
                    info = new EditorStateInfo(ProcessState.Running, targetContentId);
                }
                else
                {
                    info = new EditorStateInfo(ProcessState.Terminated, (uint)0);
                }
                isFinished = true;
            }
            catch (Exception ex)
            {
                errorInfo = "[EXCEPTION] " + MethodName + ":" + ex.ToString();
                AppTrace.Error(errorInfo, Category);
            }

            return isFinished;
        }

        /// <summary>
        /// ライターを開始する。
        /// </summary>
        /// <param name="contentIds">コンテンツIDリスト</param>
        /// <param name="errorInfo">エラー情報</param>
        /// <returns>開始成功の場合はtrue</returns>
        public bool StartWriter(List<uint> contentIds, out string errorInfo)
        {
            const string MethodName = "StartWriter";

            bool isFinished = false;
            errorInfo = string.Empty;

            try
            {
                int ret = MainWindowVM.StartWriter(contentIds.ToArray());
                isFinished = ConvertPixResult(ret, out errorInfo);
            }
            catch(Exception ex)
            {
                errorInfo = "[EXCEPTION] " + MethodName + ":" + ex.ToString();
                AppTrace.Error(errorInfo, Category);
            }

            return isFinished;
        }

        /// <summary>
        /// ライターの状態を取得する。
        /// </summary>
        /// <param name="info">プロセスステータス</param>
        /// <param name="errorInfo">エラー情報</param>
        /// <returns>取得成功の場合はtrue</returns>
        public bool GetWriterState(out ProcessStateInfo info , out string errorInfo)
        {
            const string MethodName = "GetWriterState";

            bool isFinished = false;
            info = null;
            errorInfo = string.Empty;
            try
            {
                ProcessState state = ProcessState.Terminated;
                // The same mapping is used by IWriter_PropertyChanged: an inactive writer is
                // Terminated, an active writer that is writing is Preparing, and an active writer
                // that is idle is Running.
                if (MainWindowVM.IsWriterActive)
                {
                    if (LayerManager.GetInstance().IWriter != null && LayerManager.GetInstance().IWriter.IsWriting)
                    {
                        state = ProcessState.Preparing;
                    }
                    else
                    {
                        state = ProcessState.Running;
                    }
                }
                info = new ProcessStateInfo(state);
                isFinished = true;
            }
            catch (Exception ex)
            {
                errorInfo = "[EXCEPTION] " + MethodName + ":" + ex.ToString();
                AppTrace.Error(errorInfo, Category);
            }

            return isFinished;
        }

        /// <summary>
        /// 登録されている検索条件をすべて取得する。
        /// </summary>
        /// <param name="list">検索条件</param>
        /// <param name="errorInfo">エラー情報</param>
        /// <returns>取得成功の場合はtrue</returns>
        public bool GetSearchConditions(out List<ContentSearchCondition> list, out string errorInfo)
        {
            const string MethodName = "GetSearchConditions";

            bool isFinished = false;
            errorInfo = string.Empty;
            list = new List<ContentSearchCondition>();
            try
            {
                // The registered conditions are read in ascending order of their numeric key,
                // which sets the order of the returned list.
                SortedDictionary<uint, KeyValuePair<string, CommonSearchCondition>> allCondition = SearchContentsListVM.RegisteredSearchConditions;
                foreach (KeyValuePair<uint, KeyValuePair<string, CommonSearchCondition>> kvp in allCondition)
                {
                    string key = kvp.Value.Key;
                    CommonSearchCondition condition = kvp.Value.Value;
                    // Entries with a null key or condition and the placeholder NotSelectedKey
                    // entry are left out of the result.
                    if (key != null && condition != null && !key.Equals(CommonSearchCondition.NotSelectedKey))
                    {
                        list.Add(Convert.ToContentSearchCondition(key, condition));
                    }
                }
                isFinished = true;
            }
            catch (Exception ex)
            {
                errorInfo = "[EXCEPTION] " + MethodName + ":" + ex.ToString();
                AppTrace.Error(errorInfo, Category);
            }

            return isFinished;
        }

        /// <summary>
        /// 指定したKEYで検索条件を登録する。
        /// </summary>
        /// <param name="condition">検索条件</param>
        /// <param name="info">更新情報</param>
        /// <param name="errorInfo">エラー情報</param>
        /// <returns>TRUE:成功 FALSE:失敗</returns>
        public bool SetSearchCondition(ContentSearchCondition condition, out UpdateInfo info, out string errorInfo)
        {
            const string MethodName = "SetSearchCondition";

            bool isFinished = false;
            errorInfo = string.Empty;
            // The update type defaults to Add and becomes Change when the key is already
            // registered; the check is made before registering, because afterwards the key would
            // always exist.
            info = new UpdateInfo(UpdateType.Add);

            try
            {
                uint registeredId;
                if (SearchContentsListVM.IsRegisteredCondition(condition.key, out registeredId))
                {
                    info.updateType = UpdateType.Change;
                }

                int ret = SearchContentsListVM.RegistSearchCondition(condition.key, Convert.ToCommonSearchCondition(condition));
                isFinished = ConvertPixResult(ret, out errorInfo);

                if (isFinished)
                {
                    // Without a newKey, listeners get Add or Change for the key. With a newKey, a
                    // Change carrying both the old and the new key is sent, and the new key is
                    // echoed back in info.
                    if (String.IsNullOrEmpty(condition.newKey))
                    {
                        OnSearchConditionUpdate(SearchConditionType.Content, info.updateType, condition.key);
                    }
                    else
                    {
                        info.newKey = condition.newKey;
                        OnSearchConditionUpdate(SearchConditionType.Content, UpdateType.Change, condition.key, condition.newKey);
                    }
                }
            }
            catch (Exception ex)
            {
                errorInfo = "[EXCEPTION] " + MethodName + ":" + ex.ToString();
                AppTrace.Error(errorInfo, Category);
            }

            return isFinished;
        }

        /// <summary>
        /// 指定したKEYに対応する検索条件を登録から削除する。
        /// </summary>
        /// <param name="key">検索条件をWebSocketサーバー側で保持しているキー</param>
        /// <param name="errorInfo">エラー情報</param>
        /// <returns>TRUE:成功 FALSE:失敗</returns>
        public bool RemoveSearchCondition(string key, out string errorInfo)
        {
            const string MethodName = "RemoveSearchCondition";

            bool isFinished = false;
            errorInfo = string.Empty;

            try
            {
                // Listeners are notified of Remove only when the delete reports success.
                int ret = SearchContentsListVM.DeleteRegisteredSearchCondition(key);
                isFinished = ConvertPixResult(ret, out errorInfo);

                if (isFinished)
                {
                    OnSearchConditionUpdate(SearchConditionType.Content, UpdateType.Remove, key);
                }
            }
            catch (Exception ex)
            {
                errorInfo = "[EXCEPTION] " + MethodName + ":" + ex.ToString();
                AppTrace.Error(errorInfo, Category);
            }

            return isFinished;
        }

        /// <summary>
        /// コンテンツの移動を開始する
        /// </summary>
        /// <param name="partitionId">移動先のパーティションID</param>
        /// <param name="contentIds">移動対象のコンテンツID</param>
        /// <param name="errorInfo">エラー情報</param>
        /// <returns>TRUE:成功 FALSE:失敗</returns>
        public bool StartMoveContents(uint partitionId, IEnumerable<uint> contentIds, out string errorInfo)
        {
            const string MethodName = "StartMoveContents";

            bool isFinished = false;
            errorInfo = string.Empty;

            try
            {
                // Partitions are checked here so that obvious errors are returned to the caller at
                // once; MoveContents checks them again when the task actually runs.
                Dictionary<uint, PartitionInfo> parts = GetPartitions();
                if (parts == null || !parts.ContainsKey(partitionId))
                {
                    errorInfo = string.Format("[ERROR] {0}, Can't find partitionId:{1} info.", MethodName, partitionId);
                    AppTrace.Error(errorInfo, Category);
                    return false;
                }

                // A partition whose path is empty is treated as not connected and cannot be a
                // destination.
                if (string.IsNullOrEmpty(parts[partitionId].Path))
                {
                    errorInfo = string.Format("[ERROR] {0}, Not connected partition.", MethodName);
                    AppTrace.Error(errorInfo, Category);
                    return false;
                }

                // The lock covers the busy check and the creation of the task, so two concurrent
                // requests cannot both create a move task.
                lock (moveContentsTaskLocker_)
                {
                    // A non-null task means a move is still running; its continuation sets this
                    // field back to null when it finishes.
                    if (moveContentsTask_ != null)
                    {
                        errorInfo = string.Format("[ERROR] {0}, Already execute MoveContents", MethodName);
                        AppTrace.Error(errorInfo, Category);
                        return false;
                    }

                    // Clearing the last notification makes the duplicate check in
                    // OnMoveContentsProgressChanged start fresh for the new run.
                    lastNotificationProgress_ = null;
                    MainWindowVM.IsContentsMoving = true;
                    this.cancelCopyFileEx_ = 0;
                    this.moveContentsCancelTokenSource_ = new CancellationTokenSource();
                    // When the token is cancelled, the flag passed by ref to the file copy call is
                    // set to 1, in addition to the token checks made by the loop and the progress
                    // callback.
                    this.moveContentsCancelTokenSource_.Token.Register(() => { this.cancelCopyFileEx_ = 1; });
                    // LongRunning is used because one task copies whole recordings; the task is
                    // created here but started only after its continuation has been attached.
                    this.moveContentsTask_ = new Task(() => { MoveContents(partitionId, contentIds, moveContentsCancelTokenSource_.Token); }, TaskCreationOptions.LongRunning);
                    // Attaching the continuation before Start means completion is always observed.
                    // It runs whether MoveContents returns normally or throws, and it releases the
                    // fields under the same lock so that a later start can succeed.
                    this.moveContentsTask_.ContinueWith((res) =>
                    {
                        bool isCanceled = false;
                        lock (moveContentsTaskLocker_)
                        {
                            isCanceled = moveContentsCancelTokenSource_.IsCancellationRequested;
                            moveContentsCancelTokenSource_.Dispose();
                            moveContentsCancelTokenSource_ = null;
                            moveContentsTask_ = null;
                        }

                        // The final notification carries content id 0 and result Success. The
                        // progress value marks how the run ended: 100 for normal completion, or
                        // 65535 when cancellation was requested.
                        OnMoveContentsProgressChanged(0, MoveContentsResult.Success, isCanceled ? 65535u : 100u);
                        MainWindowVM.IsContentsMoving = false;
                    });
                }
                // The task is started outside the lock. The field cannot have been cleared yet,
                // because its continuation only runs after the task, which has not started.
                this.moveContentsTask_.Start();
                isFinished = true;
            }
            catch (Exception ex)
            {
                errorInfo = "[EXCEPTION] " + MethodName + ":" + ex.ToString();
                AppTrace.Error(errorInfo, Category);
            }

            return isFinished;
        }

        /// <summary>
        /// コンテンツの移行を中断する
        /// </summary>
        /// <param name="errorInfo">エラー情報</param>
        /// <returns>TRUE:成功 FALSE:失敗</returns>
        public bool AbortMoveContents(out string errorInfo)
        {
            const string MethodName = "AbortMoveContents";

            bool isFinished = false;
            errorInfo = string.Empty;
            try
            {
                lock (moveContentsTaskLocker_)
                {
                    // Nothing is running, so the request fails. This text is returned without
                    // being written to the trace.
                    if (moveContentsTask_ == null)
                    {
                        errorInfo = string.Format("[ERROR] {0}, Not runnning MoveContents", MethodName);
                        return false;
                    }
                    // Only the cancellation is requested; the method returns without waiting, and
                    // the continuation later sends the 65535 progress value.
                    moveContentsCancelTokenSource_.Cancel();
                }
                isFinished = true;
            }
            catch (Exception ex)
            {
                errorInfo = "[EXCEPTION] " + MethodName + ":" + ex.ToString();
                AppTrace.Error(errorInfo, Category);
            }
            return isFinished;
        }

        #endregion


        #region Private members
        protected static string Category = "[VM:ContentManageWrap]";

        #region チャプター編集
        void EventDispatcher_EditorProcessTerminated(object sender, ReadOnlyCollection<object> args)
        {
            // The payload's first argument must be a UInt32 content id; any other type is logged
            // and the notification is dropped.
            if (args.Count >= 1 && !(args[0] is UInt32))
            {
                AppTrace.Error("[ERROR] EventDispatcher_EditorProcessTerminated, Invalid argument.", Category);
                return;
            }

            uint contentId = (uint)(UInt32)args[0];
            // Contents listeners get a Change notification only when the contents-list view model
            // reports that the content's state was updated.
            if (ContentsListVM.UpdateContentState(contentId))
            {
                DTVAccess.DtvControl.OnContentUpdate(contentId, UpdateType.Change);
            }
            // The editor's terminated state is raised even when the content state did not change.
            OnChapterEditorStateChanged(contentId, ProcessState.Terminated);
        }

        void EventDispatcher_EditorProcessStarted(object sender, ReadOnlyCollection<object> args)
        {
            if (args.Count >= 1 && !(args[0] is UInt32))
            {
                AppTrace.Error("[ERROR] EventDispatcher_EditorProcessStarted, Invalid argument.", Category);
                return;
            }

            // The content id is unboxed straight from the dispatcher arguments, after the same
            // type check as in the terminated handler.
            OnChapterEditorStateChanged((uint)args[0], ProcessState.Running);
        }

        void EventDispatcher_PartitionListUpdate(object sender, ReadOnlyCollection<object> args)
        {
            // The delay runs on a thread-pool thread, so the dispatcher's thread is not blocked,
            // and subscribers are called on that background thread.
            Task.Factory.StartNew(() =>
                {
                    // Notify to recoder after 300ms to let it surely read partition information.
                    Thread.Sleep(300);

                    if (PartitionListUpdated != null)
                    {
                        this.PartitionListUpdated(this, args);
                    }
                });
        }

        void OnChapterEditorStateChanged(uint contentId, ProcessState state)
        {
            List<object> param = new List<object>();
            param.Add(new EditorStateInfo(state, contentId));

            // The delegate is copied first, so a subscriber removed between the null check and the
            // call cannot cause a null invocation.
            DtvEventHandler handler = this.ChapterEditorStateChanged;
            if (handler != null)
            {
                handler(this, new ReadOnlyCollection<object>(param));
            }
        }
        #endregion

        #region ライター
        void EventDispatcher_WriterProcessStarted(object sender, ReadOnlyCollection<object> args)
        {
            OnWriterStateChanged(ProcessState.Running);
        }

        void EventDispatcher_WriterProcessTerminated(object sender, ReadOnlyCollection<object> args)
        {
            // A terminated event arriving while the main window still reports an active writer is
            // ignored, so no premature Terminated state is sent.
            if (!MainWindowVM.IsWriterActive)
            {
                OnWriterStateChanged(ProcessState.Terminated);
                // After the writer stops, the writing state of the contents is cleared; null is
                // passed as the argument.
                ContentsListVM.UpdateContentsWritingStateByExternal(null);
            }
        }

        void OnWriterStateChanged(ProcessState state)
        {
            List<object> param = new List<object>();
            param.Add(new ProcessStateInfo(state));

            DtvEventHandler handler = this.WriterStateChanged;
            if (handler != null)
            {
                handler(this, new ReadOnlyCollection<object>(param));
            }
        }

        void LayerManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes of IsSdkInitialized matter; this is where the writer's own
            // PropertyChanged subscription is switched on and off.
            if (!e.PropertyName.Equals("IsSdkInitialized")) return;
            if (LayerManager.GetInstance().IWriter == null) return;
            // The writer is subscribed while the SDK is initialised and unsubscribed when it is
            // not. If the writer is null at that moment, the subscription is left as it was.
            if (LayerManager.GetInstance().IsSdkInitialized)
            {
                LayerManager.GetInstance().IWriter.PropertyChanged += IWriter_PropertyChanged;
            }
            else
            {
                LayerManager.GetInstance().IWriter.PropertyChanged -= IWriter_PropertyChanged;
            }
        }

        void IWriter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsWriting changes are mapped to writer states; other writer properties are
            // ignored.
            if (!e.PropertyName.Equals("IsWriting")) return;

            IWriter writer = LayerManager.GetInstance().IWriter;
            if (writer == null) return;
            // Writing maps to Preparing and an idle but active writer maps to Running, the same
            // mapping as GetWriterState.
            if (writer.IsWriting)
            {
                OnWriterStateChanged(ProcessState.Preparing);
            }
            else if (writer.IsWriterActive())
            {
                OnWriterStateChanged(ProcessState.Running);
            }
            else
            {
                // An inactive writer goes through the terminated handler. That handler raises
                // Terminated only when the main window also reports the writer as inactive.
                EventDispatcher_WriterProcessTerminated(sender, null);
            }
        }
        #endregion

        #region コンテンツ移行
        /// <summary>
        /// Guards moveContentsTask_ and moveContentsCancelTokenSource_. Both are set together in
        /// StartMoveContents and cleared together by the move's continuation.
        /// </summary>
        private object moveContentsTaskLocker_ = new object();
        private Task moveContentsTask_;
        private CancellationTokenSource moveContentsCancelTokenSource_;
        /// <summary>
        /// The cancel flag passed by ref to the file copy call: it is set to 0 at the start of each
        /// move and to 1 when the token is cancelled.
        /// </summary>
        int cancelCopyFileEx_ = 0;

        /// <summary>
        /// Running totals used for the progress percentage. The total is fixed when a move starts,
        /// and the transferred count grows as files are copied or contents are skipped.
        /// </summary>
        private long totalMegaBytes_;
        private long transferredMegaBytes_;

        /// <summary>
        /// The last progress event that was raised; a call with identical values is dropped.
        /// </summary>
        MoveContentsProgress lastNotificationProgress_ = null;

        /// <summary>
        /// ContentMetadataからバイト数を算出する
        /// </summary>
        /// <param name="cm">ContentMetadata</param>
        /// <returns>MB単位の合計バイト数</returns>
        private long GetTotalMegaBytes(ContentMetadata cm)
        {
            // Content, checkout and thumbnail sizes are added together before dividing by 1024, so
            // the three parts are rounded down once, as a whole.
            return (cm.ContentSize + cm.CheckoutSize + cm.ThumbnailSize) / 1024u;
        }

        private bool MoveContents(uint partitionId, IEnumerable<uint> objectIds, CancellationToken token)
        {
            if (objectIds == null)
            {
                AppTrace.Error("[ERROR] MoveContents, objectIds is null.", Category);
                return false;
            }

            // The partition map is read again inside the task, since partitions may have changed
            // after StartMoveContents checked them.
            Dictionary<uint, PartitionInfo> parts = GetPartitions();
            if (parts == null)
            {
                AppTrace.Error("[ERROR] MoveContents, objectIds is null.", Category);
                return false;
            }

            if (!parts.ContainsKey(partitionId) || string.IsNullOrEmpty(parts[partitionId].Path))
            {
                AppTrace.Error(string.Format("[ERROR] MoveContents, Destination partitionId:{0} is not found.", partitionId), Category);
                return false;
            }

            string destPath = parts[partitionId].Path;

            Dictionary<uint, ContentMetadata> contents = null;
            try
            {
                // A copy of the metadata list is filtered to the requested ids. ToDictionary
                // throws if two entries share a content id, and that ends the move through the
                // catch below.
                List<ContentMetadata> metaDataList = new List<ContentMetadata>(ContentsListVM.GetAllContentMetadatas());
                contents = metaDataList.Where(m => objectIds.Contains(m.ContentId)).ToDictionary(m => m.ContentId);

                // The total covers only requested contents that were found. It is the denominator
                // for every percentage in this run.
                this.totalMegaBytes_ = contents.Sum(kvp => GetTotalMegaBytes(kvp.Value));
                this.transferredMegaBytes_ = 0;
            }
            catch (Exception ex)
            {
                AppTrace.Error("[EXCEPTION] MoveContents, " + ex.ToString(), Category);
                return false;
            }

            // An explicit 0% event marks the start of the run; the percentages computed later
            // never go below 1.
            OnMoveContentsProgressChanged(0, MoveContentsResult.Success, 0);

            bool isCanceled = false;
            
            // The loop walks objectIds as given, so contents are processed in request order and
            // each id is handled independently.
            foreach (uint contentId in objectIds)
            {
                // The percentage is captured before the checks. Contents that are skipped report
                // the value reached so far and do not advance the bar.
                uint progress = GetMoveContentsProgress();
                try
                {
                    // Cancellation is checked between contents. Returning here ends the task, and
                    // its continuation then reports 65535.
                    if (token.IsCancellationRequested)
                    {
                        AppTrace.Info("[INFO] MoveContents, Detected cancellation requested.", Category);
                        return false;
                    }

                    if (!contents.ContainsKey(contentId))
                    {
                        OnMoveContentsProgressChanged(contentId, MoveContentsResult.UnknownContent, progress);
                        continue;
                    }

                    ContentMetadata cm = contents[contentId];

                    // A content already stored on the destination partition counts as fully
                    // transferred. Its size is added so that the percentage still reaches the end
                    // of the run.
                    if (cm.RecordParameter.PartitionId1 == partitionId)
                    {
                        this.transferredMegaBytes_ += GetTotalMegaBytes(cm);
                        OnMoveContentsProgressChanged(contentId, MoveContentsResult.AlreadyMoved, GetMoveContentsProgress());
                        continue;
                    }

                    // A source partition that is missing from the current map is reported as not
                    // connected, and nothing is copied.
                    if (!parts.ContainsKey(cm.RecordParameter.PartitionId1))
                    {
                        OnMoveContentsProgressChanged(contentId, MoveContentsResult.NotConnected, progress);
                        continue;
                    }

                    string sourcePath = parts[cm.RecordParameter.PartitionId1].Path;

                    MoveContentsResult reason;
                    List<string> files = null;
                    // IsMovable returns the full paths of the files to copy, or the reason the
                    // content has to be skipped.
                    if (!IsMovable(cm, sourcePath, out reason, out files))
                    {
                        OnMoveContentsProgressChanged(contentId, reason, progress);
                        continue;
                    }

                    // Any destination file with the same name blocks the whole content before any
                    // file is copied, so a partial copy is never started.
                    foreach (var file in files)
                    {   
                        if (File.Exists(Path.Combine(destPath, Path.GetFileName(file))))
                        {
                            reason = MoveContentsResult.AlreadyExist;
                            break;
                        }
                    }
                    if(reason == MoveContentsResult.AlreadyExist)
                    {
                        OnMoveContentsProgressChanged(contentId, reason, progress);
                        continue;
                    }

                    // MoveFiles copies all the files, updates the stored location, and removes the
                    // copies it made itself when it does not succeed.
                    reason = MoveFiles(contentId, partitionId, files, destPath, token);
                    if (reason != MoveContentsResult.Success)
                    {
                        // On a failure the content's full size is still added, after MoveFiles has
                        // taken back its partially counted bytes, so the bar moves past this
                        // content.
                        this.transferredMegaBytes_ += GetTotalMegaBytes(cm);
                        OnMoveContentsProgressChanged(contentId, reason, GetMoveContentsProgress());
                        continue;
                    }

                    // On success no size is added here; the copy callback has already counted the
                    // transferred megabytes.
                    OnMoveContentsProgressChanged(contentId, MoveContentsResult.Success, GetMoveContentsProgress());
                }
                catch (Exception ex)
                {
                    AppTrace.Error("[EXCEPTION] MoveContents, " + ex.ToString(), Category);
                    // An unexpected exception fails only this content; the loop continues with the
                    // next id.
                    OnMoveContentsProgressChanged(contentId, MoveContentsResult.Failure, progress);
                }
            }

            return isCanceled;
        }

        /// <summary>
        /// ファイル移動に失敗した場合は宛先のファイルを全て削除するように実装されてる。
        /// </summary>
        /// <param name="sourceFiles">移動対象ファイル一覧</param>
        /// <param name="destPath">移動先ファイルパス</param>
        /// <returns>Success:成功 Cancelled:キャンセルされた その他:失敗</returns>
        private MoveContentsResult MoveFiles(uint contentId, uint partitionId, IEnumerable<string> sourceFiles, string destPath, CancellationToken token)
        {
            // The result stays Failure until every copy and the location update have succeeded,
            // and the finally block depends on that to clean up.
            MoveContentsResult result = MoveContentsResult.Failure;

            // Collects only the destination files created by this call, so the cleanup never
            // touches files that existed before.
            List<string> destFiles = new List<string>();

            long totalTransferredByte = 0;

            try
            {
                foreach (string sourceFilename in sourceFiles)
                {
                    long fileTransferredByte = 0;
                    if (token.IsCancellationRequested)
                    {
                        AppTrace.Info("[INFO] MoveContents, Detected cancellation requested.", Category);
                        return MoveContentsResult.Cancelled;
                    }

                    string destFilePath = Path.Combine(destPath, Path.GetFileName(sourceFilename));

                    // The destination is checked again just before copying. The copy flag also
                    // makes the copy itself fail if the file has appeared since.
                    if (File.Exists(destFilePath))
                    {
                        AppTrace.Info(string.Format("[INFO] MoveContents, {0} already exist.", destFilePath), Category);
                        return MoveContentsResult.AlreadyExist;
                    }

                    // The callback is invoked during the copy with running byte counts. It
                    // converts them into increments for the shared progress counter and raises
                    // InProgress events.
                    ContentMoveTool.CopyProgressRoutine callback = (TotalFileSize, TotalBytesTransferred, StreamSize, StreamBytesTransferred, dwStreamNumber, dwCallbackReason, hSourceFile, hDestinationFile, lpData) =>
                    {
                        if (token.IsCancellationRequested)
                        {
                            AppTrace.Info("[INFO] MoveContents, Detected cancellation requested.", Category);
                            return ContentMoveTool.CopyProgressResult.Cancel;
                        }

                        // TotalBytesTransferred is cumulative for the file, so subtracting the
                        // bytes seen so far gives this call's increment. For example, reports of 3
                        // MiB and then 5 MiB add 3 MB and then 2 MB.
                        long transferredByte = TotalBytesTransferred - fileTransferredByte;
                        long transferredMegaByte = transferredByte / 1024 / 1024;
                        fileTransferredByte += transferredByte;
                        totalTransferredByte += transferredByte;
                        // Each increment is truncated to whole megabytes on its own, so an
                        // increment of 1.5 MiB adds 1 to the counter.
                        this.transferredMegaBytes_ += transferredMegaByte;

                        this.OnMoveContentsProgressChanged(contentId, MoveContentsResult.InProgress, GetMoveContentsProgress());
                        return ContentMoveTool.CopyProgressResult.Continue;
                    };

                    // Zero means the copy failed, and GetLastError is read straight away for the
                    // reason.
                    int ret = ContentMoveTool.CopyFileEx(sourceFilename, destFilePath, callback, IntPtr.Zero, ref this.cancelCopyFileEx_, ContentMoveTool.CopyFileFlags.CopyFileFailIfExists);
                    if (ret == 0)
                    {
                        // The switch maps system error codes to move results. Codes that are not
                        // listed keep the default Failure.
                        uint lastError = Win32API.GetLastError();
                        switch ((SystemErrorCode)lastError)
                        {
                            case SystemErrorCode.ERROR_FILE_NOT_FOUND:
                            case SystemErrorCode.ERROR_TOO_MANY_OPEN_FILES:
                            case SystemErrorCode.ERROR_ACCESS_DENIED:
                                result = MoveContentsResult.NotFound;
                                break;
                            case SystemErrorCode.ERROR_SHARING_VIOLATION:
                            case SystemErrorCode.ERROR_LOCK_VIOLATION:
                                result = MoveContentsResult.CannotCheckOutNow;
                                break;
                            case SystemErrorCode.ERROR_PATH_NOT_FOUND:
                            case SystemErrorCode.ERROR_INVALID_DRIVE:
                                result = MoveContentsResult.NotConnected;
                                break;
                            // A copy that ends after the callback returned Cancel is reported as
                            // Cancelled.
                            case SystemErrorCode.ERROR_REQUEST_ABORTED:
                                result = MoveContentsResult.Cancelled;
                                break;
                            case SystemErrorCode.ERROR_HANDLE_DISK_FULL:
                            case SystemErrorCode.ERROR_DISK_FULL:
                                result = MoveContentsResult.NotEnoughSpace;
                                break;
                            case SystemErrorCode.ERROR_FILE_EXISTS:
                                result = MoveContentsResult.AlreadyExist;
                                break;
                            default:
                                break;
                        }
                        AppTrace.Error(string.Format("[ERROR] CopyFileEx(contentId:{0}, {1} → {2}) failed, LastError:{3:X}", contentId, sourceFilename, destFilePath, lastError), Category);

                        return result;  // Exit function
                    }

                    // A destination file is recorded only after its copy has succeeded, so the
                    // cleanup deletes only complete copies from this call.
                    destFiles.Add(destFilePath);
                }

                // update Content Partition
                int pixResult = LayerManager.GetInstance().IContent.MoveContentLocation(contentId, partitionId);
                if (!PixResult.IsSuccess(pixResult))
                {
                    AppTrace.Error(string.Format("[ERROR] MoveContentLocation returned {0}", pixResult), Category);

                    // Parition ID更新に失敗した場合、手動でリトライさせるため移行したファイルは消さない
                    return MoveContentsResult.UpdatePathFailure;
                }

                // Sources are deleted only after the location update succeeds. The deletion runs
                // in the background and is not awaited, so the result returns before it finishes.
                DeleteFilesAsync(sourceFiles).ConfigureAwait(false).GetAwaiter();

                result = MoveContentsResult.Success;
            }
            catch (Exception ex)
            {
                AppTrace.Error("[EXCEPTION] MoveFiles, " + ex.ToString(), Category);
            }
            finally
            {
                // A failed copy, a cancel or an exception leaves the result other than Success.
                // The copies made so far are then deleted in the background, and their bytes are
                // taken off the shared progress count.
                if (result != MoveContentsResult.Success)
                {
                    DeleteFilesAsync(destFiles).ConfigureAwait(false).GetAwaiter();

                    // Revert Progress
                    this.transferredMegaBytes_ -= totalTransferredByte / 1024 / 1024;
                }
            }

            return result;
        }

        /// <summary>
        /// 非同期にファイルを削除する
        /// </summary>
        /// <param name="files">対象ファイル</param>
        /// <returns>タスク</returns>
        private async Task DeleteFilesAsync(IEnumerable<string> files)
        {
            // Each file is deleted independently; a failure is logged and does not stop the rest.
            await Task.Run(() =>
                {
                    foreach (string file in files)
                    {
                        try
                        {
                            File.Delete(file);
                        }
                        catch (Exception ex)
                        {
                            AppTrace.Error("[EXCEPTION] DeleteFilesAsync, " + ex.ToString(), Category);
                        }
                    }
                }).ConfigureAwait(false);
        }

        private bool IsMovable(ContentMetadata cm, string sourcePath, out MoveContentsResult reason, out List<string> files)
        {
            bool canMove = false;

            files = new List<string>();

            reason = MoveContentsResult.Success;
            try
            {
                if (string.IsNullOrEmpty(sourcePath))
                {
                    reason = MoveContentsResult.NotConnected;
                    return false;
                }

                List<NotWritableInfo> outInfoList = null;
                // Write-protection reasons are reused to decide whether the content can move now;
                // a content that is writable skips the mapping.
                if (!cm.IsWritable(out outInfoList, true, false))
                {
                    foreach (NotWritableInfo nwInfo in outInfoList)
                    {
                        // Each reason overwrites the previous one, so the last mapped reason in
                        // the list is the one reported.
                        switch (nwInfo.reason)
                        {
                            case NotWritableReason.NotStoredInDB:
                                reason = MoveContentsResult.UnknownContent;
                                break;
                            case NotWritableReason.ForDelivery:
                            case NotWritableReason.Playing:
                            case NotWritableReason.RecordStateProgress:
                            case NotWritableReason.UsingDTCPIP:
                            case NotWritableReason.Writing:
                                reason = MoveContentsResult.CannotCheckOutNow;
                                break;
                            case NotWritableReason.PartitionNotConnected:
                                reason = MoveContentsResult.NotConnected;
                                break;
                            // These reasons, and any unlisted one, do not block a move. If no
                            // other reason is present, the content goes on to the file checks.
                            case NotWritableReason.ADTVContent:
                            case NotWritableReason.NoCopyRemainDetachableContent:
                            default:
                                break;
                        }
                    }

                    if (reason != MoveContentsResult.Success)
                    {
                        return false;
                    }
                }

                // The main content file must exist under the source path, otherwise the content is
                // reported as NotFound.
                if (string.IsNullOrEmpty(cm.ContentFileName) || !File.Exists(Path.Combine(sourcePath, cm.ContentFileName)))
                {
                    reason = MoveContentsResult.NotFound;
                    return false;
                }

                // The extension is removed from the content file name to form the prefix for
                // matching related files. For example, "abc.ts" gives the pattern "abc*.*".
                string prefix = Path.GetFileNameWithoutExtension(cm.ContentFileName);

                // Directory.EnumerateFiles returns full paths under sourcePath, and the main
                // content file itself is among them.
                files.AddRange(Directory.EnumerateFiles(sourcePath, prefix + "*.*"));

                reason = MoveContentsResult.Success;
                canMove = true;
            }
            catch (Exception ex)
            {
                AppTrace.Debug(string.Format("[EXCEPTION] IsMovable, {0}", ex.ToString()), Category);
                reason = MoveContentsResult.Failure;
            }
            finally
            {
                // The trace line is written on every exit, whether the content can move or not.
                AppTrace.Debug(string.Format("[INFO] IsMovable returned {0}, reason:{1}", cm.ContentId, reason), Category);
            }

            return canMove;
        }

        private void AddFilenameIfExists(string sourcePath, string filename, ref List<string> files)
        {
            if (!string.IsNullOrEmpty(filename))
            {
                string filepath = Path.Combine(sourcePath, filename);
                if (File.Exists(filepath))
                {
                    files.Add(filepath);
                }
            }

        }

        private uint GetMoveContentsProgress()
        {
            // The percentage is transferred divided by total. For example, 250 of 1000 gives 25, a
            // result of 0 is raised to 1, and 1200 of 1000 is held at 99, so only the continuation
            // can report 100.
            uint progress = (uint)((float)this.transferredMegaBytes_ / (float)this.totalMegaBytes_ * 100.0f);
            progress = Math.Min(progress, 99);
            progress = Math.Max(1, progress);
            return progress;
        }

        private Dictionary<uint, PartitionInfo> GetPartitions()
        {
            Dictionary<uint, PartitionInfo> parts = null;
            List<PartitionInfo> pList = LayerManager.GetInstance().IAppSetting.PartitionList;
            if (pList == null)
            {
                AppTrace.Error("[ERROR] GetPartitions, Can't get PartitionList", Category);
                return null;
            }

            try
            {
                // ToDictionary throws when two partitions share an id. That case is logged, and
                // null is returned just like a missing list.
                parts = pList.ToDictionary(p => p.PartitionId);
            }
            catch (Exception ex)
            {
                AppTrace.Error("[ERROR] GetPartitions, " + ex.ToString(), Category);
                return null;
            }

            return parts;
        }

        private void OnMoveContentsProgressChanged(uint contentId, MoveContentsResult result, uint progress)
        {
            // Notify if changed
            if (lastNotificationProgress_ != null)
            {
                // The duplicate check compares the content id, the result and the percentage; a
                // change in any of them produces a new event.
                if (lastNotificationProgress_.objectId == contentId &&
                    lastNotificationProgress_.result == result &&
                    lastNotificationProgress_.progress == progress)
                {
                    return;
                }
            }

            AppTrace.Info(string.Format("[INFO] OnMoveContentsProgressChanged(contentId:{0}, result:{1}, progress:{2})", contentId, result, progress), Category);

            // The last notification is stored before the event is raised, so the comparison always
            // uses the most recent values.
            lastNotificationProgress_ = new MoveContentsProgress(contentId, result, progress);

            List<object> param = new List<object>() { lastNotificationProgress_ };
            // The event carries a single MoveContentsProgress. It is raised on whichever thread
            // reports the progress: the move task, the copy callback, or the continuation.
            MoveContentsProgressChanged(this, new ReadOnlyCollection<object>(param));
        }
        #endregion

        #endregion
    }
}
