/*
 * Presents one IntervalModel as a bindable row of an interval list. Getters read the model
 * directly, while changes to the start position and the interval flag go through the owning
 * IntervalsListViewModel and are then announced with PropertyChanged. Duration and Thumbnail are
 * held locally and set from outside. Every move of the start position, whether direct or by one
 * GOP, starts a new thumbnail fetch.
 */
using System.Collections.Generic;
using System.IO;
using Ixtevik.DTV_X.Model;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.ViewModel
{
//******************************************************
//	Descriptions :	インターバル詳細
//
//
//******************************************************

	/// <summary>
	/// インターバル詳細クラス
	/// </summary>
	public class IntervalMetadata : ViewModelBase
	{
//-----------------------------------------------
// members
//-----------------------------------------------
		/// <summary>
		/// 解析範囲
		/// </summary>
		private	DTV_X.Model.IntervalModel	m_intervalModel;

		/// <summary>
		/// IntervalsListViewModel
		/// </summary>
		private IntervalsListViewModel	m_intervalsListViewModel;

		/// <summary>
		/// 再生時間
		/// </summary>
		private	uint		m_duration = 0xFFFFFFFF;

		/// <summary>
		/// サムネ画像のリスト
		/// </summary>
		private	Dictionary<uint, Stream>	m_thumbnail;

//-----------------------------------------------
// attributes
//-----------------------------------------------
		/// <summary>
		/// 開始位置
		/// </summary>
		public uint StartPos
		{
			get
			{
				// There is no local copy, so the value always shows whatever
				// MoveIntervalStartPosition left in the model.
				return m_intervalModel.StartPosition;
			}

			set
			{
				// MoveIntervalをする為にインターバルリストのメソッドを使用する
				int result = m_intervalsListViewModel.MoveIntervalStartPosition(this, value);
				// A failure is only traced, and the notification below still fires, so the view
				// re-reads the model and shows the position that is actually stored.
				if (PixResult.IsSuccess(result) == false)
				{
					AppTrace.Debug("StartPos: errMoveIntervalStartPosition=" + result, "[VM:IntervalsList]");
				}
				// 再生時間が変わるので再描画をかける
				OnPropertyChanged("StartPos");

				// サムネの取得を開始する
				if (m_intervalsListViewModel.IsThumbnailEnabled == true)
				{
					m_intervalsListViewModel.StartGetThumbnail(this);
				}
			}
		}

		/// <summary>
		/// 再生時間
		/// </summary>
		public uint Duration
		{
			get
			{
				return m_duration;
			}

			set
			{
				// Setting an equal value raises no notification.
				if (m_duration == value)
				{
					return;
				}

				m_duration = value;
				OnPropertyChanged("Duration");
			}
		}
		
		/// <summary>
		/// インターバルかどうか
		/// </summary>
		public bool IsIntervalEnabled
		{
			get
			{
				return m_intervalModel.IsIntervalEnabled;
			}
			set
			{
				// インターバルリストのメソッドを使用する
				if (m_intervalModel.IsIntervalEnabled == value)
				{
					return;
				}

				// インターバル情報を変更する
				int result = m_intervalsListViewModel.EnableChapterAndInterval(this, value);
				if (PixResult.IsSuccess(result) == true)
				{
					OnPropertyChanged("IsIntervalEnabled");
				}
			}
		}
		
		/// <summary>
		/// チャプターかどうか
		/// </summary>
		public bool IsChapterEnabled
		{
			get
			{
				return m_intervalModel.IsChapterEnabled;
			}
			set
			{
				// チャプターの変更は出来ないので何もしないようにする
			}
		}
		
		/// <summary>
		/// サムネ画像のリスト
		/// </summary>
		public Dictionary<uint, Stream> Thumbnail
		{
			get
			{
				return m_thumbnail;
			}
			set
			{
				// This is a reference comparison: assigning the same dictionary instance, or
				// changing its contents, raises no notification.
				if (m_thumbnail == value)
				{
					return;
				}

				m_thumbnail = value;
				OnPropertyChanged("Thumbnail");
			}
		}

//-----------------------------------------------
// constructor
//-----------------------------------------------
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="intervalModel">インターバル情報</param>
		/// <param name="duration">再生時間</param>
		/// <param name="intervalsListViewModel">インターバルリスト</param>
		public IntervalMetadata(DTV_X.Model.IntervalModel intervalModel, uint duration, IntervalsListViewModel intervalsListViewModel)
		{
			m_intervalModel = intervalModel;
			m_duration = duration;
			m_intervalsListViewModel	= intervalsListViewModel;

			OnPropertyChanged("StartPos");
			OnPropertyChanged("Duration");
			OnPropertyChanged("IsIntervalEnabled");
			OnPropertyChanged("IsChapterEnabled");

			// The getters traced here read m_intervalModel, so a null intervalModel throws
			// NullReferenceException at this point.
			AppTrace.Debug("IntervalMetadata: StartPos=" + StartPos + ", Duration=" + Duration + ", IsIntervalEnabled=" + IsIntervalEnabled + ", IsChapterEnabled=" + IsChapterEnabled, "[VM:IntervalsList]");
		}

//-----------------------------------------------
// methods
//-----------------------------------------------
		/// <summary>
		/// 開始位置を1GOP前に変更する
		/// </summary>
		/// <returns>エラーコード</returns>
		public int GopBackStartPosition()
		{
			// false moves back one GOP and true moves forward; on success the method returns 0
			// rather than the list's own result code.
			int errMoveGop = m_intervalsListViewModel.MoveGopIntervalStartPosition(this, false);
			if (PixResult.IsSuccess(errMoveGop) == false)
			{
				AppTrace.Debug("GopBackStartPosition: errMoveGopIntervalStartPosition=" + errMoveGop, "[VM:IntervalsList]");
				return errMoveGop;
			}

			OnPropertyChanged("StartPos");

			// サムネの取得を開始する
			m_intervalsListViewModel.StartGetThumbnail(this);
			return 0;
		}

		/// <summary>
		/// 開始位置を1GOP先に変更する
		/// </summary>
		/// <returns>エラーコード</returns>
		public int GopForwardStartPosition()
		{
			// This mirrors GopBackStartPosition, with true for the forward direction.
			int errMoveGop = m_intervalsListViewModel.MoveGopIntervalStartPosition(this, true);
			if (PixResult.IsSuccess(errMoveGop) == false)
			{
				AppTrace.Debug("GopForwardStartPosition: errMoveGopIntervalStartPosition=" + errMoveGop, "[VM:IntervalsList]");
				return errMoveGop;
			}

			OnPropertyChanged("StartPos");

			// サムネの取得を開始する
			m_intervalsListViewModel.StartGetThumbnail(this);
			return 0;
		}
	}
}
