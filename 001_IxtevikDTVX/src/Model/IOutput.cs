/*
 * Declares player output control: volume and mute, DXVA, wide mode and audio decoding, caption and
 * superimpose parameters, component selection, BML data broadcasting input (confirmation, text,
 * keys), parental unlock by password, and the channel and program now playing. Nearly every member
 * returns an int result code and hands values back through out.
 */
using System.Collections.Generic;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Model.Utility.Volume;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// プレーヤーの映像、音声、字幕出力のインターフェース
	/// </summary>
	public interface IOutput
	{
		int SetDefaultParameter();
		int GetVolume(out int volume);
		int SetVolume(int volume);
		int GetMute(out bool isMute);
		int SetMute(bool isMute);
		/// <summary>
		/// Mute overloads that also take a VolumeType.
		/// </summary>
		int GetMute(out bool isMute, VolumeType volumeType);
		int SetMute(bool isMute, VolumeType volumeType);
		DxvaMode GetDxvaMode();
		int SetDxvaMode(DxvaMode mode);
		int GetVideoWideMode(out VideoWideMode mode);
		int SetVideoWideMode(VideoWideMode mode);
		int SetDualMono(DualMono dualMono);
		int GetAudioDecodeMode(out AudioDecodeMode mode);
		int SetAudioDecodeMode(AudioDecodeMode mode);
		int GetDownmix(out bool enable);
		int SetDownmix(bool enable);
		int GetSubtitle(out CaptionParameter parameter);
		int SetSubtitle(CaptionParameter parameter);
		int GetTextSuper(out CaptionParameter parameter);
		int SetTextSuper(CaptionParameter parameter);
		int GetSubtitleList(out List<CaptionLanguage> languages);
		int SetVideoComponent(byte componentTag);
		int SetAudioComponent(byte componentTag);
		int GetSourceAudioInfo(out AudioChannel audioChannel);
		int EnableVideoDecode(bool enable);
		int SuspendParentalControl(uint password);
		int SetBmlConfirmation(bool isOk);
		int SetTextInput(string text, bool isCanceled);
		int SetKeyDown(KeyCode keyCode);
		int SetKeyUp(KeyCode keyCode);
		int GetChannelInfo(out ChannelInfo channelInfo);
		/// <summary>
		/// Returns both the current and the next program in one call.
		/// </summary>
		int GetProgramInfo(out ProgramInfo current, out ProgramInfo next);
	}
}
