/*
 * Plays recorded content through an IContentPlayControl, adding resume positions, chapter jumps
 * and speed control on top of MediaPlayer. Play(contentID, ...) reads the saved resume position
 * from the DB, starts playback, marks the content as playing and starts a 10-second timer that
 * writes the position back. Stop, Pause and the timer all save through SaveResumePosition. The
 * content id and interval model from the last successful Play drive the resume, chapter and
 * playing-flag logic. SDK calls go through SdkInvoker and return int result codes.
 */
using System;
using System.Threading;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.DB;
using Ixtevik.DTV_X.Types;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// 録画コンテンツの再生プレーヤー (特殊再生)
	/// </summary>
	public class FilePlayer : MediaPlayer, ITricPlay
	{
		/// <summary>
		/// 再開位置を保存する間隔 (ms)
		/// </summary>
		private const int RESUME_SAVE_INTERVAL = 10000;

		private IContentPlayControl m_playControl;
		private IntervalsListModel m_intervalsListModel;
		/// <summary>
		/// Mirrors the rate the SDK last accepted; it is reset to Normal on each new Play.
		/// </summary>
		private PlayRateType m_playRate = PlayRateType.Normal;
		private Timer m_resumeTimer;
		/// <summary>
		/// 0 means no content; SetPlaying and SaveResumePosition do nothing while it is 0.
		/// </summary>
		private uint m_contentId;
		/// <summary>
		/// Service id from the content metadata, or 0 when the metadata could not be read; exposed
		/// through CurrentChannelServiceId.
		/// </summary>
		private uint m_channelServiceId;

		public FilePlayer(uint deviceId, IOutputControl outputControl, IContentPlayControl contentPlayControl)
			: base(deviceId, outputControl)
		{
			m_playControl = contentPlayControl;
		}

		public ITricPlay ITricPlay
		{
			get { return this; }
		}

		protected override uint CurrentChannelServiceId
		{
			get { return m_channelServiceId; }
		}

		public override void Dispose()
		{
			// The resume timer is stopped first because its callback reads the position through
			// m_playControl.
			StopTimer();
			SetPlaying(false);
			m_playControl = null;
			base.Dispose();
		}

		/// <summary>
		/// 再生中のコンテンツの再生中フラグ (スレーブでは IsPlayingSlave) を DB に書く
		/// </summary>
		private void SetPlaying(bool isPlaying)
		{
			if (m_contentId != 0)
			{
				// A slave process writes its own IsPlayingSlave field, so the two processes'
				// playing flags are kept in separate columns.
				ContentController.SetDBValue(m_contentId, LayerManager.GetInstance().IsSlave ? Record.IsPlayingSlave : Record.IsPlaying, isPlaying);
			}
		}

		private int Play(string name, Action<IContentPlayControl> action)
		{
			return SdkInvoker.Invoke(m_playControl, name, action);
		}

		/// <summary>
		/// コンテンツの再生を開始する
		/// </summary>
		/// <param name="contentID">コンテンツID</param>
		/// <param name="resumePlay">前回の続きから再生するなら true</param>
		/// <param name="intervalsListModel">チャプター (null 可)</param>
		public int Play(uint contentID, bool resumePlay, IntervalsListModel intervalsListModel)
		{
			uint position = 0;
			if (resumePlay)
			{
				object[] obj = new object[1];
				// Position stays 0 (the start) when resume is off, when the DB read fails, or when
				// the stored value is not a uint.
				if (DBManager.GetInstance().GetValue(DBInfo.RecordInfo, contentID, Record.ResumePosition, ref obj) == 0 && obj[0] is uint)
				{
					position = (uint)obj[0];
				}
			}

			ContentInfo metadata;
			// This result is not checked: metadata is only used for the channel service id below,
			// which becomes 0 when metadata is null.
			SdkInvoker.Invoke(LayerManager.GetInstance().SdkRoot, "GetContentInfo", r => r.GetIContentControl().GetContentInfo(contentID), out metadata);

			// With an interval list the SDK plays the enabled intervals only (skip play).
			IntervalList intervals = (intervalsListModel == null) ? null : intervalsListModel.IntervalList;
			// None of the player state below changes unless this SDK call succeeds.
			int result = Play("Play", p =>
			{
				if (intervals == null)
				{
					p.Play(contentID, position);
				}
				else
				{
					p.Play(contentID, position, intervals);
				}
			});
			if (!PixResult.IsSuccess(result))
			{
				return result;
			}
			// Clears the flag on the previous content before the id switches, then sets it on the
			// new content.
			SetPlaying(false);
			m_contentId = contentID;
			SetPlaying(true);
			m_channelServiceId = (metadata == null) ? 0 : metadata.ChannelServiceId;
			m_intervalsListModel = intervalsListModel;
			m_playRate = PlayRateType.Normal;
			// The timer is created only if none exists, so repeated Play calls keep a single timer
			// firing every 10,000 ms; the lock on this also guards StopTimer.
			lock (this)
			{
				if (m_resumeTimer == null)
				{
					m_resumeTimer = new Timer(_ => SaveResumePosition(), null, RESUME_SAVE_INTERVAL, RESUME_SAVE_INTERVAL);
				}
			}
			return result;
		}

		/// <summary>
		/// 一時停止からの再開、特殊再生から通常再生に戻す
		/// </summary>
		public int Play()
		{
			// The rate reset and Resume run in one SDK invocation; m_playRate changes only if it
			// succeeds.
			int result = Play("Resume", p => { p.PlayRate = ToSdkRate(PlayRateType.Normal); p.Resume(); });
			if (PixResult.IsSuccess(result))
			{
				m_playRate = PlayRateType.Normal;
			}
			return result;
		}

		public int Stop()
		{
			// The position is saved first, then the periodic save stops, then the SDK stops; the
			// playing flag is cleared only if Stop succeeds.
			SaveResumePosition();
			StopTimer();
			int result = Play("Stop", p => p.Stop());
			if (PixResult.IsSuccess(result))
			{
				SetPlaying(false);
			}
			return result;
		}

		public int Pause()
		{
			// Pause saves the position but keeps the periodic timer running.
			SaveResumePosition();
			return Play("Pause", p => p.Pause());
		}

		public int GetPlaytimeInfo(out uint contentId, out uint currentPosition, out uint duration)
		{
			// The cached id from the last successful Play, not a value queried from the SDK.
			contentId = m_contentId;
			uint position = 0;
			uint length = 0;
			// Both values are read inside one invocation; the locals start at 0 and keep that
			// value if the call fails before reading them.
			int result = Play("GetPlaytimeInfo", p => { position = p.CurrentPosition; length = p.Duration; });
			currentPosition = position;
			duration = length;
			return result;
		}

		public int SetCurrentPosition(uint currentPosition)
		{
			return Play("SetCurrentPosition", p => p.CurrentPosition = currentPosition);
		}

		public PlayRateType PlayRate
		{
			get { return m_playRate; }
			set
			{
				// The cached rate changes only when the SDK accepts the new rate; otherwise the
				// getter keeps returning the old one.
				if (PixResult.IsSuccess(Play("PlayRate", p => p.PlayRate = ToSdkRate(value))))
				{
					m_playRate = value;
				}
			}
		}

		/// <summary>
		/// 再生速度を SDK の速度 (100 が等速、負は巻き戻し) にする
		/// </summary>
		private static int ToSdkRate(PlayRateType rate)
		{
			// Example: Rapid_15 gives 150 (1.5 times normal) and Rewind_2 gives -200; any value
			// not listed, Normal included, gives 100.
			switch (rate)
			{
				case PlayRateType.Comfortable: return 130;
				case PlayRateType.Rapid_12: return 120;
				case PlayRateType.Rapid_15: return 150;
				case PlayRateType.Rapid_20: return 200;
				case PlayRateType.Rapid_30: return 300;
				case PlayRateType.Rapid_40: return 400;
				case PlayRateType.Rewind_0_5: return -50;
				case PlayRateType.Rewind_0_8: return -80;
				case PlayRateType.Rewind_1_5: return -150;
				case PlayRateType.Rewind_2: return -200;
				case PlayRateType.Rewind_10: return -1000;
				case PlayRateType.Rewind_60: return -6000;
				case PlayRateType.Rewind_120: return -12000;
				case PlayRateType.FastForward_2: return 200;
				case PlayRateType.FastForward_8: return 800;
				case PlayRateType.FastForward_10: return 1000;
				case PlayRateType.FastForward_12: return 1200;
				case PlayRateType.FastForward_13_3: return 1330;
				case PlayRateType.FastForward_16: return 1600;
				case PlayRateType.FastForward_60: return 6000;
				case PlayRateType.FastForward_120: return 12000;
				case PlayRateType.Normal:
				default:
					return 100;
			}
		}

		/// <summary>
		/// 再開位置の保存を止める
		/// </summary>
		public void StopTimer()
		{
			lock (this)
			{
				if (m_resumeTimer != null)
				{
					m_resumeTimer.Dispose();
					m_resumeTimer = null;
				}
			}
		}

		private void SaveResumePosition()
		{
			uint contentId, position, duration;
			// With no content, or when the position cannot be read, nothing is written and the
			// stored resume position stays as it was.
			if (m_contentId == 0 || !PixResult.IsSuccess(GetPlaytimeInfo(out contentId, out position, out duration)))
			{
				return;
			}
			// Runs on a timer thread every 10 seconds as well as from Stop and Pause.
			DBManager.GetInstance().SetValue(DBInfo.RecordInfo, contentId, Record.ResumePosition, new object[] { position });
		}

		public int GetGopPosition(SearchDirection searchDirection, uint position, out uint gopPosition)
		{
			return SdkInvoker.Invoke(m_playControl, "GetGopPosition", p => p.GetGopPosition(searchDirection, position), out gopPosition);
		}

		public int SetNextChapterPosition()
		{
			return MoveChapter(true);
		}

		public int SetPreviousChapterPosition()
		{
			return MoveChapter(false);
		}

		/// <summary>
		/// 現在位置の次 (前) のチャプター先頭へ移動する
		/// </summary>
		private int MoveChapter(bool forward)
		{
			IntervalsListModel model = m_intervalsListModel;
			if (model == null || model.IntervalList == null)
			{
				// Without an interval model there are no chapters to move to.
				return AppConst.kProcNoData;
			}
			uint contentId, position, duration;
			int result = GetPlaytimeInfo(out contentId, out position, out duration);
			if (!PixResult.IsSuccess(result))
			{
				return result;
			}
			uint target;
			// The chapter is searched from the current SDK position by IntervalsListModel; only if
			// that search succeeds does the player seek.
			result = model.GetNextChapterPosition(position, forward, out target);
			if (!PixResult.IsSuccess(result))
			{
				return result;
			}
			return SetCurrentPosition(target);
		}
	}
}
