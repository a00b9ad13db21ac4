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

		/// <summary>
		/// 別の区間一覧の複製を作る (複製への変更は元に影響しない)
		/// </summary>
		/// <param name="source">複製元</param>
		/// <param name="result">PixResult</param>
		public IntervalsListModel(IntervalsListModel source, out int result)
		{
			this.ContentId = source.ContentId;
			IntervalList from = source.IntervalList;
			if (from == null)
			{
				result = AppConst.kProcNoData;
				return;
			}
			result = SdkInvoker.Invoke("IntervalList", () =>
			{
				IntervalList copy = new IntervalList(from.EndPosition);
				copy.EnableInterval(0, from[0].Enabled);
				copy.EnableChapter(0, from[0].Chapter);
				for (int i = 1; i < from.Count; i++)
				{
					copy.AddTail(new Interval(from[i].Enabled, from[i].StartPosition, from[i].Chapter));
				}
				return copy;
			}, out m_intervalList);
		}

		public uint ContentId { get; private set; }

		private IntervalList m_intervalList;

		public IntervalList IntervalList
		{
			get { return m_intervalList; }
			private set { m_intervalList = value; }
		}

		/// <summary>
		/// 全区間の有効/無効を設定する
		/// </summary>
		/// <returns>PixResult</returns>
		public int EnableAllIntervals(bool enable)
		{
			return SdkInvoker.Invoke("EnableAllIntervals", () =>
			{
				for (int i = 0; this.IntervalList != null && i < this.IntervalList.Count; i++)
				{
					this.IntervalList.EnableInterval(i, enable);
				}
			});
		}

		/// <summary>
		/// 全区間のチャプターを設定/解除する
		/// </summary>
		/// <returns>PixResult</returns>
		public int EnableAllChapters(bool enable)
		{
			return SdkInvoker.Invoke("EnableAllChapters", () =>
			{
				for (int i = 0; this.IntervalList != null && i < this.IntervalList.Count; i++)
				{
					this.IntervalList.EnableChapter(i, enable);
				}
			});
		}
	}
}
