/*
 * Keeps a cached list of every recording plus an optional list of search results, both read and
 * written under the MainWindowViewModel.s_syncModel lock, and exposes whichever is active to the
 * view as a new ObservableCollection. The full list loads lazily on first use from LayerManager's
 * IContent. Each entry merges the record info with the content state. The list is reloaded by
 * GetContentMetadataList, and by ContentAdd and ContentUpdate events once it has been loaded.
 * Delete, protect, state-flag and editor calls find entries in the cached list, store app-side
 * values through DBManager, then raise change notifications. Those notifications can be held back
 * during bulk work with InhibitNotifyContentListChanged and CancellationInhibitTrigger, and larger
 * requests are handed to MultipleSelectionProgressViewModel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Ixtevik.DigitalTV;
using Ixtevik.DTV_X.DB;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 録画一覧のViewModel: 録画の一覧と検索結果、再生、削除・保護 (一括も)、チャプター編集の開始
    /// </summary>
    public class ContentsListViewModel : WorkspaceViewModel
    {
        private const string CATEGORY = "[VM:ContentsList]";

        private readonly SubWindowViewModel m_subWindowViewModel;
        private SearchContentsListViewModel m_searchContentsListViewModel;

        /// <summary>
        /// 全録画 (null はまだ読んでいない)。MainWindowViewModel.s_syncModel のロック中に読み書きする。
        /// </summary>
        private List<ContentMetadata> m_allContentMetadatas;
        /// <summary>
        /// 検索結果 (null は検索していない: 全録画を表示する)
        /// </summary>
        private List<ContentMetadata> m_searchContentMetadatas;

        private bool m_isMultipleSelectMode;
        /// <summary>
        /// While true, NotifyContentListChanged raises nothing, but NotifyRecContentList still
        /// raises ContentMetadatas.
        /// </summary>
        private bool m_inhibitNotifyContentListChanged;

        public ContentsListViewModel(SubWindowViewModel subWindowViewModel)
        {
            m_subWindowViewModel = subWindowViewModel;
            // Both static events go to one handler, and OnDispose removes the same pair; removing
            // a new delegate instance works because delegate equality compares target and method.
            EventDispatcher.ContentAdd += new EventDispatcherHandler(this.EventDispatcher_ContentChanged);
            EventDispatcher.ContentUpdate += new EventDispatcherHandler(this.EventDispatcher_ContentChanged);
        }

        public SubWindowViewModel SubWindowViewModel
        {
            get { return m_subWindowViewModel; }
        }

        /// <summary>
        /// 録画検索のViewModel (初めて使うときに作る)
        /// </summary>
        public SearchContentsListViewModel SearchContentsListViewModel
        {
            get
            {
                if (m_searchContentsListViewModel == null)
                {
                    // Made on first read with this view model as its owner, and kept for the
                    // lifetime of this object.
                    m_searchContentsListViewModel = new SearchContentsListViewModel(this);
                }
                return m_searchContentsListViewModel;
            }
        }

        /// <summary>
        /// 表示する録画 (検索中は検索結果)
        /// </summary>
        public ObservableCollection<ContentMetadata> ContentMetadatas
        {
            get
            {
                // The lock matters because loading, deleting and searching replace or shrink these
                // lists. The search list wins over the full list. This getter never triggers a
                // load, so before the first load it yields an empty collection.
                lock (MainWindowViewModel.s_syncModel)
                {
                    List<ContentMetadata> shown = m_searchContentMetadatas ?? m_allContentMetadatas;
                    return new ObservableCollection<ContentMetadata>(shown ?? new List<ContentMetadata>());
                }
            }
        }

        /// <summary>
        /// 全録画数
        /// </summary>
        public int AllRecordContentsCount
        {
            // Reading the count can trigger the first SDK load, because GetAllContentMetadatas
            // loads when the cache is null.
            get { return GetAllContentMetadatas().Count; }
        }

        /// <summary>
        /// 編集のメニュー (ボタン) を使えるか: SDKが動いていて、チャプター編集プログラムが動いていない
        /// </summary>
        public bool IsEnableMenuItem
        {
            // Computed on every read, and nothing in this class raises a change notification for
            // it.
            get { return LayerManager.GetInstance().IsSdkInitialized && !m_subWindowViewModel.MainWindowViewModel.IsSTVXEditorExists(); }
        }

        public bool IsMultipleSelectMode
        {
            get { return m_isMultipleSelectMode; }
            set
            {
                if (m_isMultipleSelectMode != value)
                {
                    m_isMultipleSelectMode = value;
                    OnPropertyChanged("IsMultipleSelectMode");
                }
            }
        }

        /// <summary>
        /// 一覧の変更通知を止める (一括処理中)。戻したときにまとめて1回通知する。
        /// </summary>
        public bool InhibitNotifyContentListChanged
        {
            get { return m_inhibitNotifyContentListChanged; }
            set
            {
                if (m_inhibitNotifyContentListChanged != value)
                {
                    m_inhibitNotifyContentListChanged = value;
                    // Only the change from true back to false notifies, sending one combined
                    // update for all changes held back while inhibited; setting it to true is
                    // silent.
                    if (value == false)
                    {
                        NotifyContentListChanged();
                    }
                }
            }
        }

        /// <summary>
        /// このコンテンツの保護を変えたら通知の抑止をやめる (一括保護の最後のコンテンツ)
        /// </summary>
        public uint CancellationInhibitTrigger { get; set; } = uint.MaxValue;

        #region 一覧

        /// <summary>
        /// 全録画 (読んでいなければモデルから読む)
        /// </summary>
        public List<ContentMetadata> GetAllContentMetadatas()
        {
            lock (MainWindowViewModel.s_syncModel)
            {
                // If loading fails (SDK not initialised or the list call fails), the cache stays
                // null, an empty list is returned and the next call tries again.
                if (m_allContentMetadatas == null)
                {
                    LoadAllContentMetadatas();
                }
                // The copy is shallow: callers get their own list, but its ContentMetadata objects
                // are the cached ones, so changes to them, as in ClearContentsState, change the
                // cache.
                return new List<ContentMetadata>(m_allContentMetadatas ?? new List<ContentMetadata>());
            }
        }

        /// <summary>
        /// 全録画をモデルから読み直して表示する (検索結果の表示はやめる)
        /// </summary>
        public int GetContentMetadataList()
        {
            int result;
            lock (MainWindowViewModel.s_syncModel)
            {
                // On a failed load the previous cache is kept, yet the search view is still
                // cleared, and the failure code is returned.
                result = LoadAllContentMetadatas();
                m_searchContentMetadatas = null;
            }
            // Notified after the lock is released.
            NotifyContentListChanged();
            return result;
        }

        /// <summary>
        /// 検索結果を表示する
        /// </summary>
        public int ShowSearchResultList(List<ContentMetadata> contentMetadatas)
        {
            lock (MainWindowViewModel.s_syncModel)
            {
                // A null input shows an empty result rather than the full list; only
                // GetContentMetadataList returns to the full list.
                m_searchContentMetadatas = contentMetadatas ?? new List<ContentMetadata>();
            }
            NotifyContentListChanged();
            return PixResult.EDTV_SUCCESS;
        }

        /// <summary>
        /// 一覧の変更を通知する (抑止中でも)
        /// </summary>
        public void NotifyRecContentList()
        {
            // Unlike NotifyContentListChanged, this ignores the inhibit flag and does not raise
            // AllRecordContentsCount.
            OnPropertyChanged("ContentMetadatas");
        }

        /// <summary>
        /// 録画情報から表示用のメタデータを作る
        /// </summary>
        public List<ContentMetadata> CreateContentMetadataList(List<Model.RecordInfo> recordInfoList)
        {
            List<ContentMetadata> metadatas = new List<ContentMetadata>();
            // A null input gives an empty list. Each entry is filled twice, first from the record
            // info, then from the state fetched for its ContentId.
            foreach (Model.RecordInfo recordInfo in recordInfoList ?? new List<Model.RecordInfo>())
            {
                ContentMetadata metadata = new ContentMetadata();
                metadata.UpdateContentMetadata(recordInfo);
                metadata.UpdateContentMetadata(LayerManager.GetInstance().IContent.GetContentState(recordInfo.ContentId));
                metadatas.Add(metadata);
            }
            return metadatas;
        }

        /// <summary>
        /// 録画のメタデータ (一覧になければモデルから)
        /// </summary>
        public int GetContentMetadata(uint contentId, out ContentMetadata contentMetadata)
        {
            // The cached list is tried first, and this may trigger the first load. The fallback
            // entry built from SDK detail info is not added to the cache.
            contentMetadata = GetAllContentMetadatas().FirstOrDefault(c => c.ContentId == contentId);
            if (contentMetadata != null)
            {
                return PixResult.EDTV_SUCCESS;
            }
            Model.RecordInfo recordInfo;
            int result;
            lock (MainWindowViewModel.s_syncModel)
            {
                // Returns failure with contentMetadata null when the SDK is not running.
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    return AppConst.kProcFailed;
                }
                result = LayerManager.GetInstance().IContent.GetRecordDetailInfo(contentId, out recordInfo);
            }
            if (PixResult.IsSuccess(result) && recordInfo != null)
            {
                contentMetadata = CreateContentMetadataList(new List<Model.RecordInfo> { recordInfo }).First();
            }
            return result;
        }

        /// <summary>
        /// 詳細をまだ読んでいない録画の詳細 (アプリの状態も) を読む
        /// </summary>
        public int GetDetailInfoinContentMetadata(List<ContentMetadata> contentMetadatas)
        {
            int result = PixResult.EDTV_SUCCESS;
            // The filter is copied with ToList before the loop, so entries updated during the loop
            // do not disturb it. The returned code is the one from the last entry processed, or
            // success when no entry needs detail.
            foreach (ContentMetadata metadata in (contentMetadatas ?? new List<ContentMetadata>()).Where(c => !c.IsGetDetailRecordInfo).ToList())
            {
                Model.RecordInfo recordInfo;
                lock (MainWindowViewModel.s_syncModel)
                {
                    if (!LayerManager.GetInstance().IsSdkInitialized)
                    {
                        // A mid-loop SDK stop returns at once; entries already updated keep their
                        // new detail.
                        return AppConst.kProcFailed;
                    }
                    result = LayerManager.GetInstance().IContent.GetRecordDetailInfo(metadata.ContentId, out recordInfo);
                }
                if (PixResult.IsSuccess(result))
                {
                    metadata.UpdateContentMetadata(recordInfo);
                }
            }
            return result;
        }

        /// <summary>
        /// 受信機が録画ごとに作ったサムネイルの画像を読み、Thumbnail に入れる (キーはユーザマーク番号: 録画の一枚は 0)。
        /// まだ無い録画はそのまま (作成は抽出のあとに ViewRecPlayViewModel.StartThumbnailCreate が始める)
        /// </summary>
        public int GetThumbnail(List<ContentMetadata> contentMetadatas)
        {
            int result = PixResult.EDTV_SUCCESS;
            // Only entries without a Thumbnail are read, so a missing image file is looked for
            // again on every later call. The returned code is from the last detail read.
            foreach (ContentMetadata metadata in (contentMetadatas ?? new List<ContentMetadata>()).Where(c => c.Thumbnail == null).ToList())
            {
                Model.RecordInfo recordInfo;
                List<PartitionInfo> partitions;
                lock (MainWindowViewModel.s_syncModel)
                {
                    if (!LayerManager.GetInstance().IsSdkInitialized)
                    {
                        return AppConst.kProcFailed;
                    }
                    result = LayerManager.GetInstance().IContent.GetRecordDetailInfo(metadata.ContentId, out recordInfo);
                    partitions = LayerManager.GetInstance().IAppSetting.PartitionList;
                }
                ContentInfo info = PixResult.IsSuccess(result) ? recordInfo.Metadata : null;
                // The image path is the path of the partition whose PartitionId matches the
                // record's, combined with its ThumbnailFileName; any missing piece leaves the path
                // null and skips the entry.
                PartitionInfo partition = info == null || partitions == null ? null : partitions.FirstOrDefault(p => p.PartitionId == info.PartitionId);
                string path = partition == null || string.IsNullOrEmpty(info.ThumbnailFileName) ? null : Path.Combine(partition.Path, info.ThumbnailFileName);
                if (path != null && File.Exists(path))
                {
                    // The file is read fully into a MemoryStream, so the file handle is closed
                    // before this returns.
                    metadata.Thumbnail = new Dictionary<uint, Stream> { { 0, new MemoryStream(File.ReadAllBytes(path)) } };
                }
            }
            return result;
        }

        #endregion

        #region 状態

        /// <summary>
        /// 録画中・変換中・書き出し中の状態を読み直す
        /// </summary>
        public void ClearContentsState()
        {
            // Runs on the shared cached objects, clearing IsPlaying on each before the state is
            // read again.
            foreach (ContentMetadata metadata in GetAllContentMetadatas())
            {
                metadata.IsPlaying = false;
                metadata.UpdateContentMetadata(LayerManager.GetInstance().IContent.GetContentState(metadata.ContentId));
            }
            NotifyContentListChanged();
        }

        /// <summary>
        /// 録画の状態を読み直す (一覧にないときは false)
        /// </summary>
        public bool UpdateContentState(uint contentId)
        {
            // Looks only in the cached full list, which is never loaded here, so an id that is not
            // cached returns false without notifying.
            ContentMetadata metadata = FindInList(contentId);
            if (metadata == null)
            {
                return false;
            }
            metadata.UpdateContentMetadata(LayerManager.GetInstance().IContent.GetContentState(contentId));
            NotifyContentListChanged();
            return true;
        }

        /// <summary>
        /// 書き出しプログラムが書き出し状態を変えたとき (contentIds が null ならすべて) 読み直す
        /// </summary>
        public void UpdateContentsWritingStateByExternal(List<uint> contentIds)
        {
            // A null contentIds refreshes every cached recording; otherwise only the listed ids
            // are refreshed.
            foreach (ContentMetadata metadata in GetAllContentMetadatas().Where(c => contentIds == null || contentIds.Contains(c.ContentId)))
            {
                metadata.UpdateContentMetadata(LayerManager.GetInstance().IContent.GetContentState(metadata.ContentId));
            }
            NotifyContentListChanged();
        }

        /// <summary>
        /// 特徴量抽出の状態を読み直す
        /// </summary>
        public void UpdateExtractionState(uint contentId)
        {
            ContentMetadata metadata = FindInList(contentId);
            Model.RecordInfo recordInfo;
            // Only AppExtractionState is copied from the fresh detail, and a notification is
            // raised only when the entry exists and the read succeeds.
            if (metadata != null && PixResult.IsSuccess(LayerManager.GetInstance().IContent.GetRecordDetailInfo(contentId, out recordInfo)))
            {
                metadata.AppExtractionState = recordInfo.AppExtractionState;
                NotifyContentListChanged();
            }
        }

        /// <summary>
        /// 再生中などの印を付け外しする (再生中は設定DBにも残す)
        /// </summary>
        public int SetContentStateFlag(uint contentId, bool value, SettingInfoType settingInfoType)
        {
            ContentMetadata metadata = FindInList(contentId);
            // Only IsPlaying is written to the settings DB, even when the recording is not cached.
            // The other flags change only the cached object. An unknown type returns an error
            // without notifying.
            switch (settingInfoType)
            {
                case SettingInfoType.IsPlaying:
                    if (metadata != null)
                    {
                        metadata.IsPlaying = value;
                    }
                    int result = DBManager.GetInstance().SetValue(DBInfo.RecordInfo, contentId, Record.IsPlaying, new object[] { value });
                    NotifyContentListChanged();
                    return result;
                case SettingInfoType.IsRecording:
                    if (metadata != null)
                    {
                        metadata.IsRecording = value;
                    }
                    break;
                case SettingInfoType.IsWriting:
                    if (metadata != null)
                    {
                        metadata.IsWriting = value;
                    }
                    break;
                case SettingInfoType.IsTranscoding:
                    if (metadata != null)
                    {
                        metadata.IsTranscoding = value;
                    }
                    break;
                default:
                    return PixResult.EDTV_ERR_INVALID_ARGUMENT;
            }
            NotifyContentListChanged();
            return PixResult.EDTV_SUCCESS;
        }

        #endregion

        #region 再生

        /// <summary>
        /// 録画を再生する (resumePlay: 前回の続きから)
        /// </summary>
        public int StartFilePlay(ContentMetadata contentMetadata, bool resumePlay, PlayType playType)
        {
            // A null recording is rejected before playback is passed to
            // MainWindowViewModel.StartPlay.
            if (contentMetadata == null)
            {
                return PixResult.EDTV_ERR_INVALID_ARGUMENT;
            }
            return m_subWindowViewModel.MainWindowViewModel.StartPlay(contentMetadata.ContentId, resumePlay, playType);
        }

        #endregion

        #region 削除・保護

        /// <summary>
        /// 録画を1つ削除する (保護中・録画中・再生中・書き出し中は削除しない)。isNotify: 一覧の変更をすぐ通知する
        /// </summary>
        public int DeleteRecordContent(uint contentId, bool isNotify)
        {
            ContentMetadata metadata;
            // The lookup may fall back to the SDK, so recordings not yet cached can still be
            // deleted.
            int result = GetContentMetadata(contentId, out metadata);
            if (!PixResult.IsSuccess(result))
            {
                return result;
            }
            // Any one of these flags blocks deletion. For example, a protected recording returns
            // kProcFailed and nothing is removed.
            if (metadata.DeleteProtected || metadata.IsRecording || metadata.IsPlaying || metadata.IsWriting || metadata.IsTranscoding)
            {
                AppTrace.Debug("DeleteRecordContent: contentId = " + contentId + " is protected or in use", CATEGORY);
                return AppConst.kProcFailed;
            }
            lock (MainWindowViewModel.s_syncModel)
            {
                if (!LayerManager.GetInstance().IsSdkInitialized)
                {
                    return AppConst.kProcFailed;
                }
                try
                {
                    // If the SDK throws, the cached lists and the DB are left untouched.
                    LayerManager.GetInstance().SdkRoot.GetIContentControl().DeleteContent(contentId);
                }
                catch (Exception ex)
                {
                    AppTrace.Error("DeleteRecordContent: " + ex.Message, CATEGORY);
                    return AppConst.kProcFailed;
                }
                // Both lists are trimmed under the same lock as the SDK delete, so readers never
                // see a deleted recording in one list but not the other.
                if (m_allContentMetadatas != null)
                {
                    m_allContentMetadatas.RemoveAll(c => c.ContentId == contentId);
                }
                if (m_searchContentMetadatas != null)
                {
                    m_searchContentMetadatas.RemoveAll(c => c.ContentId == contentId);
                }
            }
            // The DB result is not checked; success is returned once the SDK delete has gone
            // through.
            DeleteRecordInfoFromDB(contentId, isNotify);
            return PixResult.EDTV_SUCCESS;
        }

        /// <summary>
        /// 一括削除の1件 (isDeleteDisconnectedContents: つながっていないパーティションの録画なら情報だけ消す)
        /// </summary>
        public int DeleteRecordContentForMultipleDelete(uint contentId, bool isDeleteDisconnectedContents)
        {
            int result = DeleteRecordContent(contentId, false);
            // The DB-only delete happens only when the normal delete failed and the recording's
            // partition folder is not reachable. This covers a protected recording on an unplugged
            // drive, and the cached lists keep that entry.
            if (!PixResult.IsSuccess(result) && isDeleteDisconnectedContents && !IsOnConnectedPartition(contentId))
            {
                return DeleteRecordInfoFromDB(contentId, false);
            }
            return result;
        }

        /// <summary>
        /// 録画をまとめて削除する。複数選択からは進捗つきの一括処理に任せ、その開始を返す。
        /// </summary>
        public int DeleteRecordContents(uint[] contentIds, bool isMultipleSelection)
        {
            if (contentIds == null || contentIds.Length == 0)
            {
                return AppConst.kProcFailed;
            }
            if (isMultipleSelection)
            {
                // With multiple selection the return value is only whether the progress task
                // started.
                return StartMultipleSelectionTask(MultipleSelectionTaskType.DeleteContents, contentIds);
            }
            int result = PixResult.EDTV_SUCCESS;
            foreach (uint contentId in contentIds)
            {
                // Each failure overwrites result, so the last failing code is returned; one
                // notification follows the whole loop.
                int one = DeleteRecordContent(contentId, false);
                if (!PixResult.IsSuccess(one))
                {
                    result = one;
                }
            }
            NotifyContentListChanged();
            return result;
        }

        /// <summary>
        /// 録画のアプリ側の情報 (設定DB) を消す
        /// </summary>
        public int DeleteRecordInfoFromDB(uint contentId, bool isNotify)
        {
            // The DB result is returned whatever isNotify is.
            int result = DBManager.GetInstance().DeleteRecordInfo(contentId);
            if (isNotify)
            {
                NotifyContentListChanged();
            }
            return result;
        }

        /// <summary>
        /// 録画を保護する (2つ以上は進捗つきの一括処理に任せる)
        /// </summary>
        public int ProtectRecordContents(uint[] contentIds)
        {
            return ChangeProtectFlags(contentIds, true);
        }

        /// <summary>
        /// 録画の保護を外す (2つ以上は進捗つきの一括処理に任せる)
        /// </summary>
        public int ReleaseProtectRecordContents(uint[] contentIds)
        {
            return ChangeProtectFlags(contentIds, false);
        }

        /// <summary>
        /// 録画の保護を変え、設定DBに残す
        /// </summary>
        public int ChangeProtectFlag(uint contentId, bool isProtect, bool isNotify)
        {
            int result = DBManager.GetInstance().SetValue(DBInfo.RecordInfo, contentId, Record.DeleteProtected, new object[] { isProtect });
            if (PixResult.IsSuccess(result))
            {
                // The cached entry changes only after the DB write succeeds, so memory does not
                // get ahead of the DB.
                ContentMetadata metadata = FindInList(contentId);
                if (metadata != null)
                {
                    metadata.DeleteProtected = isProtect;
                }
            }
            // The trigger check runs even if the DB write failed. When it matches, the trigger
            // resets to uint.MaxValue and clearing the inhibit flag sends the single held-back
            // notification, so isNotify is ignored for that id.
            if (contentId == CancellationInhibitTrigger)
            {
                CancellationInhibitTrigger = uint.MaxValue;
                InhibitNotifyContentListChanged = false;
            }
            else if (isNotify)
            {
                NotifyContentListChanged();
            }
            return result;
        }

        private int ChangeProtectFlags(uint[] contentIds, bool isProtect)
        {
            if (contentIds == null || contentIds.Length == 0)
            {
                return AppConst.kProcFailed;
            }
            // One id is changed directly with a notification; two or more go to the progress task.
            if (contentIds.Length > 1)
            {
                return StartMultipleSelectionTask(isProtect ? MultipleSelectionTaskType.ProtectContents : MultipleSelectionTaskType.UnprotectContents, contentIds);
            }
            return ChangeProtectFlag(contentIds[0], isProtect, true);
        }

        private int StartMultipleSelectionTask(MultipleSelectionTaskType taskType, uint[] contentIds)
        {
            // The array is copied into a new list for the task, and
            // SubWindowViewModel.MultipleSelectionTaskCompleted is given as the completion
            // callback.
            MultipleSelectionProgressViewModel progressViewModel = new MultipleSelectionProgressViewModel(
                taskType, new List<uint>(contentIds), m_subWindowViewModel, m_subWindowViewModel.MultipleSelectionTaskCompleted);
            return progressViewModel.StartTask();
        }

        #endregion

        #region チャプター編集

        /// <summary>
        /// 編集できる録画か: 録画済みで、録画中・再生中・書き出し中・変換中でなく、編集プログラムが動いていない
        /// </summary>
        public bool CanEdit(uint contentId)
        {
            ContentMetadata metadata;
            if (!PixResult.IsSuccess(GetContentMetadata(contentId, out metadata)))
            {
                return false;
            }
            // DeleteProtected is not checked, so a protected recording can still be edited.
            return !metadata.IsRecording && !metadata.IsPlaying && !metadata.IsWriting && !metadata.IsTranscoding
                && !m_subWindowViewModel.MainWindowViewModel.IsSTVXEditorExists();
        }

        /// <summary>
        /// 編集する録画を設定DBに残し、チャプター編集プログラムを起動する
        /// </summary>
        public int StartChapterEditor(uint contentId)
        {
            if (!CanEdit(contentId))
            {
                return AppConst.kProcFailed;
            }
            // The id is stored in the settings DB under key 0 before launch, and
            // GetEditingContentId reads it back. If the write fails the editor is not started.
            int result = DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0, Record.ContentIdForEdit, new object[] { contentId });
            if (!PixResult.IsSuccess(result))
            {
                return result;
            }
            return LayerManager.GetInstance().IChapterEditor.StartEditor(contentId);
        }

        /// <summary>
        /// 編集中の録画 (編集プログラムが動いていなければ 0)
        /// </summary>
        public uint GetEditingContentId()
        {
            // Returns 0 when no editor is running, so a stale stored id is not reported.
            if (!m_subWindowViewModel.MainWindowViewModel.IsSTVXEditorExists())
            {
                return 0;
            }
            object[] properties = new object[1];
            DBManager.GetInstance().GetValue(DBInfo.ViewModelSettingInfo, 0, Record.ContentIdForEdit, ref properties);
            // A stored value that is missing or not a uint becomes uint.MaxValue, which is then
            // reported as 0.
            uint contentId = properties[0] is uint ? (uint)properties[0] : uint.MaxValue;
            return contentId == uint.MaxValue ? 0 : contentId;
        }

        #endregion

        #region 再起動前の表示状態

        public int SetFocusedContentMetadataBeforeReboot(ContentMetadata metadata)
        {
            if (metadata == null)
            {
                return AppConst.kProcFailed;
            }
            return DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0, Record.FocusedContentIdOnContentsList, new object[] { metadata.ContentId });
        }

        /// <summary>
        /// 再起動前に選んでいた録画 (読んだら消す)
        /// </summary>
        public ContentMetadata GetFocusedContentMetadataBeforeReboot()
        {
            // uint.MaxValue is the default when nothing was stored; that case, or a failed lookup,
            // gives null.
            uint contentId = ProgramListViewModel.TakeBeforeReboot(Record.FocusedContentIdOnContentsList, uint.MaxValue);
            ContentMetadata metadata;
            if (contentId == uint.MaxValue || !PixResult.IsSuccess(GetContentMetadata(contentId, out metadata)))
            {
                return null;
            }
            return metadata;
        }

        public int SetSelectedSortItemBeforeReboot(int index)
        {
            return DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0, Record.SelectedSortItemOnContentsList, new object[] { index });
        }

        public int GetSelectedSortItemBeforeReboot()
        {
            // -1 means nothing was stored before the restart; the search condition uses the same
            // default.
            return ProgramListViewModel.TakeBeforeReboot(Record.SelectedSortItemOnContentsList, -1);
        }

        public int SetSelectedSearchConditionBeforeReboot(int index)
        {
            return DBManager.GetInstance().SetValue(DBInfo.ViewModelSettingInfo, 0, Record.SelectedSearchConditionOnContentsList, new object[] { index });
        }

        public int GetSelectedSearchConditionBeforeReboot()
        {
            return ProgramListViewModel.TakeBeforeReboot(Record.SelectedSearchConditionOnContentsList, -1);
        }

        #endregion

        protected override void OnDispose(bool disposing)
        {
            EventDispatcher.ContentAdd -= new EventDispatcherHandler(this.EventDispatcher_ContentChanged);
            EventDispatcher.ContentUpdate -= new EventDispatcherHandler(this.EventDispatcher_ContentChanged);
            base.OnDispose(disposing);
        }

        /// <summary>
        /// 録画が増えた・変わったら一覧を読み直す (読んでいなければ次に使うときに読む)
        /// </summary>
        private void EventDispatcher_ContentChanged(object sender, ReadOnlyCollection<object> args)
        {
            lock (MainWindowViewModel.s_syncModel)
            {
                // If the list was never loaded, the event is ignored and the next read loads fresh
                // data. A reload replaces only the full list, so a shown search result keeps its
                // older objects.
                if (m_allContentMetadatas == null)
                {
                    return;
                }
                LoadAllContentMetadatas();
            }
            NotifyContentListChanged();
        }

        /// <summary>
        /// 全録画をモデルから読む (s_syncModel のロック中に呼ぶ)
        /// </summary>
        private int LoadAllContentMetadatas()
        {
            // Callers must hold s_syncModel. On failure the existing cache is kept and only the
            // code is returned.
            if (!LayerManager.GetInstance().IsSdkInitialized)
            {
                return AppConst.kProcFailed;
            }
            List<Model.RecordInfo> recordInfoList;
            int result = LayerManager.GetInstance().IContent.GetRecordInfoList(null, null, out recordInfoList);
            if (PixResult.IsSuccess(result))
            {
                m_allContentMetadatas = CreateContentMetadataList(recordInfoList);
            }
            return result;
        }

        private ContentMetadata FindInList(uint contentId)
        {
            lock (MainWindowViewModel.s_syncModel)
            {
                // Never loads: returns null if the cache is still null, and search results are not
                // searched.
                return (m_allContentMetadatas ?? new List<ContentMetadata>()).FirstOrDefault(c => c.ContentId == contentId);
            }
        }

        /// <summary>
        /// パーティションがつながっている (フォルダがある) 録画か
        /// </summary>
        private static bool IsOnConnectedPartition(uint contentId)
        {
            Model.RecordInfo recordInfo;
            if (!PixResult.IsSuccess(LayerManager.GetInstance().IContent.GetRecordDetailInfo(contentId, out recordInfo)))
            {
                // A record whose detail cannot be read counts as not connected, which lets the
                // multiple-delete fallback remove its DB info.
                return false;
            }
            PartitionInfo partition = (LayerManager.GetInstance().IAppSetting.PartitionList ?? new List<PartitionInfo>())
                .FirstOrDefault(p => p.PartitionId == recordInfo.Metadata.PartitionId);
            // A partition counts as connected only if it is in the partition list and its folder
            // exists on disk.
            return partition != null && System.IO.Directory.Exists(partition.Path);
        }

        private void NotifyContentListChanged()
        {
            // Both the list and the count are raised together, so a bound count stays in step with
            // the list.
            if (!m_inhibitNotifyContentListChanged)
            {
                OnPropertyChanged("ContentMetadatas");
                OnPropertyChanged(nameof(AllRecordContentsCount));
            }
        }
    }
}
