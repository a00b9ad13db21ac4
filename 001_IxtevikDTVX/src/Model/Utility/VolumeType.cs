namespace Ixtevik.DTV_X.Model.Utility.Volume
{
	/// <summary>
	/// ミュートの対象
	/// </summary>
	public enum VolumeType
	{
		/// <summary>プレーヤーの出力</summary>
		VOLUME_TYPE_OUTPUT,
		/// <summary>アプリの音量 (VolumeUtility)</summary>
		VOLUME_TYPE_SELECTED,
	}
}
