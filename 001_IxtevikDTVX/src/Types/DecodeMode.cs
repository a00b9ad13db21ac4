namespace Ixtevik.DTV_X.Types
{
	/// <summary>デコードモード</summary>
	public enum DecodeMode
	{
		/// <summary>CPUによるソフトウェアデコード</summary>
		FullSoft,

		/// <summary>DirectX Video Accelerationを使用したHWデコード</summary>
		DXVA,

		/// <summary>ダウンスケーリングを伴うHWデコード</summary>
		Downscale,

		/// <summary>自動</summary>
		Auto = 9,
	}
}
