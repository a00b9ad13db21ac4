/*
 * Declares the application settings contract: the last tuned channel per broadcast type; audio,
 * video and caption preferences; password and parental level; partitions and recording capacity;
 * CAS contract data; transcode parameters; and assorted feature flags. Operations that can fail
 * return an int result code. Several have overloads that also take a device, a partition or a
 * broadcast type.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Ixtevik.DigitalTV;
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Types;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// アプリ設定のインタフェース (AppSettingController が実装する)
	/// </summary>
	public interface IAppSetting
	{
		/// <summary>
		/// Read-only, like RecordingMarginBytes; every other property here is read-write.
		/// </summary>
		bool IsDBInitialized { get; }
		BroadcastTypes LastBroadcastType { get; set; }
		/// <summary>
		/// One remembered channel for each broadcast type, next to LastBroadcastType.
		/// </summary>
		ChannelInfo LastTRChannel { get; set; }
		ChannelInfo LastBSChannel { get; set; }
		ChannelInfo LastCSChannel { get; set; }
		ChannelInfo LastADTVChannel { get; set; }
		VideoRenderer VideoRenderer { get; set; }
		DualMono DualMono { get; set; }
		int Volume { get; set; }
		bool IsMute { get; set; }
		string EndpointId { get; set; }
		IldbControl IldbControl { get; set; }
		bool UseSbr { get; set; }
		bool IsDateTimeAutoAdjust { get; set; }
		AreaCode AreaCode { get; set; }
		bool HavePassword();
		bool IsCorrectPassword(uint password);
		int SetNewPassword(uint oldPassword, uint newPassword);
		uint GetParentalLevel();
		/// <summary>
		/// Takes the password together with the new level and returns nothing.
		/// </summary>
		void SetParentalLevel(uint parentalLevel, uint password);
		bool IsFrequencyAutoTuningPermission { get; set; }
		List<ChannelInfo> FavoriteChannelList { get; set; }
		bool IsProgramScanEnableResumeSuspend { get; set; }
		CaptionMode SubtitleMode { get; set; }
		LanguageTag SubtitleLanguageTag { get; set; }
		CaptionMode TextSuperMode { get; set; }
		LanguageTag TextSuperLanguageTag { get; set; }
		AudioDecodeMode AudioDecodeMode { get; set; }
		bool IsDownmix { get; set; }
		DecodeMode DxvaMode { get; set; }
		uint SkipForwardSec { get; set; }
		uint SkipRewindSec { get; set; }
		SkipType SkipType { get; set; }
		bool IsPermitBrowserConnect { get; set; }
		List<PartitionInfo> PartitionList { get; set; }
		long RecordingMarginBytes { get; }
		RecordMode RecordMode { get; set; }
		DigestPlaySetting DigestPlaySetting { get; set; }
		bool RealtimeExtractEnabled { get; set; }
		bool IsDetachableContents { get; set; }
		AppSolidMode AppSolidMode { get; set; }
		bool SolidModeReversalFlag { get; set; }
		uint LimitCountForAutoRsvContents { get; set; }
		uint LimitDurationForAutoRsvContents { get; set; }
		bool IsCognitiveEnable { get; set; }
		bool IsShowRecommend { get; set; }
		bool IsCheckedNtv4kService { get; set; }
		string DBBackupTime { get; set; }
		void CheckCurrentTime();
		int GetReceiverCurrentTime(out DateTime receiverCurrentTime);
		int InitAllSetting();
		int SetLna(BroadcastTypes broadcastTypes, bool enable);
		/// <summary>
		/// Overload that also takes an explicit DeviceInfo besides the broadcast type.
		/// </summary>
		int SetLna(DeviceInfo deviceInfo, BroadcastTypes broadcastTypes, bool enable);
		void ResetLnbPowerSupportedFlag();
		List<PartitionInfo> SearchPartition();
		/// <summary>
		/// Variant of SearchPartition with a flag that enables the cache.
		/// </summary>
		List<PartitionInfo> SearchPartitionAtCache(bool isEnableCache);
		int GetCasInfo(out CasInfo info, out CasState state);
		/// <summary>
		/// Overload of GetCasInfo taking a device id.
		/// </summary>
		int GetCasInfo(uint deviceId, out CasInfo info, out CasState state);
		Dictionary<uint, CasContractInfo> GetCasContractInfoList();
		void SetCasContractStatus(uint casContractId, ContractStatus status);
		void CheckExistUnknownCasContractInfo();
		/// <summary>
		/// This overload reports two durations, a primary and a secondary; the next two report one
		/// duration for a given partition, the last also for a broadcast type.
		/// </summary>
		int GetAvailableRecordingTime(RecordMode recordMode, out TimeSpan primaryTime, out TimeSpan secondaryTime);
		int GetAvailableRecordingTime(RecordMode recordMode, PartitionInfo partition, out TimeSpan recordableTime);
		int GetAvailableRecordingTime(BroadcastTypes broadcastTypes, RecordMode recordMode, PartitionInfo partition, out TimeSpan recordableTime);
		/// <summary>
		/// Transcode parameters are an XmlDocument per uint index; the getter returns it through
		/// out.
		/// </summary>
		int SetTranscodeParameter(uint index, XmlDocument xml);
		int GetTranscodeParameter(uint index, out XmlDocument xml);
		void NotifyAudioVolumeChanged(int val, bool isMute);
		int GetICommandParameter(out ICommandParameter parameter);
		int SetICommandParameter(ICommandParameter parameter);
		int SetICommandRecordingQualityParameter(RecordMode recordMode);
		bool IsFocusProgramPopup { get; set; }
		bool IsProgramThumbnailEnable { get; set; }
	}
}
