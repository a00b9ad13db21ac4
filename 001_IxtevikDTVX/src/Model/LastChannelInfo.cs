using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// 最後に見たチャンネル (共通データフォルダに XML で保存し、他のアプリが読む)
	/// </summary>
	public class LastChannelInfo
	{
		public string BroadcastType { get; set; }

		public ushort ServiceId { get; set; }

		public string ServiceName { get; set; }

		/// <summary>
		/// 放送波の種別を保存用の名前 (TR, BS, CS, OneSeg) にする
		/// </summary>
		public static string ToBroadcast(BroadcastTypes broadcastTypes)
		{
			if ((broadcastTypes & BroadcastTypes.TR) != 0)
			{
				return "TR";
			}
			if ((broadcastTypes & BroadcastTypes.BS) != 0)
			{
				return "BS";
			}
			if ((broadcastTypes & BroadcastTypes.CS) != 0)
			{
				return "CS";
			}
			if ((broadcastTypes & BroadcastTypes.OneSegment) != 0)
			{
				return "OneSeg";
			}
			return string.Empty;
		}
	}

	/// <summary>
	/// リモコン番号ごとのサービス (共通データフォルダに XML で保存し、他のアプリが読む)
	/// </summary>
	public class TvServiceInfo
	{
		public string BroadcastType { get; set; }

		public uint RemoconNumber { get; set; }

		public ushort ServiceId { get; set; }

		public string ServiceName { get; set; }
	}
}
