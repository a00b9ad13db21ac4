/*
 * A device player that adds channel selection and recording on top of MediaPlayer, passing the
 * work to the SDK channel and record control objects. Most SDK calls go through SdkInvoker, which
 * turns exceptions into result codes. Because Dispose clears the controls, methods copy a control
 * field to a local and fail when it is null. Channel lookups use LayerManager's IProgram service
 * lists and IAppSetting's per-wave last channels. Selecting through SelectDirectChannel saves the
 * channel as the last one watched. Recording keeps the current content id and channel and flags
 * the content in the DB. It can also arm a one-shot timer that calls StopRecord when a programme
 * ends.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.DB;
using Ixtevik.DTV_X.Types;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// 視聴、録画プレーヤー (選局と録画)
	/// </summary>
	public class ViewRecPlayer : MediaPlayer, ITuner, IRecord
	{
		private IChannelControl m_channelControl;
		private IRecordControl m_recordControl;
		private readonly bool m_hasKeepAlive;
		private Timer m_recordTimer;
		/// <summary>
		/// StopRecord does not clear this, so GetContentId keeps returning the last recording, and
		/// StopRecord clears the DB flag of this id.
		/// </summary>
		private uint m_recordingContentId;
		/// <summary>
		/// Zero means no recording is running, and SetRecordTimer refuses to arm a timer then.
		/// </summary>
		private uint m_recordingChannelServiceId;
		private RecordMode m_recordMode;

		public ViewRecPlayer(uint deviceId, IOutputControl outputControl, IChannelControl channelControl,
			IRecordControl recordControl, bool hasKeepAlive)
			: base(deviceId, outputControl)
		{
			m_channelControl = channelControl;
			m_recordControl = recordControl;
			m_hasKeepAlive = hasKeepAlive;
		}

		public ITuner ITuner
		{
			get { return this; }
		}

		public IRecord IRecord
		{
			get { return this; }
		}

		/// <summary>
		/// デバイスが KeepAlive に対応しているか
		/// </summary>
		public bool HasKeepAlive
		{
			get { return m_hasKeepAlive; }
		}

		protected override uint CurrentChannelServiceId
		{
			get
			{
				IChannelControl channel = m_channelControl;
				if (channel == null)
				{
					return 0;
				}
				// The read is serialised with other SDK users through the shared lock. An
				// exception goes to SdkInvoker.ToResult and yields 0, the same as a missing
				// control.
				lock (LayerManager.s_syncSdk)
				{
					try
					{
						return channel.CurrentChannelServiceId;
					}
					catch (Exception e)
					{
						SdkInvoker.ToResult("CurrentChannelServiceId", e);
						return 0;
					}
				}
			}
		}

		public override void Dispose()
		{
			// Disarms any pending auto-stop before the controls are cleared. A StopRecord that
			// still runs afterwards sees a null record control and returns kProcFailed.
			StopRecordTimer();
			m_channelControl = null;
			m_recordControl = null;
			base.Dispose();
		}

		private int Channel(string name, Action<IChannelControl> action)
		{
			return SdkInvoker.Invoke(m_channelControl, name, action);
		}

		#region ITuner
		public bool IsPreview
		{
			get
			{
				IChannelControl channel = m_channelControl;
				bool isPreview;
				// True only when the control exists, the SDK call succeeds and the reported value
				// is true.
				return channel != null && PixResult.IsSuccess(SdkInvoker.Invoke("IsPreview", () => channel.IsPreview, out isPreview)) && isPreview;
			}
		}

		public int StartPreview()
		{
			return Channel("StartPreview", c => c.StartPreview());
		}

		public int StopPreview()
		{
			return Channel("StopPreview", c => c.StopPreview());
		}

		/// <summary>
		/// チャンネルを選局し、最後に見たチャンネルとして保存する
		/// </summary>
		public int SelectDirectChannel(uint channelServiceID)
		{
			ChannelInfo info;
			IProgram program = LayerManager.GetInstance().IProgram;
			if (program == null)
			{
				return AppConst.kProcFailed;
			}
			// Looking up the channel first rejects unknown ids before the SDK is asked to tune,
			// and gives the wave needed by SaveLastChannel.
			int result = program.GetChannelInfo(channelServiceID, out info);
			if (!PixResult.IsSuccess(result))
			{
				return result;
			}
			result = Channel("SelectChannel", c => c.SelectChannel(channelServiceID));
			if (PixResult.IsSuccess(result))
			{
				SaveLastChannel(info);
			}
			return result;
		}

		/// <summary>
		/// 再生再開のための選局 (最後に見たチャンネルは変えない)
		/// </summary>
		public int SelectDirectChannelForResumingPlay(uint channelServiceID)
		{
			// Tunes without the info lookup or SaveLastChannel, so the saved last channels are
			// left as they were.
			return Channel("SelectChannel", c => c.SelectChannel(channelServiceID));
		}

		private static void SaveLastChannel(ChannelInfo info)
		{
			IAppSetting setting = LayerManager.GetInstance().IAppSetting;
			if (setting == null)
			{
				return;
			}
			switch (info.BroadcastTypes)
			{
				case BroadcastTypes.TR:
					setting.LastTRChannel = info;
					break;
				case BroadcastTypes.BS:
					setting.LastBSChannel = info;
					break;
				case BroadcastTypes.CS:
					setting.LastCSChannel = info;
					break;
				case BroadcastTypes.ADTV:
					setting.LastADTVChannel = info;
					break;
			}
			// Set even for a wave outside the four cases, in which case no per-wave slot was
			// updated.
			setting.LastBroadcastType = info.BroadcastTypes;
		}

		/// <summary>
		/// 現在のチャンネルから count 番目 (負なら前) のチャンネル
		/// </summary>
		public int GetNextChannel(int count, out ChannelInfo channelInfo)
		{
			channelInfo = null;
			ChannelInfo current;
			int result = GetChannelInfo(out current);
			if (!PixResult.IsSuccess(result))
			{
				return result;
			}
			List<ChannelInfo> list;
			// Sorting by remote control number makes up/down stepping follow the remote's
			// numbering.
			result = LayerManager.GetInstance().IProgram.GetServiceList(current.BroadcastTypes, SortType.RemoteControlNumberAscending, out list);
			if (!PixResult.IsSuccess(result) || list.Count == 0)
			{
				return PixResult.IsSuccess(result) ? AppConst.kProcNoData : result;
			}
			int index = list.FindIndex(c => c.ChannelServiceId == current.ChannelServiceId);
			// C# % keeps the sign of the dividend, hence the double modulo. With 5 channels, index
			// 0 and count -1 gives (-1 % 5 + 5) % 5 = 4, the last entry. A current channel missing
			// from the list gives index -1, so count 1 lands on entry 0.
			int next = ((index + count) % list.Count + list.Count) % list.Count;
			channelInfo = list[next];
			return PixResult.EDTV_SUCCESS;
		}

		public int SelectUpDownChannel(int count)
		{
			ChannelInfo info;
			int result = GetNextChannel(count, out info);
			// Routed through SelectDirectChannel, so up/down also updates the saved last channel.
			return PixResult.IsSuccess(result) ? SelectDirectChannel(info.ChannelServiceId) : result;
		}

		/// <summary>
		/// 現在の放送波でリモコン番号に割り当てられたチャンネル
		/// </summary>
		public int GetOneTouchChannel(ushort remoteControlNumber, out ChannelInfo channelInfo)
		{
			return FindChannel(c => c.RemoteControlNumber == remoteControlNumber, out channelInfo);
		}

		public int SelectOneTouchChannel(ushort remoteControlNumber)
		{
			ChannelInfo info;
			int result = GetOneTouchChannel(remoteControlNumber, out info);
			return PixResult.IsSuccess(result) ? SelectDirectChannel(info.ChannelServiceId) : result;
		}

		public int GetChannelFromDigitalNumber(uint digitalNumber, uint branchNumber, out ChannelInfo channelInfo)
		{
			return FindChannel(c => c.DigitalNumber == digitalNumber && c.BranchNumber == branchNumber, out channelInfo);
		}

		public int SelectDigitalNumber(uint digitalNumber, uint branchNumber)
		{
			ChannelInfo info;
			int result = GetChannelFromDigitalNumber(digitalNumber, branchNumber, out info);
			return PixResult.IsSuccess(result) ? SelectDirectChannel(info.ChannelServiceId) : result;
		}

		private int FindChannel(Predicate<ChannelInfo> match, out ChannelInfo channelInfo)
		{
			channelInfo = null;
			ChannelInfo current;
			IAppSetting setting = LayerManager.GetInstance().IAppSetting;
			// The wave searched is the current channel's. If that cannot be read, it is the saved
			// last wave, or TR when there are no settings.
			BroadcastTypes types = PixResult.IsSuccess(GetChannelInfo(out current)) ? current.BroadcastTypes
				: (setting != null ? setting.LastBroadcastType : BroadcastTypes.TR);
			List<ChannelInfo> list;
			// This overload has no sort order, and Find returns the first match in whatever order
			// the list comes back.
			int result = LayerManager.GetInstance().IProgram.GetServiceList(types, out list);
			if (!PixResult.IsSuccess(result))
			{
				return result;
			}
			channelInfo = list.Find(match);
			return channelInfo == null ? AppConst.kProcNoData : PixResult.EDTV_SUCCESS;
		}

		/// <summary>
		/// 放送波ごとに最後に見たチャンネル
		/// </summary>
		public int GetLastChannel(BroadcastTypes broadcastTypes, out ChannelInfo channelInfo)
		{
			channelInfo = null;
			IAppSetting setting = LayerManager.GetInstance().IAppSetting;
			if (setting == null)
			{
				return AppConst.kProcFailed;
			}
			switch (broadcastTypes)
			{
				case BroadcastTypes.TR: channelInfo = setting.LastTRChannel; break;
				case BroadcastTypes.BS: channelInfo = setting.LastBSChannel; break;
				case BroadcastTypes.CS: channelInfo = setting.LastCSChannel; break;
				case BroadcastTypes.ADTV: channelInfo = setting.LastADTVChannel; break;
			}
			if (channelInfo == null)
			{
				// Nothing watched yet on this wave: the first channel of its list.
				List<ChannelInfo> list;
				int result = LayerManager.GetInstance().IProgram.GetServiceList(broadcastTypes, SortType.RemoteControlNumberAscending, out list);
				if (!PixResult.IsSuccess(result))
				{
					return result;
				}
				// An empty list leaves channelInfo null, which becomes kProcNoData below.
				channelInfo = list.Count > 0 ? list[0] : null;
			}
			return channelInfo == null ? AppConst.kProcNoData : PixResult.EDTV_SUCCESS;
		}

		public int SelectBroadcastType(BroadcastTypes broadcastTypes)
		{
			ChannelInfo info;
			int result = GetLastChannel(broadcastTypes, out info);
			return PixResult.IsSuccess(result) ? SelectDirectChannel(info.ChannelServiceId) : result;
		}

		public int GetSignalLevel(out uint signalLevel)
		{
			SignalParameter parameter;
			int result = GetSignalParameter(out parameter);
			signalLevel = (parameter == null) ? 0 : parameter.SignalLevel;
			return result;
		}

		public int GetSignalParameter(out SignalParameter signalParameter)
		{
			return SdkInvoker.Invoke(m_channelControl, "GetSignalParameter", c => c.GetSignalParameter(), out signalParameter);
		}
		#endregion

		#region IRecord
		public RecordMode RecordMode
		{
			get { return m_recordMode; }
		}

		/// <summary>
		/// 録画を開始する
		/// </summary>
		public int StartRecord(uint channelsServiceID, ServiceType serviceType, bool dmsRecord)
		{
			IRecordControl record = m_recordControl;
			if (record == null)
			{
				return AppConst.kProcFailed;
			}
			// メディアサーバー向けの録画は DR で録る
			IAppSetting setting = LayerManager.GetInstance().IAppSetting;
			// The chosen mode is not passed to the SDK call. It is only kept in m_recordMode and
			// written to the DB.
			RecordMode mode = (setting == null || dmsRecord) ? RecordMode.DR : setting.RecordMode;
			uint contentId;
			int result = SdkInvoker.Invoke("StartRecord", () => record.StartRecord(channelsServiceID, serviceType, dmsRecord), out contentId);
			if (PixResult.IsSuccess(result))
			{
				m_recordingContentId = contentId;
				m_recordingChannelServiceId = channelsServiceID;
				m_recordMode = mode;
				// The DB entries are written only when the SDK reports success.
				ContentController.SetDBValue(contentId, Record.RecordMode, (int)mode);
				ContentController.SetDBValue(contentId, Record.IsRecording, true);
			}
			AppTrace.Debug("StartRecord: channel = " + channelsServiceID + ", dms = " + dmsRecord + ", result = " + result, "[M:Player]");
			return result;
		}

		public int StopRecord()
		{
			// Runs first on every stop path. When StopRecord is the timer's own callback, this
			// disposes the timer that invoked it.
			StopRecordTimer();
			IRecordControl record = m_recordControl;
			if (record == null)
			{
				return AppConst.kProcFailed;
			}
			int result = SdkInvoker.Invoke("StopRecord", () => record.StopRecord());
			if (PixResult.IsSuccess(result))
			{
				m_recordingChannelServiceId = 0;
				ContentController.SetDBValue(m_recordingContentId, Record.IsRecording, false);
			}
			return result;
		}

		/// <summary>
		/// 録画の終了タイミングを設定する (番組終了、次番組終了、無制限)
		/// </summary>
		public int SetRecordTimer(RecordTimerType recordTimerType)
		{
			StopRecordTimer();
			if (recordTimerType == RecordTimerType.Unlimited)
			{
				return PixResult.EDTV_SUCCESS;
			}
			uint channelServiceId = m_recordingChannelServiceId;
			IProgram program = LayerManager.GetInstance().IProgram;
			if (channelServiceId == 0 || program == null)
			{
				return AppConst.kProcFailed;
			}
			ProgramInfo info;
			int result = program.GetProgramInfoIncludingTime(DateTime.Now, channelServiceId, out info);
			// For EndOfNextEvent, the second lookup is at the first programme's end. For example,
			// 20:00 plus 54 minutes looks up 20:54, which is the following programme.
			if (PixResult.IsSuccess(result) && info != null && recordTimerType == RecordTimerType.EndOfNextEvent)
			{
				result = program.GetProgramInfoIncludingTime(info.StartTime + info.Duration, channelServiceId, out info);
			}
			if (!PixResult.IsSuccess(result) || info == null)
			{
				return PixResult.IsSuccess(result) ? AppConst.kProcNoData : result;
			}
			// For example, an end at 20:54 with the time now 20:30 gives a 24-minute wait. A
			// negative wait is clamped to zero so the stop fires at once. A period of -1 ms makes
			// the timer one-shot.
			TimeSpan wait = info.StartTime + info.Duration - DateTime.Now;
			// Shares the lock with StopRecordTimer so arming and disarming do not interleave.
			lock (this)
			{
				m_recordTimer = new Timer(_ => StopRecord(), null,
					wait < TimeSpan.Zero ? TimeSpan.Zero : wait, new TimeSpan(0, 0, 0, 0, -1));
			}
			return PixResult.EDTV_SUCCESS;
		}

		private void StopRecordTimer()
		{
			lock (this)
			{
				if (m_recordTimer != null)
				{
					m_recordTimer.Dispose();
					m_recordTimer = null;
				}
			}
		}

		public int GetContentId(out uint contentId)
		{
			contentId = m_recordingContentId;
			// Zero means nothing has been recorded through this player yet.
			return contentId == 0 ? AppConst.kProcNoData : PixResult.EDTV_SUCCESS;
		}
		#endregion
	}
}
