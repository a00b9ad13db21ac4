namespace Ixtevik.DTV_X.View.Dialog
{
	/// <summary>
	/// 表示名をもつプロセスを表わすインタフェースです。
	/// </summary>
	public interface IAppHasName
	{ 
		/// <summary>
		/// このプロセスの表示名を取得します。
		/// </summary>
		string AppName { get; }
	}
}
