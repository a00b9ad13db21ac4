/*
 * Helpers shared by the model for volume scaling, resolution from broadcast type, and primary
 * screen size.
 */
using Ixtevik.DigitalTV.Type;
using Ixtevik.DTV_X.Model.Utility.Volume;
using Ixtevik.DTV_X.Types;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// モデルの共通処理
	/// </summary>
	public static class AppUtility
	{
		/// <summary>
		/// SDK の音量の最大値
		/// </summary>
		public const uint SDK_MAX_VOLUME = 0xFFFF;

		/// <summary>
		/// アプリの音量 (0 から VolumeUtility.MaxVolume) を SDK の音量に変換する
		/// </summary>
		public static uint GetSdkVolume(int appVolume)
		{
			if (appVolume <= 0)
			{
				return 0;
			}
			if (appVolume >= VolumeUtility.MaxVolume)
			{
				return SDK_MAX_VOLUME;
			}
			// The product is computed in long, so it cannot overflow. For example, with a maximum
			// of 100, an app volume of 50 gives 50 * 65535 / 100 = 32767 after truncation.
			return (uint)(appVolume * SDK_MAX_VOLUME / VolumeUtility.MaxVolume);
		}

		/// <summary>
		/// チャンネルの放送波からその放送解像度を求める
		/// </summary>
		public static BroadcastResolution ConvertBroadcastTypesToResolution(BroadcastTypes broadcastTypes)
		{
			// The ADTV bit wins even if other bits are set as well.
			if ((broadcastTypes & BroadcastTypes.ADTV) != 0)
			{
				return BroadcastResolution.S_HIGH;
			}
			if (broadcastTypes == BroadcastTypes.None)
			{
				return BroadcastResolution.Unknown;
			}
			return BroadcastResolution.S_ALL;
		}

		/// <summary>
		/// プライマリ画面の大きさ (ピクセル)
		/// </summary>
		public static void GetSystemMetrics(out int width, out int height)
		{
			width = WinApi.GetSystemMetrics(WinApi.SM_CXSCREEN);
			height = WinApi.GetSystemMetrics(WinApi.SM_CYSCREEN);
		}

		/// <summary>
		/// 画面の大きさから表示できる程度を求める (1024x576 未満は表示不可、3840x2160 以上で 4K を表示できる)
		/// </summary>
		public static ResolutionSupportLevel GetResolutionSupportLevel()
		{
			int width, height;
			GetSystemMetrics(out width, out height);
			// For example, 1920x1080 passes this test but not the next one, so it is Partial;
			// 1280x500 is None because the height is too small.
			if (width < 1024 || height < 576)
			{
				return ResolutionSupportLevel.None;
			}
			if (width >= 3840 && height >= 2160)
			{
				return ResolutionSupportLevel.Full;
			}
			return ResolutionSupportLevel.Partial;
		}
	}
}
