/*
 * Holds the editable fields of one timer recording reservation for a sub-window form and passes
 * them to the reservation list view model to register, change or delete it. The fields are filled
 * by one of three loaders. The first takes program metadata defaults, the second takes timer
 * defaults (first available channel, start in 10 minutes, 30 minutes long), and the third takes an
 * existing SDK reservation. Each loader writes the fields directly and then raises change
 * notifications for the bound properties. UpdateChannelInfoList fills the per-broadcast-type
 * channel lists that the loaders, the channel picker and the broadcast type list read, so it
 * should run before a loader if that loader is to match channels to list entries. Every
 * LayerManager access in this class runs inside a lock on MainWindowViewModel.s_syncModel and is
 * skipped when the SDK isn't initialized; m_reservationId of UInt32.MaxValue marks a reservation
 * not yet registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Config;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Ixtevik.Tracer;

using AppReservationType = Ixtevik.DTV_X.Types.AppReservationType;
using RecordMode = Ixtevik.DTV_X.Types.RecordMode;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// カスタム予約
    /// </summary>
    public class CustomReservationViewModel : WorkspaceViewModel
    {
        /// <summary>
        /// マージン表示
        /// </summary>
        private const int START_MARGIN = 10;

        /// <summary>
        /// 表示
        /// </summary>
        public static string CUSTOM_TITLE = "カスタム予約";

        /// <summary>
        /// デフォルト時間
        /// </summary>
        private const int DEFAULT_DURATION = 30;

        /// <summary>
        /// 予約種別
        /// </summary>
        private readonly BroadcastTypes[] BROADCAST_TYPES_LIST = { BroadcastTypes.TR, BroadcastTypes.BS, BroadcastTypes.CS };

        /// <summary>
        /// サブウィンドウViewModel
        /// </summary>
        private SubWindowViewModel m_subWindowViewModel;

        /// <summary>
        /// チャンネル情報
        /// </summary>
        private ScanPreferViewModel.ChannelScanInfo m_channelInfo = null;

        /// <summary>
        /// 予約ID
        /// </summary>
        private uint m_reservationId = UInt32.MaxValue;

        /// <summary>
        /// リピート
        /// </summary>
        private AppRepeatType m_repeatType;

        /// <summary>
        /// 予約開始時刻
        /// </summary>
        private DateTime m_startTime = DateTime.MaxValue;

        /// <summary>
        /// 予約時間
        /// </summary>
        private TimeSpan m_duration = TimeSpan.MaxValue;

        /// <summary>
        /// 番組表
        /// </summary>
        private string m_title = string.Empty;

        /// <summary>
        /// 録画モード
        /// </summary>
        private RecordMode m_recordMode;

        /// <summary>
        /// トラッキング
        /// </summary>
        private bool m_trackEvent = false;

        /// <summary>
        /// 放送波
        /// </summary>
        private BroadcastingType[] m_broadcastingTypeList = new BroadcastingType[0];

        /// <summary>
        /// チャンネルリスト
        /// </summary>
        private Dictionary<BroadcastTypes /* 放送種別 */, List<ScanPreferViewModel.ChannelScanInfo> /* チャンネル情報 */>
            m_channelInfoDict = new Dictionary<BroadcastTypes, List<ScanPreferViewModel.ChannelScanInfo>>()
            {
                {BroadcastTypes.TR, new List<ScanPreferViewModel.ChannelScanInfo>()},
                {BroadcastTypes.BS, new List<ScanPreferViewModel.ChannelScanInfo>()},
                {BroadcastTypes.CS, new List<ScanPreferViewModel.ChannelScanInfo>()},
            };

        /// <summary>
        /// 切替決定
        /// </summary>
        private bool m_enableAutoChange = false;

        /// <summary>
        /// デタッチ可否
        /// </summary>
        private bool m_isDetachable = false;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="subWindowViewModel">サブウィンドウVM</param>
        public CustomReservationViewModel(SubWindowViewModel subWindowViewModel)
        {
            // The sub-window view model supplies ReservationListViewModel for register, change and
            // delete, and MainWindowViewModel for the BS support check, so it must be set before
            // those calls.
            m_subWindowViewModel = subWindowViewModel;
        }

        /// <summary>
        /// サブウィンドウVM
        /// </summary>
        public SubWindowViewModel SubWindowViewModel
        {
            get { return m_subWindowViewModel; }
        }

        /// <summary>
        /// 予約チャンネル
        /// </summary>
        public ScanPreferViewModel.ChannelScanInfo ReserveChannelInfo
        {
            get { return m_channelInfo; }
            set
            {
                // This is a reference comparison, so notification fires only when a different
                // object is assigned, not when an equal channel is reassigned.
                if (m_channelInfo != value)
                {
                    m_channelInfo = value;
                    OnPropertyChanged(nameof(ReserveChannelInfo));
                }
            }
        }

        /// <summary>
        /// ドメイン予約放送メディア
        /// </summary>
        public BroadcastingType ReservationBroadcastingType
        {
            get
            {
                // With no channel selected this reports TR; otherwise it maps the selected
                // channel's SDK type, so a type other than TR, BS or CS reads as Other.
                return m_channelInfo == null ? BroadcastingType.TR : this.ConvertBroadcastTypes(m_channelInfo.BroadcastTypes);
            }
            set
            {
                // Other maps back to TR here. Selecting a type picks the first channel of that
                // type's list; if that list is empty the current channel stays, so the getter
                // keeps reporting the previous type while ChannelInfoList is still notified.
                var broadcastingTypes = this.ConvertBroadcastingType(value);
                if (m_channelInfoDict[broadcastingTypes].Count > 0)
                {
                    this.ReserveChannelInfo = m_channelInfoDict[broadcastingTypes][0];
                }
                OnPropertyChanged(nameof(ChannelInfoList));
            }
        }

        /// <summary>
        /// 使用できる予約放送メディア
        /// </summary>
        public BroadcastingType[] BroadcastingTypeList
        {
            get { return m_broadcastingTypeList; }
            private set
            {
                // No equality check, so every assignment raises a notification, even when the same
                // array is assigned.
                m_broadcastingTypeList = value;
                OnPropertyChanged(nameof(BroadcastingTypeList));
            }
        }

        /// <summary>
        /// 予約チャンネルリスト
        /// </summary>
        public List<ScanPreferViewModel.ChannelScanInfo> ChannelInfoList
        {
            get
            {
                // Returns the dictionary's own list for the selected channel's type, so the picker
                // shows channels of the same broadcast type as the current selection.
                if (m_channelInfoDict != null && m_channelInfo != null)
                {
                    return m_channelInfoDict[m_channelInfo.BroadcastTypes];
                }

                // With no channel selected, a new empty list is returned on each read.
                return new List<ScanPreferViewModel.ChannelScanInfo>();
            }
        }

        /// <summary>
        /// 予約開始時刻
        /// </summary>
        public DateTime ReserveStartTime
        {
            get { return m_startTime; }
            // Unlike ReserveDuration, this setter raises no notification; the form is refreshed
            // for it only by CallAllOnPropertyChanged, and the same holds for repeat type, record
            // mode, title and EnableAutoChange.
            set { m_startTime = value; }
        }

        /// <summary>
        /// 予約時間
        /// </summary>
        public TimeSpan ReserveDuration
        {
            get { return m_duration; }
            set
            {
                // Notifies on every assignment, including one that writes the same value again.
                m_duration = value;
                OnPropertyChanged(nameof(ReserveDuration));
            }
        }

        /// <summary>
        /// リピート
        /// </summary>
        public AppRepeatType ReserveRepeatType
        {
            get { return m_repeatType; }
            set { m_repeatType = value; }
        }

        /// <summary>
        /// 録画モード
        /// </summary>
        public RecordMode ReserveRecordMode
        {
            get { return m_recordMode; }
            set { m_recordMode = value; }
        }

        /// <summary>
        /// 番組名
        /// </summary>
        public string ReserveTitle
        {
            get { return m_title; }
            set { m_title = value; }
        }

        /// <summary>
        /// トラッキング
        /// </summary>
        public bool ReserveIsTrackEvent
        {
            get { return m_trackEvent; }
            set
            {
                // Notifies only when the value actually changes.
                if (value != m_trackEvent)
                {
                    m_trackEvent = value;
                    OnPropertyChanged(nameof(ReserveIsTrackEvent));
                }
            }
        }

        /// <summary>
        /// 切替決定
        /// </summary>
        public bool EnableAutoChange
        {
            get { return m_enableAutoChange; }
            set { m_enableAutoChange = value; }
        }

        /// <summary>
        /// デタッチ可否
        /// </summary>
        public bool IsDetachable
        {
            get { return m_isDetachable; }
            set
            {
                // Stores the value without raising a notification; the comparison only skips
                // writes that would not change the field.
                if (value != m_isDetachable)
                {
                    m_isDetachable = value;
                }
            }
        }

        /// <summary>
        /// デタッチ可否
        /// </summary>
        public bool IsShowDetachableParam
        {
            // Shown only when offline recording is enabled in AppConfig; when it is disabled,
            // SetTimerReservation and ChangeTimerReservation force m_isDetachable to false.
            get { return AppConfig.IsEnableOfflineRecord; }
        }

        /// <summary>
        /// 切替決定
        /// </summary>
        public bool IsBlockAutoChange
        {
            get
            {
                // The SDK keeps one blocking reservation ID for the whole program, and this reads
                // true only when that ID equals this reservation's ID and the reservation is
                // registered. For example, with m_reservationId 5 and BlockingSwitchReservationId
                // 5 it returns true; with both at uint.MaxValue the second clause returns false.
                // It also returns false while the SDK isn't initialized.
                lock (MainWindowViewModel.s_syncModel)
                {
                    if (!LayerManager.GetInstance().IsSdkInitialized)
                    {
                        AppTrace.Debug("IsBlockAutoChange: SDK isn't initialized", "[VM:CustomReservation]");
                        return false;
                    }

                    // uint.MaxValue means that no reservation blocks switching; the flag reads true
                    // only when this reservation's ID is the blocking one.
                    if (LayerManager.GetInstance().IReserve.BlockingSwitchReservationId != m_reservationId || m_reservationId == uint.MaxValue)
                    {
                        return false;
                    }
                }

                return true;
            }
            set
            {
                lock (MainWindowViewModel.s_syncModel)
                {
                    if (!LayerManager.GetInstance().IsSdkInitialized)
                    {
                        AppTrace.Debug("IsBlockAutoChange: SDK isn't initialized", "[VM:CustomReservation]");
                        return;
                    }

                    // True claims the single SDK-wide slot for this reservation, replacing
                    // whichever reservation held it. False writes uint.MaxValue even if another
                    // reservation held the slot. For an unregistered reservation, true writes
                    // uint.MaxValue, which reads as no blocking.
                    if (value)
                    {
                        LayerManager.GetInstance().IReserve.BlockingSwitchReservationId = m_reservationId;
                    }
                    else
                    {
                        LayerManager.GetInstance().IReserve.BlockingSwitchReservationId = uint.MaxValue;
                    }
                }
            }
        }

        /// <summary>
        /// デフォルト値（番組表予約）設定
        /// </summary>
        /// <param name="metaData">コンテンツメタデータ</param>
        public void SetDefaultReservationInfoProgram(ContentMetadata metaData)
        {
            // Program defaults take start time and duration from the metadata; a null argument
            // falls back to the timer defaults instead.
            if (metaData != null)
            {
                //--- SDK未登録
                m_reservationId = UInt32.MaxValue;

                // The channel is looked up by service ID in the current lists, so it is one of the
                // ChannelInfoList entries only if UpdateChannelInfoList already loaded that
                // channel.
                m_channelInfo = this.GetChannelScanInfo(metaData.ChannelInfo);

                m_startTime = metaData.ProgramStartTime;
                m_duration = metaData.ProgramDuration;
                m_repeatType = AppRepeatType.Once;
                
                m_title = CUSTOM_TITLE;
                
                m_trackEvent = false;

                //--- 切替決定
                m_enableAutoChange = false;
                // Record mode and detachable come from the app settings; when the SDK isn't
                // initialized they keep whatever the previous load left in them.
                lock (MainWindowViewModel.s_syncModel)
                {
                    if (LayerManager.GetInstance().IsSdkInitialized)
                    {
                        m_recordMode = LayerManager.GetInstance().IAppSetting.RecordMode;
                        m_isDetachable = LayerManager.GetInstance().IAppSetting.IsDetachableContents;
                    }
                    else
                    {
                        AppTrace.Debug("SetDefaultReservationInfoProgram: SDK isn't initialized", "[VM:CustomReservation]");
                    }
                }
            }
            else
            {
                this.SetDefaultReservationInfoTimer();
            }

            // The fields above were written directly, bypassing the setters, so the form learns of
            // them only through this call.
            this.CallAllOnPropertyChanged();
        }

        /// <summary>
        /// デフォルト値（タイマ予約）設定
        /// </summary>
        public void SetDefaultReservationInfoTimer()
        {
            // The first channel is taken in TR, BS, CS order; if all three lists are empty,
            // m_channelInfo keeps its previous value, which may be null.
            foreach (var broadcastTypes in BROADCAST_TYPES_LIST)
            {
                if (m_channelInfoDict[broadcastTypes].Count > 0)
                {
                    m_channelInfo = m_channelInfoDict[broadcastTypes][0];
                    break;
                }
            }

            //--- SDK未登録
            m_reservationId = UInt32.MaxValue;
            
            // 予約時刻（10分後）
            m_startTime = DateTime.Now + TimeSpan.FromMinutes(START_MARGIN);
            // 番組時間（30分）
            m_duration = TimeSpan.FromMinutes(DEFAULT_DURATION);
            
            // The start time is computed from local time when this runs, for example 20:00 gives a
            // start of 20:10 and, with the 30 minute duration, an end of 20:40.
            m_repeatType = AppRepeatType.Once;

            m_title = CUSTOM_TITLE;
            
            // As in the program defaults, the settings are applied only if the SDK is initialized,
            // and are otherwise left unchanged.
            lock (MainWindowViewModel.s_syncModel)
            {
                if (LayerManager.GetInstance().IsSdkInitialized)
                {
                    m_recordMode = LayerManager.GetInstance().IAppSetting.RecordMode;
                    m_isDetachable = LayerManager.GetInstance().IAppSetting.IsDetachableContents;
                }
                else
                {
                    AppTrace.Debug("SetDefaultReservationInfoTimer: SDK isn't initialized", "[VM:CustomReservation]");
                }
            }

            m_trackEvent = false;

            //--- 切替決定
            m_enableAutoChange = false;

            this.CallAllOnPropertyChanged();
        }

        /// <summary>
        /// SDKから取得した予約情報設定
        /// </summary>
        /// <param name="metaData">コンテンツメタデータ</param>
        public void SetReservationInfo(ContentMetadata metaData)
        {
            // 設定がSDKから取得した予約情報前提
            if (metaData != null)
            {
                // Loads an existing SDK reservation; taking m_reservationId from the metadata is
                // what lets ChangeTimerReservation, DeleteTimerReservation and IsBlockAutoChange
                // address it later.
                m_channelInfo = this.GetChannelScanInfo(metaData.ChannelInfo);

                m_startTime = metaData.ReserveStartTime;
                m_duration = metaData.ReserveDuration;
                m_repeatType = metaData.ReserveRepeatType;
                m_recordMode = metaData.ReserveRecordMode;
                m_title = metaData.ReserveTitle;
                m_trackEvent = metaData.ReserveRecordParameter.TrackingEvent;

                //--- 設定（SDK管理要素）
                m_reservationId = metaData.ReservationId;
                //--- 切替決定
                m_enableAutoChange = metaData.ReservationInfo.AppReservationType == AppReservationType.PreChangeTimerRecord;
                // Auto-change is on only when the stored type is PreChangeTimerRecord, the same
                // type SetTimerReservation uses when the flag is set.
                m_isDetachable = metaData.ReserveIsDetachable;
            }
            else
            {
                // Timer defaults reset m_reservationId to UInt32.MaxValue, so a null argument
                // turns the form into a new, unregistered reservation.
                this.SetDefaultReservationInfoTimer();
            }

            this.CallAllOnPropertyChanged();
        }

        /// <summary>
        /// タイマ予約登録
        /// </summary>
        /// <returns>エラーコード</returns>
        public int SetTimerReservation()
        {
            // The reservation type is TimerRecord unless auto-change is on, in which case it is
            // PreChangeTimerRecord.
            AppReservationType appReservationType = AppReservationType.TimerRecord;
            if (m_enableAutoChange)
            {
                appReservationType = AppReservationType.PreChangeTimerRecord;
            }

            // The field itself is overwritten, so the cleared flag also stays in IsDetachable
            // after the call.
            if(AppConfig.IsEnableOfflineRecord == false)
            {
                m_isDetachable = false;
            }

            uint reservationId;
            // Tracking is sent as m_enableAutoChange || m_trackEvent, so auto-change turns
            // tracking on in the request. The returned reservationId is discarded and
            // m_reservationId stays unchanged. The error code is passed through, and m_channelInfo
            // must be non-null.
            return m_subWindowViewModel.ReservationListViewModel.SetTimerReservation(appReservationType,
                m_channelInfo.ChannelServiceId, m_startTime, m_duration, m_repeatType,
                m_recordMode, m_isDetachable, m_title, m_enableAutoChange || m_trackEvent, true, out reservationId);
        }

        /// <summary>
        /// タイマ予約変更
        /// </summary>
        /// <returns>エラーコード</returns>
        public int ChangeTimerReservation()
        {
            if (AppConfig.IsEnableOfflineRecord == false)
            {
                m_isDetachable = false;
            }

            // The update is addressed by m_reservationId, uses the same tracking rule as
            // registration, and also passes the auto-change flag itself as the last argument.
            return m_subWindowViewModel.ReservationListViewModel.ChangeTimerReservation(m_reservationId,
                m_channelInfo.ChannelServiceId, m_startTime, m_duration, m_repeatType, m_recordMode, m_isDetachable, m_title,
                m_enableAutoChange || m_trackEvent, m_enableAutoChange);
        }

        /// <summary>
        /// タイマ予約削除
        /// </summary>
        /// <returns>エラーコード</returns>
        public int DeleteTimerReservation()
        {
            //--- 予約済みの場合のみ削除をかける
            if (m_reservationId != UInt32.MaxValue)
            {
                // The single stored ID is wrapped in a one-element array for the list-based delete
                // call, whose error code is returned.
                uint[] reservationIds = { m_reservationId };
                return m_subWindowViewModel.ReservationListViewModel.DeleteReservationsFromSDK(reservationIds, true, false);
            }
            // An unregistered reservation returns 1 without contacting the SDK.
            return 1;
        }

        /// <summary>
        /// 予約可能チャンネル更新
        /// </summary>
        public void UpdateChannelInfoList()
        {
            // Rebuilds the per-type channel lists from the SDK service list and then republishes
            // which broadcast types have any channels.
            List<ChannelInfo> channelInfoList = null;
            lock (MainWindowViewModel.s_syncModel)
            {
                if (LayerManager.GetInstance().IsSdkInitialized)
                {
                    DTV_X.Model.LayerManager.GetInstance().IProgram.GetServiceList(SortType.DigitalNumberAscending, out channelInfoList);
                }
                else
                {
                    AppTrace.Debug("UpdateChannelInfoList: SDK isn't initialized", "[VM:CustomReservation]");
                    // Returning here skips the reset below, so the previous channel lists survive.
                    return;
                }
            }

            foreach (var broadcastTypes in BROADCAST_TYPES_LIST)
            {
                if (m_channelInfoDict.ContainsKey(broadcastTypes))
                {
                    // New list instances replace the old ones, so a list obtained earlier from
                    // ChannelInfoList keeps its old contents.
                    m_channelInfoDict[broadcastTypes] = new List<ScanPreferViewModel.ChannelScanInfo>();
                }
            }

            if (channelInfoList == null)
            {
                // A null result leaves all three lists empty and returns before
                // BroadcastingTypeList is reassigned, so that array keeps its previous value.
                return;
            }

            foreach (var channelInfo in channelInfoList)
            {
                var broadcastTypes = channelInfo.BroadcastTypes;
                // None and OneSegment channels are always dropped; without BS support, BS and CS
                // channels are dropped too.
                if (this.m_subWindowViewModel.MainWindowViewModel.IsSupportBS)
                {
                    if (broadcastTypes == BroadcastTypes.None || broadcastTypes == BroadcastTypes.OneSegment)
                    {
                        continue;
                    }
                }
                else
                {
                    if (broadcastTypes == BroadcastTypes.None || broadcastTypes == BroadcastTypes.OneSegment ||
                        broadcastTypes == BroadcastTypes.BS || broadcastTypes == BroadcastTypes.CS)
                    {
                        continue;
                    }
                }

                // Only service types other than None, Radio, Data, Engineering and Bookmark are
                // kept. They keep the DigitalNumberAscending order of the service list, so index 0
                // of each list is its lowest-numbered channel.
                switch (channelInfo.ServiceType)
                {
                    case ServiceType.None:
                        continue;
                    case ServiceType.Radio:
                        continue;
                    case ServiceType.Data:
                        continue;
                    case ServiceType.Engineering:
                        continue;
                    case ServiceType.Bookmark:
                        continue;
                    default:
                        m_channelInfoDict[broadcastTypes].Add(new ScanPreferViewModel.ChannelScanInfo(channelInfo));
                        break;
                }
            }

            // ドメイン予約放送メディアを更新する
            BroadcastingTypeList = m_channelInfoDict.Where(n => 0 < n.Value.Count).Select(n => ConvertBroadcastTypes(n.Key)).ToArray();
        }

        /// <summary>
        /// 放送種別変換
        /// </summary>
        /// <param name="type">SDK型</param>
        /// <returns>VM型</returns>
        private BroadcastingType ConvertBroadcastTypes(Ixtevik.DigitalTV.Type.BroadcastTypes type)
        {
            // Any SDK type other than TR, BS or CS maps to Other.
            switch (type)
            {
                case BroadcastTypes.TR:
                    return BroadcastingType.TR;
                case BroadcastTypes.BS:
                    return BroadcastingType.BS;
                case BroadcastTypes.CS:
                    return BroadcastingType.CS;
                default:
                    return BroadcastingType.Other;
            }
        }

        /// <summary>
        /// 放送種別変換
        /// </summary>
        /// <param name="type">VM型</param>
        /// <returns>SDK型</returns>
        private BroadcastTypes ConvertBroadcastingType(BroadcastingType type)
        {
            // Other and any unlisted value fall back to TR, so Other does not survive a round
            // trip.
            switch (type)
            {
                case BroadcastingType.TR:
                    return BroadcastTypes.TR;
                case BroadcastingType.BS:
                    return BroadcastTypes.BS;
                case BroadcastingType.CS:
                    return BroadcastTypes.CS;
                default:
                    return BroadcastTypes.TR;
            }
        }

        /// <summary>
        /// 全体にプロパティ変更を通知
        /// </summary>
        private void CallAllOnPropertyChanged()
        {
            // Raises a notification for each bound property, including the derived ChannelInfoList
            // and ReservationBroadcastingType; IsBlockAutoChange and BroadcastingTypeList are not
            // included.
            this.OnPropertyChanged(nameof(ReserveChannelInfo));
            this.OnPropertyChanged(nameof(ChannelInfoList));
            this.OnPropertyChanged(nameof(ReservationBroadcastingType));
            this.OnPropertyChanged(nameof(ReserveStartTime));
            this.OnPropertyChanged(nameof(ReserveDuration));
            this.OnPropertyChanged(nameof(ReserveRepeatType));
            this.OnPropertyChanged(nameof(ReserveRecordMode));
            this.OnPropertyChanged(nameof(ReserveTitle));
            this.OnPropertyChanged(nameof(ReserveIsTrackEvent));
            this.OnPropertyChanged(nameof(EnableAutoChange));
            this.OnPropertyChanged(nameof(IsDetachable));
        }

        /// <summary>
        /// チャンネル情報取得
        /// </summary>
        /// <param name="info">SDKのチャンネル情報</param>
        /// <returns>VMのチャンネル情報</returns>
        private ScanPreferViewModel.ChannelScanInfo GetChannelScanInfo(Ixtevik.DigitalTV.ChannelInfo info)
        {
			// When that type's list is empty, the SDK info is wrapped in a new object; otherwise
			// the list is searched by ChannelServiceId and the list's own instance is returned, so
			// the selection is one of the ChannelInfoList entries.
			if (m_channelInfoDict[info.BroadcastTypes].Count <= 0) {
                return new ScanPreferViewModel.ChannelScanInfo(info);
            }

            foreach (var channelScanInfo in m_channelInfoDict[info.BroadcastTypes])
            {
                if (channelScanInfo.ChannelServiceId == info.ChannelServiceId)
                {
                    return channelScanInfo;
                }
            }

            // A channel that is not in the list gets a new wrapper that none of the list entries
            // are.
            return new ScanPreferViewModel.ChannelScanInfo(info);
        }
    }
}
