/*
 * Translates values between the view model's broadcast, recording, playback, language and search
 * types and the WebSocket.Data message types, in both directions. Most methods are stateless
 * switch tables that send any unlisted input to a fallback such as None, Other, All, 0 or null, so
 * a new enum member needs its own case or it is folded into that fallback. ToContent,
 * ToReservation, ToProgram, ToService and ToStandbyInfo build nested messages from a
 * ContentMetadata by calling the smaller converters, and turn sentinels such as UInt32.MaxValue,
 * 0xFF and int.MaxValue into null or 0. Some methods query the LayerManager singleton, and the
 * only state the class holds is the Category log tag.
 */
using Ixtevik.CognitiveModel;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.Tracer;
using Ixtevik.WebSocket.Data;
using Ixtevik.DTV_X.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Ixtevik.Common;
using System.Text.RegularExpressions;
using System.Windows;
using Ixtevik.DTV_X.Types;
using LanguageCode = Ixtevik.DigitalTV.Type.LanguageCode;
using LanguageTag = Ixtevik.DigitalTV.Type.LanguageTag;
using ChangedAppSettingType = Ixtevik.DTV_X.Types.ChangedAppSettingType;

namespace Ixtevik.DTV_X.ViewModel.Utility
{
	/// <summary> 
    /// Conver class. 
    ///</summary>
	internal static class Convert
	{
        #region private members
        /// <summary>
        /// Set once by the type initializer, where GetCurrentMethod returns the static constructor,
        /// so DeclaringType is Convert and the tag reads "[VM]:Convert". ToContent, ToWritableInfo
        /// and ToEditableInfo pass it to AppTrace.Error, while ToChannelServiceId and
        /// ToBroadCastStation log under the literal tag "[VM:Convert]" instead, so a log search for
        /// one form misses the other.
        /// </summary>
        private static string Category = "[VM]:" + System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name;
        #endregion

        #region public methods
        #region 변환
        /// <summary>
        /// Gives the number that is written into Service.broadcastType and shifted into program
        /// object IDs by ToProgram. Each of the four known types returns its BroadcastType value as
        /// a uint, and Other or any unlisted value returns 0, so the caller cannot tell an unknown
        /// type from whatever enum member happens to be 0.
        /// </summary>
        public static uint ToBroadcastNum(BroadcastingType type)
        {
            switch (type)
            {
                case BroadcastingType.TR:
                    // The int cast is a constant conversion, so the compiler turns it into the
                    // uint return value only because the enum value is non-negative; a negative
                    // member here would not compile.
                    return (int)Ixtevik.WebSocket.Data.BroadcastType.BroadcastingTypeTR;
                case BroadcastingType.BS:
                    return (int)Ixtevik.WebSocket.Data.BroadcastType.BroadcastingTypeBS;
                case BroadcastingType.CS:
                    return (int)Ixtevik.WebSocket.Data.BroadcastType.BroadcastingTypeCS;
                case BroadcastingType.ADTV:
                    return (int)Ixtevik.WebSocket.Data.BroadcastType.BroadcastingTypeADTV;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Same table as the overload above, keyed by BroadcastTypes instead of BroadcastingType.
        /// ToStandbyInfo uses it for ChannelInfo.BroadcastTypes, and BroadcastTypes.None or any
        /// unlisted value returns 0.
        /// </summary>
        public static uint ToBroadcastNum(BroadcastTypes type)
        {
            switch (type)
            {
                case BroadcastTypes.TR:
                    return (int)Ixtevik.WebSocket.Data.BroadcastType.BroadcastingTypeTR;
                case BroadcastTypes.BS:
                    return (int)Ixtevik.WebSocket.Data.BroadcastType.BroadcastingTypeBS;
                case BroadcastTypes.CS:
                    return (int)Ixtevik.WebSocket.Data.BroadcastType.BroadcastingTypeCS;
                case BroadcastTypes.ADTV:
                    return (int)Ixtevik.WebSocket.Data.BroadcastType.BroadcastingTypeADTV;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Reverse of ToBroadcastType(BroadcastingType). BroadcastType.None and any unknown wire
        /// value become Other, so Other survives a round trip: ToBroadcastType turns it into None
        /// and this method turns None back into Other.
        /// </summary>
        public static BroadcastingType ToBroadcastingType(Ixtevik.WebSocket.Data.BroadcastType type)
        {
            switch (type)
            {
                case Ixtevik.WebSocket.Data.BroadcastType.BroadcastingTypeTR:
                    return BroadcastingType.TR;
                case Ixtevik.WebSocket.Data.BroadcastType.BroadcastingTypeBS:
                    return BroadcastingType.BS;
                case Ixtevik.WebSocket.Data.BroadcastType.BroadcastingTypeCS:
                    return BroadcastingType.CS;
                case Ixtevik.WebSocket.Data.BroadcastType.BroadcastingTypeADTV:
                    return BroadcastingType.ADTV;
                default:
                    return BroadcastingType.Other;
            }
        }
        /// <summary>
        /// Maps the cognitive model's broadcast enum onto BroadcastingType; its non-broadcast
        /// members fall to Other, matching the fallback of the WebSocket overload above.
        /// </summary>
        public static BroadcastingType ToBroadcastingType(Ixtevik.CognitiveModel.Broadcasting type)
        {
            switch (type)
            {
                case Ixtevik.CognitiveModel.Broadcasting.TR:
                    return BroadcastingType.TR;
                case Ixtevik.CognitiveModel.Broadcasting.BS:
                    return BroadcastingType.BS;
                case Ixtevik.CognitiveModel.Broadcasting.CS:
                    return BroadcastingType.CS;
                case Ixtevik.CognitiveModel.Broadcasting.ADTV:
                    return BroadcastingType.ADTV;
                default:
                    return BroadcastingType.Other;
            }
        }
        /// <summary>
        /// Maps the same cognitive model enum onto BroadcastTypes, whose fallback is None rather
        /// than Other; callers that switch on the result need a None branch, not an Other branch.
        /// </summary>
        public static BroadcastTypes ToBroadcastTypes(Ixtevik.CognitiveModel.Broadcasting type)
        {
            switch (type)
            {
                case Ixtevik.CognitiveModel.Broadcasting.TR:
                    return BroadcastTypes.TR;
                case Ixtevik.CognitiveModel.Broadcasting.BS:
                    return BroadcastTypes.BS;
                case Ixtevik.CognitiveModel.Broadcasting.CS:
                    return BroadcastTypes.CS;
                case Ixtevik.CognitiveModel.Broadcasting.ADTV:
                    return BroadcastTypes.ADTV;
                default:
                    return BroadcastTypes.None;
            }
        }
        /// <summary>
        /// Produces the enum form of the broadcast type, where ToBroadcastNum produces the number.
        /// Other and unlisted values give BroadcastType.None.
        /// </summary>
        public static Ixtevik.WebSocket.Data.BroadcastType ToBroadcastType(BroadcastingType type)
        {
            switch (type)
            {
                case BroadcastingType.TR:
                    return Ixtevik.WebSocket.Data.BroadcastType.BroadcastingTypeTR;
                case BroadcastingType.BS:
                    return Ixtevik.WebSocket.Data.BroadcastType.BroadcastingTypeBS;
                case BroadcastingType.CS:
                    return Ixtevik.WebSocket.Data.BroadcastType.BroadcastingTypeCS;
                case BroadcastingType.ADTV:
                    return Ixtevik.WebSocket.Data.BroadcastType.BroadcastingTypeADTV;
                default:
                    return Ixtevik.WebSocket.Data.BroadcastType.None;
            }
        }
        /// <summary>
        /// BroadcastTypes counterpart of the method above; BroadcastTypes.None and unlisted values
        /// give BroadcastType.None, so None round-trips through ToBroadcastTypes unchanged.
        /// </summary>
        public static Ixtevik.WebSocket.Data.BroadcastType ToBroadcastType(BroadcastTypes type)
        {
            switch (type)
            {
                case BroadcastTypes.TR:
                    return Ixtevik.WebSocket.Data.BroadcastType.BroadcastingTypeTR;
                case BroadcastTypes.BS:
                    return Ixtevik.WebSocket.Data.BroadcastType.BroadcastingTypeBS;
                case BroadcastTypes.CS:
                    return Ixtevik.WebSocket.Data.BroadcastType.BroadcastingTypeCS;
                case BroadcastTypes.ADTV:
                    return Ixtevik.WebSocket.Data.BroadcastType.BroadcastingTypeADTV;
                default:
                    return Ixtevik.WebSocket.Data.BroadcastType.None;
            }
        }
        /// <summary>
        /// Reverse of the method above; any wire value other than the four broadcasting types, None
        /// included, gives BroadcastTypes.None.
        /// </summary>
        public static BroadcastTypes ToBroadcastTypes(Ixtevik.WebSocket.Data.BroadcastType type)
        {
            switch (type)
            {
                case Ixtevik.WebSocket.Data.BroadcastType.BroadcastingTypeTR:
                    return BroadcastTypes.TR;
                case Ixtevik.WebSocket.Data.BroadcastType.BroadcastingTypeBS:
                    return BroadcastTypes.BS;
                case Ixtevik.WebSocket.Data.BroadcastType.BroadcastingTypeCS:
                    return BroadcastTypes.CS;
                case Ixtevik.WebSocket.Data.BroadcastType.BroadcastingTypeADTV:
                    return BroadcastTypes.ADTV;
                default:
                    return BroadcastTypes.None;
            }
        }
        /// <summary>
        /// Converts between the two local broadcast enums; ToProgram and ToService call it to pick
        /// the broadcast key for LayerManager.GetSupportRecordQualityList. Other becomes None, so a
        /// service of type Other asks LayerManager for the qualities of None.
        /// </summary>
        public static BroadcastTypes ToBroadcastTypesFromBroadcastingType(BroadcastingType type)
        {
            switch (type)
            {
                case BroadcastingType.TR:
                    return BroadcastTypes.TR;
                case BroadcastingType.BS:
                    return BroadcastTypes.BS;
                case BroadcastingType.CS:
                    return BroadcastTypes.CS;
                case BroadcastingType.ADTV:
                    return BroadcastTypes.ADTV;
                default:
                    return BroadcastTypes.None;
            }
        }
        /// <summary>
        /// Only LogoTypeSmall gives HDSmall; every other listed type and any unlisted value gives
        /// HDLarge, because each case except the small one and the fall-through return the same
        /// value.
        /// </summary>
        public static Logotype ToLogotype(Ixtevik.WebSocket.Data.LogoType type)
        {
            switch(type)
            {
                case Ixtevik.WebSocket.Data.LogoType.LogoTypeLarge:
                    return Logotype.HDLarge;
                case Ixtevik.WebSocket.Data.LogoType.LogoTypeEventLogo:
                    return Logotype.HDLarge;
                case Ixtevik.WebSocket.Data.LogoType.LogoTypeSmall:
                    return Logotype.HDSmall;
                case Ixtevik.WebSocket.Data.LogoType.LogoTypeDefaultBroadcastLogo:
                    return Logotype.HDLarge;
                case Ixtevik.WebSocket.Data.LogoType.LogoTypeOneShow:
                    return Logotype.HDLarge;
                case Ixtevik.WebSocket.Data.LogoType.LogoTypeUHD:
                    return Logotype.HDLarge;
            }
            return Logotype.HDLarge;
        }
        /// <summary>
        /// Chooses the program list for a wire broadcast type; None and unknown values give
        /// ProgramListType.None.
        /// </summary>
        public static ProgramListType ToProgramListType(Ixtevik.WebSocket.Data.BroadcastType type)
        {
            switch (type)
            {
                case Ixtevik.WebSocket.Data.BroadcastType.BroadcastingTypeTR:
                    return ProgramListType.TR;
                case Ixtevik.WebSocket.Data.BroadcastType.BroadcastingTypeBS:
                    return ProgramListType.BS;
                case Ixtevik.WebSocket.Data.BroadcastType.BroadcastingTypeCS:
                    return ProgramListType.CS;
                case Ixtevik.WebSocket.Data.BroadcastType.BroadcastingTypeADTV:
                    return ProgramListType.ADTV;
                default:
                    return ProgramListType.None;
            }
        }
        /// <summary>
        /// Zips two parallel lists by index into Genre entries, dropping every pair whose main code
        /// IsInvalidGenre rejects. sub must hold at least main.Count entries or sub[i] throws
        /// ArgumentOutOfRangeException; extra sub entries are ignored. Example: main [1, 13, 16, 4]
        /// with sub [0, 2, 3, 5] gives [(1, 0), (4, 5)]. An empty main list gives an empty list,
        /// never null.
        /// </summary>
        private static List<Ixtevik.WebSocket.Data.Genre> ToGenreList(List<byte> main, List<byte> sub)
        {
            var genreList = new List<Ixtevik.WebSocket.Data.Genre>();
            for (int i = 0; i < main.Count; i++)
            {
                if (IsInvalidGenre(main[i]))
                {
                    continue;
                }

                // The sub code is copied as it is; only the main code is checked, so an invalid
                // sub under a valid main still reaches the message.
                var genre = new Ixtevik.WebSocket.Data.Genre
                {
                    main = main[i],
                    sub = sub[i],
                };
                genreList.Add(genre);
            }

            return genreList;
        }

        /// <summary>
        /// Same filter as the overload above, fed from DigitalTV.Genre objects; GenreCode is
        /// checked and SubGenreCode copied with it. An empty source gives an empty list.
        /// </summary>
        private static List<Ixtevik.WebSocket.Data.Genre> ToGenreList(List<Ixtevik.DigitalTV.Genre> sourceList)
        {
            var genreList = new List<Ixtevik.WebSocket.Data.Genre>();
            foreach (var source in sourceList)
            {
                if (IsInvalidGenre(source.GenreCode))
                {
                    continue;
                }

                var genre = new Ixtevik.WebSocket.Data.Genre
                {
                    main = source.GenreCode,
                    sub = source.SubGenreCode,
                };
                genreList.Add(genre);
            }

            return genreList;
        }

        /// <summary>
        /// Accepts main codes 0 to 11 and 15 and rejects 12, 13, 14 and everything above 15.
        /// Example: 11 and 15 pass, 13 and 16 are rejected. Both ToGenreList overloads use it, so
        /// changing these bounds changes which genres reach every program message.
        /// </summary>
        private static bool IsInvalidGenre(byte main)
        {
            if (main > 15)
            {
                return true;
            }

            if (12 <= main && main <= 14)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Builds a program message for a CompetitiveProgramData without a ContentMetadata. Fields
        /// that data does not have are fixed: originalNetworkId 0, eventDescription,
        /// extendedItemInfo, parentalRate and program8K null, freeCA false and current true.
        /// recording is true only when Recording is set and Delivering is not, and branchNumber is
        /// sent only when BranchNumberEnabled is true.
        /// </summary>
        public static Ixtevik.WebSocket.Data.Program ToProgram(CompetitiveProgramData source)
        {
            // Computed once because it feeds both the object ID below and
            // serviceInfo.broadcastType, which keeps the two in agreement.
            uint converBroadcastType = ToBroadcastNum(source.BroadCastingType);
            // objectId puts the broadcast number in bits 16 and up and ORs ServiceId into the low
            // bits. Example: broadcast number 2 with ServiceId 0x0401 gives 0x20401. ServiceId
            // must fit in 16 bits to keep the two parts apart, and an unknown broadcast type gives
            // 0, leaving just ServiceId. supportRecordQuality is fetched from LayerManager for the
            // broadcast type, so building this message calls into LayerManager every time.
            var program = new Ixtevik.WebSocket.Data.Program
            {
                objectId = (converBroadcastType << 16) | source.ServiceId,
                eventId = (uint)source.EventId,
                serviceInfo = new Ixtevik.WebSocket.Data.Service
                {
                    objectId = source.ChannelServiceId,
                    previewing = source.Previewing,
                    visible = source.IsFavorite,
                    broadcastType = converBroadcastType,
                    serviceId = source.ServiceId,
                    originalNetworkId = 0,
                    digitalNumber = source.DigitalNumber,
                    branchNumber = source.BranchNumberEnabled ? source.BranchNumber : null as uint?,
                    serviceName = source.ServiceName,
                    supportRecordQuality = ToSupportRecordQualityList(LayerManager.GetInstance().GetSupportRecordQualityList(Convert.ToBroadcastTypesFromBroadcastingType(source.BroadCastingType))),
				},
                eventName = source.EventName,
                eventDescription = null,
                extendedItemInfo = null,
                startDate = source.StartTime.ToUnixTime(),
                endDate = source.EndTime.ToUnixTime(),
                genre = ToGenreList(source.MainGenre, source.SubGenre),
                previewing = source.Previewing,
                recording = !source.Delivering && source.Recording,
				/// UX-2429 対応
				freeCA = false,
				parentalRate = null,
                current = true,
                program8K = null,
            };

            return program;
        }

        /// <summary>
        /// Builds a program message from a ContentMetadata; ToContent, ToReservation and
        /// ToRecommendInfo all go through it. isSimple true leaves out the description and extended
        /// items, which are the only fields it affects. pixRecommend is passed through as given, so
        /// the default null stays null.
        /// </summary>
        public static Ixtevik.WebSocket.Data.Program ToProgram(ContentMetadata cm, bool isSimple = false, bool? pixRecommend = null)
        {
            // eventId prefers ProgramInfo.EventId and uses cm.EventId only when ProgramInfo is
            // null; registerTime is null in that same case. parentalRate 0xFF is sent as null, any
            // other value as is. recording is true only for a recording that is not a delivery.
            // serviceInfo comes from ToService and is null when ChannelServiceId is
            // UInt32.MaxValue.
            var program = new Ixtevik.WebSocket.Data.Program
            {
                objectId = ToProgramId(cm),
                eventId = cm.ProgramInfo != null ? cm.ProgramInfo.EventId : cm.EventId,
                serviceInfo = ToService(cm),
                eventName = cm.EventName,
                eventDescription = isSimple ? null : ReplaceNewLine(cm.EventDescription),
                extendedItemInfo = isSimple ? null : ToExtendedItemList(cm.ExtendItems),
                startDate = cm.ProgramStartTime.ToUnixTime(),
                endDate = cm.ProgramEndTime.ToUnixTime(),
                genre = ToGenreList(cm.GenreInforList),
                recording = !cm.IsDelivery && cm.IsRecording,
                freeCA = cm.FreeCAMode,
                registerTime = cm.ProgramInfo == null ? null : cm.ProgramInfo.RegisterTime.ToUnixTime(),
                parentalRate = cm.ParentalRate == 0xFF ? null : cm.ParentalRate as byte? ,
                recommend = null,
                pixRecommend = pixRecommend,
                program8K = cm.IsProgram8K,
            };

            return program;
        }

        /// <summary>
        /// Wraps the full program (isSimple false) with pixRecommend set to true; both
        /// recommendation points are fixed at 0 and the launch list at null. objectId and
        /// programInfo.objectId both come from ToProgramId, so they are always equal.
        /// </summary>
        public static Ixtevik.WebSocket.Data.RecommendInfo ToRecommendInfo(ContentMetadata cm)
        {
            RecommendInfo recommendInfo = new RecommendInfo
            {
                objectId = ToProgramId(cm), //番組Id,
                programInfo = ToProgram(cm, false, true), // 番組情報(ProgramInfo)
                previewPoint = 0, // おすすめ視聴ポイント
                reservePoint = 0, //おすすめ予約ポイント
                catchupAppLaunchInfoList = null, //おすすめ起動情報(Recommend起動時に指定した、おすすめ起動情報)
            };

            return recommendInfo;
        }
        /// <summary>
        /// Copies service fields from an existing program message. program.serviceInfo must not be
        /// null, which rules out a program built by ToProgram(ContentMetadata) for a service whose
        /// ChannelServiceId is UInt32.MaxValue. objectId, visible, previewing and
        /// supportRecordQuality are left out of the standby service, and originalNetworkId is set
        /// to 0.
        /// </summary>
        public static Ixtevik.WebSocket.Data.StandbyInfo ToStandbyInfo(Ixtevik.WebSocket.Data.ProgramType type, Ixtevik.WebSocket.Data.Program program)
        {
            StandbyInfo standbyInfo = new StandbyInfo
            {
                programType = (uint)type, //番組種別,
                serviceInfo = new Ixtevik.WebSocket.Data.Service
                {
                    broadcastType = program.serviceInfo.broadcastType, // 放送タイプ
                    serviceId = program.serviceInfo.serviceId, // サービスID
                    originalNetworkId = 0, // ネットワークID
                    digitalNumber = program.serviceInfo.digitalNumber, // デジタル論理チャンネル番号
                    branchNumber = program.serviceInfo.branchNumber, // 枝番
                    serviceName = program.serviceInfo.serviceName, // 放送局名
                }, // 放送局情報(Service)
                eventName = program.eventName, // 番組タイトル
            };

            return standbyInfo;
        }

        /// <summary>
        /// Builds standby data for a channel with no program, so eventName is null. BranchNumber 0
        /// is sent as null; unlike ToService, UInt32.MaxValue is not treated as absent and is sent
        /// as is.
        /// </summary>
        public static Ixtevik.WebSocket.Data.StandbyInfo ToStandbyInfo(Ixtevik.WebSocket.Data.ProgramType type, Ixtevik.DigitalTV.ChannelInfo channel)
        {
            StandbyInfo standbyInfo = new StandbyInfo
            {
                programType = (uint)type, //番組種別,
                serviceInfo = new Ixtevik.WebSocket.Data.Service
                {
                    broadcastType = ToBroadcastNum(channel.BroadcastTypes), // 放送タイプ
                    serviceId = channel.ServiceId, // サービスID
                    originalNetworkId = 0, // ネットワークID
                    digitalNumber = channel.DigitalNumber, // デジタル論理チャンネル番号
                    branchNumber = channel.BranchNumber == 0 ? null : (uint?)channel.BranchNumber, // 枝番
                    serviceName = channel.ServiceName, // 放送局名
                }, // 放送局情報(Service)
                eventName = null, // 番組タイトル
            };

            return standbyInfo;
        }

        /// <summary>
        /// Here serviceInfo is whatever ToService returns, including null when the content has no
        /// channel service ID, so callers must accept a standby message without a service.
        /// </summary>
        public static Ixtevik.WebSocket.Data.StandbyInfo ToStandbyInfo(Ixtevik.WebSocket.Data.ProgramType type, ContentMetadata cm)
        {
            StandbyInfo standbyInfo = new StandbyInfo
            {
                programType = (uint)type, //番組種別,
                serviceInfo = Convert.ToService(cm), // 放送局情報(Service)
                eventName = cm.EventName, // 番組タイトル
            };

            return standbyInfo;
        }

        /// <summary>
        /// Returns null, not an empty list, for a null or empty collection, so the message omits
        /// the field instead of sending an empty array. Each item's text has its line breaks
        /// normalised by ReplaceNewLine; ItemName is copied as it is.
        /// </summary>
        private static List<ExtendedItem> ToExtendedItemList(ReadOnlyCollection<ExtendItemInfo> collection)
        {
            if (collection == null || collection.Count == 0)
            {
                return null;
            }

            var list = new List<ExtendedItem>();
            foreach (var item in collection)
            {
                list.Add(new ExtendedItem
                {
                    itemName = item.ItemName,
                    extendedText = ReplaceNewLine(item.ExtendText),
                });
            }

            return list;
        }

        /// <summary>
        /// Null stays null, so optional descriptions pass through without a check at each call
        /// site.
        /// </summary>
        private static string ReplaceNewLine(string source)
        {
            if (source == null)
            {
                return null;
            }

            // The pattern matches CRLF, a lone CR or a lone LF and puts Environment.NewLine in
            // place of each. Because "\r\n?" is tried first, a CRLF pair is one match and is not
            // doubled. Example on Windows: "a\rb\nc\r\nd" becomes "a\r\nb\r\nc\r\nd".
            return System.Text.RegularExpressions.Regex.Replace(source, "\\r\\n?|\\n", Environment.NewLine);
        }

        #endregion

        #region コンテンツ情報
        /// <summary>
        /// Returns null when ChannelServiceId is UInt32.MaxValue, which the standby, program and
        /// reservation builders pass on unchanged. visible and previewing are always null here,
        /// unlike the service built from CompetitiveProgramData. branchNumber is null for both 0
        /// and UInt32.MaxValue. supportRecordQuality needs a LayerManager call and is null when
        /// LayerManager reports no qualities.
        /// </summary>
        public static Ixtevik.WebSocket.Data.Service ToService(ContentMetadata cm)
        {
            if (cm.ChannelServiceId == UInt32.MaxValue)
            {
                return null;
            }

            var service = new Ixtevik.WebSocket.Data.Service
            {
                objectId = cm.ChannelServiceId, //サービスオブジェクトID
                visible = null, // 視聴できる
                previewing = null, // おためし画面中かどうか
                broadcastType = ToBroadcastNum(cm.BroadcastingType), // 放送タイプ
                serviceId = cm.ServiceId, // サービスID
                originalNetworkId = 0, // ネットワークID
                digitalNumber = cm.DigitalNumber, // デジタル論理チャンネル番号
                branchNumber = (cm.BranchNumber == 0 || cm.BranchNumber == uint.MaxValue) ? null : (uint?)cm.BranchNumber, // 枝番
                serviceName = cm.ServiceName, // 放送局名
                supportRecordQuality = ToSupportRecordQualityList(LayerManager.GetInstance().GetSupportRecordQualityList(Convert.ToBroadcastTypesFromBroadcastingType(cm.BroadcastingType))),
            };

            return service;
        }

        /// <summary>
        /// Success, Partial, Progress and Fail map to completion, stopped, recording and failure
        /// codes; any other state gives 0.
        /// </summary>
        public static uint ToRecordStateNum(Ixtevik.DigitalTV.Type.RecordState state)
        {
            switch (state)
            {
                case Ixtevik.DigitalTV.Type.RecordState.Success:
                    return (int)Ixtevik.WebSocket.Data.RecordStateCode.RecordStateCodeCompletion;
                case Ixtevik.DigitalTV.Type.RecordState.Partial:
                    return (int)Ixtevik.WebSocket.Data.RecordStateCode.RecordStateCodeStopped;
                case Ixtevik.DigitalTV.Type.RecordState.Progress:
                    return (int)Ixtevik.WebSocket.Data.RecordStateCode.RecordStateCodeRecording;
                case Ixtevik.DigitalTV.Type.RecordState.Fail:
                    return (int)Ixtevik.WebSocket.Data.RecordStateCode.RecordStateCodeFailure;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Example: code 0 gives 1, code 27 gives 28 and code 29 gives 30. Code 28, anything above
        /// 29 and any negative value give 0. Adding a state to the enum therefore needs this range
        /// widened, or it reaches clients as 0.
        /// </summary>
        public static uint ToRecErrorStateNum(Ixtevik.DigitalTV.Type.RecordErrorState state)
        {
            // 通知用のエラーコードは録画エラー状態の値に1を加えたもの
            int code = (int)state;
            if ((code >= 0 && code <= 27) || code == 29)
            {
                return (uint)(code + 1);
            }

            return 0;
        }

        /// <summary>
        /// Prefers cm.ReservationId, falls back to RecordInfo.ReservationId only when detailed
        /// record info has been loaded, and otherwise returns 0. UInt32.MaxValue at either level
        /// counts as absent, so it never reaches the message. IsGetDetailRecordInfo is tested first
        /// so RecordInfo is not read unless detail was loaded.
        /// </summary>
        private static uint ToReservationId(ContentMetadata cm)
        {
            uint reservationId = 0;
            if (cm.ReservationId != UInt32.MaxValue)
            {
                reservationId = cm.ReservationId;
            }
            else if (cm.IsGetDetailRecordInfo && cm.RecordInfo.ReservationId != UInt32.MaxValue)
            {
                reservationId = cm.RecordInfo.ReservationId;
            }
            return reservationId;
        }

        /// <summary>
        /// Same lookup order as ToReservationId: cm.ProgramId unless it is UInt32.MaxValue, then
        /// the loaded record info's ProgramId when ProgramInfo exists, else 0. ToProgram and
        /// ToRecommendInfo take their objectId from here.
        /// </summary>
        private static uint ToProgramId(ContentMetadata cm)
        {
            uint programId = 0;
            if (cm.ProgramId != UInt32.MaxValue)
            {
                programId = cm.ProgramId;
            }
            else if (cm.IsGetDetailRecordInfo && cm.RecordInfo.ProgramInfo != null)
            {
                programId = cm.RecordInfo.ProgramInfo.ProgramId;
            }

            return programId;
        }

        /// <summary>
        /// DR and DR_FALLBACK both give RecordQualityStandard, so ToRecordMode turns that quality
        /// back into DR, never DR_FALLBACK. Any unlisted mode, RECMODE_NUM included, gives
        /// RecordQualityNone.
        /// </summary>
        public static Ixtevik.WebSocket.Data.RecordQuality ToRecordQuality(Ixtevik.DTV_X.Types.RecordMode mode)
        {
            switch (mode)
            {
                case Ixtevik.DTV_X.Types.RecordMode.DR:
                    return Ixtevik.WebSocket.Data.RecordQuality.RecordQualityStandard;
                case Ixtevik.DTV_X.Types.RecordMode.AVC_H:
                    return Ixtevik.WebSocket.Data.RecordQuality.RecordQualityEco1;
                case Ixtevik.DTV_X.Types.RecordMode.AVC_M:
                    return Ixtevik.WebSocket.Data.RecordQuality.RecordQualityEco2;
                case Ixtevik.DTV_X.Types.RecordMode.AVC_L:
                    return Ixtevik.WebSocket.Data.RecordQuality.RecordQualityAdvanced;
                case Ixtevik.DTV_X.Types.RecordMode.AVC_LL:
                    return Ixtevik.WebSocket.Data.RecordQuality.RecordQualityAdvancedEco1;
                case Ixtevik.DTV_X.Types.RecordMode.DR_FALLBACK:
                    return Ixtevik.WebSocket.Data.RecordQuality.RecordQualityStandard;
                default:
                    return Ixtevik.WebSocket.Data.RecordQuality.RecordQualityNone;
            }
        }

        /// <summary>
        /// The inverse of ToRecordQuality. Any quality not listed, including RecordQualityNone,
        /// gives RECMODE_NUM, which is no mode: callers reject it.
        /// </summary>
        public static Ixtevik.DTV_X.Types.RecordMode ToRecordMode(this Ixtevik.WebSocket.Data.RecordQuality quality)
        {
            switch (quality)
            {
                case Ixtevik.WebSocket.Data.RecordQuality.RecordQualityStandard:
                    return Ixtevik.DTV_X.Types.RecordMode.DR;
                case Ixtevik.WebSocket.Data.RecordQuality.RecordQualityEco1:
                    return Ixtevik.DTV_X.Types.RecordMode.AVC_H;
                case Ixtevik.WebSocket.Data.RecordQuality.RecordQualityEco2:
                    return Ixtevik.DTV_X.Types.RecordMode.AVC_M;
                case Ixtevik.WebSocket.Data.RecordQuality.RecordQualityAdvanced:
                    return Ixtevik.DTV_X.Types.RecordMode.AVC_L;
                case Ixtevik.WebSocket.Data.RecordQuality.RecordQualityAdvancedEco1:
                    return Ixtevik.DTV_X.Types.RecordMode.AVC_LL;
                default:
                    return Ixtevik.DTV_X.Types.RecordMode.RECMODE_NUM;
            }
        }

        /// <summary>
        /// Maps the app-extraction progress of a recording to the wire state: failure becomes
        /// stopped, not started becomes waiting, running becomes analyzing and done becomes
        /// completion; unknown values become None.
        /// </summary>
        private static Ixtevik.WebSocket.Data.ExtractState ToExtractState(AppExtractionState state)
        {
            switch (state)
            {
                case AppExtractionState.ExtractFailed:
                    return Ixtevik.WebSocket.Data.ExtractState.ExtractStateStop;
                case AppExtractionState.NotExtracted:
                    return Ixtevik.WebSocket.Data.ExtractState.ExtractStateWaiting;
                case AppExtractionState.Extracting:
                    return Ixtevik.WebSocket.Data.ExtractState.ExtractStateAnalyzing;
                case AppExtractionState.Extracted:
                    return Ixtevik.WebSocket.Data.ExtractState.ExtractStateCompletion;
                default:
                    return Ixtevik.WebSocket.Data.ExtractState.ExtractStateNone;
            }
        }

        /// <summary>
        /// Maps the chapter edit state of a recording; NotEdited is sent as not started, and
        /// unknown values as None.
        /// </summary>
        private static Ixtevik.WebSocket.Data.ChapterEditState ToChapterEditState(EditorialState state)
        {
            switch (state)
            {
                case EditorialState.NotEdited:
                    return Ixtevik.WebSocket.Data.ChapterEditState.ChapterEditStateNotStarted;
                case EditorialState.Edited:
                    return Ixtevik.WebSocket.Data.ChapterEditState.ChapterEditStateComplete;
                case EditorialState.Editing:
                    return Ixtevik.WebSocket.Data.ChapterEditState.ChapterEditStateExecuting;
                case EditorialState.EditFailed:
                    return Ixtevik.WebSocket.Data.ChapterEditState.ChapterEditStateError;
                default:
                    return Ixtevik.WebSocket.Data.ChapterEditState.ChapterEditStateNone;
            }
        }

        /// <summary>
        /// Null input is logged and returns null. Every nested conversion runs inside the try
        /// block, so an exception from any of them, including the ContentMetadata queries in
        /// ToWritableInfo and ToEditableInfo, is logged and makes the whole call return null
        /// instead of a partial Content.
        /// </summary>
        public static Ixtevik.WebSocket.Data.Content ToContent(ContentMetadata cm)
        {
            if (cm == null)
            {
                AppTrace.Error("[ERROR] ToContent, cm is null", Category);
                return null;
            }

            try
            {
                // recDuration is null for a zero duration and otherwise whole seconds, the
                // fraction cut off by the long cast. copyRemain int.MaxValue is sent as null. With
                // integer sizes, fileSize rounds the byte total to the nearest KB: 1536 bytes give
                // (1536 + 512) / 1024 = 2 and 1535 bytes give 1. programInfo is built with
                // isSimple false and pixRecommend null.
                var content = new Ixtevik.WebSocket.Data.Content
                {
                    objectId = cm.ContentId, // コンテンツオブジェクトID
                    programInfo = ToProgram(cm, false, null), // 番組情報(Program)
                    recStartDate = cm.RecordStartTime.ToUnixTime(), // 録画開始日時
                    recDuration = cm.RecordDuration == TimeSpan.Zero ? null : (long?)cm.RecordDuration.TotalSeconds, // 録画時間
                    playbackState = cm.IsFileWatched ? (uint)Ixtevik.WebSocket.Data.PlaybackState.PlaybackStateComplete : (uint)Ixtevik.WebSocket.Data.PlaybackState.PlaybackStateNotComplete, // 視聴状態
                    resumeOffset = cm.ResumePosition, // 再開位置
                    reservaionId = ToReservationId(cm), // 予約オブジェクトID
                    autoRecordConditionId = (uint)cm.AutoRecordReserveConditionId, // 自動録画対象検索条件オブジェクトID
                    deleteProtected = cm.DeleteProtected, // DELETE禁止
                    recordState = Convert.ToRecordStateNum(cm.RecordState), // 録画状態
                    recErrorState = Convert.ToRecErrorStateNum(cm.RecordErrorState), // 録画状態なぜ？
                    recordQuality = Convert.ToRecordQuality(cm.RecordMode), // 録画画質
                    copyRemain = cm.CopyRemainCount == int.MaxValue ? null : cm.CopyRemainCount as int?, // コピー可能残数 \n -1:無制限 1000:録画直後なので確認対象外(コピーワンスの場合になる。)
                    extractState = Convert.ToExtractState(cm.AppExtractionState), // 状態
                    editState = Convert.ToChapterEditState(cm.EditorialState), // 状態
                    partitionId = cm.RecordParameter.PartitionId1, // パーティションID1
                    partitionConnected = cm.IsPartitionConnected,  // パーティション接続状態
                    detachable = cm.IsDetachable, // デタッチャブルコンテンツかどうか
                    lastPlayTime = null, // 再生完了日時
                    playingState = cm.IsPlaying, // 再生中状態
                    writableInfo = Convert.ToWritableInfo(cm), // ムーブ可能状態情報
                    editableInfo = Convert.ToEditableInfo(cm), // 編集可能状態情報
                    fileSize = ((cm.ContentSize + cm.CheckoutSize + cm.ThumbnailSize) + 512) / 1024, // ファイルサイズ(コンテンツ本体、コンテンツ検査情報、サムネイル情報の合算値、0.5KBは切り上げ)byte→KB
                };

                return content;
            }
            catch(Exception ex)
            {
                // ex.ToString() puts the type, message and stack trace into the log, so the
                // failing nested conversion can be found even though the caller sees only null.
                AppTrace.Error("[ERROR] ToContent: " + ex.ToString(), Category);
                return null;
            }
        }
        #endregion

        #region 予約情報
        /// <summary>
        /// Only Waiting is sent as reserved; every other reservation state is sent as None.
        /// </summary>
        public static Ixtevik.WebSocket.Data.ReservationState ToReservationState(Ixtevik.DigitalTV.Type.ReservationState state)
        {
            switch(state)
            {
                case Ixtevik.DigitalTV.Type.ReservationState.Waiting:
                    return Ixtevik.WebSocket.Data.ReservationState.ReservationStateReserved;
                default:
                    return Ixtevik.WebSocket.Data.ReservationState.ReservationStateNone;
            }
        }

        /// <summary>
        /// Event reservations map to RecordTypeEvent and date/time reservations to RecordTypeTime;
        /// anything else maps to RecordTypeNone.
        /// </summary>
        public static Ixtevik.WebSocket.Data.RecordType ToRecordType(Ixtevik.DigitalTV.Type.RecordType type)
        {
            switch(type)
            {
                case Ixtevik.DigitalTV.Type.RecordType.Event:
                    return Ixtevik.WebSocket.Data.RecordType.RecordTypeEvent;
                case Ixtevik.DigitalTV.Type.RecordType.DateTime:
                    return Ixtevik.WebSocket.Data.RecordType.RecordTypeTime;
                default:
                    return Ixtevik.WebSocket.Data.RecordType.RecordTypeNone;
            }
        }

        /// <summary>
        /// Series repeats are sent as the keyword type, which matches RepeatParameter.searchKey
        /// being filled only for that type; date/time repeats use the time type and anything else
        /// None.
        /// </summary>
        public static Ixtevik.WebSocket.Data.RepeatType ToRepeatType(Ixtevik.DigitalTV.Type.RepeatType type)
        {
            switch(type)
            {
                case Ixtevik.DigitalTV.Type.RepeatType.DateTime:
                    return Ixtevik.WebSocket.Data.RepeatType.RepeatTypeTime;
                case Ixtevik.DigitalTV.Type.RepeatType.Series:
                    return Ixtevik.WebSocket.Data.RepeatType.RepeatTypeKeyword;
                default:
                    return Ixtevik.WebSocket.Data.RepeatType.RepeatTypeNone;
            }
        }

        /// <summary>
        /// Classifies a set of weekdays after removing duplicates. Null, an empty list and all
        /// seven days give EveryDay; one day gives EveryWeek; five days without Saturday or Sunday
        /// give Weekday; six days without Sunday give ExceptSunday. Every other set gives null.
        /// Examples: [Mon, Mon] gives EveryWeek; Monday to Friday gives Weekday; Sunday to Thursday
        /// gives null; Monday and Tuesday give null.
        /// </summary>
        public static AppRepeatType? ToAppRepeatType(this List<System.DayOfWeek> list)
        {
            AppRepeatType? appRepeatType = null;
            if (list == null)
            {
                appRepeatType = AppRepeatType.EveryDay;
                return appRepeatType;
            }
            // Distinct comes before the count, so a repeated day does not push the count into a
            // different case.
            var distinctList = list.Distinct().ToList();
            switch (distinctList.Count)
            {
                case 0:
                    appRepeatType = AppRepeatType.EveryDay;
                    break;
                case 1:
                    appRepeatType = AppRepeatType.EveryWeek;
                    break;
                // Five distinct days hold no weekend day exactly when they are Monday to Friday,
                // so checking Saturday and Sunday is enough.
                case 5:
                    if (!(distinctList.Contains(System.DayOfWeek.Sunday) || distinctList.Contains(System.DayOfWeek.Saturday)))
                    {
                        appRepeatType = AppRepeatType.Weekday;
                    }
                    break;
                // Six distinct days without Sunday can only be Monday to Saturday; six days that
                // leave out another day stay null.
                case 6:
                    if (!(distinctList.Contains(System.DayOfWeek.Sunday)))
                    {
                        appRepeatType = AppRepeatType.ExceptSunday;
                    }
                    break;
                case 7:
                    appRepeatType = AppRepeatType.EveryDay;
                    break;
                default:
                    break;
            }

            return appRepeatType;
        }

        /// <summary>
        /// Returns null when there is no reservation info or it has no repeat parameter, which
        /// ToReservation then sends as an absent repeatParam. duration is cut to whole seconds by
        /// the long cast, and the day list is copied with ToList, so later changes to the message
        /// list do not reach param.
        /// </summary>
        public static Ixtevik.WebSocket.Data.RepeatParameter ToRepeatParameter(ReservationInfoEx info)
        {
            if (info == null || info.RepeatParameter == null)
            {
                return null;
            }

            var param = info.RepeatParameter;
            var repeatParam = new Ixtevik.WebSocket.Data.RepeatParameter
            {
                objectId = param.RepeatId, //リピート情報オブジェクトID
                type = ToRepeatType(param.RepeatType), // リピート種別
                startDate = param.StartTime.ToUnixTime(), // 予約開始時間
                duration = (long)param.Duration.TotalSeconds, // 録画時間
                reserveDayOfWeek = param.ReserveDayOfWeek == null ? null : param.ReserveDayOfWeek.ToList(), // 録画時間に対する曜日指定(Time型限定)
                searchKey = param.SearchString, //　録画キーワード(Keyword型限定)
                repeatMaxCount = param.RepeatMaxCount, // 残有効予約回数
                repeatCount = param.RepeatCount, // 有効予約回数
            };

            return repeatParam;
        }

        /// <summary>
        /// Extension method that assembles a reservation message. recordTargetId stays 0 unless
        /// both ReservationInfo and its RecordParameter exist. ReservationInfo null gives state
        /// None, and ReserveRecordParameter null gives record type None and followRelayProgram
        /// false. programInfo is null when ProgramId is UInt32.MaxValue. duplication is null unless
        /// detailed reserve info was loaded, so clients can tell "unknown" from "not duplicated".
        /// </summary>
        public static Ixtevik.WebSocket.Data.Reservation ToReservation(this ContentMetadata cm)
        {
            uint recordTargetId = 0;
            if (cm.ReservationInfo != null && cm.ReservationInfo.RecordParameter != null)
            {
                recordTargetId = cm.ReservationInfo.RecordParameter.TargetId;
            }

            var reservation = new Ixtevik.WebSocket.Data.Reservation
            {
                objectId = cm.ReservationId, // 予約オブジェクトID
                autoRecordConditionId = (uint)cm.AutoRecordReserveConditionId, // 自動録画対象キーワードオブジェクトID
                reservationState = cm.ReservationInfo == null ? Ixtevik.WebSocket.Data.ReservationState.ReservationStateNone : Convert.ToReservationState(cm.ReservationInfo.ReservationState), // 予約状態
                recordType = cm.ReserveRecordParameter == null ? Ixtevik.WebSocket.Data.RecordType.RecordTypeNone : Convert.ToRecordType(cm.ReserveRecordParameter.RecordType), // 録画種別
                recordTargetId = recordTargetId, // 録画対象番組ID(録画種別:EVENTの場合のみ)
                recordQuality = Convert.ToRecordQuality(cm.ReserveRecordMode), // 録画画質
                serviceInfo = Convert.ToService(cm), // 放送局情報(Service)
                programInfo = cm.ProgramId == UInt32.MaxValue ? null : Convert.ToProgram(cm), // 番組情報(Program)
                repeatParam = Convert.ToRepeatParameter(cm.ReservationInfo),  // 録画リピート情報(録画種別:REPEATの場合のみ)
                startDate = cm.ReserveStartTime.ToUnixTime(), // 予約開始時間
                duration = (long)cm.ReserveDuration.TotalSeconds, // 録画時間
                duplication = cm.IsGetDetailReserveInfo ? cm.IsDuplicatedReservation : null as bool?, // 予約重複の有無
                detachable = cm.ReserveIsDetachable, // デタッチャブル録画指定があるかどうか
                followRelayProgram = cm.ReserveRecordParameter != null && cm.ReserveRecordParameter.TrackingEvent, // イベント追従ON/OFF
            };

            return reservation;
        }

        /// <summary>
        /// Record終了モード
        /// </summary>
        public static RecOffTimerType ToRecOffTimerType(Ixtevik.WebSocket.Data.LiveRecordingMode mode)
        {
            // LiveRecordingModeNotSelect and any unlisted mode both give UnLimited, so recording
            // without a chosen end mode is never cut off by this conversion.
            switch (mode)
            {
                case Ixtevik.WebSocket.Data.LiveRecordingMode.LiveRecordingModeNotSelect:
                    return RecOffTimerType.UnLimited;
                case Ixtevik.WebSocket.Data.LiveRecordingMode.LiveRecordingModeThisEvent:
                    return RecOffTimerType.EndOfEvent;
                case Ixtevik.WebSocket.Data.LiveRecordingMode.LiveRecordingModeNextEvent:
                    return RecOffTimerType.EndOfNextEvent;
                default:
                    return RecOffTimerType.UnLimited;
            }
        }
        #endregion

        #region その他
        /// <summary>
        /// Normal, skip and digest map one to one; any other play mode gives PlayType.Other.
        /// </summary>
        public static PlayType ToPlayType(Ixtevik.WebSocket.Data.PlayMode mode)
        {
            switch (mode)
            {
                case Ixtevik.WebSocket.Data.PlayMode.PlayModeNormal:
                    return PlayType.Normal;
                case Ixtevik.WebSocket.Data.PlayMode.PlayModeSkip:
                    return PlayType.Skip;
                case Ixtevik.WebSocket.Data.PlayMode.PlayModeDigest:
                    return PlayType.Digest;
                default:
                    return PlayType.Other;
            }
        }

        /// <summary>
        /// Keeps two empty results apart: LanguageCode.None gives SubtitleType.None, while a code
        /// outside the table gives SubtitleType.Off. ToLanguageCode(SubtitleType) sends both None
        /// and Off as LanguageCodeNone.
        /// </summary>
        public static SubtitleType ToSubtitleType(LanguageCode code)
        {
            switch (code)
            {
                case LanguageCode.JPN:
                    return SubtitleType.Jpn;
                case LanguageCode.ENG:
                    return SubtitleType.Eng;
                case LanguageCode.DEU:
                    return SubtitleType.Deu;
                case LanguageCode.FRA:
                    return SubtitleType.Fra;
                case LanguageCode.ITA:
                    return SubtitleType.Ita;
                case LanguageCode.RUS:
                    return SubtitleType.Rus;
                case LanguageCode.ZHO:
                    return SubtitleType.Zho;
                case LanguageCode.KOR:
                    return SubtitleType.Kor;
                case LanguageCode.SPA:
                    return SubtitleType.Spa;
                case LanguageCode.Etc:
                    return SubtitleType.Etc;
                case LanguageCode.None:
                    return SubtitleType.None;
                default:
                    return SubtitleType.Off;
            }
        }

        /// <summary>
        /// First and Second become main and sub; any other tag becomes LanguageTagNone.
        /// </summary>
        public static Ixtevik.WebSocket.Data.LanguageTag ToLanguageTag(LanguageTag tag)
        {
            switch (tag)
            {
                case LanguageTag.First:
                    return Ixtevik.WebSocket.Data.LanguageTag.LanguageTagMain;
                case LanguageTag.Second:
                    return Ixtevik.WebSocket.Data.LanguageTag.LanguageTagSub;
                default:
                    return Ixtevik.WebSocket.Data.LanguageTag.LanguageTagNone;
            }
        }

        /// <summary>
        /// Reverse of the method above; it returns null instead of a default, so a caller can tell
        /// "no tag given" from a real tag and must check before using the value.
        /// </summary>
        public static LanguageTag? ToLanguageTag(Ixtevik.WebSocket.Data.LanguageTag tag)
        {
            switch (tag)
            {
                case Ixtevik.WebSocket.Data.LanguageTag.LanguageTagMain:
                    return LanguageTag.First;
                case Ixtevik.WebSocket.Data.LanguageTag.LanguageTagSub:
                    return LanguageTag.Second;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Mix is sent to the device as MainSub, the combined output; unknown modes become Unknown.
        /// </summary>
        public static Ixtevik.DigitalTV.Type.DualMono ToDualMono(Ixtevik.WebSocket.Data.DualMonoMode mode)
        {
            switch (mode)
            {
                case Ixtevik.WebSocket.Data.DualMonoMode.DualMonoModeMain:
                    return Ixtevik.DigitalTV.Type.DualMono.Main;
                case Ixtevik.WebSocket.Data.DualMonoMode.DualMonoModeSub:
                    return Ixtevik.DigitalTV.Type.DualMono.Sub;
                case Ixtevik.WebSocket.Data.DualMonoMode.DualMonoModeMix:
                    return Ixtevik.DigitalTV.Type.DualMono.MainSub;
                default:
                    return Ixtevik.DigitalTV.Type.DualMono.Unknown;
            }
        }

        /// <summary>
        /// LanguageCode.None has no case and reaches the default, so it and any unknown code both
        /// give LanguageCodeNone.
        /// </summary>
        public static Ixtevik.WebSocket.Data.LanguageCode ToLanguageCode(LanguageCode code)
        {
            switch (code)
            {
                case LanguageCode.JPN:
                    return Ixtevik.WebSocket.Data.LanguageCode.LanguageCodeJpn;
                case LanguageCode.ENG:
                    return Ixtevik.WebSocket.Data.LanguageCode.LanguageCodeEng;
                case LanguageCode.DEU:
                    return Ixtevik.WebSocket.Data.LanguageCode.LanguageCodeDeu;
                case LanguageCode.FRA:
                    return Ixtevik.WebSocket.Data.LanguageCode.LanguageCodeFra;
                case LanguageCode.ITA:
                    return Ixtevik.WebSocket.Data.LanguageCode.LanguageCodeIta;
                case LanguageCode.RUS:
                    return Ixtevik.WebSocket.Data.LanguageCode.LanguageCodeRus;
                case LanguageCode.ZHO:
                    return Ixtevik.WebSocket.Data.LanguageCode.LanguageCodeZho;
                case LanguageCode.KOR:
                    return Ixtevik.WebSocket.Data.LanguageCode.LanguageCodeKor;
                case LanguageCode.SPA:
                    return Ixtevik.WebSocket.Data.LanguageCode.LanguageCodeSpa;
                case LanguageCode.Etc:
                    return Ixtevik.WebSocket.Data.LanguageCode.LanguageCodeEtc;
                default:
                    return Ixtevik.WebSocket.Data.LanguageCode.LanguageCodeNone;
            }
        }

        /// <summary>
        /// Off, None and any unlisted subtitle type all give LanguageCodeNone, so subtitles
        /// switched off and no subtitle language look the same on the wire.
        /// </summary>
        public static Ixtevik.WebSocket.Data.LanguageCode ToLanguageCode(SubtitleType type)
        {
            switch (type)
            {
                case SubtitleType.Jpn:
                    return Ixtevik.WebSocket.Data.LanguageCode.LanguageCodeJpn;
                case SubtitleType.Eng:
                    return Ixtevik.WebSocket.Data.LanguageCode.LanguageCodeEng;
                case SubtitleType.Deu:
                    return Ixtevik.WebSocket.Data.LanguageCode.LanguageCodeDeu;
                case SubtitleType.Fra:
                    return Ixtevik.WebSocket.Data.LanguageCode.LanguageCodeFra;
                case SubtitleType.Ita:
                    return Ixtevik.WebSocket.Data.LanguageCode.LanguageCodeIta;
                case SubtitleType.Rus:
                    return Ixtevik.WebSocket.Data.LanguageCode.LanguageCodeRus;
                case SubtitleType.Zho:
                    return Ixtevik.WebSocket.Data.LanguageCode.LanguageCodeZho;
                case SubtitleType.Kor:
                    return Ixtevik.WebSocket.Data.LanguageCode.LanguageCodeKor;
                case SubtitleType.Spa:
                    return Ixtevik.WebSocket.Data.LanguageCode.LanguageCodeSpa;
                case SubtitleType.Etc:
                    return Ixtevik.WebSocket.Data.LanguageCode.LanguageCodeEtc;
                default:
                    return Ixtevik.WebSocket.Data.LanguageCode.LanguageCodeNone;
            }
        }

        /// <summary>
        /// The first code is always added, even when it converts to LanguageCodeNone, so the list
        /// never comes back empty; the second is added only when it converts to something other
        /// than None. Example: Code1 JPN and Code2 None give [Jpn]; Code1 JPN and Code2 ENG give
        /// [Jpn, Eng].
        /// </summary>
        public static List<Ixtevik.WebSocket.Data.LanguageCode> ToLanguageCodeList(AudioComponentInfo info)
        {
            var languageCodeList = new List<Ixtevik.WebSocket.Data.LanguageCode>();

            languageCodeList.Add(Convert.ToLanguageCode(info.Code1));
            var secondLanguageCode = Convert.ToLanguageCode(info.Code2);
            if (secondLanguageCode != Ixtevik.WebSocket.Data.LanguageCode.LanguageCodeNone)
            {
                languageCodeList.Add(secondLanguageCode);
            }

            return languageCodeList;
        }

        /// <summary>
        /// Reverse of ToDualMono: MainSub is sent as Mix, and Unknown or any unlisted value as
        /// None.
        /// </summary>
        public static Ixtevik.WebSocket.Data.DualMonoMode ToDualMonoMode(DualMono dualMono)
        {
            switch (dualMono)
            {
                case DualMono.Main:
                    return Ixtevik.WebSocket.Data.DualMonoMode.DualMonoModeMain;
                case DualMono.Sub:
                    return Ixtevik.WebSocket.Data.DualMonoMode.DualMonoModeSub;
                case DualMono.MainSub:
                    return Ixtevik.WebSocket.Data.DualMonoMode.DualMonoModeMix;
                default:
                    return Ixtevik.WebSocket.Data.DualMonoMode.DualMonoModeNone;
            }
        }

        /// <summary>
        /// Each trick-play mode has its own play state; a mode outside the table is sent as
        /// PlayStateNone.
        /// </summary>
        public static Ixtevik.WebSocket.Data.PlayState ToPlayState(TrickPlayMode mode)
        {
            switch (mode)
            {
                case TrickPlayMode.Idle:
                    return Ixtevik.WebSocket.Data.PlayState.PlayStateIdle;
                case TrickPlayMode.Play:
                    return Ixtevik.WebSocket.Data.PlayState.PlayStatePlay;
                case TrickPlayMode.Pause:
                    return Ixtevik.WebSocket.Data.PlayState.PlayStatePause;
                case TrickPlayMode.SlowPlay:
                    return Ixtevik.WebSocket.Data.PlayState.PlayStateSlowPlay;
                case TrickPlayMode.QuickPlay:
                    return Ixtevik.WebSocket.Data.PlayState.PlayStateQuickPlay;
                case TrickPlayMode.FastForward:
                    return Ixtevik.WebSocket.Data.PlayState.PlayStateFastForward;
                case TrickPlayMode.FastReverse:
                    return Ixtevik.WebSocket.Data.PlayState.PlayStateFastReverse;
                default:
                    return Ixtevik.WebSocket.Data.PlayState.PlayStateNone;
            }
        }

        /// <summary>
        /// Only normal speed and the two 10-step speeds have wire values; any other rate gives
        /// PlayRateNone, which hides every other speed from clients.
        /// </summary>
        public static Ixtevik.WebSocket.Data.PlayRate ToPlayRate(PlayRateType type)
        {
            switch (type)
            {
                case Ixtevik.DTV_X.Types.PlayRateType.Normal:
                    return Ixtevik.WebSocket.Data.PlayRate.PlayRateNormalSpeed;
                case Ixtevik.DTV_X.Types.PlayRateType.Rewind_10:
                    return Ixtevik.WebSocket.Data.PlayRate.PlayRateFastReverse10;
                case Ixtevik.DTV_X.Types.PlayRateType.FastForward_10:
                    return Ixtevik.WebSocket.Data.PlayRate.PlayRateFastForward10;
                default:
                    return Ixtevik.WebSocket.Data.PlayRate.PlayRateNone;
            }
        }
        #endregion

        #region 検索条件
        /// <summary>
        /// The search-condition converters from here on come in forward and reverse pairs. The
        /// forward direction keeps All and turns unknowns into None; the reverse direction turns
        /// All, None and unknowns into All. A None sent out therefore comes back as All after a
        /// round trip.
        /// </summary>
        private static ContentSearchCondition.ViewedState ToViewedState(CommonSearchCondition.IsWatchingType type)
        {
            switch (type)
            {
                case CommonSearchCondition.IsWatchingType.All:
                    return ContentSearchCondition.ViewedState.ViewedStateAll;
                case CommonSearchCondition.IsWatchingType.AfterWatch:
                    return ContentSearchCondition.ViewedState.ViewedStateWatched;
                case CommonSearchCondition.IsWatchingType.BeforeWatch:
                    return ContentSearchCondition.ViewedState.ViewedStateNotWatched;
                default:
                    return ContentSearchCondition.ViewedState.ViewedStateNone;
            }
        }

        /// <summary>
        /// Protection filter: All, NotProtected and Protected map across, and unknown values become
        /// ContentProtectStateNone.
        /// </summary>
        private static ContentSearchCondition.ContentProtectState ToContentProtectState(CommonSearchCondition.IsProtectedType type)
        {
            switch (type)
            {
                case CommonSearchCondition.IsProtectedType.All:
                    return ContentSearchCondition.ContentProtectState.ContentProtectStateAll;
                case CommonSearchCondition.IsProtectedType.NotProtected:
                    return ContentSearchCondition.ContentProtectState.ContentProtectStateNotProtect;
                case CommonSearchCondition.IsProtectedType.Protected:
                    return ContentSearchCondition.ContentProtectState.ContentProtectStateProtect;
                default:
                    return ContentSearchCondition.ContentProtectState.ContentProtectStateNone;
            }
        }

        /// <summary>
        /// Partial results are sent as RecordResultPartialFail; unknown values become
        /// RecordResultNone.
        /// </summary>
        private static ContentSearchCondition.RecordResult ToRecordResult(CommonSearchCondition.RecordResultType type)
        {
            switch (type)
            {
                case CommonSearchCondition.RecordResultType.All:
                    return ContentSearchCondition.RecordResult.RecordResultAll;
                case CommonSearchCondition.RecordResultType.Fail:
                    return ContentSearchCondition.RecordResult.RecordResultFail;
                case CommonSearchCondition.RecordResultType.Partial:
                    return ContentSearchCondition.RecordResult.RecordResultPartialFail;
                case CommonSearchCondition.RecordResultType.Success:
                    return ContentSearchCondition.RecordResult.RecordResultSuccess;
                default:
                    return ContentSearchCondition.RecordResult.RecordResultNone;
            }
        }

        /// <summary>
        /// The search broadcast filter, separate from the BroadcastType enums above; All is kept as
        /// its own value and unknown values become BroadcastWaveTypeNone.
        /// </summary>
        private static SearchCondition.BroadcastWaveType ToBroadcastWaveType(CommonSearchCondition.BroadcastType type)
        {
            switch (type)
            {
                case CommonSearchCondition.BroadcastType.All:
                    return SearchCondition.BroadcastWaveType.BroadcastWaveTypeAll;
                case CommonSearchCondition.BroadcastType.TR:
                    return SearchCondition.BroadcastWaveType.BroadcastWaveTypeTR;
                case CommonSearchCondition.BroadcastType.BS:
                    return SearchCondition.BroadcastWaveType.BroadcastWaveTypeBS;
                case CommonSearchCondition.BroadcastType.CS:
                    return SearchCondition.BroadcastWaveType.BroadcastWaveTypeCS;
                case CommonSearchCondition.BroadcastType.ADTV:
                    return SearchCondition.BroadcastWaveType.BroadcastWaveTypeADTV;
                default:
                    return SearchCondition.BroadcastWaveType.BroadcastWaveTypeNone;
            }
        }

        /// <summary>
        /// NotSelect is sent as FreeCaModeIdling, and ToIsFreeCAMode maps it back, so it survives a
        /// round trip.
        /// </summary>
        private static SearchCondition.FreeCaMode ToFreeCaMode(CommonSearchCondition.IsFreeCAMode mode)
        {
            switch (mode)
            {
                case CommonSearchCondition.IsFreeCAMode.All:
                    return SearchCondition.FreeCaMode.FreeCaModeAll;
                case CommonSearchCondition.IsFreeCAMode.Free:
                    return SearchCondition.FreeCaMode.FreeCaModeFree;
                case CommonSearchCondition.IsFreeCAMode.Pay:
                    return SearchCondition.FreeCaMode.FreeCaModePay;
                case CommonSearchCondition.IsFreeCAMode.NotSelect:
                    return SearchCondition.FreeCaMode.FreeCaModeIdling;
                default:
                    return SearchCondition.FreeCaMode.FreeCaModeNone;
            }
        }

        /// <summary>
        /// Time-of-day filter; the input spelling Earlymorning maps to EarlyMorning, and unknown
        /// zones become TimeZoneNone.
        /// </summary>
        private static SearchCondition.TimeZone ToTimeZone(CommonSearchCondition.TimeZone zone)
        {
            switch (zone)
            {
                case CommonSearchCondition.TimeZone.All:
                    return SearchCondition.TimeZone.TimeZoneAll;
                case CommonSearchCondition.TimeZone.Earlymorning:
                    return SearchCondition.TimeZone.TimeZoneEarlyMorning;
                case CommonSearchCondition.TimeZone.Morning:
                    return SearchCondition.TimeZone.TimeZoneMorning;
                case CommonSearchCondition.TimeZone.Noon:
                    return SearchCondition.TimeZone.TimeZoneNoon;
                case CommonSearchCondition.TimeZone.Evening:
                    return SearchCondition.TimeZone.TimeZoneEvening;
                case CommonSearchCondition.TimeZone.Night:
                    return SearchCondition.TimeZone.TimeZoneNight;
                case CommonSearchCondition.TimeZone.Midnight:
                    return SearchCondition.TimeZone.TimeZoneMidnight;
                default:
                    return SearchCondition.TimeZone.TimeZoneNone;
            }
        }

        /// <summary>
        /// Public unlike its neighbours; it maps a single weekday or All, and an unlisted value
        /// gives DayOfTheWeekNone.
        /// </summary>
        public static SearchCondition.DayOfTheWeek ToDayOfTheWeek(CommonSearchCondition.WeekDay weekDay)
        {
            switch (weekDay)
            {
                case CommonSearchCondition.WeekDay.All:
                    return SearchCondition.DayOfTheWeek.DayOfTheWeekAll;
                case CommonSearchCondition.WeekDay.Sunday:
                    return SearchCondition.DayOfTheWeek.DayOfTheWeekSun;
                case CommonSearchCondition.WeekDay.Monday:
                    return SearchCondition.DayOfTheWeek.DayOfTheWeekMon;
                case CommonSearchCondition.WeekDay.Tuesday:
                    return SearchCondition.DayOfTheWeek.DayOfTheWeekTue;
                case CommonSearchCondition.WeekDay.Wednesday:
                    return SearchCondition.DayOfTheWeek.DayOfTheWeekWed;
                case CommonSearchCondition.WeekDay.Thursday:
                    return SearchCondition.DayOfTheWeek.DayOfTheWeekThu;
                case CommonSearchCondition.WeekDay.Friday:
                    return SearchCondition.DayOfTheWeek.DayOfTheWeekFri;
                case CommonSearchCondition.WeekDay.Saturday:
                    return SearchCondition.DayOfTheWeek.DayOfTheWeekSat;
                default:
                    return SearchCondition.DayOfTheWeek.DayOfTheWeekNone;
            }
        }

        /// <summary>
        /// Finds the channel service ID of a station by asking LayerManager for the full service
        /// list. Returns 0 without a query when ServiceId is 0, and also returns 0 when the query
        /// fails, the list is null, nothing matches or an exception is thrown; the exception is
        /// logged and not rethrown. ToBroadCastStation performs the reverse lookup.
        /// </summary>
        private static uint ToChannelServiceId(CommonSearchCondition.BroadCastStation station)
        {
            uint channelServiceId = 0;
            if (station.ServiceId == 0)
            {
                return channelServiceId;
            }
            try
            {
                List<Ixtevik.DigitalTV.ChannelInfo> channelInfoList;
                // A non-zero result counts as failure; only 0 with a non-null list is searched.
                int result = LayerManager.GetInstance().IProgram.GetServiceList(out channelInfoList);
                if (result == 0 && channelInfoList != null)
                {
                    // Both the service name and the service ID must match, and a channel with a
                    // null name never matches. List.Find returns the first match, so if two
                    // channels share name and ID the earlier one in the list wins.
                    Ixtevik.DigitalTV.ChannelInfo targetChannelInfo = channelInfoList.Find(c => c.ServiceName != null && c.ServiceName.Equals(station.ServiceName) && c.ServiceId == station.ServiceId);
                    if (targetChannelInfo != null)
                    {
                        channelServiceId = targetChannelInfo.ChannelServiceId;
                    }
                }
            }
            catch (Exception ex)
            {
                AppTrace.Error("[EXCEPTION] ToChannelServiceId, " + ex.ToString(), "[VM:Convert]");
            }
            return channelServiceId;
        }

        /// <summary>
        /// Builds the shared search fields with ToSearchCondition, hands them to the
        /// ContentSearchCondition constructor, and then sets the content-only filters. PartitionId
        /// UInt32.MaxValue is sent as 0, and ToCommonSearchCondition(ContentSearchCondition) turns
        /// 0 back into UInt32.MaxValue.
        /// </summary>
        public static Ixtevik.WebSocket.Data.ContentSearchCondition ToContentSearchCondition(string conditionKey, CommonSearchCondition condition)
        {
            Ixtevik.WebSocket.Data.ContentSearchCondition contentSearchCondition = new ContentSearchCondition(ToSearchCondition(conditionKey, condition))
            {
                viewed = ToViewedState(condition.IsWatchingtype), // 視聴済み視聴予定有無
                contentProtect = ToContentProtectState(condition.IsProtectedtype), // プロテクト状態
                recResult = ToRecordResult(condition.RecordResulttype), // 録画結果
                partitionId = condition.PartitionId == uint.MaxValue ? 0 : condition.PartitionId, // パーティションオブジェクトID
            };

            return contentSearchCondition;
        }

        /// <summary>
        /// KeyWords is copied into a new list, so later changes to either side do not reach the
        /// other, and a null KeyWords throws from the List constructor. channelServiceId needs a
        /// LayerManager lookup and becomes 0 when the station cannot be found.
        /// </summary>
        public static Ixtevik.WebSocket.Data.SearchCondition ToSearchCondition(string conditionKey, CommonSearchCondition condition)
        {
            Ixtevik.WebSocket.Data.SearchCondition searchCondition = new SearchCondition
            {
                key = conditionKey, // 自動予約条件オブジェクトID
                autoRecordConditionId = (uint)condition.AutoRecordReserveConditionId, // 自動予約条件オブジェクトID
                keywords = new List<string>(condition.KeyWords), // キーワード
                broadcastType = Convert.ToBroadcastWaveType(condition.Broadcasttype), // 放送波種別
                channelServiceId = Convert.ToChannelServiceId(condition.BroadcastStaionEx), // 放送局
                freeCa = ToFreeCaMode(condition.IsFreeCAmode), // 有料/無料
                timeZone = ToTimeZone(condition.Timezone), // 放送時間帯
                dayOfWeek = ToDayOfTheWeek(condition.Weekday), // 曜日指定
                genre = new Ixtevik.WebSocket.Data.Genre { main = condition.Genre.GenreCode, sub = condition.Genre.SubGenreCode}, // ジャンル
            };

            return searchCondition;
        }

        /// <summary>
        /// Watched and not watched map back to their types; All, None and unknown states all become
        /// All.
        /// </summary>
        private static CommonSearchCondition.IsWatchingType ToIsWatchingtype(ContentSearchCondition.ViewedState state)
        {
            switch (state)
            {
                case ContentSearchCondition.ViewedState.ViewedStateWatched:
                    return CommonSearchCondition.IsWatchingType.AfterWatch;
                case ContentSearchCondition.ViewedState.ViewedStateNotWatched:
                    return CommonSearchCondition.IsWatchingType.BeforeWatch;
                default:
                    return CommonSearchCondition.IsWatchingType.All;
            }
        }

        /// <summary>
        /// Both protect states map back; All, None and unknown states become All.
        /// </summary>
        private static CommonSearchCondition.IsProtectedType ToIsProtectedType(ContentSearchCondition.ContentProtectState state)
        {
            switch (state)
            {
                case ContentSearchCondition.ContentProtectState.ContentProtectStateNotProtect:
                    return CommonSearchCondition.IsProtectedType.NotProtected;
                case ContentSearchCondition.ContentProtectState.ContentProtectStateProtect:
                    return CommonSearchCondition.IsProtectedType.Protected;
                default:
                    return CommonSearchCondition.IsProtectedType.All;
            }
        }

        /// <summary>
        /// Fail, partial fail and success map back; anything else becomes All.
        /// </summary>
        private static CommonSearchCondition.RecordResultType ToRecordResultType(ContentSearchCondition.RecordResult result)
        {
            switch (result)
            {
                case ContentSearchCondition.RecordResult.RecordResultFail:
                    return CommonSearchCondition.RecordResultType.Fail;
                case ContentSearchCondition.RecordResult.RecordResultPartialFail:
                    return CommonSearchCondition.RecordResultType.Partial;
                case ContentSearchCondition.RecordResult.RecordResultSuccess:
                    return CommonSearchCondition.RecordResultType.Success;
                default:
                    return CommonSearchCondition.RecordResultType.All;
            }
        }

        /// <summary>
        /// Private reverse of ToBroadcastWaveType, distinct from the public ToBroadcastType
        /// overloads by its parameter type; All, None and unknown types become All.
        /// </summary>
        private static CommonSearchCondition.BroadcastType ToBroadcastType(SearchCondition.BroadcastWaveType type)
        {
            switch (type)
            {
                case SearchCondition.BroadcastWaveType.BroadcastWaveTypeTR:
                    return CommonSearchCondition.BroadcastType.TR;
                case SearchCondition.BroadcastWaveType.BroadcastWaveTypeBS:
                    return CommonSearchCondition.BroadcastType.BS;
                case SearchCondition.BroadcastWaveType.BroadcastWaveTypeCS:
                    return CommonSearchCondition.BroadcastType.CS;
                case SearchCondition.BroadcastWaveType.BroadcastWaveTypeADTV:
                    return CommonSearchCondition.BroadcastType.ADTV;
                default:
                    return CommonSearchCondition.BroadcastType.All;
            }
        }

        /// <summary>
        /// Starts from a station with ServiceId 0 and an empty name and fills it from
        /// LayerManager.GetChannelInfo. Channel service ID 0 skips the query. A failed query, a
        /// null result or an exception leaves the empty station, which ToChannelServiceId turns
        /// back into 0 without a query.
        /// </summary>
        private static CommonSearchCondition.BroadCastStation ToBroadCastStation(uint channelServiceId)
        {
            var station = new CommonSearchCondition.BroadCastStation
            {
                ServiceId = 0,
                ServiceName = string.Empty
            };
            if (channelServiceId == 0)
            {
                return station;
            }
            try
            {
                Ixtevik.DigitalTV.ChannelInfo channelInfo;
                // As in ToChannelServiceId, only a result of 0 with a non-null ChannelInfo counts
                // as success.
                int result = LayerManager.GetInstance().IProgram.GetChannelInfo(channelServiceId, out channelInfo);
                if (result == 0 && channelInfo != null)
                {
                    station.ServiceId = channelInfo.ServiceId;
                    station.ServiceName = channelInfo.ServiceName;
                }
            }
            catch (Exception ex)
            {
                AppTrace.Error("[EXCEPTION] ToBroadCastStation, " + ex.ToString(), "[VM:Convert]");
            }
            return station;
        }

        /// <summary>
        /// Free and pay map back; FreeCaModeIdling becomes NotSelect, and All, None and unknown
        /// values become All.
        /// </summary>
        private static CommonSearchCondition.IsFreeCAMode ToIsFreeCAMode(SearchCondition.FreeCaMode mode)
        {
            switch (mode)
            {
                case SearchCondition.FreeCaMode.FreeCaModeFree:
                    return CommonSearchCondition.IsFreeCAMode.Free;
                case SearchCondition.FreeCaMode.FreeCaModePay:
                    return CommonSearchCondition.IsFreeCAMode.Pay;
                case SearchCondition.FreeCaMode.FreeCaModeIdling:
                    return CommonSearchCondition.IsFreeCAMode.NotSelect;
                default:
                    return CommonSearchCondition.IsFreeCAMode.All;
            }
        }

        /// <summary>
        /// Each zone maps back to its counterpart; All, None and unknown values become All.
        /// </summary>
        private static CommonSearchCondition.TimeZone ToTimeZone(SearchCondition.TimeZone zone)
        {
            switch (zone)
            {
                case SearchCondition.TimeZone.TimeZoneEarlyMorning:
                    return CommonSearchCondition.TimeZone.Earlymorning;
                case SearchCondition.TimeZone.TimeZoneMorning:
                    return CommonSearchCondition.TimeZone.Morning;
                case SearchCondition.TimeZone.TimeZoneNoon:
                    return CommonSearchCondition.TimeZone.Noon;
                case SearchCondition.TimeZone.TimeZoneEvening:
                    return CommonSearchCondition.TimeZone.Evening;
                case SearchCondition.TimeZone.TimeZoneNight:
                    return CommonSearchCondition.TimeZone.Night;
                case SearchCondition.TimeZone.TimeZoneMidnight:
                    return CommonSearchCondition.TimeZone.Midnight;
                default:
                    return CommonSearchCondition.TimeZone.All;
            }
        }

        /// <summary>
        /// Single weekdays map back; All, None and unknown values become All.
        /// </summary>
        private static CommonSearchCondition.WeekDay ToWeekDay(SearchCondition.DayOfTheWeek dow)
        {
            switch (dow)
            {
                case SearchCondition.DayOfTheWeek.DayOfTheWeekSun:
                    return CommonSearchCondition.WeekDay.Sunday;
                case SearchCondition.DayOfTheWeek.DayOfTheWeekMon:
                    return CommonSearchCondition.WeekDay.Monday;
                case SearchCondition.DayOfTheWeek.DayOfTheWeekTue:
                    return CommonSearchCondition.WeekDay.Tuesday;
                case SearchCondition.DayOfTheWeek.DayOfTheWeekWed:
                    return CommonSearchCondition.WeekDay.Wednesday;
                case SearchCondition.DayOfTheWeek.DayOfTheWeekThu:
                    return CommonSearchCondition.WeekDay.Thursday;
                case SearchCondition.DayOfTheWeek.DayOfTheWeekFri:
                    return CommonSearchCondition.WeekDay.Friday;
                case SearchCondition.DayOfTheWeek.DayOfTheWeekSat:
                    return CommonSearchCondition.WeekDay.Saturday;
                default:
                    return CommonSearchCondition.WeekDay.All;
            }
        }

        /// <summary>
        /// Rebuilds a CommonSearchCondition from a wire search condition. KeyWords gets its own
        /// copy of the list, the station is looked up through LayerManager from the channel service
        /// ID, and the genre pair becomes a new DigitalTV.Genre. Properties not set here keep
        /// whatever the CommonSearchCondition initialiser gives them.
        /// </summary>
        public static CommonSearchCondition ToCommonSearchCondition(Ixtevik.WebSocket.Data.SearchCondition condition)
        {
            CommonSearchCondition commonSearchCondition = new CommonSearchCondition
            {
                NewKey = condition.newKey, // 新規作成キー
                KeyWords = new List<string>(condition.keywords), // キーワード
                Broadcasttype = ToBroadcastType(condition.broadcastType), // 放送波種別
                BroadcastStaionEx = ToBroadCastStation(condition.channelServiceId), // 放送局
                IsFreeCAmode = ToIsFreeCAMode(condition.freeCa), // 有料/無料
                Timezone = ToTimeZone(condition.timeZone), // 放送時間帯
                Weekday = ToWeekDay(condition.dayOfWeek), // 曜日指定
                Genre = new Ixtevik.DigitalTV.Genre(condition.genre.main, condition.genre.sub), // ジャンル
            };

            return commonSearchCondition;
        }

        public static CommonSearchCondition ToCommonSearchCondition(ContentSearchCondition condition)
        {
            // The cast makes overload resolution pick the SearchCondition overload for the shared
            // fields; without it the call would pick this overload again and recurse until the
            // stack overflows.
            CommonSearchCondition commonSearchCondition = ToCommonSearchCondition((Ixtevik.WebSocket.Data.SearchCondition)condition);
            commonSearchCondition.IsWatchingtype = ToIsWatchingtype(condition.viewed); // 視聴済み視聴予定有無
            commonSearchCondition.IsProtectedtype = ToIsProtectedType(condition.contentProtect); // プロテクト状態
            commonSearchCondition.RecordResulttype = ToRecordResultType(condition.recResult); // 録画結果
            // Reverses the mapping in ToContentSearchCondition: 0 becomes UInt32.MaxValue and any
            // other ID is kept, so a condition with no partition round-trips.
            commonSearchCondition.PartitionId = condition.partitionId == 0 ? uint.MaxValue : condition.partitionId; // パーティションオブジェクトID

            return commonSearchCondition;
        }
        #endregion
        #region キー
        /// <summary>
        /// Maps remote BML keys onto BmlKeyCode one to one, with BmlKeyDecide sent as Enter; an
        /// unlisted key gives BmlKeyCode.None, which the caller has to ignore or reject.
        /// </summary>
        public static BmlKeyCode ToBmlKeyCode(Ixtevik.WebSocket.Data.BmlKey key)
        {
            switch (key)
            {
                case Ixtevik.WebSocket.Data.BmlKey.BmlKeyUp:
                    return BmlKeyCode.Up;
                case Ixtevik.WebSocket.Data.BmlKey.BmlKeyDown:
                    return BmlKeyCode.Down;
                case Ixtevik.WebSocket.Data.BmlKey.BmlKeyLeft:
                    return BmlKeyCode.Left;
                case Ixtevik.WebSocket.Data.BmlKey.BmlKeyRight:
                    return BmlKeyCode.Right;
                case Ixtevik.WebSocket.Data.BmlKey.BmlKey0:
                    return BmlKeyCode.Key0;
                case Ixtevik.WebSocket.Data.BmlKey.BmlKey1:
                    return BmlKeyCode.Key1;
                case Ixtevik.WebSocket.Data.BmlKey.BmlKey2:
                    return BmlKeyCode.Key2;
                case Ixtevik.WebSocket.Data.BmlKey.BmlKey3:
                    return BmlKeyCode.Key3;
                case Ixtevik.WebSocket.Data.BmlKey.BmlKey4:
                    return BmlKeyCode.Key4;
                case Ixtevik.WebSocket.Data.BmlKey.BmlKey5:
                    return BmlKeyCode.Key5;
                case Ixtevik.WebSocket.Data.BmlKey.BmlKey6:
                    return BmlKeyCode.Key6;
                case Ixtevik.WebSocket.Data.BmlKey.BmlKey7:
                    return BmlKeyCode.Key7;
                case Ixtevik.WebSocket.Data.BmlKey.BmlKey8:
                    return BmlKeyCode.Key8;
                case Ixtevik.WebSocket.Data.BmlKey.BmlKey9:
                    return BmlKeyCode.Key9;
                case Ixtevik.WebSocket.Data.BmlKey.BmlKey10:
                    return BmlKeyCode.Key10;
                case Ixtevik.WebSocket.Data.BmlKey.BmlKey11:
                    return BmlKeyCode.Key11;
                case Ixtevik.WebSocket.Data.BmlKey.BmlKey12:
                    return BmlKeyCode.Key12;
                case Ixtevik.WebSocket.Data.BmlKey.BmlKeyDecide:
                    return BmlKeyCode.Enter;
                case Ixtevik.WebSocket.Data.BmlKey.BmlKeyBack:
                    return BmlKeyCode.Back;
                case Ixtevik.WebSocket.Data.BmlKey.BmlKeyData:
                    return BmlKeyCode.Data;
                case Ixtevik.WebSocket.Data.BmlKey.BmlKeyBlue:
                    return BmlKeyCode.Blue;
                case Ixtevik.WebSocket.Data.BmlKey.BmlKeyRed:
                    return BmlKeyCode.Red;
                case Ixtevik.WebSocket.Data.BmlKey.BmlKeyGreen:
                    return BmlKeyCode.Green;
                case Ixtevik.WebSocket.Data.BmlKey.BmlKeyYellow:
                    return BmlKeyCode.Yellow;
                case Ixtevik.WebSocket.Data.BmlKey.BmlKeyBookmark:
                    return BmlKeyCode.Bookmark;
                default:
                    return BmlKeyCode.None;
            }
        }
        #endregion

        #region 忙しさフラグ対応

        /// <summary>
        /// Builds the move/copy status of a recording. Null input is logged and returns a default
        /// WritableInfo. writable is taken from IsWritable as returned, while the reason list is
        /// filtered, so writable can be false with an empty list. Only reasons with both a mapped
        /// reason and a mapped status are sent.
        /// </summary>
        public static Ixtevik.WebSocket.Data.WritableInfo ToWritableInfo(ContentMetadata cm)
        {
            if (cm == null)
            {
                AppTrace.Error("[ERROR] ToWritableInfo, cm is null", Category);
                return new Ixtevik.WebSocket.Data.WritableInfo();
            }

            List<NotWritableInfo> notWritableInfoList;
            // The two boolean arguments are passed to IsWritable as they stand; they decide which
            // checks fill notWritableInfoList.
            bool writable = cm.IsWritable(out notWritableInfoList, true, false);

            var list = new List<Ixtevik.WebSocket.Data.NotWritableInfo>();
            foreach (NotWritableInfo info in notWritableInfoList)
            {
                // NoCopyRemainAndAlreadyMoved is dropped and logged before mapping, even though
                // ToNotWritableReason has a case for it, so that reason never reaches clients from
                // here.
                if (info.reason == NotWritableReason.NoCopyRemainAndAlreadyMoved)
                {
                    AppTrace.Error("[Skip] NotWritableReason.NoCopyRemainAndAlreadyMoved", Category);
                    continue;
                }

                Ixtevik.WebSocket.Data.NotWritableReason? reason = ToNotWritableReason(info.reason);
                Ixtevik.WebSocket.Data.NotWritableStatus? status = ToNotWritableStatus(info.status);

                // ToNotWritableReason and ToNotWritableStatus return null for values they do not
                // know; an entry is sent only when both are known, so a new reason drops out
                // silently until it gets a case.
                if (reason != null && status != null)
                {
                    list.Add(new Ixtevik.WebSocket.Data.NotWritableInfo
                    {
                        reason = reason.Value,
                        status = status.Value,
                    });
                }
            }

            var manager = new Ixtevik.WebSocket.Data.WritableInfo
            {
                writable = writable,
                notWritableInfo = list,
            };

            return manager;
        }

        /// <summary>
        /// Maps the local reason for not writing onto its wire value; any reason without a case
        /// returns null, and ToWritableInfo drops that entry.
        /// </summary>
        public static Ixtevik.WebSocket.Data.NotWritableReason? ToNotWritableReason(NotWritableReason reason)
        {
            switch (reason)
            {
                case NotWritableReason.NoCopyRemainDetachableContent:
                    return Ixtevik.WebSocket.Data.NotWritableReason.NotWritableReasonNotMovable;
                case NotWritableReason.NotStoredInDB:
                    return Ixtevik.WebSocket.Data.NotWritableReason.NotWritableReasonNotFoundData;
                case NotWritableReason.NoCopyRemainAndAlreadyMoved:
                    return Ixtevik.WebSocket.Data.NotWritableReason.NotWritableReasonAlreadyMoved;
                case NotWritableReason.ForDelivery:
                    return Ixtevik.WebSocket.Data.NotWritableReason.NotWritableReasonDelivery;
                case NotWritableReason.RecordedByNotInstalledDevice:
                    return Ixtevik.WebSocket.Data.NotWritableReason.NotWritableReasonOtherDevice;
                case NotWritableReason.RecordNotCompleted:
                    return Ixtevik.WebSocket.Data.NotWritableReason.NotWritableReasonNotRecording;
                case NotWritableReason.ServiceTypeIsNotTV:
                    return Ixtevik.WebSocket.Data.NotWritableReason.NotWritableReasonServiceNotTV;
                case NotWritableReason.PartitionNotConnected:
                    return Ixtevik.WebSocket.Data.NotWritableReason.NotWritableReasonPartitionNotConnected;
                case NotWritableReason.ProtectedAndNeedMove:
                    return Ixtevik.WebSocket.Data.NotWritableReason.NotWritableReasonProtectedContent;
                case NotWritableReason.Playing:
                    return Ixtevik.WebSocket.Data.NotWritableReason.NotWritableReasonDoWhilePlaying;
                case NotWritableReason.RecordStateProgress:
                    return Ixtevik.WebSocket.Data.NotWritableReason.NotWritableReasonRecordingState;
                case NotWritableReason.UsingDTCPIP:
                    return Ixtevik.WebSocket.Data.NotWritableReason.NotWritableReasonDoDTCPIP;
                case NotWritableReason.Writing:
                    return Ixtevik.WebSocket.Data.NotWritableReason.NotWritableReasonDoWhileWriting;
                case NotWritableReason.ADTVContent:
                    return Ixtevik.WebSocket.Data.NotWritableReason.NotWritableReasonBroadcastTypeNotSupport;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Temporary and Permanent map across; any other status returns null, which makes
        /// ToWritableInfo drop the whole entry.
        /// </summary>
        public static Ixtevik.WebSocket.Data.NotWritableStatus? ToNotWritableStatus(NotWritableStatus status)
        {
            switch (status)
            {
                case NotWritableStatus.Temporary:
                    return Ixtevik.WebSocket.Data.NotWritableStatus.NotWritableTemporary;
                case NotWritableStatus.Permanent:
                    return Ixtevik.WebSocket.Data.NotWritableStatus.NotWritablePermanent;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Same scheme as ToWritableInfo for edit status: null input is logged and returns a
        /// default EditableInfo, editable comes from IsEditable unchanged, and entries whose reason
        /// or status has no mapping are dropped. No reason is skipped on purpose here.
        /// </summary>
        public static Ixtevik.WebSocket.Data.EditableInfo ToEditableInfo(ContentMetadata cm)
        {
            if (cm == null)
            {
                AppTrace.Error("[ERROR] ToEditableInfo, cm is null", Category);
                return new Ixtevik.WebSocket.Data.EditableInfo();
            }

            List<NotEditableInfo> notEditableInfoList;
            // The boolean argument is passed to IsEditable as it stands; it decides which checks
            // fill notEditableInfoList.
            bool editable = cm.IsEditable(out notEditableInfoList, false);
            
            var list = new List<Ixtevik.WebSocket.Data.NotEditableInfo>();
            foreach(NotEditableInfo info in notEditableInfoList)
            {
                Ixtevik.WebSocket.Data.NotEditableReason? reason = ToNotEditableReason(info.reason);
                Ixtevik.WebSocket.Data.NotEditableStatus? status = ToNotEditableStatus(info.status);

                if (reason != null && status != null)
                {
                    list.Add(new Ixtevik.WebSocket.Data.NotEditableInfo
                    {
                        reason = reason.Value,
                        status = status.Value,
                    });
                }
            }
            
            var manager = new Ixtevik.WebSocket.Data.EditableInfo
            {
                editable = editable,
                notEditableInfo = list,
            };

            return manager;
        }

        /// <summary>
        /// Each local reason has a wire reason of the same name; any reason without a case returns
        /// null and is dropped by ToEditableInfo.
        /// </summary>
        public static Ixtevik.WebSocket.Data.NotEditableReason? ToNotEditableReason(NotEditableReason reason)
        {
            switch (reason)
            {
                case NotEditableReason.Writing:
                    return Ixtevik.WebSocket.Data.NotEditableReason.NotEditableReasonWriting;
                case NotEditableReason.Playing:
                    return Ixtevik.WebSocket.Data.NotEditableReason.NotEditableReasonPlaying;
                case NotEditableReason.NotFoundContentMetaData:
                    return Ixtevik.WebSocket.Data.NotEditableReason.NotEditableReasonNotFoundContentMetaData;
                case NotEditableReason.UsingDTCPIPMOVE:
                    return Ixtevik.WebSocket.Data.NotEditableReason.NotEditableReasonUsingDTCPIPMOVE;
                case NotEditableReason.RecordStateProgress:
                    return Ixtevik.WebSocket.Data.NotEditableReason.NotEditableReasonRecordStateProgress;
                case NotEditableReason.RecordStateFail:
                    return Ixtevik.WebSocket.Data.NotEditableReason.NotEditableReasonRecordStateFail;
                case NotEditableReason.ADTVContent:
                    return Ixtevik.WebSocket.Data.NotEditableReason.NotEditableReasonADTVContent;
                case NotEditableReason.TunerlessModeNotDetachable:
                    return Ixtevik.WebSocket.Data.NotEditableReason.NotEditableReasonTunerlessModeNotDetachable;
                case NotEditableReason.NotFoundContentFile:
                    return Ixtevik.WebSocket.Data.NotEditableReason.NotEditableReasonNotFoundContentFile;
				default:
                    return null;
            }
        }

        /// <summary>
        /// Temporary and Permanent map across; any other status returns null and drops the entry.
        /// </summary>
        public static Ixtevik.WebSocket.Data.NotEditableStatus? ToNotEditableStatus(NotEditableStatus status)
        {
            switch (status)
            {
                case NotEditableStatus.Temporary:
                    return Ixtevik.WebSocket.Data.NotEditableStatus.NotEditableTemporary;
                case NotEditableStatus.Permanent:
                    return Ixtevik.WebSocket.Data.NotEditableStatus.NotEditablePermanent;
                default:
                    return null;
            }
        }

		/// <summary>
		/// Null or an empty list returns null, so the service omits the field instead of sending an
		/// empty array. Order and duplicates are kept. Unlike ToRecordQuality, DR_FALLBACK and
		/// other unlisted modes are skipped, not mapped, so a list holding only such modes gives an
		/// empty list rather than null.
		/// </summary>
		private static List<Ixtevik.WebSocket.Data.RecordQuality> ToSupportRecordQualityList(List<RecordMode> supportRecordQuality)
		{
			if (supportRecordQuality == null || supportRecordQuality.Count == 0)
			{
				return null;
			}

			var list = new List<Ixtevik.WebSocket.Data.RecordQuality>();
			foreach (var item in supportRecordQuality)
			{
				// Only the five modes that ToRecordMode can produce are added.
				switch (item)
				{
					case RecordMode.DR:
						list.Add( Ixtevik.WebSocket.Data.RecordQuality.RecordQualityStandard);
						break;
					case RecordMode.AVC_H:
						list.Add( Ixtevik.WebSocket.Data.RecordQuality.RecordQualityEco1);
						break;
					case RecordMode.AVC_M:
						list.Add( Ixtevik.WebSocket.Data.RecordQuality.RecordQualityEco2);
						break;
					case RecordMode.AVC_L:
						list.Add( Ixtevik.WebSocket.Data.RecordQuality.RecordQualityAdvanced);
						break;
					case RecordMode.AVC_LL:
						list.Add( Ixtevik.WebSocket.Data.RecordQuality.RecordQualityAdvancedEco1);
						break;
				}
			}

			return list;
		}
        #endregion
        #endregion
    }
}
