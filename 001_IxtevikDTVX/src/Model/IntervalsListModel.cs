/*
 * Holds a content's IntervalList together with its content id; the list is loaded from the record
 * DB, built from detection, or deep-copied from another model. Chapter navigation and bulk enable
 * or disable act on the held list. Save writes it back to the same DB field the first constructor
 * reads, so a saved edit is what the next load returns. Members that need a list return
 * kProcNoData when it is null.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Ixtevik.DigitalTV;
using Ixtevik.DTV_X.DB;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// 録画コンテンツの区間一覧 (チャプター)
	/// </summary>
	public class IntervalsListModel
	{
		/// <summary>
		/// 保存されている区間一覧を読む (EDTV_SUCCESS)。無ければコンテンツ全体を１区間とする (RESULT_INFO_IGNORED_DATA)。
		/// </summary>
		/// <param name="contentId">コンテンツID</param>
		/// <param name="isRecording">録画中なら true (録画済みの所までを１区間とする)</param>
		/// <param name="result">PixResult</param>
		public IntervalsListModel(uint contentId, bool isRecording, out int result)
		{
			this.ContentId = contentId;
			object[] obj = new object[1];
			// A stored value is used only when the DB read returns 0 and the object really is an
			// IntervalList.
			if (DBManager.GetInstance().GetValue(DBInfo.RecordInfo, contentId, Record.IntervalList, ref obj) == 0
				&& obj[0] is IntervalList)
			{
				this.IntervalList = (IntervalList)obj[0];
				result = PixResult.EDTV_SUCCESS;
				return;
			}

			ContentInfo metadata = null;
			result = SdkInvoker.Invoke(LayerManager.GetInstance().SdkRoot, "GetContentInfo", r => r.GetIContentControl().GetContentInfo(contentId), out metadata);
			if (PixResult.IsSuccess(result))
			{
				// The whole recording (so far, while it is recorded) is one interval; IntervalList refuses one shorter than its minimum.
				TimeSpan length = isRecording ? DateTime.Now - metadata.StartTime : metadata.Duration;
				result = SdkInvoker.Invoke("IntervalList", () => new IntervalList((uint)length.TotalMilliseconds), out m_intervalList);
			}
			// The success code is replaced so callers can tell a default whole-content list from a
			// stored one; on failure IntervalList stays null and the SDK error is returned.
			if (PixResult.IsSuccess(result))
			{
				result = PixResult.RESULT_INFO_IGNORED_DATA;
			}
		}

		/// <summary>
		/// 検出した区間一覧から作る
		/// </summary>
		public IntervalsListModel(uint contentId, IntervalList intervalList)
		{
			this.ContentId = contentId;
			this.IntervalList = intervalList;
		}

		/// <summary>
		/// 区間一覧を複製する (複製を変えても元は変わらない)
		/// </summary>
		public IntervalsListModel(IntervalsListModel source, out int result)
		{
			// With no source list the result is kProcNoData, and this model keeps ContentId 0 and
			// no list.
			result = AppConst.kProcNoData;
			if (source == null || source.IntervalList == null)
			{
				return;
			}
			this.ContentId = source.ContentId;
			// A round trip through BinaryFormatter builds a separate object graph, so edits to the
			// copy leave the source list unchanged.
			using (MemoryStream stream = new MemoryStream())
			{
				BinaryFormatter formatter = new BinaryFormatter();
				formatter.Serialize(stream, source.IntervalList);
				stream.Position = 0;
				this.IntervalList = (IntervalList)formatter.Deserialize(stream);
			}
			result = PixResult.EDTV_SUCCESS;
		}

		public uint ContentId { get; private set; }

		private IntervalList m_intervalList;

		public IntervalList IntervalList
		{
			get { return m_intervalList; }
			private set { m_intervalList = value; }
		}

		public int EnableAllIntervals(bool enable)
		{
			return ForEachInterval("EnableInterval", i => this.IntervalList.EnableInterval(i, enable));
		}

		public int EnableAllChapters(bool enable)
		{
			return ForEachInterval("EnableChapter", i => this.IntervalList.EnableChapter(i, enable));
		}

		private int ForEachInterval(string name, Action<int> action)
		{
			if (this.IntervalList == null)
			{
				return AppConst.kProcNoData;
			}
			// All per-index calls run inside one SdkInvoker call, and that call's code is
			// returned.
			return SdkInvoker.Invoke(name, () =>
			{
				for (int i = 0; i < this.IntervalList.Count; i++)
				{
					action(i);
				}
			});
		}

		/// <summary>
		/// 位置の次 (前) のチャプター先頭 (先頭の区間もチャプターとする)。無ければ kProcNoData。
		/// </summary>
		public int GetNextChapterPosition(uint position, bool forward, out uint chapterPosition)
		{
			// uint.MaxValue is what the caller receives whenever no chapter is found.
			chapterPosition = uint.MaxValue;
			if (this.IntervalList == null)
			{
				return AppConst.kProcNoData;
			}
			uint? target = null;
			foreach (Interval interval in this.IntervalList)
			{
				// An interval starting at 0 counts as a chapter even with its Chapter flag off, so
				// a backward jump can reach the start of the content.
				bool isChapter = interval.Chapter || interval.StartPosition == 0;
				if (!isChapter)
				{
					continue;
				}
				// Forward keeps the first match in list order; backward keeps overwriting, so it
				// ends with the last match. Example with chapters at 0, 60000 and 120000 in that
				// order: from 90000, forward gives 120000 and backward gives 60000; from 60000,
				// backward gives 0 because the test is strict; from 0, backward finds nothing.
				if (forward && interval.StartPosition > position && target == null)
				{
					target = interval.StartPosition;
				}
				if (!forward && interval.StartPosition < position)
				{
					target = interval.StartPosition;
				}
			}
			if (target == null)
			{
				return AppConst.kProcNoData;
			}
			chapterPosition = target.Value;
			return PixResult.EDTV_SUCCESS;
		}

		/// <summary>
		/// 区間一覧をコンテンツの DB に保存する (次に開くときに読まれる)
		/// </summary>
		public int Save()
		{
			if (this.IntervalList == null)
			{
				return AppConst.kProcNoData;
			}
			// Stores the list object in the record's IntervalList field, the field the loading
			// constructor reads.
			return DBManager.GetInstance().SetValue(DBInfo.RecordInfo, this.ContentId, Record.IntervalList, new object[] { this.IntervalList });
		}
	}
}
