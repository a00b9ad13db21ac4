using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Ixtevik.DigitalTV;
using Ixtevik.PxDTVSDK;
using SortType = Ixtevik.DTV_X.Types.SortType;
using BroadcastTypes = Ixtevik.DigitalTV.Type.BroadcastTypes;
using Logotype = Ixtevik.DigitalTV.Type.Logotype;

namespace Ixtevik.DTV_X.Model
{
    /// <summary>番組情報のインターフェース</summary>
    public interface IProgram
    {
        #region 番組情報
        /// <summary>サービスリスト取得API呼び出し</summary>
        int GetServiceList(out List<ChannelInfo> channelInfoList);
        /// <summary>サービスリスト取得API呼び出し(ソートキー指定)</summary>
        int GetServiceList(SortType sortType, out List<ChannelInfo> channelInfoList);
        /// <summary>サービスリスト取得API呼び出し(BS/CS指定)</summary>
        int GetServiceList(BroadcastTypes broadcastTypes, out List<ChannelInfo> channelInfoList);
        /// <summary>サービスリスト取得API呼び出し(非アクティブ取得指定)</summary>
        int GetEntireServiceList(bool inactiveOnly, out List<ChannelInfo> channelInfoList);
        /// <summary>サービスリスト取得API呼び出し(BS/CS, ソートキー指定)</summary>
        int GetServiceList(BroadcastTypes broadcastTypes, SortType sortType, out List<ChannelInfo> channelInfoList);
        /// <summary>チャンネル情報取得API呼び出し(BS/CS, サービスID指定)</summary>
        int GetChannelInfo(BroadcastTypes broadcastTypes, ushort serviceID, out ChannelInfo channelInfo);
        /// <summary>チャンネル情報取得API呼び出し(受信機サービスID指定)</summary>
        int GetChannelInfo(uint channelServiceID, out ChannelInfo channelInfo);
        /// <summary>番組リスト取得API呼び出し</summary>
        int GetProgramList(Collection<SearchItem> searchItems, Collection<SortItem> sortItems, out List<ProgramInfo> programList, bool isSimple);
        /// <summary>地上波の競合番組情報リスト取得API呼び出し</summary>
        int GetCompetingProgramList(bool cache, out List<ProgramInfo> programList);
        /// <summary>地上波の競合番組情報リスト取得API呼び出し(現在時刻指定)</summary>
        int GetCompetingProgramList(bool cache, DateTime dateTime, out List<ProgramInfo> programList);
        /// <summary>BS/CSの競合番組情報リスト取得API呼び出し(放送種別指定)</summary>
        int GetCompetingProgramList(bool cache, BroadcastTypes broadcastTypes, out List<ProgramInfo> programList);
        /// <summary>IEPG(JSONファイル)から番組情報リストを取得する(API呼び出し)</summary>
        int GetProgramListFromIEPG(string path, out List<ProgramInfo> programList);
        /// <summary>ある番組識別番号の番組情報を取得する(API呼び出し)</summary>
        int GetProgramInfo(uint programId, out ProgramInfo programInfo);
        /// <summary>番組識別番号リストを元に、番組情報取得API呼び出し</summary>
        int GetProgramInfo(List<uint> programIds, out Dictionary<uint, ProgramInfo> programDic);
        /// <summary>サービスID、イベントIDから番組情報取得API呼び出し(BS/CS)</summary>
        int GetProgramInfo(BroadcastTypes broadcastTypes, ushort serviceId, ushort eventId, out ProgramInfo programInfo);
        /// <summary>ある放送波、ある時刻の番組情報を取得する(API呼び出し)</summary>
        int GetProgramInfoIncludingTime(DateTime targetTime, uint channelServiceId, out ProgramInfo programInfo);
        /// <summary>ある放送種別、ある時刻の番組情報を取得する(API呼び出し)</summary>
        int GetProgramInfoIncludingTime(DateTime targetTime, BroadcastTypes broadcastTypes, ushort serviceId, out ProgramInfo programInfo);
        /// <summary>BS/CSに同一デジタル放送局番の2チャンネル以上が存在するかを判定する</summary>
        bool HaveBranchNumber(BroadcastTypes broadcastTypes, uint digitalNumber);
        /// <summary>ジャンル名リスト取得API呼び出し</summary>
        int GetGenreList(out string[] genreNames, out string[][] subgenreNames);
        /// <summary>ジャンル名取得API呼び出し</summary>
        int GetGenreName(byte genreCode, byte subgenreCode, out string genreName, out string subgenreName);
        /// <summary>サービスロゴ取得API呼び出し</summary>
        int GetServiceLogo(Logotype logotype, out Dictionary<uint, Stream> logo);
        /// <summary>サービスロゴ取得API呼び出し(BS/CS指定)</summary>
        int GetServiceLogo(Logotype logotype, BroadcastTypes broadcastTypes, ushort serviceId, out Dictionary<uint, Stream> logo);
        /// <summary>受信機内のサービスリストをクリアする</summary>
        int ClearServiceList();
        #endregion
    }
}
