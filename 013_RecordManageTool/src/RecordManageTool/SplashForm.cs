/*
 * Builds a small, fixed-size, centred window with one centred label, no control box and no taskbar
 * entry, so only code can close it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace RecordManageTool
{
    /// <summary>
    /// 起動中(SDKの起動を待つ間)に表示するスプラッシュスクリーン
    /// </summary>
    public class SplashForm : Form
    {
        public SplashForm()
        {
            Label label = new Label();
            label.Dock = DockStyle.Fill;
            label.TextAlign = ContentAlignment.MiddleCenter;
            label.Text = "録画情報管理ツール\r\n\r\n起動しています。しばらくお待ちください。";

            this.Controls.Add(label);
            // 320 by 120 is the client area; the border adds to the outer size.
            this.ClientSize = new Size(320, 120);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.ControlBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "録画情報管理ツール";
        }
    }
}
