namespace Ixtevik.DTV_X.Types
{
	/// <summary>ダイジェスト再生</summary>
	public enum DigestPlaySetting
	{
		/// <summary>長</summary>
		Long,

		/// <summary>やや長</summary>
		Longish,

		/// <summary>やや短</summary>
		Shortish,

		/// <summary>短</summary>
		Short,
	}
}
