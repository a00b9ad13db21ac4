// Stands in for the enums of the remote-UI WebSocket library's data namespace (not in this tree):
// only the members the view models use. Each travels as its number in the JSON messages.
namespace Ixtevik.WebSocket.Data
{
    public enum BroadcastType { None = 0, BroadcastingTypeTR = 1, BroadcastingTypeBS = 2, BroadcastingTypeCS = 3, BroadcastingTypeADTV = 4 }

    public enum LogoType { LogoTypeLarge, LogoTypeEventLogo, LogoTypeSmall, LogoTypeDefaultBroadcastLogo, LogoTypeOneShow, LogoTypeUHD }

    public enum DateSegment { Today = 0, Tomorrow, DayAfterTomorrow, ThreeDaysLater, FourDaysLater, FiveDaysLater, SixDaysLater, LastWeek }

    public enum RecommendType { Schedule }

    public enum ProgramType { ProgramTypeBroadcast = 1, ProgramTypeContent = 2 }

    public enum UpdateType { Add, Change, Remove, FileWatched, Reservation_Duplicate }

    public enum SearchConditionType { Reservation, Content, SCT_AUTO_RECORD }

    public enum WindowType { Subwindow_All, Browser, RecList, Reservation, Search, Program }

    public enum RecordStateCode { RecordStateCodeCompletion = 1, RecordStateCodeStopped, RecordStateCodeRecording, RecordStateCodeFailure }

    public enum PlaybackState { PlaybackStateNotComplete, PlaybackStateComplete }

    public enum RecordQuality { RecordQualityNone, RecordQualityStandard, RecordQualityEco1, RecordQualityEco2, RecordQualityAdvanced, RecordQualityAdvancedEco1, RecordQualityAdvancedEco2, ADTV }

    public enum ExtractState { ExtractStateNone, ExtractStateStop, ExtractStateWaiting, ExtractStateAnalyzing, ExtractStateThumbnailing, ExtractStateCompletion }

    public enum ChapterEditState { ChapterEditStateNone, ChapterEditStateNotStarted, ChapterEditStateComplete, ChapterEditStateNotComplete, ChapterEditStateExecuting, ChapterEditStateError }

    public enum ReservationState { ReservationStateNone, ReservationStateReserved, ReservationStateNotReserved, ReservationStateLackOfResources, ReservationStateDisallowTuneReserve, ReservationStatePartialRepeatComplete, ReservationStateReceived }

    public enum RecordType { RecordTypeNone, RecordTypeEvent, RecordTypeTime, RecordTypeRepeat }

    public enum RepeatType { RepeatTypeNone, RepeatTypeTime, RepeatTypeKeyword }

    public enum AribErrorType
    {
        AribErrorTypeNone, AribErrorTypeNoContractApi, AribErrorTypeNotFoundContent, AribErrorTypeInvalidParameter, AribErrorTypeManagedServer_3Times,
        AribErrorTypeNotFoundServiceInformation, AribErrorTypeServerSideErrorAccordinganceDate, AribErrorTypeDeleteNotFoundContent, AribErrorTypeCanNotAccessFile,
        AribErrorTypeChangeServiceApp, AribErrorTypeInvalidatedServiceArrowArd, AribErrorTypeNotApi, AribErrorTypeSystemError,
    }

    public enum LiveRecordingMode { LiveRecordingModeNotSelect, LiveRecordingModeThisEvent, LiveRecordingModeNextEvent }

    public enum PlayMode { PlayModeNormal, PlayModeSkip, PlayModeDigest }

    public enum LanguageTag { LanguageTagNone, LanguageTagMain, LanguageTagSub }

    public enum DualMonoMode { DualMonoModeNone, DualMonoModeMain, DualMonoModeSub, DualMonoModeMix }

    public enum LanguageCode
    {
        LanguageCodeNone, LanguageCodeJpn, LanguageCodeEng, LanguageCodeDeu, LanguageCodeFra, LanguageCodeIta, LanguageCodeRus, LanguageCodeZho,
        LanguageCodeKor, LanguageCodeSpa, LanguageCodeEtc,
    }

    public enum PlayState { PlayStateNone, PlayStateIdle, PlayStatePlay, PlayStatePause, PlayStateSlowPlay, PlayStateQuickPlay, PlayStateFastForward, PlayStateFastReverse }

    public enum PlayRate
    {
        PlayRateNone, PlayRateNormalSpeed, PlayRateSlowPlay35, PlayRateSlowPlay45, PlayRateSlowPlay58, PlayRateSlowPlay68, PlayRateQuickPlay3,
        PlayRateQuickPlay4, PlayRateQuickPlay5, PlayRateFastForward10, PlayRateFastForward30, PlayRateFastReverse10, PlayRateFastReverse30,
    }

    public enum BmlKey
    {
        BmlKeyNone, BmlKeyUp, BmlKeyDown, BmlKeyLeft, BmlKeyRight, BmlKey0, BmlKey1, BmlKey2, BmlKey3, BmlKey4, BmlKey5, BmlKey6, BmlKey7, BmlKey8,
        BmlKey9, BmlKey10, BmlKey11, BmlKey12, BmlKeyDecide, BmlKeyBack, BmlKeyData, BmlKeyBlue, BmlKeyRed, BmlKeyGreen, BmlKeyYellow, BmlKeyBookmark,
    }

    public enum NotWritableReason
    {
        NotWritableReasonNotMovable, NotWritableReasonNotFoundData, NotWritableReasonAlreadyMoved, NotWritableReasonDelivery, NotWritableReasonOtherDevice,
        NotWritableReasonNotRecording, NotWritableReasonServiceNotTV, NotWritableReasonPartitionNotConnected, NotWritableReasonProtectedContent,
        NotWritableReasonDoWhilePlaying, NotWritableReasonRecordingState, NotWritableReasonDoDTCPIP, NotWritableReasonDoWhileWriting,
        NotWritableReasonBroadcastTypeNotSupport,
    }

    public enum NotWritableStatus { NotWritableTemporary, NotWritablePermanent }

    public enum NotEditableReason
    {
        NotEditableReasonWriting, NotEditableReasonPlaying, NotEditableReasonNotFoundContentMetaData, NotEditableReasonUsingDTCPIPMOVE,
        NotEditableReasonRecordStateProgress, NotEditableReasonRecordStateFail, NotEditableReasonADTVContent, NotEditableReasonTunerlessModeNotDetachable,
        NotEditableReasonNotFoundContentFile,
    }

    public enum NotEditableStatus { NotEditableTemporary, NotEditablePermanent }

    public enum ChangedAppSettingType
    {
        None, BmlDualMode, Certification, Display, Language, RecordingSetting, Others, HomeNetworkDeviceName, EpgAutoUpdateInformation,
        ClosedCaptionSetting, AutoPowerOnSetting, AutoPowerOffRecordingSetting,
    }

    public enum RemoconSkipType { RemoconSkipTypeNone, RemoconSkipTypeForword, RemoconSkipTypeBack }

    public enum ProcessState { Terminated, Preparing, Running }

    public enum MoveContentsResult
    {
        Success, InProgress, Failure, Cancelled, UnknownContent, AlreadyMoved, AlreadyExist, NotConnected, NotFound, CannotCheckOutNow,
        NotEnoughSpace, UpdatePathFailure,
    }
}
