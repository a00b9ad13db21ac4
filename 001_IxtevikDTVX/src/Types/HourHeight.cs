namespace Ixtevik.DTV_X.Types
{
	/// <summary>EPGの1時間の縦幅</summary>
	public enum HourHeight
	{
		/// <summary>低い</summary>
		Low,

		/// <summary>真ん中</summary>
		Mid,

		/// <summary>高い</summary>
		Hight,
	}
}
