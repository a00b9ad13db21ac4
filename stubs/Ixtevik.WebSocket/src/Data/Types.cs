// Stands in for the data classes of the remote-UI WebSocket library's data namespace (not in this
// tree): only the members the view models use. They are plain fields, written to and read from
// the JSON messages by name.
using System;
using System.Collections.Generic;

namespace Ixtevik.WebSocket.Data
{
    public class Genre
    {
        public byte main;
        public byte sub;
    }

    public class ExtendedItem
    {
        public string itemName;
        public string extendedText;
    }

    public class Service
    {
        public uint objectId;
        public bool? visible;
        public bool? previewing;
        public uint broadcastType;
        public ushort serviceId;
        public ushort originalNetworkId;
        public uint digitalNumber;
        public uint? branchNumber;
        public string serviceName;
        public List<RecordQuality> supportRecordQuality;
        public uint previewPoint;
    }

    public class Program
    {
        public uint objectId;
        public uint eventId;
        public Service serviceInfo;
        public string eventName;
        public string eventDescription;
        public List<ExtendedItem> extendedItemInfo;
        public long? startDate;
        public long? endDate;
        public List<Genre> genre;
        public bool? previewing;
        public bool? recording;
        public bool? freeCA;
        public long? registerTime;
        public byte? parentalRate;
        public bool? current;
        public bool? program8K;
        public bool? recommend;
        public bool? pixRecommend;
        public bool needThumbnail;
        public ThumbnailInfo thumbnailInfo;
    }

    /// <summary>A programme's image from the recommendation service.</summary>
    public class ThumbnailInfo
    {
        /// <summary>JPEG bytes (base64 in JSON).</summary>
        public byte[] image;
    }

    public class RecommendInfo
    {
        public uint objectId;
        public Program programInfo;
        public uint previewPoint;
        public uint reservePoint;
        public List<string> catchupAppLaunchInfoList;
    }

    public class StandbyInfo
    {
        public uint programType;
        public Service serviceInfo;
        public string eventName;
    }
}

namespace Ixtevik.WebSocket.Data
{
    public class SearchCondition
    {
        public enum BroadcastWaveType { BroadcastWaveTypeNone, BroadcastWaveTypeAll, BroadcastWaveTypeTR, BroadcastWaveTypeBS, BroadcastWaveTypeCS, BroadcastWaveTypeADTV }

        public enum FreeCaMode { FreeCaModeNone, FreeCaModeAll, FreeCaModeFree, FreeCaModePay, FreeCaModeIdling }

        public enum TimeZone
        {
            TimeZoneNone, TimeZoneAll, TimeZoneEarlyMorning, TimeZoneMorning, TimeZoneNoon, TimeZoneEvening, TimeZoneNight, TimeZoneMidnight,
        }

        public enum DayOfTheWeek
        {
            DayOfTheWeekNone, DayOfTheWeekAll, DayOfTheWeekSun, DayOfTheWeekMon, DayOfTheWeekTue, DayOfTheWeekWed, DayOfTheWeekThu, DayOfTheWeekFri,
            DayOfTheWeekSat,
        }

        public string key;
        public string newKey;
        public uint autoRecordConditionId;
        public List<string> keywords;
        public BroadcastWaveType broadcastType;
        public uint channelServiceId;
        public FreeCaMode freeCa;
        public TimeZone timeZone;
        public DayOfTheWeek dayOfWeek;
        public Genre genre;
    }

    public class ContentSearchCondition : SearchCondition
    {
        public enum ViewedState { ViewedStateNone, ViewedStateAll, ViewedStateWatched, ViewedStateNotWatched }

        public enum ContentProtectState { ContentProtectStateNone, ContentProtectStateAll, ContentProtectStateNotProtect, ContentProtectStateProtect }

        public enum RecordResult { RecordResultNone, RecordResultAll, RecordResultSuccess, RecordResultPartialFail, RecordResultFail }

        public ViewedState viewed;
        public ContentProtectState contentProtect;
        public RecordResult recResult;
        public uint partitionId;

        public ContentSearchCondition()
        {
        }

        /// <summary>A content condition holding the fields of a programme search condition.</summary>
        public ContentSearchCondition(SearchCondition condition)
        {
            key = condition.key;
            newKey = condition.newKey;
            autoRecordConditionId = condition.autoRecordConditionId;
            keywords = condition.keywords;
            broadcastType = condition.broadcastType;
            channelServiceId = condition.channelServiceId;
            freeCa = condition.freeCa;
            timeZone = condition.timeZone;
            dayOfWeek = condition.dayOfWeek;
            genre = condition.genre;
        }
    }

    public class RepeatParameter
    {
        public uint objectId;
        public RepeatType type;
        public long? startDate;
        public long duration;
        public List<DayOfWeek> reserveDayOfWeek;
        public string searchKey;
        public uint repeatMaxCount;
        public uint repeatCount;
    }

    public class Reservation
    {
        public uint objectId;
        public uint autoRecordConditionId;
        public ReservationState reservationState;
        public RecordType recordType;
        public uint recordTargetId;
        public RecordQuality recordQuality;
        public Service serviceInfo;
        public Program programInfo;
        public RepeatParameter repeatParam;
        public long? startDate;
        public long? duration;
        public bool? duplication;
        public bool detachable;
        public bool followRelayProgram;
    }

    public class NotWritableInfo
    {
        public NotWritableReason reason;
        public NotWritableStatus status;
    }

    public class WritableInfo
    {
        public bool writable;
        public List<NotWritableInfo> notWritableInfo;
    }

    public class NotEditableInfo
    {
        public NotEditableReason reason;
        public NotEditableStatus status;
    }

    public class EditableInfo
    {
        public bool editable;
        public List<NotEditableInfo> notEditableInfo;
    }

    public class Content
    {
        public uint objectId;
        public Program programInfo;
        public long? recStartDate;
        public long? recDuration;
        public uint playbackState;
        public uint resumeOffset;
        public uint reservaionId;
        public uint autoRecordConditionId;
        public bool deleteProtected;
        public uint recordState;
        public uint recErrorState;
        public RecordQuality recordQuality;
        public int? copyRemain;
        public ExtractState extractState;
        public ChapterEditState editState;
        public uint partitionId;
        public bool partitionConnected;
        public bool detachable;
        public long? lastPlayTime;
        public bool playingState;
        public WritableInfo writableInfo;
        public EditableInfo editableInfo;
        public long fileSize;
    }

    public class RecordableTimeInfo
    {
        public BroadcastType broadcastType;
        public RecordQuality recordQuality;
        public long recordableTime;
    }

    public class Partition
    {
        public uint objectId;
        public string path;
        public long recordableTime;
        public List<RecordableTimeInfo> recordableTimeList;
        public uint totalSpace;
        public uint freeSpace;
        public string volumeLabel;

        public Partition()
        {
        }

        public Partition(uint objectId, string path, long recordableTime, List<RecordableTimeInfo> recordableTimeList)
        {
            this.objectId = objectId;
            this.path = path;
            this.recordableTime = recordableTime;
            this.recordableTimeList = recordableTimeList;
        }
    }

    public class AutoRecordCondition
    {
        public uint objectId;
        public string searchKey;

        public AutoRecordCondition()
        {
        }

        public AutoRecordCondition(uint objectId, string searchKey)
        {
            this.objectId = objectId;
            this.searchKey = searchKey;
        }
    }

    /// <summary>The answer to a search condition being set: added or changed, and the key it now has.</summary>
    public class UpdateInfo
    {
        public UpdateType updateType;
        public string newKey;

        public UpdateInfo()
        {
        }

        public UpdateInfo(UpdateType updateType, string newKey = null)
        {
            this.updateType = updateType;
            this.newKey = newKey;
        }
    }

    public class EditorStateInfo
    {
        public ProcessState state;
        public uint contentId;

        public EditorStateInfo()
        {
        }

        public EditorStateInfo(ProcessState state, uint contentId)
        {
            this.state = state;
            this.contentId = contentId;
        }
    }

    public class ProcessStateInfo
    {
        public ProcessState state;

        public ProcessStateInfo()
        {
        }

        public ProcessStateInfo(ProcessState state)
        {
            this.state = state;
        }
    }

    public class MoveContentsProgress
    {
        public uint objectId;
        public MoveContentsResult result;
        public uint progress;

        public MoveContentsProgress(uint objectId, MoveContentsResult result, uint progress)
        {
            this.objectId = objectId;
            this.result = result;
            this.progress = progress;
        }
    }

    public class SearchConditionUpdateInfo
    {
        public UpdateType updateType;
        public SearchConditionType conditionType;
        public string key;
        public string newKey;

        public SearchConditionUpdateInfo(UpdateType updateType, SearchConditionType conditionType, string key, string newKey)
        {
            this.updateType = updateType;
            this.conditionType = conditionType;
            this.key = key;
            this.newKey = newKey;
        }
    }

    public class AutoRecordConditionUpdateInfo
    {
        public UpdateType updateType;
        public AutoRecordCondition condition;

        public AutoRecordConditionUpdateInfo(UpdateType updateType, AutoRecordCondition condition)
        {
            this.updateType = updateType;
            this.condition = condition;
        }
    }

    public class ReservationUpdateInfo
    {
        public UpdateType updateType;
        public List<uint> reservationIds;

        public ReservationUpdateInfo(UpdateType updateType, List<uint> reservationIds)
        {
            this.updateType = updateType;
            this.reservationIds = reservationIds;
        }
    }
}
