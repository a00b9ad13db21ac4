using System;
using Ixtevik.DigitalTV;
using Ixtevik.DTV_X.DB;
using Ixtevik.Tracer;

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
			try
			{
				SdkRoot sdkRoot = LayerManager.GetInstance().SdkRoot;
				if (sdkRoot == null)
				{
					return;
				}
				ContentInfo metadata = sdkRoot.GetIContentControl().GetContentInfo(contentId);
				this.IntervalList = new IntervalList((uint)metadata.Duration.TotalMilliseconds);
				result = PixResult.EDTV_SUCCESS;
			}
			catch (Exception e)
			{
				AppTrace.Error("IntervalsListModel: contentId = " + contentId + ", " + e.Message, "[M:Interval]");
				result = AppConst.kProcFailed;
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

		public IntervalList IntervalList { get; private set; }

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
