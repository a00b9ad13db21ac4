using System.Drawing;
using System.Windows.Forms;

namespace Ixtevik.DTV_X.View
{
	/// <summary>
	/// 映像を出すウィンドウ (WindowsFormsHost に載せる)。そのハンドルに SDK のプレーヤが描画する
	/// </summary>
	public class VideoScreenView : UserControl
	{
		public VideoScreenView()
		{
			BackColor = Color.Black;
			Dock = DockStyle.Fill;
		}
	}
}
