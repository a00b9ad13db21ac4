namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// メディアサーバーと共有するコンテンツの使用状態
	/// </summary>
	public enum AppServerStatus
	{
		/// <summary>アプリが再生中</summary>
		Play,
		/// <summary>メディアサーバーが DTCP-IP ムーブ中</summary>
		DtcpIpMove,
	}
}
