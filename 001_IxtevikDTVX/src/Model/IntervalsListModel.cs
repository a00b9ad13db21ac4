using System;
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
		/// 保存されている区間一覧を読む。無ければコンテンツ全体を１区間とする。
		/// </summary>
		/// <param name="contentId">コンテンツID</param>
		/// <param name="isRecording">録画中なら true (保存されている一覧だけを使う)</param>
		/// <param name="result">PixResult</param>
		public IntervalsListModel(uint contentId, bool isRecording, out int result)
		{
			this.ContentId = contentId;
			object[] obj = new object[1];
			if (DBManager.GetInstance().GetValue(DBInfo.RecordInfo, contentId, Record.IntervalList, ref obj) == 0
				&& obj[0] is IntervalList)
			{
				this.IntervalList = (IntervalList)obj[0];
				result = PixResult.EDTV_SUCCESS;
				return;
			}

			result = AppConst.kProcNoData;
			if (isRecording)
			{
				return;
			}
			ContentInfo metadata = null;
			result = SdkInvoker.Invoke(LayerManager.GetInstance().SdkRoot, "GetContentInfo", r => r.GetIContentControl().GetContentInfo(contentId), out metadata);
			if (PixResult.IsSuccess(result))
			{
				// The whole recording is one interval; IntervalList refuses one shorter than its minimum.
				result = SdkInvoker.Invoke("IntervalList", () => new IntervalList((uint)metadata.Duration.TotalMilliseconds), out m_intervalList);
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

		public uint ContentId { get; private set; }

		private IntervalList m_intervalList;

		public IntervalList IntervalList
		{
			get { return m_intervalList; }
			private set { m_intervalList = value; }
		}

		public void EnableAllIntervals()
		{
			for (int i = 0; this.IntervalList != null && i < this.IntervalList.Count; i++)
			{
				this.IntervalList.EnableInterval(i, true);
			}
		}

		public void EnableAllChapters()
		{
			for (int i = 0; this.IntervalList != null && i < this.IntervalList.Count; i++)
			{
				this.IntervalList.EnableChapter(i, true);
			}
		}
	}
}
