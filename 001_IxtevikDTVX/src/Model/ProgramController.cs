/*
 * Answers channel and program queries by wrapping an IProgramControl. Calls go through Call or
 * SdkInvoker, which return a result code and an out value. List results are copied into new Lists,
 * which are empty when the SDK returns null. Channel lists are sorted here by SortType, and
 * several lookups are built on GetServiceList, so a single channel lookup fetches the whole list
 * for a broadcast type. Program lookups build search items joined with And and read the first hit.
 * The programs airing at a given time are kept in a one-entry cache keyed by broadcast type and
 * minute.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Model.Utility;
using Ixtevik.Tracer;
using SortType = Ixtevik.DTV_X.Types.SortType;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// チャンネル、番組情報 (IProgramControl を使う)
	/// </summary>
	class ProgramController : IProgram, IDisposable
	{
		private IProgramControl m_programControl;

		/// <summary>
		/// 直前に取得した裏番組一覧 (放送波と時刻 (分) ごと)
		/// </summary>
		private KeyValuePair<string, List<ProgramInfo>> m_competingCache;

		public ProgramController(IProgramControl programControl)
		{
			m_programControl = programControl;
		}

		public void Dispose()
		{
			m_programControl = null;
		}

		/// <summary>
		/// Getter wrapper: SdkInvoker runs func on the current control and passes its return
		/// through value, together with the result code.
		/// </summary>
		private int Call<T>(string name, Func<IProgramControl, T> func, out T value)
		{
			return SdkInvoker.Invoke(m_programControl, name, func, out value);
		}

		#region チャンネル
		public int GetServiceList(out List<ChannelInfo> channelInfoList)
		{
			return GetServiceList(BroadcastTypes.None, SortType.DigitalNumberAscending, out channelInfoList);
		}

		public int GetServiceList(SortType sortType, out List<ChannelInfo> channelInfoList)
		{
			return GetServiceList(BroadcastTypes.None, sortType, out channelInfoList);
		}

		public int GetServiceList(BroadcastTypes broadcastTypes, out List<ChannelInfo> channelInfoList)
		{
			return GetServiceList(broadcastTypes, SortType.DigitalNumberAscending, out channelInfoList);
		}

		public int GetEntireServiceList(bool inactiveOnly, out List<ChannelInfo> channelInfoList)
		{
			ReadOnlyCollection<ChannelInfo> list;
			int result = Call("GetEntireServiceList", c => c.GetEntireServiceList(inactiveOnly), out list);
			// A null list from the SDK becomes an empty list, so callers can enumerate it without
			// a null check whatever the result code.
			channelInfoList = (list == null) ? new List<ChannelInfo>() : list.ToList();
			return result;
		}

		/// <summary>
		/// 放送波 (None ならすべて) のチャンネル一覧を並べ替えて返す
		/// </summary>
		public int GetServiceList(BroadcastTypes broadcastTypes, SortType sortType, out List<ChannelInfo> channelInfoList)
		{
			ReadOnlyCollection<ChannelInfo> list;
			int result = Call("GetServiceList", c => c.GetServiceList(broadcastTypes), out list);
			channelInfoList = (list == null) ? new List<ChannelInfo>() : list.ToList();
			Sort(channelInfoList, sortType);
			return result;
		}

		private static void Sort(List<ChannelInfo> list, SortType sortType)
		{
			IComparer<ChannelInfo> comparer;
			bool descending = false;
			// Descending cases set the flag and use goto case to jump to their ascending partner,
			// which picks the comparer; the direction is applied afterwards by reversing.
			switch (sortType)
			{
				case SortType.DigitalNumberDescending:
					descending = true;
					goto case SortType.DigitalNumberAscending;
				case SortType.DigitalNumberAscending:
					// Orders by three-digit number, then by branch number; for example 101 branch
					// 2 sorts after 101 branch 1 and before 102 branch 1.
					comparer = Comparer<ChannelInfo>.Create((x, y) => x.DigitalNumber != y.DigitalNumber
						? x.DigitalNumber.CompareTo(y.DigitalNumber) : x.BranchNumber.CompareTo(y.BranchNumber));
					break;
				case SortType.ServiceIDDescending:
					descending = true;
					goto case SortType.ServiceIDAscending;
				case SortType.ServiceIDAscending:
					comparer = new ComparerOther();
					break;
				case SortType.RemoteControlNumberDescending:
				// The app remote control orders use the same RemoteControlNumber comparison as the
				// plain ones, with DigitalNumber breaking ties.
				case SortType.AppRemoteControlNumberDescending:
					descending = true;
					goto case SortType.RemoteControlNumberAscending;
				case SortType.RemoteControlNumberAscending:
				case SortType.AppRemoteControlNumberAscending:
					comparer = Comparer<ChannelInfo>.Create((x, y) => x.RemoteControlNumber != y.RemoteControlNumber
						? x.RemoteControlNumber.CompareTo(y.RemoteControlNumber) : x.DigitalNumber.CompareTo(y.DigitalNumber));
					break;
				case SortType.TRServiceIDDescending:
					descending = true;
					goto case SortType.TRServiceIDAscending;
				case SortType.TRServiceIDAscending:
				// Sort types not listed fall through to this order; two TR channels are compared
				// with ComparerTR, and any pair involving another type with ComparerOther.
				default:
					comparer = Comparer<ChannelInfo>.Create((x, y) => (x.BroadcastTypes == BroadcastTypes.TR && y.BroadcastTypes == BroadcastTypes.TR)
						? new ComparerTR().Compare(x, y) : new ComparerOther().Compare(x, y));
					break;
			}
			// List.Sort is not stable, so channels that compare equal can come out in any order,
			// and Reverse only mirrors that order.
			list.Sort(comparer);
			if (descending)
			{
				list.Reverse();
			}
		}

		public int GetChannelInfo(BroadcastTypes broadcastTypes, ushort serviceID, out ChannelInfo channelInfo)
		{
			List<ChannelInfo> list;
			int result = GetServiceList(broadcastTypes, out list);
			// list is never null here because GetServiceList substitutes an empty list, so
			// FirstOrDefault does not throw even after a failed fetch.
			channelInfo = list.FirstOrDefault(c => c.ServiceId == serviceID);
			// A successful fetch with no matching service id becomes EDTV_ERR_INVALID_ARGUMENT; a
			// failed fetch keeps its own code, and channelInfo is null.
			if (PixResult.IsSuccess(result) && channelInfo == null)
			{
				return PixResult.EDTV_ERR_INVALID_ARGUMENT;
			}
			return result;
		}

		public int GetChannelInfo(uint channelServiceID, out ChannelInfo channelInfo)
		{
			return Call("GetChannelInfo", c => c.GetChannelInfo(channelServiceID), out channelInfo);
		}

		/// <summary>
		/// 同じ放送波に同じ３桁番号のチャンネルが複数あるかどうか
		/// </summary>
		public bool HaveBranchNumber(BroadcastTypes broadcastTypes, uint digitalNumber)
		{
			List<ChannelInfo> list;
			// The result code is ignored: a failed fetch leaves the list empty and the answer
			// false. Two entries with DigitalNumber 101 give true.
			GetServiceList(broadcastTypes, out list);
			return list.Count(c => c.DigitalNumber == digitalNumber) > 1;
		}

		public int ClearServiceList()
		{
			return SdkInvoker.Invoke(m_programControl, "ClearServiceList", c => c.ClearServiceList());
		}
		#endregion

		#region 番組
		public int GetProgramList(Collection<SearchItem> searchItems, Collection<SortItem> sortItems, out List<ProgramInfo> programList, bool isSimple)
		{
			ReadOnlyCollection<ProgramInfo> list;
			int result = Call("GetProgramList", c => c.GetProgramList(searchItems, sortItems, isSimple), out list);
			programList = (list == null) ? new List<ProgramInfo>() : list.ToList();
			return result;
		}

		private static SearchItem Item(SearchKey key, ConditionType condition, object value)
		{
			SearchItem item = new SearchItem();
			// Every item uses SearchLogic.And, so all conditions in one query must hold together.
			item.SearchLogic = SearchLogic.And;
			item.SearchKey = key;
			item.ConditionType = condition;
			item.Value = value;
			return item;
		}

		/// <summary>
		/// 指定時刻に放送中の番組 (broadcastTypes が None ならすべての放送波)
		/// </summary>
		private int GetProgramListAt(DateTime dateTime, BroadcastTypes broadcastTypes, ushort? serviceId, out List<ProgramInfo> programList)
		{
			Collection<SearchItem> items = new Collection<SearchItem>();
			// None means no broadcast type filter at all, not a filter for the value None.
			if (broadcastTypes != BroadcastTypes.None)
			{
				items.Add(Item(SearchKey.BroadcastType, ConditionType.Equal, broadcastTypes));
			}
			if (serviceId.HasValue)
			{
				items.Add(Item(SearchKey.ServiceId, ConditionType.Equal, serviceId.Value));
			}
			// StartTime is tested with OrLess and EndTime with MoreThan, both against the same
			// dateTime; results are sorted by start time ascending, so callers' FirstOrDefault
			// gets the earliest start.
			items.Add(Item(SearchKey.StartTime, ConditionType.OrLess, dateTime));
			items.Add(Item(SearchKey.EndTime, ConditionType.MoreThan, dateTime));
			Collection<SortItem> sort = new Collection<SortItem>();
			sort.Add(new SortItem { SearchKey = SearchKey.StartTime, OrderType = OrderType.Ascending });
			return GetProgramList(items, sort, out programList, false);
		}

		public int GetCompetingProgramList(bool cache, out List<ProgramInfo> programList)
		{
			return GetCompetingProgramList(cache, DateTime.Now, BroadcastTypes.None, out programList);
		}

		public int GetCompetingProgramList(bool cache, DateTime dateTime, out List<ProgramInfo> programList)
		{
			return GetCompetingProgramList(cache, dateTime, BroadcastTypes.None, out programList);
		}

		public int GetCompetingProgramList(bool cache, BroadcastTypes broadcastTypes, out List<ProgramInfo> programList)
		{
			return GetCompetingProgramList(cache, DateTime.Now, broadcastTypes, out programList);
		}

		/// <summary>
		/// 指定時刻に放送中の番組一覧 (cache なら同じ分、同じ放送波の直前の結果を使う)
		/// </summary>
		private int GetCompetingProgramList(bool cache, DateTime dateTime, BroadcastTypes broadcastTypes, out List<ProgramInfo> programList)
		{
			// The key is the types plus the time cut to the minute: calls at 10:15:05 and 10:15:50
			// share a key, but 10:16:00 does not.
			string key = broadcastTypes + "@" + dateTime.ToString("yyyyMMddHHmm");
			// The struct field is read once into a local, so the key check and the returned value
			// come from the same entry.
			KeyValuePair<string, List<ProgramInfo>> cached = m_competingCache;
			if (cache && cached.Key == key)
			{
				// A copy is returned, so a caller changing its list leaves the cached list
				// unchanged.
				programList = new List<ProgramInfo>(cached.Value);
				return PixResult.EDTV_SUCCESS;
			}
			int result = GetProgramListAt(dateTime, broadcastTypes, null, out programList);
			if (PixResult.IsSuccess(result))
			{
				// Only successful results are cached, and a copy is stored, so the caller's list
				// stays separate from the cache.
				m_competingCache = new KeyValuePair<string, List<ProgramInfo>>(key, new List<ProgramInfo>(programList));
			}
			return result;
		}

		/// <summary>
		/// iEPG の JSON ファイル (station または station-name, year, month, date, start) の番組を番組表から探す
		/// </summary>
		public int GetProgramListFromIEPG(string path, out List<ProgramInfo> programList)
		{
			programList = new List<ProgramInfo>();
			try
			{
				// Reads the whole file as JSON into a dictionary; a missing field, a bad number or
				// an unreadable file throws and ends in the catch.
				Dictionary<string, object> fields = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(File.ReadAllText(path));
				// The start is the calendar date plus start parsed as a TimeSpan; for example a
				// start of "21:30" adds 21 hours 30 minutes.
				DateTime start = new DateTime(Convert.ToInt32(fields["year"]), Convert.ToInt32(fields["month"]), Convert.ToInt32(fields["date"]))
					+ TimeSpan.Parse(Convert.ToString(fields["start"]));
				List<ChannelInfo> channels;
				int result = GetServiceList(out channels);
				if (!PixResult.IsSuccess(result))
				{
					return result;
				}
				// station-name is used instead of station when both are present.
				string station = Convert.ToString(fields.ContainsKey("station-name") ? fields["station-name"] : fields["station"]);
				// Channels are matched by exact service name, so several channels with that name
				// can each add the program airing at start.
				foreach (ChannelInfo channel in channels.Where(c => c.ServiceName == station))
				{
					ProgramInfo info;
					if (PixResult.IsSuccess(GetProgramInfoIncludingTime(start, channel.ChannelServiceId, out info)) && info != null)
					{
						programList.Add(info);
					}
				}
			}
			catch (Exception e)
			{
				AppTrace.Error("GetProgramListFromIEPG: " + e.Message, "[M:Program]");
				return PixResult.EDTV_ERR_ARGUMENT;
			}
			return programList.Count == 0 ? AppConst.kProcNoData : PixResult.EDTV_SUCCESS;
		}

		public int GetProgramInfo(uint programId, out ProgramInfo programInfo)
		{
			return Call("GetProgramInfo", c => c.GetProgramInfo(programId), out programInfo);
		}

		public int GetProgramInfo(List<uint> programIds, out Dictionary<uint, ProgramInfo> programDic)
		{
			programDic = new Dictionary<uint, ProgramInfo>();
			int result = PixResult.EDTV_SUCCESS;
			// A failure does not stop the loop: successful ids stay in the dictionary, and result
			// ends up holding the code of the last failure.
			foreach (uint id in programIds)
			{
				ProgramInfo info;
				int err = GetProgramInfo(id, out info);
				if (PixResult.IsSuccess(err))
				{
					programDic[id] = info;
				}
				else
				{
					result = err;
				}
			}
			return result;
		}

		public int GetProgramInfo(BroadcastTypes broadcastTypes, ushort serviceId, ushort eventId, out ProgramInfo programInfo)
		{
			Collection<SearchItem> items = new Collection<SearchItem>();
			items.Add(Item(SearchKey.BroadcastType, ConditionType.Equal, broadcastTypes));
			items.Add(Item(SearchKey.ServiceId, ConditionType.Equal, serviceId));
			items.Add(Item(SearchKey.EventId, ConditionType.Equal, eventId));
			List<ProgramInfo> list;
			int result = GetProgramList(items, null, out list, false);
			programInfo = list.FirstOrDefault();
			// A successful query with no hit becomes kProcNoData, so on success programInfo is the
			// first match.
			return (PixResult.IsSuccess(result) && programInfo == null) ? AppConst.kProcNoData : result;
		}

		public int GetProgramInfoIncludingTime(DateTime targetTime, uint channelServiceId, out ProgramInfo programInfo)
		{
			programInfo = null;
			ChannelInfo channel;
			// The channel is resolved first to get its broadcast type and service id, which the
			// program search needs; a failed lookup returns its code with programInfo null.
			int result = GetChannelInfo(channelServiceId, out channel);
			if (!PixResult.IsSuccess(result))
			{
				return result;
			}
			return GetProgramInfoIncludingTime(targetTime, channel.BroadcastTypes, channel.ServiceId, out programInfo);
		}

		public int GetProgramInfoIncludingTime(DateTime targetTime, BroadcastTypes broadcastTypes, ushort serviceId, out ProgramInfo programInfo)
		{
			List<ProgramInfo> list;
			int result = GetProgramListAt(targetTime, broadcastTypes, serviceId, out list);
			programInfo = list.FirstOrDefault();
			return (PixResult.IsSuccess(result) && programInfo == null) ? AppConst.kProcNoData : result;
		}

		public int GetGenreList(out string[] genreNames, out string[][] subgenreNames)
		{
			// The control is read into a local once, so the null check and the call use the same
			// reference even if Dispose runs in between; a null control gives kProcFailed with
			// both outputs null.
			IProgramControl control = m_programControl;
			string[] genres = null;
			string[][] subgenres = null;
			int result = (control == null) ? AppConst.kProcFailed
				: SdkInvoker.Invoke("GetGenreList", () => control.GetGenreList(out genres, out subgenres));
			genreNames = genres;
			subgenreNames = subgenres;
			return result;
		}

		public int GetGenreName(byte genreCode, byte subgenreCode, out string genreName, out string subgenreName)
		{
			genreName = null;
			subgenreName = null;
			string[] genres;
			string[][] subgenres;
			int result = GetGenreList(out genres, out subgenres);
			if (!PixResult.IsSuccess(result))
			{
				return result;
			}
			// The codes index the SDK arrays directly: with two genres, a genreCode of 2 or more
			// is rejected.
			if (genres == null || genreCode >= genres.Length)
			{
				return PixResult.EDTV_ERR_INVALID_ARGUMENT;
			}
			genreName = genres[genreCode];
			// A missing or out-of-range subgenre is not an error: the method still succeeds, with
			// subgenreName null.
			if (subgenres != null && genreCode < subgenres.Length && subgenres[genreCode] != null && subgenreCode < subgenres[genreCode].Length)
			{
				subgenreName = subgenres[genreCode][subgenreCode];
			}
			return PixResult.EDTV_SUCCESS;
		}

		/// <summary>
		/// すべてのチャンネルのロゴ (キーはチャンネルサービスID)
		/// </summary>
		public int GetServiceLogo(Logotype logotype, out Dictionary<uint, Stream> logo)
		{
			List<ChannelInfo> list;
			// Queries logos for every channel of every type; a channel whose logo call fails or
			// yields null is left out, and the returned code is that of the channel list fetch.
			int result = GetServiceList(out list);
			logo = new Dictionary<uint, Stream>();
			foreach (ChannelInfo channel in list)
			{
				Stream stream;
				if (PixResult.IsSuccess(Call("GetServiceLogo", c => c.GetServiceLogo(logotype, channel.ChannelServiceId), out stream)) && stream != null)
				{
					logo[channel.ChannelServiceId] = stream;
				}
			}
			return result;
		}

		public int GetServiceLogo(Logotype logotype, BroadcastTypes broadcastTypes, ushort serviceId, out Dictionary<uint, Stream> logo)
		{
			logo = new Dictionary<uint, Stream>();
			ChannelInfo channel;
			// The channel is resolved through the sorted list lookup, so an unknown service id
			// returns EDTV_ERR_INVALID_ARGUMENT before any logo call.
			int result = GetChannelInfo(broadcastTypes, serviceId, out channel);
			if (!PixResult.IsSuccess(result))
			{
				return result;
			}
			Stream stream;
			result = Call("GetServiceLogo", c => c.GetServiceLogo(logotype, channel.ChannelServiceId), out stream);
			if (PixResult.IsSuccess(result) && stream != null)
			{
				logo[channel.ChannelServiceId] = stream;
			}
			return result;
		}
		#endregion
	}
}
