namespace Ixtevik.DTV_X.Types
{
	/// <summary>SQV機能の設定状態</summary>
	public enum SQVTranscodeSetting
	{
		/// <summary>スルー</summary>
		Through,

		/// <summary>高画質</summary>
		High,

		/// <summary>標準</summary>
		Standard,

		/// <summary>標準(720p動画に変換)</summary>
		Standard_720p,
	}
}
