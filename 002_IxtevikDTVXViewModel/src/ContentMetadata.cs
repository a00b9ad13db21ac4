using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 番組・予約・録画コンテンツを画面に出すための情報
    /// 番組情報 (ProgramInfo)、予約情報 (ReservationInfoEx)、チャンネル情報、録画情報から埋める
    /// </summary>
    public class ContentMetadata : INotifyPropertyChanged
    {
        /// <summary>
        /// 画面に出す状態 (見終わった印、消去禁止、サムネイル) が変わったとき
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ContentMetadata()
        {
        }

        /// <summary>
        /// 番組情報から作る
        /// </summary>
        public ContentMetadata(ProgramInfo programInfo)
        {
            UpdateContentMetadata(programInfo);
        }

        /// <summary>
        /// 予約情報から作る (予約の放送局と時刻を番組の欄にも入れる)
        /// </summary>
        public ContentMetadata(ReservationInfoEx reservationInfo)
        {
            // The reservation fields must be filled first, because IsProgramReservation reads
            // ReserveRecordParameter.
            UpdateContentMetadata(reservationInfo);
            if (reservationInfo != null && reservationInfo.RecordParameter != null)
            {
                // TargetId is a program ID for an event reservation and a channel service ID
                // otherwise.
                if (IsProgramReservation)
                {
                    ProgramId = reservationInfo.RecordParameter.TargetId;
                }
                else
                {
                    ChannelServiceId = reservationInfo.RecordParameter.TargetId;
                }
            }
            // The program fields then take the reservation's title and times. A null reservation
            // leaves them null or zero.
            EventName = ReserveTitle;
            ProgramStartTime = ReserveStartTime;
            ProgramDuration = ReserveDuration;
        }

        #region 番組

        public ProgramInfo ProgramInfo { get; set; }
        /// <summary>
        /// 番組ID (未設定は UInt32.MaxValue)
        /// </summary>
        public uint ProgramId { get; set; } = UInt32.MaxValue;
        /// <summary>
        /// チャンネルサービスID (未設定は UInt32.MaxValue)
        /// </summary>
        public uint ChannelServiceId { get; set; } = UInt32.MaxValue;
        public ushort ServiceId { get; set; }
        public ushort EventId { get; set; }
        public string EventName { get; set; }
        public string EventDescription { get; set; }
        public ReadOnlyCollection<ExtendItemInfo> ExtendItems { get; set; }
        public EventContent EventContent { get; set; }
        public DateTime ProgramStartTime { get; set; }
        public TimeSpan ProgramDuration { get; set; }
        /// <summary>
        /// This is derived, for example 21:00 plus 54 minutes gives 21:54, so it needs no reset.
        /// </summary>
        public DateTime ProgramEndTime { get { return ProgramStartTime + ProgramDuration; } }
        public bool FreeCAMode { get; set; }
        /// <summary>
        /// 視聴年齢制限 (0xFF: 情報なし)
        /// </summary>
        public byte ParentalRate { get; set; } = 0xFF;

        /// <summary>
        /// ジャンル (大分類と中分類の組)
        /// </summary>
        public List<Genre> GenreInforList
        {
            get
            {
                var list = new List<Genre>();
                // A null EventContent or level-1 list gives an empty list, never null.
                if (EventContent == null || EventContent.NibbleLevel1 == null)
                {
                    return list;
                }
                for (int i = 0; i < EventContent.NibbleLevel1.Count; i++)
                {
                    byte sub = (EventContent.NibbleLevel2 != null && i < EventContent.NibbleLevel2.Count) ? EventContent.NibbleLevel2[i] : (byte)0;
                    list.Add(new Genre(EventContent.NibbleLevel1[i], sub));
                }
                return list;
            }
        }

        #endregion

        #region 放送局

        public ChannelInfo ChannelInfo { get; set; }
        public BroadcastingType BroadcastingType { get; set; } = BroadcastingType.Other;
        public string ServiceName { get; set; }
        public uint DigitalNumber { get; set; }
        public uint BranchNumber { get; set; }
        /// <summary>
        /// This is false while no ChannelInfo is attached, so CanStartTimeShift is also false then.
        /// </summary>
        public bool IsServiceTypeTV { get { return ChannelInfo != null && ChannelInfo.ServiceType == ServiceType.TV; } }
        /// <summary>
        /// 有料放送でカードの契約がない
        /// </summary>
        public bool IsNotContracted { get; set; }
        /// <summary>
        /// タイムシフトを始められるか (番組があり、契約のある TV サービス)
        /// </summary>
        public bool CanStartTimeShift { get { return ProgramInfo != null && IsServiceTypeTV && !IsNotContracted; } }

        #endregion

        #region 予約

        public ReservationInfoEx ReservationInfo { get; set; }
        /// <summary>
        /// 予約ID (未設定は UInt32.MaxValue)
        /// </summary>
        public uint ReservationId { get; set; } = UInt32.MaxValue;
        public DateTime ReserveStartTime { get; set; }
        public TimeSpan ReserveDuration { get; set; }
        public DateTime ReserveEndTime { get { return ReserveStartTime + ReserveDuration; } }
        public string ReserveTitle { get; set; }
        public DateTime ReserveRegisterTime { get; set; }
        public RecordParameter ReserveRecordParameter { get; set; }
        public AppRepeatType ReserveRepeatType { get; set; }
        public RecordMode ReserveRecordMode { get; set; }
        public bool ReserveIsDetachable { get; set; }
        public ReservationState ReservationState { get; set; }
        public AppReservationType AppReservationType { get; set; } = AppReservationType.Unknown;
        public int AutoRecordReserveConditionId { get; set; }
        public bool IsDuplicatedReservation { get; set; }
        /// <summary>
        /// 予約の詳細 (番組・チャンネル) を取得済みか
        /// </summary>
        public bool IsGetDetailReserveInfo { get; set; }
        /// <summary>
        /// 番組指定の予約か (日時指定でない)
        /// </summary>
        public bool IsProgramReservation
        {
            get { return ReserveRecordParameter != null && ReserveRecordParameter.RecordType == RecordType.Event; }
        }

        #endregion

        #region 録画コンテンツ

        public RecordInfo RecordInfo { get; set; }
        /// <summary>
        /// 録画の詳細を取得済みか
        /// </summary>
        public bool IsGetDetailRecordInfo { get; set; }
        public uint ContentId { get; set; }
        public string RecordTitle { get; set; }
        public DateTime RecordStartTime { get; set; }
        public TimeSpan RecordDuration { get; set; }
        public RecordState RecordState { get; set; }
        public RecordErrorState RecordErrorState { get; set; }
        public DeleteState DeleteState { get; set; }
        public RecordMode RecordMode { get; set; }
        public AppExtractionState AppExtractionState { get; set; }
        public EditorialState EditorialState { get; private set; }
        public bool IsFileWatched { get; private set; }
        public bool IsRecording { get; set; }
        public bool IsTranscoding { get; set; }
        public bool IsWriting { get; set; }
        public bool IsPlaying { get; set; }

        private bool m_deleteProtected;
        /// <summary>
        /// 消去禁止
        /// </summary>
        public bool DeleteProtected
        {
            get { return m_deleteProtected; }
            set { m_deleteProtected = value; OnPropertyChanged(nameof(DeleteProtected)); }
        }

        private Dictionary<uint, Stream> m_thumbnail;
        /// <summary>
        /// サムネイル (位置ごとの画像、未取得は null)
        /// </summary>
        public Dictionary<uint, Stream> Thumbnail
        {
            get { return m_thumbnail; }
            set { m_thumbnail = value; OnPropertyChanged(nameof(Thumbnail)); }
        }

        /// <summary>
        /// 見終わった印を付け、コンテンツの DB にも保存する
        /// </summary>
        public int SetFileWatchedFlag(bool isWatched)
        {
            // The local flag, RecordInfo and the change event are updated only when the DB write
            // succeeds. The result code is returned either way.
            int result = DB.DBManager.GetInstance().SetValue(DB.DBInfo.RecordInfo, ContentId, DB.Record.IsWatched, new object[] { isWatched });
            if (PixResult.IsSuccess(result))
            {
                IsFileWatched = isWatched;
                if (RecordInfo != null)
                {
                    RecordInfo.IsWatched = isWatched;
                }
                OnPropertyChanged(nameof(IsFileWatched));
            }
            return result;
        }

        /// <summary>
        /// 編集状態を変え、モデルにも保存する
        /// </summary>
        public int SetEditorialState(EditorialState state)
        {
            // EditorialState changes only on success, and no PropertyChanged is raised for it.
            int result = LayerManager.GetInstance().IContent.SetEditorialState(ContentId, state);
            if (PixResult.IsSuccess(result))
            {
                EditorialState = state;
                if (RecordInfo != null)
                {
                    RecordInfo.EditorialState = state;
                }
            }
            return result;
        }

        public DateTime RecordEndTime { get { return RecordStartTime + RecordDuration; } }
        /// <summary>
        /// 録画時の録画パラメータ (PartitionId1 は今あるパーティション)
        /// </summary>
        public RecordParameter RecordParameter { get; set; }
        /// <summary>
        /// The record's own parameter wins. The reservation value is used only before any
        /// RecordParameter is set.
        /// </summary>
        public bool IsDetachable { get { return RecordParameter != null ? RecordParameter.IsDetachable : ReserveIsDetachable; } }
        public bool IsPartitionConnected { get; set; }
        /// <summary>
        /// コピー可能残数 (-1: 無制限、int.MaxValue: 未取得)
        /// </summary>
        public int CopyRemainCount { get; set; } = int.MaxValue;
        /// <summary>
        /// 配信 (DMS) 用の録画か
        /// </summary>
        public bool IsDelivery { get; set; }
        /// <summary>
        /// 8K の番組か (映像コンポーネントの component_type が 4320p)
        /// </summary>
        public bool IsProgram8K
        {
            // Only the upper nibble is compared, so 0xA3 matches and 0xB3 does not. A null
            // ProgramInfo or component list gives false.
            get { return ProgramInfo != null && ProgramInfo.VideoComponents != null && ProgramInfo.VideoComponents.Any(c => (c.ComponentType & 0xF0) == 0xA0); }
        }
        public string ContentFileName { get; set; } = string.Empty;
        public string ThumbnailFileName { get; set; } = string.Empty;
        /// <summary>
        /// コンテンツ本体、コンテンツ検査情報、サムネイルのバイト数
        /// </summary>
        public long ContentSize { get; set; }
        public long CheckoutSize { get; set; }
        public long ThumbnailSize { get; set; }
        public TimeSpan LowerLayerSwitchTime { get; set; }
        /// <summary>
        /// データ放送 (DSM-CC) も録画されているか
        /// </summary>
        public bool IsExistDsmcc { get; set; }

        private uint m_resumePosition;
        /// <summary>
        /// 続きから再生する位置 (ms)、コンテンツの DB にも保存する
        /// </summary>
        public uint ResumePosition
        {
            get { return m_resumePosition; }
            set
            {
                // Each assignment writes the value to the record row for ContentId before it is
                // stored locally.
                m_resumePosition = StoreRecordValue(DB.Record.ResumePosition, value);
                if (RecordInfo != null) RecordInfo.ResumePosition = value;
            }
        }

        private bool m_isPlayedAfterUpdate;
        /// <summary>
        /// アップデート後に再生したか、コンテンツの DB にも保存する
        /// </summary>
        public bool IsPlayedAfterUpdate
        {
            get { return m_isPlayedAfterUpdate; }
            set
            {
                m_isPlayedAfterUpdate = StoreRecordValue(DB.Record.IsPlayedAfterUpdate, value);
                if (RecordInfo != null) RecordInfo.IsPlayedAfterUpdate = value;
            }
        }

        /// <summary>
        /// The DB result is not checked, so the field takes the value whatever SetValue returns.
        /// </summary>
        private T StoreRecordValue<T>(DB.Record record, T value)
        {
            DB.DBManager.GetInstance().SetValue(DB.DBInfo.RecordInfo, ContentId, record, new object[] { value });
            return value;
        }

        /// <summary>
        /// 書き出し (ムーブ・ダビング) できるか
        /// </summary>
        /// <param name="infoList">できない理由と、それが一時的か</param>
        /// <param name="isCheckAll">すべての理由を集める (false なら最初の理由で止める)</param>
        /// <param name="isIgnorePlaying">再生中を理由にしない</param>
        public bool IsWritable(out List<NotWritableInfo> infoList, bool isCheckAll, bool isIgnorePlaying)
        {
            infoList = new List<NotWritableInfo>();
            // Without a RecordInfo, only the not-in-DB reason is reported, even when isCheckAll is
            // true.
            if (RecordInfo == null)
            {
                infoList.Add(new NotWritableInfo(NotWritableReason.NotStoredInDB, NotWritableStatus.Permanent));
                return false;
            }
            // Permanent reasons come before temporary ones. With isCheckAll false, only the first
            // true entry is reported, so a permanent reason wins.
            var checks = new List<Tuple<bool, NotWritableReason, NotWritableStatus>>
            {
                Tuple.Create(BroadcastingType == BroadcastingType.ADTV, NotWritableReason.ADTVContent, NotWritableStatus.Permanent),
                Tuple.Create(RecordState == RecordState.Fail, NotWritableReason.RecordNotCompleted, NotWritableStatus.Permanent),
                Tuple.Create(ChannelInfo != null && !IsServiceTypeTV, NotWritableReason.ServiceTypeIsNotTV, NotWritableStatus.Permanent),
                Tuple.Create(CopyRemainCount == 0, IsDetachable ? NotWritableReason.NoCopyRemainDetachableContent : NotWritableReason.NoCopyRemainAndAlreadyMoved, NotWritableStatus.Permanent),
                Tuple.Create(IsDelivery, NotWritableReason.ForDelivery, NotWritableStatus.Permanent),
                Tuple.Create(RecordState == RecordState.Progress || IsRecording, NotWritableReason.RecordStateProgress, NotWritableStatus.Temporary),
                Tuple.Create(!IsPartitionConnected, NotWritableReason.PartitionNotConnected, NotWritableStatus.Temporary),
                Tuple.Create(IsPlaying && !isIgnorePlaying, NotWritableReason.Playing, NotWritableStatus.Temporary),
                Tuple.Create(IsWriting || IsTranscoding, NotWritableReason.Writing, NotWritableStatus.Temporary),
            };
            // Take(int.MaxValue) keeps every true check. Take(1) stops at the first. An empty list
            // means writable.
            foreach (var check in checks.Where(c => c.Item1).Take(isCheckAll ? int.MaxValue : 1))
            {
                infoList.Add(new NotWritableInfo(check.Item2, check.Item3));
            }
            return infoList.Count == 0;
        }

        /// <summary>
        /// チャプター編集できるか
        /// </summary>
        /// <param name="infoList">できない理由と、それが一時的か</param>
        /// <param name="isCheckAll">すべての理由を集める (false なら最初の理由で止める)</param>
        public bool IsEditable(out List<NotEditableInfo> infoList, bool isCheckAll)
        {
            infoList = new List<NotEditableInfo>();
            if (RecordInfo == null)
            {
                infoList.Add(new NotEditableInfo(NotEditableReason.NotFoundContentMetaData, NotEditableStatus.Permanent));
                return false;
            }
            // The order is the same as in IsWritable, permanent before temporary. Playing always
            // blocks editing here.
            var checks = new List<Tuple<bool, NotEditableReason, NotEditableStatus>>
            {
                Tuple.Create(BroadcastingType == BroadcastingType.ADTV, NotEditableReason.ADTVContent, NotEditableStatus.Permanent),
                Tuple.Create(RecordState == RecordState.Fail, NotEditableReason.RecordStateFail, NotEditableStatus.Permanent),
                Tuple.Create(RecordState == RecordState.Progress || IsRecording, NotEditableReason.RecordStateProgress, NotEditableStatus.Temporary),
                Tuple.Create(IsPlaying, NotEditableReason.Playing, NotEditableStatus.Temporary),
                Tuple.Create(IsWriting || IsTranscoding, NotEditableReason.Writing, NotEditableStatus.Temporary),
            };
            foreach (var check in checks.Where(c => c.Item1).Take(isCheckAll ? int.MaxValue : 1))
            {
                infoList.Add(new NotEditableInfo(check.Item2, check.Item3));
            }
            return infoList.Count == 0;
        }

        #endregion

        #region 更新

        /// <summary>
        /// 番組の欄を番組情報で置き換える
        /// </summary>
        public void UpdateContentMetadata(ProgramInfo programInfo)
        {
            if (programInfo == null)
            {
                return;
            }
            ProgramInfo = programInfo;
            ProgramId = programInfo.ProgramId;
            ChannelServiceId = programInfo.ChannelServiceId;
            BroadcastingType = ProgramListUtility.ConvertBroadcastTyepsToBroadcastingType(programInfo.BroadcastTypes);
            ServiceId = programInfo.ServiceId;
            EventId = programInfo.EventId;
            EventName = programInfo.EventName;
            EventDescription = programInfo.EventDescription;
            ExtendItems = programInfo.ExtendItems;
            EventContent = programInfo.EventContent;
            ProgramStartTime = programInfo.StartTime;
            ProgramDuration = programInfo.Duration;
            FreeCAMode = programInfo.FreeCAMode;
            ParentalRate = programInfo.ParentalRate;
        }

        /// <summary>
        /// 放送局の欄をチャンネル情報で置き換える
        /// </summary>
        public void UpdateContentMetadata(ChannelInfo channelInfo)
        {
            if (channelInfo == null)
            {
                return;
            }
            ChannelInfo = channelInfo;
            ChannelServiceId = channelInfo.ChannelServiceId;
            BroadcastingType = ProgramListUtility.ConvertBroadcastTyepsToBroadcastingType(channelInfo.BroadcastTypes);
            ServiceId = channelInfo.ServiceId;
            ServiceName = channelInfo.ServiceName;
            DigitalNumber = channelInfo.DigitalNumber;
            BranchNumber = channelInfo.BranchNumber;
            // This reads FreeCAMode, so program info has to be applied before channel info.
            // Otherwise a channel seen before its program counts as contracted.
            IsNotContracted = FreeCAMode && !channelInfo.IsContract;
        }

        /// <summary>
        /// 予約の欄を予約情報で置き換える
        /// </summary>
        public void UpdateContentMetadata(ReservationInfoEx reservationInfo)
        {
            if (reservationInfo == null)
            {
                return;
            }
            ReservationInfo = reservationInfo;
            ReservationId = reservationInfo.ReservationId;
            ReserveStartTime = reservationInfo.StartTime;
            ReserveDuration = reservationInfo.Duration;
            ReserveTitle = reservationInfo.Title;
            ReserveRegisterTime = reservationInfo.RegisterTime;
            ReserveRecordParameter = reservationInfo.RecordParameter;
            ReserveRepeatType = reservationInfo.RepeatType;
            ReserveRecordMode = reservationInfo.RecordMode;
            ReserveIsDetachable = reservationInfo.IsDetachable;
            ReservationState = reservationInfo.ReservationState;
            AppReservationType = reservationInfo.AppReservationType;
            AutoRecordReserveConditionId = reservationInfo.AutoRecordReserveConditionId;
            IsDuplicatedReservation = reservationInfo.IsDuplicatedReservation;
        }

        /// <summary>
        /// 録画の欄を録画情報で置き換える (番組と放送局の欄も録画時のものにする)
        /// </summary>
        public void UpdateContentMetadata(RecordInfo recordInfo)
        {
            if (recordInfo == null)
            {
                return;
            }
            RecordInfo = recordInfo;
            // Loading a RecordInfo always counts as having the record details. Only
            // ClearRecordInfoMetadata sets this back to false.
            IsGetDetailRecordInfo = true;
            ContentId = recordInfo.ContentId;
            RecordTitle = recordInfo.Title;
            RecordStartTime = recordInfo.StartTime;
            RecordDuration = recordInfo.Duration;
            RecordState = recordInfo.RecordState;
            // The Metadata fields are read without a null check, so recordInfo.Metadata must not
            // be null.
            RecordErrorState = recordInfo.Metadata.RecordErrorState;
            DeleteState = recordInfo.Metadata.DeleteState;
            RecordMode = recordInfo.RecordMode;
            AppReservationType = recordInfo.AppReservationType;
            AppExtractionState = recordInfo.AppExtractionState;
            EditorialState = recordInfo.EditorialState;
            IsFileWatched = recordInfo.IsWatched;
            DeleteProtected = recordInfo.DeleteProtected;
            ContentInfo info = recordInfo.Metadata;
            ChannelServiceId = info.ChannelServiceId;
            BroadcastingType = ProgramListUtility.ConvertBroadcastTyepsToBroadcastingType(info.BroadcastTypes);
            ServiceId = info.ServiceId;
            ServiceName = info.ServiceName;
            RecordParameter = info.RecordParameter;
            CopyRemainCount = info.CopyRemainCount;
            ContentFileName = info.ContentFileName ?? string.Empty;
            ThumbnailFileName = info.ThumbnailFileName ?? string.Empty;
            ContentSize = info.ContentSize;
            CheckoutSize = info.CheckoutSize;
            ThumbnailSize = info.ThumbnailSize;
            IsExistDsmcc = info.IsExistDsmcc;
            // The backing fields are set directly so that loading a record does not write the same
            // values back to the DB through the property setters.
            m_resumePosition = recordInfo.ResumePosition;
            m_isPlayedAfterUpdate = recordInfo.IsPlayedAfterUpdate;
            LowerLayerSwitchTime = recordInfo.LowerLayerSwitchTime;
            IsDelivery = recordInfo.IsDelivery;
            IAppSetting appSetting = LayerManager.GetInstance().IAppSetting;
            List<PartitionInfo> partitions = appSetting == null ? null : appSetting.PartitionList;
            // This is false when there is no app setting or no partition list, and only a matching
            // PartitionId makes it true.
            IsPartitionConnected = partitions != null && partitions.Any(p => p.PartitionId == info.PartitionId);
            // This runs last, so a non-null ProgramInfo overwrites ChannelServiceId,
            // BroadcastingType and ServiceId taken from the record metadata. A null one keeps
            // them.
            UpdateContentMetadata(recordInfo.ProgramInfo);
        }

        /// <summary>
        /// 録画中・変換中・書き出し中の状態を置き換える
        /// </summary>
        public void UpdateContentMetadata(ContentState contentState)
        {
            if (contentState == null)
            {
                return;
            }
            // Only these three flags change. IsPlaying is set elsewhere.
            IsRecording = contentState.IsRecording;
            IsTranscoding = contentState.IsTranscoding;
            IsWriting = contentState.IsWriting;
        }

        /// <summary>
        /// すべての欄を空にする (作ったときと同じ)
        /// </summary>
        public void Clear()
        {
            // The values match the field initializers, so a cleared object equals a newly
            // constructed one in these fields.
            ProgramInfo = null;
            ProgramId = UInt32.MaxValue;
            EventId = 0;
            EventName = null;
            EventDescription = null;
            ExtendItems = null;
            EventContent = null;
            ProgramStartTime = default(DateTime);
            ProgramDuration = TimeSpan.Zero;
            FreeCAMode = false;
            ParentalRate = 0xFF;
            ChannelInfo = null;
            ChannelServiceId = UInt32.MaxValue;
            BroadcastingType = BroadcastingType.Other;
            ServiceId = 0;
            ServiceName = null;
            DigitalNumber = 0;
            BranchNumber = 0;
            ClearReservationInfoMetadata();
            ClearRecordInfoMetadata();
        }

        /// <summary>
        /// 予約の欄を消す (予約がなくなったとき)
        /// </summary>
        public void ClearReservationInfoMetadata()
        {
            ReservationInfo = null;
            ReservationId = UInt32.MaxValue;
            ReserveStartTime = default(DateTime);
            ReserveDuration = TimeSpan.Zero;
            ReserveTitle = null;
            ReserveRegisterTime = default(DateTime);
            ReserveRecordParameter = null;
            ReserveRepeatType = default(AppRepeatType);
            ReserveRecordMode = default(RecordMode);
            ReserveIsDetachable = false;
            ReservationState = default(ReservationState);
            // The record loader also sets AppReservationType, so clearing the reservation resets
            // it even when a record remains.
            AppReservationType = AppReservationType.Unknown;
            AutoRecordReserveConditionId = 0;
            IsDuplicatedReservation = false;
            IsGetDetailReserveInfo = false;
        }

        /// <summary>
        /// 録画の欄を消す (録画が終わって別のコンテンツになったとき)
        /// </summary>
        public void ClearRecordInfoMetadata()
        {
            RecordInfo = null;
            IsGetDetailRecordInfo = false;
            ContentId = 0;
            RecordTitle = null;
            RecordStartTime = default(DateTime);
            RecordDuration = TimeSpan.Zero;
            RecordState = default(RecordState);
            RecordErrorState = default(RecordErrorState);
            RecordMode = default(RecordMode);
            AppExtractionState = default(AppExtractionState);
            EditorialState = default(EditorialState);
            IsFileWatched = false;
            IsRecording = false;
            IsTranscoding = false;
            IsWriting = false;
            RecordParameter = null;
            IsPartitionConnected = false;
            // DeleteProtected and Thumbnail go through their setters, so listeners see these two
            // reset. Other fields change without notice.
            DeleteProtected = false;
            CopyRemainCount = int.MaxValue;
            IsDelivery = false;
            ContentFileName = string.Empty;
            ThumbnailFileName = string.Empty;
            ContentSize = 0;
            CheckoutSize = 0;
            ThumbnailSize = 0;
            IsExistDsmcc = false;
            Thumbnail = null;
            LowerLayerSwitchTime = TimeSpan.Zero;
            // The backing fields are cleared directly, so clearing never writes 0 or false to the
            // content DB.
            m_resumePosition = 0;
            m_isPlayedAfterUpdate = false;
            IsPlaying = false;
        }

        #endregion
    }
}
