namespace Ixtevik.DTV_X.Types
{
	/// <summary>字幕表示モード</summary>
	public enum CaptionMode
	{
		/// <summary>字幕表示を有効にする</summary>
		Enable,

		/// <summary>字幕表示を無効にする</summary>
		Disable,

		/// <summary>消音中のみ字幕表示を有効にする</summary>
		EnableAtMute,

		/// <summary>ポップアップ表示 (保存値としては使わない)</summary>
		Popup,

		/// <summary>常に表示 (字幕・文字スーパーの設定画面では選べず、画面を開くと Enable に戻す)</summary>
		ForcedOn,
	}
}
