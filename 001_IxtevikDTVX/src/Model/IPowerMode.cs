namespace Ixtevik.DTV_X.Model
{
	/// <summary>
	/// 電源管理 (アウェイモード) のインターフェース
	/// </summary>
	public interface IPowerMode
	{
		int SetAwayMode();
		int CancelAwayMode();
	}
}
