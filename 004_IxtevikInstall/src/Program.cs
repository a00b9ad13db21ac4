/*
 * Entry point: it enables visual styles and runs the install form's message loop on an STA thread;
 * any exception escaping the form is swallowed and the process ends.
 */
using System;
using System.Windows.Forms;

namespace Ixtevik.Install
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                InstallForm form = new InstallForm();
                Application.Run(form);
            }
            catch
            {
            }
        }
    }
}
