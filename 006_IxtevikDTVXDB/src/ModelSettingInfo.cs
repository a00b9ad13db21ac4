using System;
using Ixtevik.DTV_X.Config;

namespace Ixtevik.DTV_X.DB
{
    /// <summary>
    /// Settings of the model (MSettingInfo.db). An int of int.MaxValue and a null string mean "not set":
    /// the model then uses its own default.
    /// </summary>
    [Serializable]
    public class ModelSettingInfo : DefaultedInfo
    {
        /// <summary>
        /// ResetDB must set each field listed here. A field left out keeps the CLR default: 0 for
        /// an int, which is not the int.MaxValue "not set" marker.
        /// </summary>
        public bool IsMasterModeOperation;
        public bool IsDBInitialized;
        public int RecordMode;
        public int VideoRenderer;
        public int DxvaMode;
        public int Volume;
        public bool IsMute;
        public string EndpointId;
        public int IldbControl;
        public bool IsSBR;
        public int DualMono;
        public int AudioDecodeMode;
        public bool IsDownmix;
        public string VideoOutputPosition;
        public int VideoWideMode;
        public int Subtitle;
        public int SubtitleLanguageTag;
        public int TextSuper;
        public int TextSuperLanguageTag;
        public bool IsEventRelay;
        public int LastBroadcastType;
        public int LastTRChannel;
        public int LastBSChannel;
        public int LastCSChannel;
        public int LastADTVChannel;
        public bool IsAutoDataCollect;
        public int ChannelServiceID;
        public int VideoComponent;
        public bool IsDateTimeAutoAdjust;
        public bool IsProgramInfoAutoCollect;
        public int AudioComponent;
        public int SkipForwardSec;
        public int SkipRewindSec;
        public int AreaCode;
        public bool IsShowDataCollectingMessage;
        public string RemoteControlNumberTR;
        public string RemoteControlNumberBS;
        public string RemoteControlNumberCS;
        public string RemoconNumberTR;
        public string RemoconNumberBS;
        public string RemoconNumberCS;
        public bool IsCollectDataWhileProgrammedRecording;
        /// <summary>
        /// The window rectangles are stored as strings. Null means none is stored.
        /// </summary>
        public string MainWindowRect;
        public string SubWindowRect;
        public string SettingWindowRect;
        public string WritingWindowRect;
        public string FavoriteChannelList;
        public int SkipType;
        public int VideoBitrateHX;
        public int VideoBitrateHS;
        public int VideoBitrateHL;
        public int VideoBitrateHE;
        public string DBBackupTime;
        public int BackupProcessState;
        public bool EnableLna;
        public int LnbPower;
        public bool EnableAttenuator;
        public bool IsRecordingWithCheckout;
        public int CheckoutType;
        public int DigestPlaySetting;
        public bool RealtimeExtractEnabled;
        public bool IsDetachableContents;
        public int AppSolidMode;
        public bool SolidModeReversalFlag;
        public int EPGViewSize;
        public int ProgramHourHeight;
        public bool IsPermitBrowserConnect;
        public int LimitCountForAutoRsvContents;
        public int LimitDurationForAutoRsvContents;
        public uint ContentIDFromDMS;
        public bool IsRecordingLEDEnabled;
        public bool IsLoginPasswordSaved;
        public bool IsFocusProgramPopup;
        public bool IsCognitiveEnable;
        public bool IsShowRecommend;
        public bool IsSmartSpeakerEnable;
        public string SmartSpeakerDeviceID;
        public string SmartSpeakerDeviceName;
        public string SmartSpeakerDeviceText;
        public string SmartSpeakerTokenCache;
        public bool IsProgramThumbnailEnable;
        public bool AutoBootSetting;
        public bool IsCheckedNtv4kService;

        /// <summary>
        /// Sets every field to its default.
        /// </summary>
        public override void ResetDB(Company company)
        {
            // A bool has no "not set" value, so each one gets a concrete default. Most are false.
            // IsProgramInfoAutoCollect, IsShowDataCollectingMessage, IsPermitBrowserConnect,
            // IsRecordingLEDEnabled, IsFocusProgramPopup, IsShowRecommend and
            // IsProgramThumbnailEnable start as true.
            IsMasterModeOperation = false;
            IsDBInitialized = false;
            // int.MaxValue leaves the choice to the model's own default. It is not a usable value.
            RecordMode = int.MaxValue;
            VideoRenderer = int.MaxValue;
            DxvaMode = int.MaxValue;
            Volume = int.MaxValue;
            IsMute = false;
            EndpointId = null;
            IldbControl = int.MaxValue;
            IsSBR = false;
            DualMono = int.MaxValue;
            AudioDecodeMode = int.MaxValue;
            IsDownmix = false;
            VideoOutputPosition = null;
            VideoWideMode = int.MaxValue;
            Subtitle = int.MaxValue;
            SubtitleLanguageTag = int.MaxValue;
            TextSuper = int.MaxValue;
            TextSuperLanguageTag = int.MaxValue;
            IsEventRelay = false;
            LastBroadcastType = int.MaxValue;
            LastTRChannel = int.MaxValue;
            LastBSChannel = int.MaxValue;
            LastCSChannel = int.MaxValue;
            LastADTVChannel = int.MaxValue;
            IsAutoDataCollect = false;
            ChannelServiceID = int.MaxValue;
            VideoComponent = int.MaxValue;
            IsDateTimeAutoAdjust = false;
            IsProgramInfoAutoCollect = true;
            AudioComponent = int.MaxValue;
            SkipForwardSec = int.MaxValue;
            SkipRewindSec = int.MaxValue;
            AreaCode = int.MaxValue;
            IsShowDataCollectingMessage = true;
            RemoteControlNumberTR = null;
            RemoteControlNumberBS = null;
            RemoteControlNumberCS = null;
            RemoconNumberTR = null;
            RemoconNumberBS = null;
            RemoconNumberCS = null;
            IsCollectDataWhileProgrammedRecording = false;
            MainWindowRect = null;
            SubWindowRect = null;
            SettingWindowRect = null;
            WritingWindowRect = null;
            FavoriteChannelList = null;
            SkipType = int.MaxValue;
            VideoBitrateHX = int.MaxValue;
            VideoBitrateHS = int.MaxValue;
            VideoBitrateHL = int.MaxValue;
            VideoBitrateHE = int.MaxValue;
            DBBackupTime = null;
            BackupProcessState = int.MaxValue;
            EnableLna = false;
            LnbPower = int.MaxValue;
            EnableAttenuator = false;
            IsRecordingWithCheckout = false;
            CheckoutType = int.MaxValue;
            DigestPlaySetting = int.MaxValue;
            // This depends on AppConfig at the time of the reset. It is always false for
            // DigitalTvRestricted. For other destinations it follows the configured default.
            RealtimeExtractEnabled = !AppConfig.AppDestination.Equals(AppDestination.DigitalTvRestricted) && AppConfig.GetDefaultRealtimeExtractEnabled;
            IsDetachableContents = false;
            AppSolidMode = int.MaxValue;
            SolidModeReversalFlag = false;
            EPGViewSize = int.MaxValue;
            ProgramHourHeight = int.MaxValue;
            IsPermitBrowserConnect = true;
            LimitCountForAutoRsvContents = int.MaxValue;
            LimitDurationForAutoRsvContents = int.MaxValue;
            // This field is unsigned, so it resets to uint.MaxValue. A comparison against
            // int.MaxValue would not match it.
            ContentIDFromDMS = uint.MaxValue;
            IsRecordingLEDEnabled = true;
            IsLoginPasswordSaved = false;
            IsFocusProgramPopup = true;
            IsCognitiveEnable = false;
            IsShowRecommend = true;
            IsSmartSpeakerEnable = false;
            SmartSpeakerDeviceID = null;
            SmartSpeakerDeviceName = null;
            SmartSpeakerDeviceText = null;
            SmartSpeakerTokenCache = null;
            IsProgramThumbnailEnable = true;
            AutoBootSetting = false;
            IsCheckedNtv4kService = false;
        }
    }
}
