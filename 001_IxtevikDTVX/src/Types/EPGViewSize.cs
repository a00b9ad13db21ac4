namespace Ixtevik.DTV_X.Types
{
	/// <summary>番組情報表示・VOD情報表示のEPG表示サイズ</summary>
	public enum EPGViewSize
	{
		/// <summary>小サイズ</summary>
		Small,

		/// <summary>中サイズ</summary>
		Normal,

		/// <summary>大サイズ</summary>
		Large,
	}
}
