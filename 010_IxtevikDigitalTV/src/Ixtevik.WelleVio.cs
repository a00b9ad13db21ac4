using System;
using System.Runtime.InteropServices;
using Ixtevik.DigitalTV.Type;
using Ixtevik.ErrorHandling;

#pragma warning disable 1591

namespace Ixtevik.DigitalTV
{
    /// <summary>
    /// System control interface
    /// </summary>
    public interface ISystemControl
    {
        /// <summary>
        /// Get current time
        /// </summary>
        /// <returns>Current time (It is not PC's time)</returns>
        DateTime GetCurrentTime();

        /// <summary>
        /// Get available sound device list
        /// </summary>
        /// <returns>Sound device list</returns>
        SoundDevice[] GetSoundDeviceList();

        /// <summary>
        /// DTV receiver initiarization
        /// </summary>
        void InitializeReceiver();

        /// <summary>
        /// Get low disk space threshold
        /// </summary>
        /// <param name="lowThreshold">Low disk space threshold(free MB)</param>
        /// <param name="veryLowThreshold">Very low disk space threshold(free MB)</param>
        void GetSystemDiskSpaceThreshold(out uint lowThreshold, out uint veryLowThreshold);

        /// <summary>
        /// Set low disk space threshold
        /// </summary>
        /// <param name="lowThreshold">Low disk space threshold(free MB)</param>
        /// <param name="veryLowThreshold">Very low disk space threshold(free MB)</param>
        void SetSystemDiskSpaceThreshold(uint lowThreshold, uint veryLowThreshold);
    }

    /// <summary>
    /// Writing control interface
    /// </summary>
    public interface IWritingControl
    {
        /// <summary>
        /// Get available drives
        /// </summary>
        /// <param name="formatType">format type</param>
        /// <returns>Available drives</returns>
        uint GetAvailableDrives(MediumFormatType formatType);

        /// <summary>
        /// Get drive name
        /// </summary>
        /// <param name="formatType">format type</param>
        /// <param name="driveNumber">drive number</param>
        /// <returns>drive name ("D:\" etc.)</returns>
        string GetDriveName(MediumFormatType formatType, uint driveNumber);

        /// <summary>
        /// Select drive for evacuation
        /// </summary>
        /// <param name="formatType">format type</param>
        /// <param name="driveNumber">drive number</param>
        /// <param name="acquireExclusiveAccess">indicating whether acquire exclusive access(TRUE) or not(FALSE)</param>
        /// <returns>Drive status</returns>
        DriveStatus SelectDrive(MediumFormatType formatType, uint driveNumber, [MarshalAs(UnmanagedType.U1)] bool acquireExclusiveAccess);

        /// <summary>
        /// Select drive for evacuation without acquiring exclusive access
        /// </summary>
        /// <param name="formatType">format type</param>
        /// <param name="driveNumber">drive number</param>
        /// <returns>Drive status</returns>
        DriveStatus SelectDrive(MediumFormatType formatType, uint driveNumber);

        /// <summary>
        /// Get disk info
        /// </summary>
        /// <returns>media info</returns>
        MediumInfo GetMediumInfo();

        /// <summary>
        /// Get the created AV format
        /// </summary>
        /// <returns>AV format info</returns>
        AVFormatInfo GetAVFormatInfo();

        /// <summary>
        /// Get extended file entry.
        /// </summary>
        /// <param name="path">file relative path</param>
        [return: MarshalAs(UnmanagedType.U1)]
        bool GetExtendedFileEntry(string path);

        /// <summary>
        /// Prepare for writing
        /// </summary>
        /// <param name="contentId">content ID</param>
        /// <param name="writingParameter">writing parameters</param>
        /// <param name="intervalList">time interval list</param>
        void PrepareWriting(uint contentId, WritingParameter writingParameter, IntervalList intervalList);

        /// <summary>
        /// Prepare for writing
        /// </summary>
        /// <param name="contentId">content ID</param>
        /// <param name="writingParameter">writing parameters</param>
        void PrepareWriting(uint contentId, WritingParameter writingParameter);

        /// <summary>
        /// Get writing time
        /// </summary>
        /// <returns>writing time</returns>
        TimeSpan GetWritingTime();

        /// <summary>
        /// Get writing volume (KB)
        /// </summary>
        /// <returns>writing volume</returns>
        uint GetWritingVolume();

        /// <summary>
        /// Set time of I-frame which starts a new EVOB
        /// </summary>
        /// <param name="splitTime">split time (sec)</param>
        void SetSplitTime(uint splitTime);

        /// <summary>
        /// Start writing or Adding a writing track
        /// </summary>
        /// <param name="formatDisc">Format or not when there is no writable track</param>
        /// <param name="quickFormat">Quick format or not when format</param>
        void StartWriting([MarshalAs(UnmanagedType.U1)] bool formatDisc, [MarshalAs(UnmanagedType.U1)] bool quickFormat);

        /// <summary>
        /// Start writing or Adding a writing track
        /// </summary>
        /// <param name="formatDisc">Format or not when there is no writable track</param>
        [Obsolete("use StartWriting(Boolean, Boolean)")]
        void StartWriting([MarshalAs(UnmanagedType.U1)]bool formatDisc);

        /// <summary>
        /// Finalize
        /// </summary>
        /// <param name="closeDisc">Close disc or not</param>
        /// <param name="continueWriting">indicating if more tracks can be added to the disc after current writing is done</param>
        void Finalize([MarshalAs(UnmanagedType.U1)] bool closeDisc, [MarshalAs(UnmanagedType.U1)] bool continueWriting);

        /// <summary>
        /// Resume writing
        /// </summary>
        /// <param name="formatDisc">Format or not when there is no writable track</param>
        void ResumeWriting([MarshalAs(UnmanagedType.U1)] bool formatDisc);

        /// <summary>
        /// Abort writing
        /// </summary>
        void AbortWriting();

        /// <summary>
        /// Eject and/or Load Tray
        /// </summary>
        /// <param name="ejectDisc">performs eject action if it is true. otherwise performs load tray action.</param>
        void LoadEjectDisc([MarshalAs(UnmanagedType.U1)] bool ejectDisc);

        /// <summary>
        /// Close Disc
        /// </summary>
        void CloseDisc();

        /// <summary>
        /// Get key validity status
        /// </summary>
        /// <param name="keyType">key type to be checked</param>
        /// <param name="bypassServerConnect">bypass to connect server or not</param>
        /// <returns>key validty check result (WRITING_ERROR_CODE_SUCCESS or any other failed status)</returns>
        WritingErrorCode GetKeyStatus(WritingKeyType keyType, [MarshalAs(UnmanagedType.U1)] bool bypassServerConnect);

        /// <summary>
        /// Request to download key patch
        /// </summary>
        /// <param name="keyType">key type to be downloaded</param>
        /// <exception cref="ErrorCodeException">Failed to connect server</exception>
        /// <exception cref="ErrorCodeException">Communication timeout</exception>
        /// <exception cref="ErrorCodeException">Key is empty(can not download key patch)</exception>
        /// <exception cref="ErrorCodeException">Invalid response</exception>
        /// <exception cref="ErrorCodeException">Exceed key update limit</exception>
        /// <exception cref="ErrorCodeException">Proxy authentication unsupported</exception>
        /// <exception cref="ErrorCodeException">Proxy authentication failure</exception>
        /// <exception cref="ErrorCodeException">Local helper has been broken.</exception>
        void DownloadKeyPatch(WritingKeyType keyType);

        /// <summary>
        /// Truncate title text for specified format.
        /// </summary>
        /// <param name="formatType">media format</param>
        /// <param name="title">original title text</param>
        /// <returns>truncated title text</returns>
        TitleText TruncateTitleText(MediumFormatType formatType, TitleText title);
    }
}

namespace Ixtevik.DigitalTV.Type
{
    using System;

    // ---------------------------------------------------------
    //  Constant Type Enums
    // ---------------------------------------------------------
    #region ConstantEnum
    /// <summary>
    /// Area code
    /// </summary>
    public enum AreaCode
    {
        /// <summary>
        /// The members are listed from highest to lowest value. Values 1 to 9 are unused and None
        /// is 0, so a zero value carries no area. Because the values are fixed numbers, renumbering
        /// them changes the meaning of any stored value.
        /// </summary>
        Okinawa = 62,
        Saga = 61,
        Oita = 60,
        Miyazaki = 59,
        Kagoshima = 58,
        Nagasaki = 57,
        Kumamoto = 56,
        Fukuoka = 55,
        Kochi = 54,
        Tokushima = 53,
        Kagawa = 52,
        Ehime = 51,
        Yamaguchi = 50,
        Tottori = 49,
        Shimane = 48,
        Okayama = 47,
        Hiroshima = 46,
        Shiga = 45,
        Nara = 44,
        Wakayama = 43,
        Hyogo = 42,
        Kyoto = 41,
        Osaka = 40,
        Gifu = 39,
        Mie = 38,
        Toyama = 37,
        Fukui = 36,
        Shizuoka = 35,
        Ishikawa = 34,
        Aichi = 33,
        Yamanashi = 32,
        Niigata = 31,
        Nagano = 30,
        Saitama = 29,
        Tochigi = 28,
        Chiba = 27,
        Ibaraki = 26,
        Gunma = 25,
        Kanagawa = 24,
        Tokyo = 23,
        Aomori = 22,
        Fukushima = 21,
        Iwate = 20,
        Yamagata = 19,
        Akita = 18,
        Miyagi = 17,
        Muroran = 16,
        Kitami = 15,
        Kushiro = 14,
        Obihiro = 13,
        Asahikawa = 12,
        Hakodate = 11,
        Sapporo = 10,
        None = 0,
    };

    /// <summary>
    /// ARIB code
    /// </summary>
    public enum AribErrorCode
    {
        BmlFail = 10,
        BmlNotSupport = 9,
        BmlNotExist = 8,
        CommunicationFail = 7,
        NonsupportChannel = 6,
        AntennaShort = 5,
        InvalidChannel = 4,
        ServiceSuspend = 3,
        SignalZeroLevel = 2,
        SignalLowLevel = 1,
        NonBroadcastChannel = 0,
    };

    /// <summary>
    /// Aspect ratio
    /// </summary>
    public enum AspectRatio
    {
        Normal = 1,
        Wide = 0,
    };

    /// <summary>
    /// Audio resource error code
    /// </summary>
    public enum AudioErrorCode
    {
        InvalidDeviceChange = 1,
        Unknown = 0
    };

    /// <summary>
    /// Audio channel
    /// </summary>
    public enum AudioChannel
    {
        ch_5_1 = 4,
        DualMonoral = 3,
        Stereo = 2,
        Monoral = 1,
        Unknown = 0,
    };

    /// <summary>
    /// Audio decode mode
    /// </summary>
    public enum AudioDecodeMode
    {
        AAC = 2,
        PCM = 1,
        None = 0,
        F1 = 3,
    };

    /// <summary>
    /// Audio encode type
    /// </summary>
    public enum AudioEncodeType
    {
        MPEG1 = 1,
        AC3 = 0,
    };

    /// <summary>
    /// Audio protection error class
    /// </summary>
    public enum AudioProtectionErrorClass
    {
        Other = 0,
        /// <summary>
        /// UnsupportedOutput (2) is declared before ProtectionFrameworkUnavailable (1).
        /// </summary>
        UnsupportedOutput = 2,
        ProtectionFrameworkUnavailable = 1,
    }

    /// <summary>
    /// Bitmap type
    /// </summary>
    [Flags]
    public enum BitmapTypes
    {
        None = 0x00,
        Bml = 0x01,
        AutoDisplayMessage = 0x02,
        Subtitle = 0x04,
        TextSuper = 0x08,
        Embedded = 0x10,
        /// <summary>
        /// All is the OR of every single flag above: 0x01 | 0x02 | 0x04 | 0x08 | 0x10 = 0x1F. A new
        /// flag has to be added to All by hand, or All will leave it out.
        /// </summary>
        All = 0x1F,
    }

    /// <summary>
    /// BML abort reason
    /// </summary>
    public enum BmlAbortReason
    {
        RecordingMode = 0,
        FilePlayingMode = 1,
        InvalidService = 2,
        InternalError = 3,
        Aborted = 4,
        DownloadFailure = 5,
        Timeout = 6,
        TimeoutCasual = 7,
    }

    /// <summary>
    /// Broadcast type
    /// </summary>
    [Flags]
    public enum BroadcastTypes
    {
        None = 0x00,
        TR = 0x01,
        BS = 0x02,
        CS = 0x04,
        /// <summary>
        /// 0x08 is skipped, so OneSegment takes the next bit, 0x10.
        /// </summary>
        OneSegment = 0x10,
        UHF = 0x20,
        /// <summary>
        /// Advanced BS/CS (4K) broadcasting
        /// </summary>
        ADTV = 0x40,
    }

    /// <summary>
    /// Browser error code
    /// </summary>
    public enum BrowserErrorCode
    {
        NoRootCertificate = 0,
        ServerCertificateError = 1,
        CertificateTimeout = 2,
        RootCertificateExpired = 3,
        ServerCertificateExpired = 4,
        ServerCertificateCNFailure = 5,
        CertificateRevoked = 6,
        ServerCertificateInterpolation = 7,
        CertificateChainError = 8,
        Other = 9,
        ResourceAcquireFirst = 10,
        ResourceAcquire = 11,
        ResourceFileNotFound = 12,
        PlayError = 13,
        RecNotEnoughFunds = 14,
        ChannelChangeError = 15,
        ChannelChangeReservation = 16,
        NotConfirm = 17,
        BrowserRestart = 18,
    }

    /// <summary>
    /// Capture device capability
    /// </summary>
    [Flags]
    public enum CaptureDeviceCapability
    {
        None = 0x00000000,
        LowerLayerSwitch = 0x00000001,
        DetectCasRemoval = 0x00000002,
        SaveLNAInfo = 0x00000004,
        SaveLNBInfo = 0x00000008,
        OnBoardTranscoder = 0x00000010,
        /// <summary>
        /// DetachableRecord is 1 &lt;&lt; 16 = 0x10000. Bits 0x20 through 0x8000 stay free between
        /// the low group of flags and this one.
        /// </summary>
        DetachableRecord = 1 << 16,
        KeepAlive = 1 << 17,
        OptionalCard = 1 << 18,
        Board = 1 << 19,
    }

    /// <summary>
    /// Capture device type
    /// </summary>
    public enum CaptureDeviceType
    {
        Other = 0,
        MB86H5x = 1,
        MB86H610_MB86H5x = 2,
        MB86M0x = 3,
        ISDB_S3 = 4,
        Simple = 5,
        Legacy = 6,
        LegacyWireless = 7,
    }

    /// <summary>
    /// CAS error code
    /// </summary>
    public enum CasErrorCode
    {
        NotInserted = 0,
        Unavailable = 1,
        /// <summary>
        /// NotContracted (3) is declared before NoKW (2). Go by the values, not by the order.
        /// </summary>
        NotContracted = 3,
        NoKW = 2,
        ContractExpire = 4,
        Restriction = 5,
        PurchasePeriod = 6,
        DataFull = 7,
        ConnectionFailure = 8,
        RequireExchange = 9,
        Others = 10,
        Invalid = 11,
        CASystemId = 12,
    };

    /// <summary>
    /// CAS state
    /// </summary>
    public enum CasState
    {
        NotInsert = 0,
        Valid = 1,
        Invalid = 2,
        Error = 3,
        Unknown = 4,
    };

    /// <summary>
    /// Character code
    /// </summary>
    public enum CharCode
    {
        None = 0,
        Auto = 1,
        ISDB = 2,
        ISO88591 = 3,
        ISO88592 = 4,
        ISO88593 = 5,
        ISO88594 = 6,
        ISO88595 = 7,
        ISO88596 = 8,
        ISO88597 = 9,
        ISO88598 = 10,
        ISO88599 = 11,
        ASCII = 12,
        Unicode = 13,
        ShiftJIS = 14,
        Other = 15,
    }

    /// <summary>
    /// CharacterSet
    /// </summary>
    public enum CharacterSet
    {
        AribCompatible = 0,
        JISX02132004Compatible = 1,
        OrderOf8bitCharacter = 2,
        UCSBasicSet = 3
    }

    /// <summary>
    /// Character type
    /// </summary>
    public enum CharacterType
    {
        All = 0,
        Number = 1,
        Alphabet = 2,
        Hankaku = 3,
        Zenkaku = 4,
        Katakana = 5,
        Hiragana = 6,
    };

    /// <summary>
    /// Checkout device type
    /// </summary>
    public enum CheckoutDeviceType
    {
        Unknown = 0,
        MGMSProDrive = 1,
        EMPR = 2,
        MSCompliantDrive = 3
    };

    /// <summary>
    /// Checkout error code
    /// </summary>
    public enum CheckoutErrorCode
    {
        Success = 0,
        SuccessFalse = 1,
        MediumFull = 2,
        NoMedium = 3,
        InvalidMediumStatus = 4,
        TemporaryFolderCreationFailed = 5,
        Unexpected = 6,
        OutOfMemory = 7,
        NotFormatted = 8,
        ExceedMaxProgramNumber = 9,
    };

    /// <summary>
    /// Checkout profile
    /// </summary>
    [Flags]
    public enum CheckoutProfile
    {
        /// <summary>
        /// MB is 0 in a [Flags] enum, so it means "no bit set". HasFlag(MB) is true for every
        /// value. Test for MB by equality, not by a bit test.
        /// </summary>
        MB = 0,
        SD = 0x00000001
    };

    /// <summary>
    /// Checkout type
    /// </summary>
    public enum CheckoutType
    {
        None = 0,
        MemoryStick = 1,
        RPL1 = 2,
        RPL3 = 3,
        Basic = 4,
        Recommend = 5,
        Favorite = 6,
        Complete = 7,
    };

    /// <summary>
    /// Condition type
    /// </summary>
    public enum ConditionType
    {
        /// <summary>
        /// OpenBracket and CloseBracket appear to be grouping markers rather than comparisons, and
        /// IsNull and IsNotNull take no value to compare.
        /// </summary>
        NotUse = 0,
        Equal = 1,
        NotEqual = 2,
        MoreThan = 3,
        LessThan = 4,
        OrMore = 5,
        OrLess = 6,
        Like = 7,
        NotLike = 8,
        OpenBracket = 9,
        CloseBracket = 10,
        IsNull = 11,
        IsNotNull = 12
    }

    /// <summary>
    /// Content verification status
    /// </summary>
    public enum ContentVerificationErrorCode
    {
        Success = 0,
        Fail = 1,
        SessionConflict = 2,
        TunerDetached = 3,
    }

    /// <summary>
    /// Contract status
    /// </summary>
    public enum ContractStatus
    {
        /// <summary>
        /// The members have no explicit values, so Unknown is 0, Contract is 1 and NonContract is
        /// 2.
        /// </summary>
        Unknown,
        Contract,
        NonContract
    }

    /// <summary>
    /// Database type
    /// </summary>
    public enum DatabaseType
    {
        /// <summary>
        /// Each value selects one database file, as the trailing comments name.
        /// </summary>
        Programs = 0,              // Programs.db
        StationTV = 1,           // StationTV.db
    }

    /// <summary>
    /// Delete state
    /// </summary>
    public enum DeleteState
    {
        Existing = 0,
        Deleting,
        Deleted,
        MainContentDeleted,
        CheckoutContentDeleted,
    }

    /// <summary>
    /// Deny reason
    /// </summary>
    public enum DenyReason
    {
        Unknown = 0,
        NotSupported = 1,
    }

    /// <summary>
    /// Device mode
    /// </summary>
    public enum DeviceMode
    {
        Unknown = 0,
        PreviewRecord = 2,
        ChannelScan = 3,
        ProgramScan = 4,
        SignalLevel = 5,
        FilePlay = 6,
        Download = 7,
        EmmScan = 8,
        BoardScan = 9,
        Transcode = 10,
        Writing = 11,
        Checkout = 12,
        SdCheckout = 13,
                TotReceive = 14,
        /// <summary>
        /// Idle is 255, well away from the task modes. Value 1 is unused; PreviewRecord starts at
        /// 2.
        /// </summary>
        Idle = 255,
        Record = 15,
        BackgroundRecord = 16,
        Foreground = 17,
        Background = 18,
        Check5Keys = 19,
        Check5KeysForeground = 20,
        PaidBroadcastScan = 21,
        Backup = 22,
        /// <summary>
        /// Transcoding of a recorded file (not of a recording in progress, which is Transcode)
        /// </summary>
        FileTranscode = 23,
        FileTranscodeMF = 24,
    }

    /// <summary>
    /// device type
    /// </summary>
    public enum DeviceType
    {
        Unknown,
        Capture,
        Virtual
    }

    /// <summary>
    /// Display status for (Erasable/ForcedDisplay/EraseDirection)
    /// </summary>
    public enum DisplayStatus
    {
        ErasableDisplay = 0,
        ForcedDisplay = 1,
        EraseDirection = 2
    }

    /// <summary>
    /// Document resolution
    /// </summary>
    public enum DocumentResolution
    {
        Unknown = 0,
        H960V540 = 3,
        H720V480Wide = 4,
        H720V480 = 5
    }

    /// <summary>
    /// Drive status
    /// </summary>
    public enum DriveStatus
    {
        NoError = 0,
        /// <summary>
        /// SelectDrive returns this status. The members after NoError are numbered by position, 1
        /// to 5, so inserting a member changes the meaning of the values after it.
        /// </summary>
        DiscNotSupported,
        DiscIsBad,
        NoDisc,
        NeedFormat,
        WriteProtected
    }

    /// <summary>
    /// Dual mono
    /// </summary>
    public enum DualMono
    {
        Unknown = 0,
        Main = 1, 
        Sub = 2,
        /// <summary>
        /// Each digit of the hexadecimal value holds one channel choice, with Main as 1 and Sub as
        /// 2. MainMain is 0x11 = 17, MainSub is 0x12 = 18, and SubSub is 0x22 = 34.
        /// </summary>
        MainMain = 17,
        MainSub = 18,
        SubSub = 34,
    }

    /// <summary>
    /// Dxva mode
    /// </summary>
    public enum DxvaMode
    {
        FullSoft = 0,
        /// <summary>
        /// Downscale (2) is declared before DXVA (1).
        /// </summary>
        Downscale = 2,
        DXVA = 1,
        DxvaProhibitVGA = 3,
        Auto = 4,
    };

    /// <summary>
    /// EMPR capability
    /// </summary>
    public enum EMPRCapability
    {
        Unknown = 0,
        /// <summary>
        /// The values appear to be grouped by hexadecimal: 0x20_ for MPEG4, 0x21_ for AVC PT, 0x22_
        /// for AVC MB, 0x23_ for AVC SD and 0x24_ for AVC HD. Within each group, the last digit is
        /// the level or variant, so MPEG4Level3 = 515 = 0x203. ISDBTMB stands apart at 0x601.
        /// </summary>
        MPEG4Level1 = 513,
        MPEG4Level2 = 514,
        MPEG4Level3 = 515,
        MPEG4Level4 = 516,
        AVCPTLevel1 = 529,
        AVCPTLevel2 = 530,
        AVCPTLevel3 = 531,
        AVCMBLevel1 = 545,
        AVCMBLevel2 = 546,
        AVCMBLevel3 = 547,
        AVCSD = 561,
        AVCSD24P = 562,
        AVCHD = 577,
        AVCNetworkHD = 578,
        ISDBTMB = 1537
    };

    /// <summary>
    /// EIT type
    /// </summary>
    public enum EitType
    {
        Unknown = 0,
        Present = 1,
        Following = 2,
        Schedule = 3,
        IEPG = 4,
    }

    /// <summary>
    /// Escape character
    /// </summary>
    public enum EscapeCharacter
    {
        None = 0,
        ExclamationMark = 1,
        NumberSign = 2,
        DollarSign = 3,
        Ampersand = 4,
        Asterisk = 5,
        PlusSign = 6,
        MinusSign = 7,
        Slash = 8,
        CommercialAtSign = 9
    }

    /// <summary>
    /// Frc capability
    /// </summary>
    [Flags]
    public enum FRCCapability
    {
        None = 0,
        GraphicsSupport60iTo120p = 0x00000001,
        /// <summary>
        /// The graphics capability uses the low word and the monitor capability uses the high word
        /// (0x10000). Both can be set together.
        /// </summary>
        MonitorRefreshRateIs120HzOrOver = 0x00010000
    };

    /// <summary>
    /// Horizontal align
    /// </summary>
    public enum HorizontalAlign
    {
        Left = 0,
        Center = 1,
        Right = 2,
        NoDirection = 3
    };

    /// <summary>
    /// Hybridcast action code
    /// </summary>
    public enum HybridcastActionCode
    {
        Unknown = 0,
        Start = 1,
        Stop = 2,
        PageLoad = 3
    };

    /// <summary>
    /// Hybridcast error code
    /// </summary>
    public enum HybridcastErrorCode
    {
        Undefined = 0,
        Timeout = 1,
        Fatal = 2,
        InvalidStatus = 3,
        NotSupported = 4,
        NetworkError = 5
    };

    /// <summary>
    /// iCommand access mode
    /// </summary>
    public enum ICommandAccessMode
    {
        Interval = 0,
        TimeSet = 1,
        SecretReservation = 2,
    }

    /// <summary>
    /// iCommand error code
    /// </summary>
    public enum ICommandErrorCode
    {
        /// <summary>
        /// Cause is unable to determined
        /// </summary>
        Other = 5,
        /// <summary>
        /// Server task failure(e.g. host is unreachable)
        /// </summary>
        ServerTaskFailed = 4,
        /// <summary>
        /// Authentication failure. Credential is not valid
        /// </summary>
        AuthenticateFailed = 3,
        /// <summary>
        /// Communication failure between server
        /// </summary>
        ReceiveFailed = 2,
        /// <summary>
        /// Communication failure between server
        /// </summary>
        SendFailed = 1,
        /// <summary>
        /// Unable to connect server(DNS name resolution failure, network is unavailable e.g)
        /// </summary>
        ConnectFailed = 0,
    };

    /// <summary>
    /// Ildb control
    /// </summary>
    public enum IldbControl
    {
        ObeyStream = 0,
        ReferenceOnly = 1,
        Off = 2
    };

    /// <summary>
    /// Key code
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Up = 1,
        Down = 2,
        Left = 3,
        Right = 4,
        Key0 = 5,
        Key1 = 6,
        Key2 = 7,
        Key3 = 8,
        Key4 = 9,
        Key5 = 10,
        Key6 = 11,
        Key7 = 12,
        Key8 = 13,
        Key9 = 14,
        /// <summary>
        /// The number keys follow KeyN = N + 5. For example, Key0 is 5 and Key12 is 17. Bookmark
        /// (100) and the playback keys (1001 and above) sit in separate ranges away from the
        /// remote-control keys.
        /// </summary>
        Key10 = 15,
        Key11 = 16,
        Key12 = 17,
        Enter = 18,
        Back = 19,
        Data = 20,
        Blue = 21,
        Red = 22,
        Green = 23,
        Yellow = 24,
        Bookmark = 100,
        PlayPause = 1001,
        Play = 1002,
        Pause = 1003,
        Stop = 1004,
        FastFwd = 1005,
        Rewind = 1006,
        PageUp = 1007,
        PageDown = 1008,
        Tab = 1009
    };

    /// <summary>
    /// Language code (ISO 639-2 letters packed into an integer)
    /// </summary>
    public enum LanguageCode
    {
        /// <summary>
        /// Each value packs the three lower-case ASCII letters of the code, with the first letter
        /// in the highest byte. For example, JPN = 0x6A706E is 'j' (0x6A), 'p' (0x70) and 'n'
        /// (0x6E).
        /// </summary>
        None = 0,
        JPN = 0x6A706E,
        ENG = 0x656E67,
        DEU = 0x646575,
        FRA = 0x667261,
        ITA = 0x697461,
        RUS = 0x727573,
        ZHO = 0x7A686F,
        KOR = 0x6B6F72,
        SPA = 0x737061,
        Etc = 0x657463,
    }

    /// <summary>
    /// Language tag
    /// </summary>
    public enum LanguageTag
    {
        First,
        Second,
    }

    /// <summary>
    /// Like compare flags
    /// </summary>
    [Flags]
    public enum LikeCompareFlags
    {
        None = 0x00,
        IgnoreCase = 0x01,
        IgnoreKanaType = 0x02,
        IgnoreWidth = 0x04,
    }

    /// <summary>
    /// LNB power
    /// </summary>
    public enum LnbPower
    {
        Off = 0,
        ElevenV = 1,
        FifteenV = 2,
        On = 3,
        Auto = 4,
    }

    /// <summary>
    /// Logo type
    /// </summary>
    public enum Logotype
    {
        SDNormalSmall = 0,
        SDWideSmall = 1,
        HDSmall = 2,
        SDNormalLarge = 3,
        SDWideLarge = 4,
        HDLarge = 5,
    }

    /// <summary>
    /// Medium format type
    /// </summary>
    public enum MediumFormatType
    {
        /// <summary>
        /// GetAvailableDrives, GetDriveName, SelectDrive and TruncateTitleText all take this
        /// format. Unknown is 0.
        /// </summary>
        Unknown = 0,
        Data = 1,
        DVDVR = 2,
        AVCREC = 3,
        BDAV = 4
    }

    /// <summary>
    /// Medium status
    /// </summary>
    public enum MediumStatus
    {
        /// <summary>
        /// Incomplete, Complete and Others take the values 1, 2 and 3 by position.
        /// </summary>
        Empty = 0,
        Incomplete,
        Complete,
        Others
    }

    /// <summary>
    /// Medium type
    /// </summary>
    public enum MediumType
    {
        Unknown = 0,
        CDR,
        /// <summary>
        /// Every member after Unknown is numbered by position, so CDR is 1 and NoDisc is 16. New
        /// media types must go before NoDisc or get explicit values, otherwise stored values will
        /// shift.
        /// </summary>
        CDRW,           // CD-RE
        DVDR,
        DVDRW,          // DVD-RE
        DVDPlusR,
        DVDPlusRW,
        DVDRAM,
        ROM,
        DVDRDL,
        DVDRDLLJ,
        DVDPlusRDL,
        BDR,
        BDRE,
        HDDVDR,
        HDDVDRW,
        NoDisc
    }

    /// <summary>
    /// Order type of IDigitalTVAccess search result
    /// </summary>
    public enum OrderType
    {
        /// <summary>
        /// NotUse is 0, so a default or uninitialised value means no ordering.
        /// </summary>
        NotUse = 0,
        Ascending,
        Descending 
    }

    /// <summary>
    /// Video output capability
    /// </summary>
    [Flags]
    public enum OutputCapability
    {
        None = 0,
        DxvaForMpeg2Video = 1,
        DxvaForH264Video  = 2,
    };

    /// <summary>
    /// Partition priority
    /// </summary>
    public enum PartitionPriority
    {
        None = 0,
        Primary = 1,
        Secondary = 2,
    }

    /// <summary>
    /// Partition type
    /// </summary>
    public enum PartitionType
    {
        Fixed = 0,
        Removable = 1,
        Remote = 2,
        Unknown = 255,
        Recording = 3,
        RecordingDownload = 4,
    }

    /// <summary>
    /// Prefecture Code
    /// </summary>
    public enum PrefectureCode
    {
        /// <summary>
        /// These numbers differ from AreaCode for the same prefecture. For example, Tokyo is 14
        /// here and 23 in AreaCode. Casting one enum to the other gives the wrong region.
        /// </summary>
        Any = 0,
        HokkaidoEast =   1,
        HokkaidoWest =   2,
        Aomori =   3,
        Iwate =   4,
        Miyagi =   5,
        Akita =   6,
        Yamagata =   7,
        Fukushima =   8,
        Ibaraki =  9,
        Tochigi =  10,
        Gunma =  11,
        Saitama =  12,
        Chiba =  13,
        Tokyo  =14,
        Kanagawa = 15,
        Niigata = 16,
        Toyama =  17,
        Ishikawa =  18,
        Fukui =19,
        Yamanashi =20,
        Nagano =  21,
        Gifu = 22,
    
        Shizuoka =  23,
        Aichi =  24,
        Mie= 25,
  
        Shiga =26,
        Kyoto = 27,
        Osaka =  28,
        Hyogo = 29,
        Nara =30,
        Wakayama =31,
        Tottori =32,
        Shimane =33,
        Okayama =34,
        Hiroshima =35,
        Yamaguchi =36,
        Tokushima =37,
        Kagawa =38,
        Ehime =39,
        Kochi =40,
        Fukuoka =  41,
        Saga =42,
        Nagasaki =43,
        Kumamoto =44,
        Oita =45,
        Miyazaki=  46,
        Kagoshima =47,
        Okinawa =48,
        TokyoIsland = 49,
        KagoshimaIsland =  50,
        Unknown = 51,
    }

    /// <summary>
    /// Program scan abort code
    /// </summary>
    public enum ProgramScanAbortCode
    {
        /// <summary>
        /// Values 0 to 7 are all in use. DeviceRemoved is the highest.
        /// </summary>
        User = 0,
        OtherTaskStart = 1,
        ProcessClose = 2,
        Suspend = 3,
        TunerDetached = 4,
        Other = 5,
        StreamError = 6,
        DeviceRemoved =7

    };

    /// <summary>
    /// Program scan error code
    /// </summary>
    public enum ProgramScanErrorCode
    {
        Success = 0,
        AribError = 1,
        DeviceError = 2,
        TunerDetached = 3,
        Other = 4
    }

    /// <summary>
    /// Record state
    /// </summary>
    public enum RecordState
    {
        /// <summary>
        /// RecordState records overall progress. The specific cause is kept separately in
        /// RecordErrorState.
        /// </summary>
        Success	= 0,			// Success
        Progress = 1,			// Progress
        Partial = 2,			//Partial
        Fail = 3,				// Fail
        Prepare = 4,			// Preparing (writer starting, before recording)
    };

    /// <summary>
    /// Record state
    /// </summary>
    public enum RecordErrorState
    {
        /// <summary>
        /// Unknown is -1 so it stays apart from Success (0) and from the error codes, which run
        /// upward from 1.
        /// </summary>
        Unknown = -1,
        Success = 0,			// Success
        UserAbort = 1,			// User abort
        DoubleBooking = 2,	// Double booking
        NotBootProcess = 3,	// Not boot process
        AbsentDevice = 4,	// Absent device
        AbsentEvent = 5,		// Absent event
        EventMovingUp = 6,	// Event moving up
        EventAbort = 7,		// Event abort
        CopyNever = 8,		// Copy never
        BadSignalCondition = 9,	// Bad signal condition
        AbsentCas = 10,		// Absent cas
        AbsentPartition = 11,	// Absent partition
        DiscFull = 12,		// Disc full
        TranscendAppLimit = 13,		// Transcend app limit
        TranscendDeviceLimit = 14,	// Transcend device limit
        ApplicationError = 15,		// App error
        DeviceError = 16,		// Device error
        FileAccessError = 17,		// File access error
        NonContractualEvent = 18,	// Non contractual event
        ChannelScanning = 19,	// ch scan
        ProcessClose = 20,	//process close

        /// <summary>
        /// Values 21 to 27 continue the sequence after ProcessClose with no gap. The blank line
        /// does not separate them into a different range.
        /// </summary>
        TranscodeError = 21,//transcode error
        UvpShort = 22,
        AntennaShort = 23,
        ChannelSelectError = 24, // ch switching error
        TunerDetach = 25, // tuner detached
        NotSupportDevice = 26, // not support device
        DividedFileLimit = 27,// divided file limit 
        DataBroadcastAbsent = 28,	// no data broadcast in the event
        DataTimeout = 29,		// data acquisition timeout
        ExternalDiscFull = 30,	// external disc full
        InternalDiscFull = 31,	// internal disc full
        ReservationTooShort = 32,	// reserved time too short
        DecoderError = 33,		// decoder error
        OsError = 34,			// OS error
        CasVerifyFail = 35,		// CAS verification failed
        DotFail = 36,			// decoder output protection failed
        LowPowerMode = 37,		// stopped by low power mode
        SiAcquireFail = 38,		// SI acquisition failed
        RecordingComplete = 39,	// recording complete

    };

    /// <summary>
    /// Record type
    /// </summary>
    public enum RecordType
    {
        Live = 0,
        DateTime = 1,
        Event = 2,
    }

    /// <summary>
    /// Repeat type
    /// </summary>
    public enum RepeatType
    {
        DateTime = 0,
        /// <summary>
        /// Every week
        /// </summary>
        Series = 1,
        EveryDay = 2,
        /// <summary>
        /// Monday to Friday
        /// </summary>
        Weekday = 3,
        ExceptSunday = 4,
    }

    /// <summary>
    /// Reservation priority
    /// </summary>
    public enum ReservationPriority
    {
        High = 0,
        Middle = 1,
        Low = 2,
    }

    /// <summary>
    /// Reservation state
    /// </summary>
    public enum ReservationState
    {
        Waiting = 0,
        PrepareExecute = 1,
        PreExecute = 2,
        Execute = 3,
        CompleteExecute = 10,
        WaitReserveUpdate = 21,
    }

    /// <summary>
    /// Reservation type
    /// </summary>
    public enum ReservationType
    {
        Preview = 0,
        Record = 1,
    }

    /// <summary>
    /// Restriction flags
    /// </summary>
    [Flags]
    public enum RestrictionFlags
    {
        None = 0x00000000,
        DisableDeviceDetection = 0x00000001,
        DisablePreview = 0x00000002,
        DisableHdcpWait = 0x00000004,
        DisableScreenCaptureDefence = 0x00000008,
        DisableNotifyAudioProtection = 0x00000010,
        /// <summary>
        /// The flags sit in separate groups: 0x01 to 0x10, then 0x1000, then 0x10000 and above.
        /// Each member is a single bit and can be combined with the others.
        /// </summary>
        DisableHybridcast = 0x00001000,
        DisableHotplug = 0x00010000,
        /// <summary>
        /// The three device-limit flags are separate bits, 0x20000, 0x40000 and 0x80000.
        /// </summary>
        UpperLimit1Device = 0x00020000,
        UpperLimit2Device = 0x00040000,
        UpperLimit3Device = 0x00080000,
        Epg = 0x00100000,
        Reserve = 0x00200000,
    }

    /// <summary>
    /// Sample continual drop status
    /// </summary>
    public enum SampleContinualDropStatus
    {
        /// <summary>
        /// OccuredDrop is 0, which is also the default value of an uninitialised field of this
        /// type.
        /// </summary>
        OccuredDrop	= 0,
        ResolvedDrop = 1,
    };

    /// <summary>
    /// Sampling rate
    /// </summary>
    public enum SamplingRate
    {
        Unknown = 0,
        /// <summary>
        /// Only the odd codes 3, 5 and 7 are defined. Any other non-zero value has no name here.
        /// </summary>
        Rate24KHz = 3,
        Rate32KHz = 5,
        Rate48KHz = 7
    }

    /// <summary>
    /// SD-CHECKOUT Profile
    /// </summary>
    [Flags]
    public enum SdCheckoutProfile
    {
        /// <summary>
        /// This is a [Flags] enum, but RPL1 is 0. For any value, HasFlag(RPL1) returns true, so
        /// RPL1 can only be detected by comparing the whole value with 0.
        /// </summary>
        RPL3 = 0x00000001,  //RPL3
        /// <summary>
        /// DEPRECATED: Old profile mode, having no difference from RPL3 in a precisely.
        /// </summary>
        [Obsolete("use ByCheckoutStream")]
        RPL1 = 0x00000000,  //RPL1
        /// <summary>
        /// ByCheckoutStream is bit 0x02 and can be combined with RPL3 (0x01).
        /// </summary>
        ByCheckoutStream = 0x00000002, //ByCheckoutStream
    };

    /// <summary>
    /// SD-CHECKOUT Profile
    /// </summary>
    public enum SdVideoProfile
    {
        Unknown = 0,
        H264MobileVideo = 1,
        ISDBTMobileVideo = 2,
    };

    /// <summary>
    /// Search direction
    /// </summary>
    public enum SearchDirection
    {
        Current = 0,
        Next = 1,
        Previous = 2,
    }

    /// <summary>
    /// Search key
    /// </summary>
    public enum SearchKey
    {
        /// <summary>
        /// Members without an explicit value count on from the one before, so the numbering here is
        /// uneven: BroadcastType through ServiceName are 1 to 4, StartTime is 6, EndTime 7, EventId
        /// 5, and Duration restarts at 8 so that ParentalRate through IsDetachable become 9 to 19.
        /// TransportStreamId jumps to 24, so PrimaryKey is 25. Inserting a member without a value
        /// shifts every later implicit member.
        /// </summary>
        NotUse = 0,
        BroadcastType,
        ServiceId,
        DigitalNumber,
        ServiceName,
        StartTime = 6,
        EndTime,
        /// <summary>
        /// EventId is declared after StartTime and EndTime but fills the gap at 5. The declaration
        /// order is not the numeric order.
        /// </summary>
        EventId = 5,
        /// <summary>
        /// The explicit 8 restarts the count after EventId. Without it, Duration would be 6 and
        /// collide with StartTime.
        /// </summary>
        Duration = 8,
        ParentalRate,
        Genre,
        Subgenre,
        EventName,
        EventDescription,
        ExtendedEventTitle,
        ExtendedEventText,
        Title,
        Keyword,
        EventCharacteristic,
        IsDetachable,
        /// <summary>
        /// Values 20 to 23 are unused. Without this explicit 24, TransportStreamId would take 20
        /// and PrimaryKey would move with it.
        /// </summary>
        TransportStreamId = 24,
        PrimaryKey
    };

    /// <summary>
    /// Search Logic
    /// </summary>
    public enum SearchLogic
    {
        /// <summary>
        /// NotUse is 255, not 0. A zero value selects And.
        /// </summary>
        And			= 0,
        Or				= 1,
        NotUse		= 255,
        
    }

    /// <summary>
    /// Section remove flags
    /// </summary>
    [Flags]
    public enum SectionRemoveFlags
    {
        None = 0x00000000,
        RemoveEit = 0x00000001,
        RemoveEmm = 0x00000002
    }

    /// <summary>
    /// Seek unit
    /// </summary>
    public enum SeekUnit
    {
        GOP,
    }

    /// <summary>
    /// Segment date
    /// </summary>
    public enum SegmentDate
    {
        /// <summary>
        /// The value is the day offset from today: SevenDaysAfter is implicitly 7. These members
        /// get their numbers from their position, so reordering them changes their meaning.
        /// </summary>
        Today = 0,
        Tomorrow,
        DayAfterTomorrow,
        ThreeDaysAfter,
        FourDaysAfter,
        FiveDaysAfter,
        SixDaysAfter,
        SevenDaysAfter
    };

    /// <summary>
    /// Segment time
    /// </summary>
    public enum SegmentTime
    {
        /// <summary>
        /// Each step is a three-hour block, so the block's start hour is the value times 3. For
        /// example, From2100 = 7 gives 7 × 3 = 21. The values run from 0 to 7 implicitly, so the
        /// order of the members must not change.
        /// </summary>
        From0000 = 0,
        From0300,
        From0600,
        From0900,
        From1200,
        From1500,
        From1800,
        From2100
    };

    /// <summary>
    /// Service type
    /// </summary>
    public enum ServiceType
    {
        None = 0,
        TV = 0x01,
        Radio = 0x02,
        /// <summary>
        /// The service types in the 0xA1 to 0xAA range form a block, and Data is 0xC0. Values
        /// between these are unnamed.
        /// </summary>
        TempTV = 0xa1,
        TempRadio = 0xa2, 
        TempData = 0xa3,
        Engineering=0xa4, //a4
        PromotionTV= 0xa5,
        PromotionRadio= 0xa6,
        PromotionData= 0xa7,
        PreStoredData = 0xa8,
        StoredOnly = 0xa9,
        Bookmark =0xaa,
        Data = 0xc0,	// c0
    };

    /// <summary>
    /// Severity
    /// </summary>
    public enum Severity
    {
        NeedRebuildDevice,
        NeedAttachTuner,
        NeedRestartProcess,
        NeedRestartOS
    }

    /// <summary>
    /// Solid auto detect method
    /// </summary>
    public enum SolidAutoDetectMethod
    {
        PictureSimilarity = 0,
        ElementaryStreamIdentifier = 1,
    };

    /// <summary>
    /// Solid mode
    /// </summary>
    public enum SolidMode
    {
        Off = 0,
        SideBySideLeftFirst = 1,
        SideBySideRightFirst = 2,
        SideBySideParallaxBarrier = 3,
        SideBySideLeftOnly = 4,
        SideBySideDivideBitmap = 5,
        SideBySideNvidiaStereo = 6,
        TopAndBottomLeftFirst = 7,
        TopAndBottomRightFirst = 8,
        TopAndBottomParallaxBarrier = 9,
        TopAndBottomLeftOnly = 10,
        TopAndBottomDivideBitmap = 11,
        TopAndBottomNvidiaStereo = 12,
        AutoDetectLeftFirst = 13,
        AutoDetectRightFirst = 14,
        AutoDetectParallaxBarrier = 15,
        AutoDetectLeftOnly = 16,
        AutoDetectDivideBitmap = 17,
        AutoDetectNvidiaStereo = 18,
    };

    /// <summary>
    /// Sound device type
    /// </summary>
    public enum SoundDeviceType
    {
        RemoteNetworkDevice = 0,
        Speakers = 1,
        LineLevel = 2,
        Headphone = 3,
        Microphone = 4,
        Headset = 5,
        Handset = 6,
        UnknownDigital = 7,
        SPDIF = 8,
        DigitalAudioDisplayDevice = 9,
        UnknownFormFactor = 10
    };

    /// <summary>
    /// Storage type
    /// </summary>
    public enum StorageType
    {
        NotExist = 0,
        Unknown = 1,
        MGMSPro = 2,
        EMPR = 3		// EMPR
    }

    /// <summary>
    /// Stream types
    /// </summary>
    [Flags]
    public enum StreamTypes
    {
        None = 0x00,
        Main = 0x01,
        Checkout = 0x02
    }

    /// <summary>
    /// Suspend mode
    /// </summary>
    public enum SuspendMode
    {
        None = 0,
        Sleep = 1,
        Hibernate = 2
    };

    
    /// <summary>
    /// Tot receive error code
    /// </summary>
    public enum TotReceiveErrorCode
    {
        Success = 0,
        Abort = 1,
        IdleDeviceNotFound = 2,
        ServiceNotFound = 3,
        Error = 4,
    }

    /// <summary>
    /// Tracking event
    /// </summary>
    public enum TrackingEvent
    {
        WaitingEventStart = 0,
        WaitingScheduleUpdate = 1,
        ReservationTransferred = 2,
        EventLost = 3,
    }

    /// <summary>
    /// Transcode error
    /// </summary>
    public enum TranscodeError
    {
        Unknown = 0,
        InitializationFailure = 1,
        UnsupportedStream = 2,
        DiscFull = 3,
        AnotherTaskAbort = 4,
        UserAbort = 5,
        DeviceError = 6,
        OutOfMemory = 7      // max file size was over
    };

    /// <summary>
    /// Transcode error state
    /// </summary>
    [Flags]
    public enum TranscodeErrorState
    {
        /// <summary>
        /// Success is 0 in a [Flags] enum, so it means "no error bit set". Check it with equality,
        /// because HasFlag(Success) is always true.
        /// </summary>
        Success = 0x00,
        SdkNotSupport = 0x01,
        DriverNotSupport = 0x02,
        OutOfRange = 0x04,
        InvalidIndex = 0x08,
    }

    /// <summary>
    /// Transcoder type
    /// </summary>
    public enum TranscoderType
    {
        None = 0,
        OnBoard_MB86H5x = 1,
        OnBoard_MB86M0x = 2,
        IntelMediaSdk = 3,
    }

    /// <summary>
    /// Transcoder alternative mode
    /// </summary>
    public enum TranscoderAlternative
    {
        AvoidRecord = 0,
        Fallback = 1,
        IntelMediaSdk = 2,
    }

    /// <summary>
    /// Device disconnection reason
    /// </summary>
    public enum TunerDetachReason
    {
        ServicePortConflict = 0,
        ServerNotFound = 1,
        ServerLockFail = 2,
        /// <summary>
        /// SystemSuspend is declared before Timeout and SocketError but has the value 5. The
        /// declaration order does not match the numeric order.
        /// </summary>
        SystemSuspend = 5,
        Timeout = 3,
        SocketError = 4,
        RouterSuspend = 6,
        GiveUpBeforeConnect = 7,
        ServiceNotFound = 8,
        NoRouterSetting = 9,
        OtherError = 10,
        LegacyWirelessTunerNotFound = 11,
        SoftApNoResponse = 12,
        SettingChange = 13,
    }

    /// <summary>
    /// Vertical align
    /// </summary>
    public enum VerticalAlign
    {
        Top = 0,
        Center = 1,
        Bottom = 2,
        NoDirection = 3
    };

    /// <summary>
    /// Video device code
    /// </summary>
    public enum VideoDeviceCode
    {
        Unknown =  0,
        InvalidDisplayChange = 1
    }

    /// <summary>
    /// Video dimension
    /// </summary>
    public enum VideoDimension
    {
        ThreeDimensionSideBySide = 0,
        TwoDimension = 1,
    };

    /// <summary>
    /// Video protection error class
    /// </summary>
    public enum VideoProtectionErrorClass
    {
        Other = 0,
        ProtectionFrameworkUnavailable = 1,
        HdcpControlFail = 2,
        UnsupportedAnalogOutput = 3,
        DownscaleFailWithDxva = 4,
        GeneralBusWithoutEncryption = 5,
        CloneDisplay = 6,
        RestartPreviewFail = 7,
    }

    /// <summary>
    /// Video encode type
    /// </summary>
    public enum VideoEncodeType
    {
        /// <summary>
        /// Values 1 and 2 have no name in this enum.
        /// </summary>
        Through = 0,
        AvcTranscode = 3,
        ThroughByFallback = 4,
        Uhd = 5,
    };

    /// <summary>
    /// Video renderer
    /// </summary>
    public enum VideoRenderer
    {
        None = 0,
        VMR7,        // The selected renderer is “Default VMR/VMR”
        /// <summary>
        /// VMR7 takes 1 implicitly, EVR is fixed at 3, and DefaultEVR follows at 4. Value 2 is
        /// unused.
        /// </summary>
        EVR = 3,     // The selected renderer is “Enhanced Video Renderer/EVR”
        DefaultEVR,  // The selected renderer is “Default VMR/EVR”
    }

    /// <summary>
    /// Video size
    /// </summary>
    public enum VideoSize
    {
        Original = 0,   // 不明
        H1920V1080 = 1, // 1920 x 1080  HDの標準
        H1440V1080 = 2, // 1440 x 1080 （ex. アナログ4：3TV）
        H960V1080 = 3,  // 960 x 1080 （ex. CS）
        H720V480 = 4,   // 720 x 480（ex. SD）
        H704V480 = 5,   // 704 x 480 （ex. VTRやHVDR）
        H1280V720 = 6   // 1280 x 720（海外用HD）
    };

    /// <summary>
    /// Video wide mode
    /// </summary>
    public enum VideoWideMode
    {
        Normal = 0,
        WideZoom = 1,
        Fit = 2
    };

    /// <summary>
    /// Wifi error code
    /// </summary>
    public enum WifiErrorCode {
		/// <summary>
		/// Success is 0, and all the failure codes run from 1 to 23 without gaps.
		/// </summary>
		Success = 0,
		WiDiIsActive = 1,

		// Router initialization
		RouterInitFail = 2,
		TunerServerNotFound = 3,
		SendRouterSettingFail = 4,
		NoRouterSetting = 5,
		ServiceNotFound = 6,
		AutoConfigServiceNotFound = 7,

		// ******** Detect in TunerServer ********
		WindowsApiTimeout = 8,
		InternalError = 9,
		// ******** Detect in TunerServer ********

		OutOfMemory = 10,
		AdapterNotFound = 11,

		// Tuner HTTP access
		ICSError = 12,
		RouterInitCancel = 13,
		/// <summary>
		/// TunerAccessTimeout (14) is separate from WindowsApiTimeout (8).
		/// </summary>
		TunerAccessTimeout = 14,

		TunerSocketError = 15,
		PortConflict = 16,
		AuthenticateError = 17,
		InvalidLinkLocalAddress = 18,
		TunerLockedError = 19,
		NvramAccessError = 20,
		TunerServerCommandError = 21,
		ICSNotStarted = 22,
		OtherError = 23,
    };

    /// <summary>
    /// Wifi router setting type
    /// </summary>
    public enum WifiRouterSettingType {
		/// <summary>
		/// The trailing comments say which side set the router setting.
		/// </summary>
		User = 0,			///< set by user
		System = 1,		///< set by TunerServer
		Default = 2		///< set by TS in the case notmal
    };

    /// <summary>
    /// Writing error code
    /// </summary>
    public enum WritingErrorCode
    {
        /// <summary>
        /// Members are not declared in numeric order: AacsInitFail (5) and CprmInitFail (10) come
        /// last. Each "Local" code is its non-local code plus 5: AacsExpired 6 and AacsExpiredLocal
        /// 11, AacsWillExpire 7 and 12, AacsRevoked 8 and 13, CprmRevoked 9 and 14, AacsInitFail 5
        /// and CprmInitFail 10. GetKeyStatus returns these codes, and Success (0) is the only
        /// passing result it documents.
        /// </summary>
        Success = 0,
        SuccessFalse = 1,
        Unexpected = 2,
        OutOfMemory = 3,
        InvalidArgument = 4,
        /// <summary>
        /// Expired, will-expire and revoked codes occur in pairs with their "Local" forms. Give any
        /// new code in this family its pair with the same distance of 5.
        /// </summary>
        AacsExpired = 6,
        AacsExpiredLocal = 11,
        AacsRevoked = 8,
        AacsRevokedLocal = 13,
        AacsWillExpire = 7,
        AacsWillExpireLocal = 12,
        CprmRevoked = 9,
        CprmRevokedLocal = 14,
        ServerKeyEmpty = 15,
        ServerInvalidResponse = 16,
        ServerFailedToConnect = 17,
        KeySupportExpired = 18,
        ProxyAuthenticationUnsupported = 19,
        ProxyAuthenticationFailure = 20,
        ExceedMaximumPlaylist = 21,
        ExceedMaximumPlayItem = 22,
        ExceedMaximumChapter = 23,
        InconsistentCharacterCode = 24,
        ShortPlayItem = 25,
        OverlapPlayItem = 26,
        DiscFull = 27,
        TemporaryFolderCreationFailed = 28,
        InvalidDiscStatus = 29,
        AacsInitFail = 5,
        CprmInitFail = 10,
        InvalidPlayItemOrder = 30,
        InvalidChapterOrder = 31,
        InvalidChapterPosition = 32,
        PlayItemIsOutOfRange = 33
    };

    /// <summary>
    /// Writing key Type
    /// </summary>
    public enum WritingKeyType
    {
        /// <summary>
        /// GetKeyStatus and DownloadKeyPatch take this key type.
        /// </summary>
        CPRM = 0,
        AACS = 1
    };
    #endregion
}


#pragma warning restore 1591
