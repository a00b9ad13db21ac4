/*
 * Declares queries and updates on recorded content: listing records filtered by search items and
 * ordered by sort items, reading one record's details or state, setting its app, extraction and
 * editorial states, and moving it to another partition. Every member except GetContentState
 * returns an int result code.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Ixtevik.DigitalTV;
using Ixtevik.DTV_X.Types;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// 録画コンテンツ情報のインターフェース
	/// </summary>
	public interface IContent
	{
		int GetRecordInfoList(Collection<SearchItem> searchItems, Collection<SortItem> sortItems, out List<RecordInfo> recordInfoList);
		int GetRecordInfoList(Collection<SearchItem> searchItems, Collection<SortItem> sortItems, bool isSimple, out List<RecordInfo> recordInfoList);
		int GetRecordDetailInfo(uint contentId, out RecordInfo recordInfo);
		ContentState GetContentState(uint contentId);
		int SetAppRecordState(uint contentId, AppRecordState state);
		int SetAppExtractionState(uint contentId, AppExtractionState state);
		int SetEditorialState(uint contentId, EditorialState state);
		int MoveContentLocation(uint contentId, uint partitionId);
	}
}
