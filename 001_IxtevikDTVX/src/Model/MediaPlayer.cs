/*
 * Base class for players: forwards output settings (volume, mute, audio modes, captions,
 * components, key input) to an IOutputControl. Most of these calls go through the Output helpers,
 * which pass the operation name and a lambda to SdkInvoker and return its result code. Subclasses
 * supply the device id and the output control at construction. They also report the playing
 * channel through CurrentChannelServiceId, which the channel and program lookups combine with
 * LayerManager's IProgram. Stored settings come from LayerManager's IAppSetting. After Dispose the
 * control reference is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Model.Utility.Volume;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// プレーヤーの共通部分 (出力制御)
	/// </summary>
	public abstract class MediaPlayer : IOutput, IDisposable
	{
		private readonly uint m_deviceId;
		/// <summary>
		/// Protected so subclasses can reach the control directly; Dispose clears it, and from then
		/// on the Output helpers hand null to SdkInvoker.
		/// </summary>
		protected IOutputControl m_outputControl;

		protected MediaPlayer(uint deviceId, IOutputControl outputControl)
		{
			m_deviceId = deviceId;
			m_outputControl = outputControl;
		}

		/// <summary>
		/// 受信デバイスの ID
		/// </summary>
		public uint DeviceID
		{
			get { return m_deviceId; }
		}

		/// <summary>
		/// Exposes the player through its IOutput interface; it returns this same instance, not a
		/// separate object.
		/// </summary>
		public IOutput IOutput
		{
			get { return this; }
		}

		/// <summary>
		/// 再生中のチャンネル (無ければ 0)
		/// </summary>
		protected abstract uint CurrentChannelServiceId { get; }

		public virtual void Dispose()
		{
			m_outputControl = null;
		}

		/// <summary>
		/// Every setter below runs its lambda through here; the name goes to SdkInvoker along with
		/// the action, and its result code is returned unchanged.
		/// </summary>
		protected int Output(string name, Action<IOutputControl> action)
		{
			return SdkInvoker.Invoke(m_outputControl, name, action);
		}

		/// <summary>
		/// Getter form: SdkInvoker runs func against the control and passes its return back through
		/// value, together with the result code.
		/// </summary>
		protected int Output<T>(string name, Func<IOutputControl, T> func, out T value)
		{
			return SdkInvoker.Invoke(m_outputControl, name, func, out value);
		}

		#region IOutput
		/// <summary>
		/// 保存されている出力設定をプレーヤーに反映する
		/// </summary>
		public int SetDefaultParameter()
		{
			// Settings are read at call time, so the values stored now are the ones applied;
			// without settings no SDK call is made at all.
			IAppSetting setting = LayerManager.GetInstance().IAppSetting;
			if (setting == null)
			{
				return AppConst.kProcFailed;
			}
			// Dual mono, decode mode and downmix are assigned in one action, so a single result
			// code covers all three.
			return Output("SetDefaultParameter", o =>
			{
				o.DualMono = setting.DualMono;
				o.AudioDecodeMode = setting.AudioDecodeMode;
				o.EnableDownMix = setting.IsDownmix;
			});
		}

		public int GetVolume(out int volume)
		{
			uint sdkVolume;
			int result = Output("GetVolume", o => o.Volume, out sdkVolume);
			// Converts from the SDK range to the app range by multiplying before dividing, which
			// keeps integer precision; the fraction is truncated, and volume is computed from
			// sdkVolume whatever result says.
			volume = (int)(sdkVolume * Utility.Volume.VolumeUtility.MaxVolume / AppUtility.SDK_MAX_VOLUME);
			return result;
		}

		public int SetVolume(int volume)
		{
			// AppUtility.GetSdkVolume maps the app value back into the SDK range; it is the
			// counterpart of the scaling in GetVolume.
			return Output("SetVolume", o => o.Volume = AppUtility.GetSdkVolume(volume));
		}

		public int GetMute(out bool isMute)
		{
			return Output("GetMute", o => o.IsMute, out isMute);
		}

		public int SetMute(bool isMute)
		{
			return Output("SetMute", o => o.IsMute = isMute);
		}

		/// <summary>
		/// VOLUME_TYPE_SELECTED はアプリのミュート、それ以外はプレーヤー出力のミュート
		/// </summary>
		public int GetMute(out bool isMute, VolumeType volumeType)
		{
			// The selected volume type reads the app-wide mute held by VolumeUtility and never
			// touches the player, so it succeeds even after Dispose.
			if (volumeType == VolumeType.VOLUME_TYPE_SELECTED)
			{
				isMute = VolumeUtility.IsMute;
				return PixResult.EDTV_SUCCESS;
			}
			return GetMute(out isMute);
		}

		public int SetMute(bool isMute, VolumeType volumeType)
		{
			if (volumeType == VolumeType.VOLUME_TYPE_SELECTED)
			{
				VolumeUtility.SetMute(isMute);
				return PixResult.EDTV_SUCCESS;
			}
			return SetMute(isMute);
		}

		public DxvaMode GetDxvaMode()
		{
			DxvaMode mode;
			// Only the mode is handed back; the result code from Output is not returned to the
			// caller.
			Output("GetDxvaMode", o => o.DxvaMode, out mode);
			return mode;
		}

		public int SetDxvaMode(DxvaMode mode)
		{
			return Output("SetDxvaMode", o => o.DxvaMode = mode);
		}

		public int GetVideoWideMode(out VideoWideMode mode)
		{
			return Output("GetVideoWideMode", o => o.VideoWideMode, out mode);
		}

		public int SetVideoWideMode(VideoWideMode mode)
		{
			return Output("SetVideoWideMode", o => o.VideoWideMode = mode);
		}

		public int SetDualMono(DualMono dualMono)
		{
			return Output("SetDualMono", o => o.DualMono = dualMono);
		}

		public int GetAudioDecodeMode(out AudioDecodeMode mode)
		{
			return Output("GetAudioDecodeMode", o => o.AudioDecodeMode, out mode);
		}

		public int SetAudioDecodeMode(AudioDecodeMode mode)
		{
			return Output("SetAudioDecodeMode", o => o.AudioDecodeMode = mode);
		}

		public int GetDownmix(out bool enable)
		{
			return Output("GetDownmix", o => o.EnableDownMix, out enable);
		}

		public int SetDownmix(bool enable)
		{
			return Output("SetDownmix", o => o.EnableDownMix = enable);
		}

		public int GetSubtitle(out CaptionParameter parameter)
		{
			return Output("GetSubtitle", o => o.Subtitle, out parameter);
		}

		public int SetSubtitle(CaptionParameter parameter)
		{
			return Output("SetSubtitle", o => o.Subtitle = parameter);
		}

		public int GetTextSuper(out CaptionParameter parameter)
		{
			return Output("GetTextSuper", o => o.TextSuper, out parameter);
		}

		public int SetTextSuper(CaptionParameter parameter)
		{
			return Output("SetTextSuper", o => o.TextSuper = parameter);
		}

		public int GetSubtitleList(out List<CaptionLanguage> languages)
		{
			return Output("GetSubtitleList", o => o.GetSubtitleList().ToList(), out languages);
		}

		public int SetVideoComponent(byte componentTag)
		{
			return Output("SetVideoComponent", o => o.VideoComponent = componentTag);
		}

		public int SetAudioComponent(byte componentTag)
		{
			return Output("SetAudioComponent", o => o.AudioComponent = componentTag);
		}

		public int GetSourceAudioInfo(out AudioChannel audioChannel)
		{
			return Output("GetSourceAudioInfo", o => o.SourceAudioChannel, out audioChannel);
		}

		public int EnableVideoDecode(bool enable)
		{
			return Output("EnableVideoDecode", o => o.EnableVideoDecode(enable));
		}

		/// <summary>
		/// 暗証番号が正しければ視聴制限を一時解除する
		/// </summary>
		public int SuspendParentalControl(uint password)
		{
			// The password is checked against the app settings before the SDK is called; missing
			// settings are treated like a wrong password.
			IAppSetting setting = LayerManager.GetInstance().IAppSetting;
			if (setting == null || !setting.IsCorrectPassword(password))
			{
				AppTrace.Debug("SuspendParentalControl: 暗証番号が違う", "[M:Player]");
				return PixResult.EDTV_ERR_ARGUMENT;
			}
			return Output("SuspendParentalControl", o => o.SuspendParentalControl());
		}

		public int SetBmlConfirmation(bool isOk)
		{
			return Output("SetBmlConfirmation", o => o.SetBmlConfirmation(isOk));
		}

		public int SetTextInput(string text, bool isCanceled)
		{
			return Output("SetTextInput", o => o.SetTextInput(text, isCanceled));
		}

		public int SetKeyDown(KeyCode keyCode)
		{
			return Output("SetKeyDown", o => o.SetKeyDown(keyCode));
		}

		public int SetKeyUp(KeyCode keyCode)
		{
			return Output("SetKeyUp", o => o.SetKeyUp(keyCode));
		}

		public int GetChannelInfo(out ChannelInfo channelInfo)
		{
			channelInfo = null;
			// The subclass reports 0 when nothing is playing, and that case is answered with
			// kProcNoData before any channel lookup.
			uint channelServiceId = this.CurrentChannelServiceId;
			IProgram program = LayerManager.GetInstance().IProgram;
			if (channelServiceId == 0 || program == null)
			{
				return AppConst.kProcNoData;
			}
			return program.GetChannelInfo(channelServiceId, out channelInfo);
		}

		/// <summary>
		/// 再生中のチャンネルの現在と次の番組
		/// </summary>
		public virtual int GetProgramInfo(out ProgramInfo current, out ProgramInfo next)
		{
			current = null;
			next = null;
			uint channelServiceId = this.CurrentChannelServiceId;
			IProgram program = LayerManager.GetInstance().IProgram;
			if (channelServiceId == 0 || program == null)
			{
				return AppConst.kProcNoData;
			}
			// The current program is the one found for DateTime.Now; the next one is looked up at
			// current's start plus duration, the moment current ends.
			int result = program.GetProgramInfoIncludingTime(DateTime.Now, channelServiceId, out current);
			if (PixResult.IsSuccess(result) && current != null)
			{
				// The result of the next lookup is not checked, so next can stay null while the
				// method reports the current lookup's success.
				program.GetProgramInfoIncludingTime(current.StartTime + current.Duration, channelServiceId, out next);
			}
			return result;
		}
		#endregion
	}
}
