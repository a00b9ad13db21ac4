namespace Ixtevik.DTV_X.View.TaskTray
{
	/// <summary>
	/// タスクバーの位置情報
	/// </summary>
	public enum TaskBarLocation
	{
		/// <summary>
		/// タスクバーは画面の左端にある
		/// </summary>
		Left = 0,
		/// <summary>
		/// タスクバーは画面の上端にある
		/// </summary>
		Top = 1,
		/// <summary>
		/// タスクバーは画面の右端にある
		/// </summary>
		Right = 2,
		/// <summary>
		/// タスクバーは画面の下端にある
		/// </summary>
		Bottom = 3
	}
}
