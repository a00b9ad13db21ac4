// Stands in for the control interfaces of the remote-UI WebSocket library (not in this tree): what the
// TV program registers (DTVAccess.DtvControl) and the server calls for its clients. Members are the
// ones the view models implement and call. Every DtvEventHandler event of a registered control is a
// notification that the server sends to each connected client.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Ixtevik.WebSocket.Data;

namespace Ixtevik.WebSocket
{
    /// <summary>A notification: its arguments are the data objects it carries.</summary>
    public delegate void DtvEventHandler(object sender, ReadOnlyCollection<object> args);

    /// <summary>The controls the TV program registers, and its notifications to the clients.</summary>
    public interface IDtvControl
    {
        IWindowControl IWindowControl { get; }

        IProgramControl IProgramControl { get; }

        IReservationControl IReservationControl { get; }

        IContentManageControl IContentManageControl { get; }

        /// <summary>Raised by OnProgramStandby.</summary>
        event DtvEventHandler ProgramStandby;

        /// <summary>Raised by OnCurrentEventUpdate.</summary>
        event DtvEventHandler CurrentEventUpdate;

        /// <summary>Raised by OnContentUpdate.</summary>
        event DtvEventHandler ContentUpdate;

        /// <summary>Raised by OnFilePlayInfoUpdate.</summary>
        event DtvEventHandler FilePlayInfoUpdate;

        /// <summary>A programme or recording stands ready to be shown (the content being played).</summary>
        void OnProgramStandby(uint contentId);

        /// <summary>The programme being shown has changed.</summary>
        void OnCurrentEventUpdate();

        /// <summary>A recorded content has changed.</summary>
        void OnContentUpdate(uint contentId, UpdateType updateType);

        /// <summary>The play position of the content being played.</summary>
        void OnFilePlayInfoUpdate(uint contentId, uint currentPosition, uint duration);
    }

    /// <summary>The sub-windows (browser pages) of the TV program.</summary>
    public interface IWindowControl
    {
        /// <summary>Raised when a sub-window is shown or hidden.</summary>
        event DtvEventHandler IsVisibleChanged;

        /// <summary>Raised by OnStartWindowSizeChanging.</summary>
        event DtvEventHandler StartWindowSizeChanging;

        /// <summary>Whether any sub-window is open.</summary>
        bool HaveOpenWindow { get; }

        bool ShowWindow(WindowType type, out string param, bool activate);

        bool CloseWindow(WindowType type, out string errorInfo);

        bool IsOpenWindow(WindowType type);

        void SetCanClose(WindowType type, bool canClose);

        /// <summary>The main window starts to change its size.</summary>
        void OnStartWindowSizeChanging();
    }

    /// <summary>Programmes, services, search conditions and recommendations.</summary>
    public interface IProgramControl
    {
        event DtvEventHandler SearchConditionUpdate;

        event DtvEventHandler ProgramThumbnailUpdate;

        event DtvEventHandler UpdateProgramRecommend;

        List<Program> GetCurrentPrograms(BroadcastType type, bool includeAll = false, bool withThumbnail = true);

        List<Program> GetCurrentPrograms(BroadcastType type, List<uint> discardThumbnailObjectIds, bool includeAll = false);

        bool GetRecordingPrograms(BroadcastType type, out List<Program> programs, out string errorInfo);

        bool GetProgramList(DateSegment segment, BroadcastType type, ushort serviceId, out List<Program> list, out string errorInfo);

        bool GetProgramInfo(uint programId, out Program program, out string errorInfo);

        bool GetProgramThumbnail(uint programId, out Program program, out string errorInfo);

        bool SearchProgramList(string searchKey, out List<Program> list, out string errorInfo);

        bool SearchProgramListCount(SearchCondition condition, out uint count, out string errorInfo);

        bool GetSearchConditions(out List<SearchCondition> list, out string errorInfo);

        bool SetSearchCondition(SearchCondition condition, out UpdateInfo info, out string errorInfo);

        bool RemoveSearchCondition(string key, out string errorInfo);

        bool GetServiceList(BroadcastType type, bool withPreviewPoint, out List<Service> serviceList, out string errorInfo);

        bool GetServiceLogo(LogoType logoType, BroadcastType bcType, ushort serviceId, out Stream stream, out string errorInfo);

        bool GetLastChannelInfo(out Service service, out double frequency, out string errorInfo);

        bool GetRecommendList(RecommendType type, out HashSet<RecommendInfo> list, out string errorInfo);

        bool GetProgramRecommend(uint programId, out Program program, out string errorInfo);
    }

    /// <summary>Reservations and automatic recording conditions.</summary>
    public interface IReservationControl
    {
        event DtvEventHandler SearchConditionUpdate;

        event DtvEventHandler ReservationUpdate;

        event DtvEventHandler AutoRecordConditionUpdate;

        bool GetReservationList(out List<Reservation> list, out string errorInfo);

        bool GetReservationInfo(uint reservationId, out Reservation reservation, out string errorInfo);

        bool SetReservation(Reservation reservation, out uint reservationId, out string errorInfo);

        bool ChangeReservation(Reservation reservation, bool isSwitchAutoRecordToProgram, out string errorInfo);

        bool RemoveReservations(List<uint> reservationIds, out string errorInfo);

        bool SkipRepeatReservation(uint reservationId, out string errorInfo);

        bool GetAutoRecordConditions(out List<AutoRecordCondition> conditions, out string errorInfo);

        bool SetAutoRecordCondition(string searchKey, out uint autoRecordConditionId, out string errorInfo);

        bool RemoveAutoRecordCondition(uint autoRecordConditionId, out string errorInfo);

        /// <summary>Raises AutoRecordConditionUpdate.</summary>
        void OnAutoRecordConditionUpdate(UpdateType updateType, AutoRecordCondition condition);

        /// <summary>Raises ReservationUpdate.</summary>
        void OnReservationUpdate(UpdateType type, List<uint> reservationIds);
    }

    /// <summary>Recorded contents, partitions, the chapter editor, the writer and content moves.</summary>
    public interface IContentManageControl
    {
        event DtvEventHandler SearchConditionUpdate;

        event DtvEventHandler ChapterEditorStateChanged;

        event DtvEventHandler WriterStateChanged;

        event DtvEventHandler PartitionListUpdated;

        event DtvEventHandler RecordContentThumbnailUpdate;

        event DtvEventHandler MoveContentsProgressChanged;

        bool GetPartitionList(out List<Partition> list, out string errorInfo);

        bool GetContentList(out List<Content> list, out string errorInfo);

        bool SearchContentList(string searchKey, out List<Content> list, out string errorInfo);

        bool SearchContentListCount(ContentSearchCondition condition, out uint count, out string errorInfo);

        bool CheckSearchContentInclude(string searchKey, uint contentId, out bool isInclude, out string errorInfo);

        bool GetContentInfo(uint contentId, out Content content, out string errorInfo);

        bool GetThumbnail(uint contentId, out Stream stream, out uint keyIndex, out string errorInfo);

        bool SetContentProtect(bool protect, List<uint> contents, out string errorInfo);

        bool RemoveContents(List<uint> contents, out string errorInfo);

        bool StartChapterEditor(uint contentId, out string errorInfo);

        bool GetChapterEditorState(out EditorStateInfo info, out string errorInfo);

        bool StartWriter(List<uint> contentIds, out string errorInfo);

        bool GetWriterState(out ProcessStateInfo info, out string errorInfo);

        bool GetSearchConditions(out List<ContentSearchCondition> list, out string errorInfo);

        bool SetSearchCondition(ContentSearchCondition condition, out UpdateInfo info, out string errorInfo);

        bool RemoveSearchCondition(string key, out string errorInfo);

        bool StartMoveContents(uint partitionId, IEnumerable<uint> contentIds, out string errorInfo);

        bool AbortMoveContents(out string errorInfo);
    }
}
