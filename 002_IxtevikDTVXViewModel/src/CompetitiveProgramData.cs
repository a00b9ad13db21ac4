/*
 * Builds one channel's entry in a competitive program listing from channel information plus
 * optional program information, exposing it as properties for data binding. The constructor copies
 * the channel fields once into fields that have only getters. When program information is present,
 * Update fills the event fields through private setters, which call OnPropertyChanged only when
 * the value actually differs. Otherwise IsEmpty stays true and the head service ID falls back to
 * the channel's own service ID. The viewing, recording, delivering and favorite flags have public
 * setters for other code to toggle, and the genre lists start empty and are replaced whole.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 競合番組表の情報のデータ
    /// </summary>
    public class CompetitiveProgramData : ViewModelBase
    {
        #region メンバー変数定義

        // 放送種別
        private BroadcastingType m_broadcastingType;

        // サービスID
        private ushort m_serviceId;

        // イベントID
        private ushort m_eventId;

        // チャンネルID
        private uint m_channelServiceId;

        // サービス名
        private string m_serviceName;

        // デジタル番号
        private uint m_digitalNumber;

        // 枝番
        private uint m_branchNumber;

        // 番組ID
        private uint m_programId;

        // 番組開始時刻
        private DateTime m_startTime;

        // 番組終了時刻
        private DateTime m_endTime;

        // 番組名
        private string m_eventName;

        // 番組詳細情報
        private string m_eventDesc; 

        /// <summary>
        /// 共有イベント(同じ番組を放送する局)の場合の先頭サービス
        /// </summary>
        private ushort m_headServiceId;

        // 視聴中情報
        private bool m_previewing;

        // 録画中情報
        private bool m_recording;

        // 配信中情報
        private bool m_delivering;

        // チャンネルお気に入り情報
        private bool m_isFavorite;

        /// <summary>
        /// 空判定
        /// </summary>
        private bool m_isEmpty = true;

        /// <summary>
        /// 枝番情報の表示可否
        /// </summary>
        private bool m_branchNumberEnabled;

        /// <summary>
        /// ジャンル（大）
        /// </summary>
        private List<byte> m_mainGenre = new List<byte>();

        /// <summary>
        /// ジャンル（小）
        /// </summary>
        private List<byte> m_subGenre = new List<byte>();

        #endregion

        /// <summary>
        /// Requires channelInfo. programInfo may be null, which leaves an empty entry with default
        /// event fields and zero-length genre lists.
        /// </summary>
        public CompetitiveProgramData(ChannelInfo channelInfo, ProgramInfo programInfo)
        {
            // Checked before any channel field is read, so a null channelInfo throws
            // ArgumentNullException instead of a NullReferenceException partway through.
            if (channelInfo == null)
            {
                throw new System.ArgumentNullException("channelInfo");
            }

            // チャンンル情報の反映
            m_broadcastingType = ConvertBroadcastTypes(channelInfo.BroadcastTypes);
            // Channel fields are written straight to their backing fields, so no change
            // notification is raised for them, and they cannot change after construction.
            m_serviceId = channelInfo.ServiceId;
            m_channelServiceId = channelInfo.ChannelServiceId;
            m_serviceName = channelInfo.ServiceName;
            m_digitalNumber = channelInfo.DigitalNumber;
            m_branchNumber = channelInfo.BranchNumber;

            // 番組情報
            if (programInfo != null)
            {
                // Update goes through the private setters, so it also sets IsEmpty to false and
                // derives the head service ID from the program's shared events.
                Update(programInfo);
            }
            else
            {
                // 番組表情報が無い場合もある為
                // ヘッドサービスIDはチャンネル情報の情報を設定しておく
                m_headServiceId = m_serviceId;
            }
        }


        #region プロパティ

        /// <summary>
        /// 放送種別
        /// </summary>
        public BroadcastingType BroadCastingType { get { return m_broadcastingType; } }

        /// <summary>
        /// サービスID
        /// </summary>
        public ushort ServiceId { get { return m_serviceId; } }

        /// <summary>
        /// イベントID
        /// </summary>
        public ushort EventId
        {
            get { return m_eventId; }
            private set
            {
                // Raises the notification only on a real change, so repeated updates with the same
                // data do not cause redundant UI refreshes. ProgramId, StartTime, EndTime,
                // EventName, EventDesc and the status flags follow the same pattern.
                if (m_eventId != value)
                {
                    m_eventId = value;
                    OnPropertyChanged("EventId");
                }
            }
        }

        /// <summary>
        /// チャンネルサービスID
        /// </summary>
        public uint ChannelServiceId { get { return m_channelServiceId; } }

        /// <summary>
        /// サービス名
        /// </summary>
        public string ServiceName { get { return m_serviceName; } }

        /// <summary>
        /// デジタル番号
        /// </summary>
        public uint DigitalNumber { get { return m_digitalNumber; } }

        /// <summary>
        /// 枝番
        /// </summary>
        public uint BranchNumber { get { return m_branchNumber; } }

        /// <summary>
        /// 番組ID
        /// </summary>
        public uint ProgramId
        {
            get { return m_programId; }
            private set
            {
                if (m_programId != value)
                {
                    m_programId = value;
                    OnPropertyChanged("ProgramId");
                }
            }
        }

        /// <summary>
        /// 番組開始時刻
        /// </summary>
        public DateTime StartTime
        {
            get { return m_startTime; }
            private set
            {
                if (m_startTime != value)
                {
                    m_startTime = value;
                    OnPropertyChanged("StartTime");
                }
            }
        }

        /// <summary>
        /// 番組終了時刻
        /// </summary>
        public DateTime EndTime
        {
            get { return m_endTime; }
            private set
            {
                if (m_endTime != value)
                {
                    m_endTime = value;
                    OnPropertyChanged("EndTime");
                }
            }
        }

        /// <summary>
        /// 番組名
        /// </summary>
        public string EventName
        {
            get
            {   
                return m_eventName;
            }
            private set
            {
                // String != compares by value, so an equal name from a new ProgramInfo object does
                // not raise a notification.
                if (m_eventName != value)
                {
                    m_eventName = value;
                    OnPropertyChanged("EventName");
                }
            }
        }

        /// <summary>
        /// 番組詳細
        /// </summary>
        public string EventDesc
        {
            get
            {
                return m_eventDesc;
            }
            private set
            {
                if (m_eventDesc != value)
                {
                    m_eventDesc = value;
                    OnPropertyChanged("EventDesc");
                }
            }
        }

        /// <summary>
        /// ヘッドサービスIDと一緒のかどうか
        /// </summary>
        public bool IsHead { get { return ServiceId == HeadSerrviceID; } }

        /// <summary>
        /// 共有イベント(同じ番組を放送する局)の場合の先頭サービスを設定します。
        /// 共有イベントでない場合は、自局のチャンネルのサービスIDを設定します。
        /// </summary>
        public ushort HeadSerrviceID
        {
            get { return m_headServiceId; }
            private set
            {
                if (m_headServiceId != value)
                {
                    m_headServiceId = value;
                    // IsHead is computed from this value, so it is notified as well; without this,
                    // bindings to IsHead would keep showing the stale result.
                    OnPropertyChanged("IsHead");
                    OnPropertyChanged("HeadSerrviceID");
                }
            }
        }

        /// <summary>
        /// 視聴中情報
        /// </summary>
        public bool Previewing
        {
            get { return m_previewing; }
            // Previewing, Recording, Delivering and IsFavorite are only changed by outside
            // callers; nothing in this class sets them.
            set
            {
                if (m_previewing != value)
                {
                    m_previewing = value;
                    OnPropertyChanged("Previewing");
                }
            }
        }

        /// <summary>
        /// 録画中情報
        /// </summary>
        public bool Recording
        {
            get { return m_recording; }
            set
            {
                if (m_recording != value)
                {
                    m_recording = value;
                    OnPropertyChanged("Recording");
                }
            }
        }

        /// <summary>
        /// 配信中情報
        /// </summary>
        public bool Delivering
        {
            get { return m_delivering; }
            set
            {
                if (m_delivering != value)
                {
                    m_delivering = value;
                    OnPropertyChanged("Delivering");
                }
            }
        }

        /// <summary>
        /// チャンネルお気に入り情報
        /// </summary>
        public bool IsFavorite
        {
            get { return m_isFavorite; }
            set
            {
                if (m_isFavorite != value)
                {
                    m_isFavorite = value;
                    OnPropertyChanged("IsFavorite");
                }
            }
        }

        /// <summary>
        /// 空判定
        /// </summary>
        public bool IsEmpty
        {
            get { return m_isEmpty; }
            // Starts true from the field initializer, and only Update sets it to false.
            private set
            {
                if (m_isEmpty != value)
                {
                    m_isEmpty = value;
                    OnPropertyChanged("IsEmpty");
                }
            }
        }

        /// <summary>
        /// 枝番情報の表示可否
        /// </summary>
        public bool BranchNumberEnabled
        {
            get { return m_branchNumberEnabled; }
            set
            {
                m_branchNumberEnabled = value;
            }
        }

        /// <summary>
        /// ジャンル（大）
        /// </summary>
        public List<byte> MainGenre
        {
            get
            { 
                return m_mainGenre;
            }
            // Replaces the list reference and always raises the notification, even when the new
            // contents equal the old ones.
            private set
            {
                m_mainGenre = value;
                OnPropertyChanged("MainGenre");
            }
        }

        /// <summary>
        /// ジャンル（小）
        /// </summary>
        public List<byte> SubGenre
        {
            get
            {   
                return m_subGenre;
            }
            private set
            {
                m_subGenre = value;
                OnPropertyChanged("SubGenre");
            }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// 番組情報（現在/次のイベントを更新
        /// </summary>
        /// <param name="programInfo">番組情報</param>
        private void Update(ProgramInfo programInfo)
        {
            // イベント構成
            EventId = programInfo.EventId;
            ProgramId = programInfo.ProgramId;
            StartTime = programInfo.StartTime;
            // Reads StartTime, so it must run after the StartTime assignment above. For example, a
            // start of 21:00 with a Duration of 54 minutes gives an EndTime of 21:54.
            EndTime = StartTime.Add(programInfo.Duration);
            EventName = programInfo.EventName;
            EventDesc = programInfo.EventDescription;
            // With exactly one shared event, the head is that event's service ID; with zero or
            // several, it is the program's own ServiceId. For example, if a single shared event
            // carries 1024 and this channel's ServiceId is 1032, IsHead becomes false.
            HeadSerrviceID = (programInfo.SharedEvents.Count == 1) ? programInfo.SharedEvents[0].ServiceId : programInfo.ServiceId;
            // Set regardless of whether genre data follows, so an entry with a program but no
            // genre information still counts as non-empty.
            IsEmpty = false;

            // If EventContent or either nibble level is missing, the matching genre list keeps its
            // previous value, which is the initial empty list on first use, and only a debug trace
            // is written.
            if (programInfo.EventContent != null)
            {
                // ジャンル（大）
                if (programInfo.EventContent.NibbleLevel1 != null)
                {
                    // ToList builds a new List, so the stored genres do not share storage with the
                    // ProgramInfo's collection.
                    MainGenre = Enumerable.ToList(programInfo.EventContent.NibbleLevel1);
                }
                else
                {
                    AppTrace.Debug("[ERROR] NibbleLevel1 is null", "test");
                }


                // ジャンル（小）
                if (programInfo.EventContent.NibbleLevel2 != null)
                {
                    SubGenre = Enumerable.ToList(programInfo.EventContent.NibbleLevel2);
                }
                else
                {
                    AppTrace.Debug("[ERROR] NibbleLevel2 is null", "test");
                }

            }else
            {
                AppTrace.Debug("[ERROR] EventContent is null", "test");
            }
        }

        /// <summary>
        /// TYPES -> BroadcastingType変換
        /// </summary>
        /// <param name="type">放送種別フラグ</param>
        /// <returns>放送種別</returns>
        private BroadcastingType ConvertBroadcastTypes(Ixtevik.DigitalTV.Type.BroadcastTypes type)
        {
            // Delegates the flag-to-enum mapping to ProgramListUtility, so the mapping rules live
            // in that one place.
            return ProgramListUtility.ConvertBroadcastTyepsToBroadcastingType(type);
        }

        #endregion
    }
}
