using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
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
            UpdateContentMetadata(reservationInfo);
            if (reservationInfo != null && reservationInfo.RecordParameter != null)
            {
                if (IsProgramReservation)
                {
                    ProgramId = reservationInfo.RecordParameter.TargetId;
                }
                else
                {
                    ChannelServiceId = reservationInfo.RecordParameter.TargetId;
                }
            }
            EventName = ReserveTitle;
            ProgramStartTime = ReserveStartTime;
            ProgramDuration = ReserveDuration;
        }

        #region 番組

        public ProgramInfo ProgramInfo { get; set; }
        public uint ProgramId { get; set; }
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
        public bool IsServiceTypeTV { get { return ChannelInfo != null && ChannelInfo.ServiceType == ServiceType.TV; } }

        #endregion

        #region 予約

        public ReservationInfoEx ReservationInfo { get; set; }
        public uint ReservationId { get; set; }
        public DateTime ReserveStartTime { get; set; }
        public TimeSpan ReserveDuration { get; set; }
        public DateTime ReserveEndTime { get { return ReserveStartTime + ReserveDuration; } }
        public string ReserveTitle { get; set; }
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
            BroadcastingType = ToBroadcastingType(programInfo.BroadcastTypes);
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
            BroadcastingType = ToBroadcastingType(channelInfo.BroadcastTypes);
            ServiceId = channelInfo.ServiceId;
            ServiceName = channelInfo.ServiceName;
            DigitalNumber = channelInfo.DigitalNumber;
            BranchNumber = channelInfo.BranchNumber;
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
            IsGetDetailRecordInfo = true;
            ContentId = recordInfo.ContentId;
            RecordTitle = recordInfo.Title;
            RecordStartTime = recordInfo.StartTime;
            RecordDuration = recordInfo.Duration;
            RecordState = recordInfo.RecordState;
            RecordErrorState = recordInfo.Metadata.RecordErrorState;
            RecordMode = recordInfo.RecordMode;
            AppReservationType = recordInfo.AppReservationType;
            AppExtractionState = recordInfo.AppExtractionState;
            EditorialState = recordInfo.EditorialState;
            IsFileWatched = recordInfo.IsWatched;
            DeleteProtected = recordInfo.DeleteProtected;
            ContentInfo info = recordInfo.Metadata;
            ChannelServiceId = info.ChannelServiceId;
            BroadcastingType = ToBroadcastingType(info.BroadcastTypes);
            ServiceId = info.ServiceId;
            ServiceName = info.ServiceName;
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
            IsRecording = contentState.IsRecording;
            IsTranscoding = contentState.IsTranscoding;
            IsWriting = contentState.IsWriting;
        }

        #endregion

        private static BroadcastingType ToBroadcastingType(BroadcastTypes types)
        {
            switch (types)
            {
                case BroadcastTypes.TR:
                    return BroadcastingType.TR;
                case BroadcastTypes.BS:
                    return BroadcastingType.BS;
                case BroadcastTypes.CS:
                    return BroadcastingType.CS;
                case BroadcastTypes.ADTV:
                    return BroadcastingType.ADTV;
                default:
                    return BroadcastingType.Other;
            }
        }
    }
}
