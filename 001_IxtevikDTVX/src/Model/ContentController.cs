/*
 * Builds the model's view of recorded content by joining SDK content information with application
 * state stored per content in the RecordInfo table of the database. Queries go through SdkInvoker
 * via Call, and ToRecordInfo turns each result into a RecordInfo, reading eleven DB fields unless
 * a simple list is asked for. The setters store enum states as int, and GetDBValue converts them
 * back. InitializeContentState and StoreFailedContentToList are recovery passes over all content,
 * run after an abnormal end and around device initialization.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.DB;
using Ixtevik.DTV_X.Types;
using RecordInfo = Ixtevik.DTV_X.Model.RecordInfo;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// 録画コンテンツ (IContentControl と、アプリの状態を持つ DB の RecordInfo)
	/// </summary>
	class ContentController : IContent, IDisposable
	{
		/// <summary>
		/// Null after Dispose; SdkInvoker receives it as it is.
		/// </summary>
		private IContentControl m_contentControl;

		public ContentController(IContentControl contentControl)
		{
			m_contentControl = contentControl;
		}

		public void Dispose()
		{
			m_contentControl = null;
		}

		private int Call<T>(string name, Func<IContentControl, T> func, out T value)
		{
			return SdkInvoker.Invoke(m_contentControl, name, func, out value);
		}

		/// <summary>
		/// Returns defaultValue when the read fails, the value is null, or its type does not fit.
		/// For example, a stored int 2 read as an enum becomes the member with value 2, while a
		/// stored string read as bool gives the default.
		/// </summary>
		private static T GetDBValue<T>(uint contentId, Record record, T defaultValue)
		{
			object[] obj = new object[1];
			if (DBManager.GetInstance().GetValue(DBInfo.RecordInfo, contentId, record, ref obj) == 0 && obj[0] != null)
			{
				// For a boxed int, "is T" is false when T is an enum, so stored enum values need
				// this conversion.
				if (typeof(T).IsEnum && obj[0] is int)
				{
					return (T)Enum.ToObject(typeof(T), (int)obj[0]);
				}
				if (obj[0] is T)
				{
					return (T)obj[0];
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// The value is written as a one-element array, the same shape GetDBValue reads back.
		/// </summary>
		internal static int SetDBValue(uint contentId, Record record, object value)
		{
			return DBManager.GetInstance().SetValue(DBInfo.RecordInfo, contentId, record, new object[] { value });
		}

		/// <summary>
		/// SDK のコンテンツ情報に DB のアプリ状態を付ける
		/// </summary>
		private static RecordInfo ToRecordInfo(ContentInfo info, bool isSimple)
		{
			RecordInfo record = new RecordInfo(info);
			// A simple list skips the eleven DB reads that every item would otherwise cost.
			if (!isSimple)
			{
				record.AppRecordState = GetDBValue(info.ContentId, Record.AppRecordState, AppRecordState.Unknown);
				record.AppReservationType = GetDBValue(info.ContentId, Record.AppReservationType, AppReservationType.Unknown);
				record.AppExtractionState = GetDBValue(info.ContentId, Record.AppExtractionState, AppExtractionState.NotExtracted);
				record.EditorialState = GetDBValue(info.ContentId, Record.EditorialState, EditorialState.NotEdited);
				record.RecordMode = GetDBValue(info.ContentId, Record.RecordMode, RecordMode.DR);
				record.IsWatched = GetDBValue(info.ContentId, Record.IsWatched, false);
				record.ResumePosition = GetDBValue(info.ContentId, Record.ResumePosition, 0u);
				record.IsPlayedAfterUpdate = GetDBValue(info.ContentId, Record.IsPlayedAfterUpdate, false);
				record.LowerLayerSwitchTime = GetDBValue(info.ContentId, Record.LowerLayerSwitchTime, TimeSpan.Zero);
				// IsDelivery is filled from the HideReservationInfoForDMS record.
				record.IsDelivery = GetDBValue(info.ContentId, Record.HideReservationInfoForDMS, false);
				record.DeleteProtected = GetDBValue(info.ContentId, Record.DeleteProtected, false);
			}
			return record;
		}

		public int GetRecordInfoList(Collection<SearchItem> searchItems, Collection<SortItem> sortItems, out List<RecordInfo> recordInfoList)
		{
			return GetRecordInfoList(searchItems, sortItems, false, out recordInfoList);
		}

		/// <summary>
		/// 録画コンテンツ一覧 (isSimple なら DB のアプリ状態を読まない)
		/// </summary>
		public int GetRecordInfoList(Collection<SearchItem> searchItems, Collection<SortItem> sortItems, bool isSimple, out List<RecordInfo> recordInfoList)
		{
			ReadOnlyCollection<ContentInfo> list;
			int result = Call("GetContentList", c => c.GetContentList(searchItems, sortItems), out list);
			// Items keep the SDK's order for the given search and sort. A failed call gives an
			// empty list together with the error code.
			recordInfoList = (list == null) ? new List<RecordInfo>() : list.Select(i => ToRecordInfo(i, isSimple)).ToList();
			return result;
		}

		public int GetRecordDetailInfo(uint contentId, out RecordInfo recordInfo)
		{
			ContentInfo info;
			int result = Call("GetContentInfo", c => c.GetContentInfo(contentId), out info);
			// recordInfo is null when the SDK returned no content info.
			recordInfo = (info == null) ? null : ToRecordInfo(info, false);
			return result;
		}

		/// <summary>
		/// 録画中、書込中などの状態 (取れなければ null)
		/// </summary>
		public ContentState GetContentState(uint contentId)
		{
			ContentState state;
			// The result code is dropped, so callers see only a null state on failure.
			Call("GetContentState", c => c.GetContentState(contentId), out state);
			return state;
		}

		public int SetAppRecordState(uint contentId, AppRecordState state)
		{
			// Stored as int so that GetDBValue can convert it back to the enum.
			return SetDBValue(contentId, Record.AppRecordState, (int)state);
		}

		public int SetAppExtractionState(uint contentId, AppExtractionState state)
		{
			return SetDBValue(contentId, Record.AppExtractionState, (int)state);
		}

		public int SetEditorialState(uint contentId, EditorialState state)
		{
			return SetDBValue(contentId, Record.EditorialState, (int)state);
		}

		/// <summary>
		/// 前回の起動が正常に終わらなかったとき、残っている再生中、録画中などの状態を消す。
		/// 録画中のまま終わったコンテンツは途中までの録画とする。
		/// </summary>
		public void InitializeContentState()
		{
			List<RecordInfo> list;
			// Null search and sort items ask for all content. The full form is used because
			// AppRecordState is read below.
			GetRecordInfoList(null, null, out list);
			foreach (RecordInfo info in list)
			{
				// Only flags still set to true are rewritten to false.
				foreach (Record flag in new Record[] { Record.IsRecording, Record.IsPlaying, Record.IsPlayingSlave, Record.IsWriting, Record.IsTranscoding })
				{
					if (GetDBValue(info.ContentId, flag, false))
					{
						SetDBValue(info.ContentId, flag, false);
					}
				}
				// For example, content left in Progress by an abnormal end becomes Partial.
				if (info.AppRecordState == AppRecordState.Progress)
				{
					SetAppRecordState(info.ContentId, AppRecordState.Partial);
				}
			}
		}

		/// <summary>
		/// 録画途中のコンテンツ (デバイス初期化で録画ファイルが消える) を録画失敗として記録する
		/// </summary>
		public void StoreFailedContentToList()
		{
			List<RecordInfo> list;
			// The simple form is enough here, because only the SDK record state and the live
			// content state are checked.
			GetRecordInfoList(null, null, true, out list);
			foreach (RecordInfo info in list)
			{
				ContentState state = GetContentState(info.ContentId);
				// Either the SDK record state or the live state can mark the content as still
				// recording. When the state is null, only the record state decides.
				if (info.RecordState == RecordState.Progress || (state != null && state.IsRecording))
				{
					SetAppRecordState(info.ContentId, AppRecordState.Fail);
				}
			}
		}

		/// <summary>
		/// コンテンツを別のパーティションに移す
		/// </summary>
		public int MoveContentLocation(uint contentId, uint partitionId)
		{
			// The SDK's result code for the move is returned unchanged.
			return SdkInvoker.Invoke(m_contentControl, "MoveContent", c => c.MoveContent(contentId, partitionId));
		}
	}
}
