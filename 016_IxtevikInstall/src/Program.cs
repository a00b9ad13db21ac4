/*
 * Opens the installer window only when this process created the named mutex; otherwise it exits at
 * once without a message.
 */
using System;
using System.Windows.Forms;

namespace Ixtevik.Install
{
	/// <summary>
	/// インストーラエントリクラス。
	/// </summary>
	static class Program
	{
		/// <summary>
		/// インストーラエントリメソッド。
		/// </summary>
		[STAThread]
		static void Main()
		{
			// インストーラ起動時のミューテックス生成に失敗した場合
			if (!Mutex.Create())
			{
				return;
			}
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new InstallForm());
		}
	}
}
