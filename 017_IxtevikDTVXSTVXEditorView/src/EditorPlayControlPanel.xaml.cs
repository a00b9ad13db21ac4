/*
 * Has no logic of its own: the constructor only loads the XAML content.
 */
using System.Windows.Controls;

namespace Ixtevik.DTV_X.STVXEditor.View
{
    /// <summary>
    /// 編集する録画の再生の操作 (ボタンは今のタブのコマンドに結ぶ)
    /// </summary>
    public partial class EditorPlayControlPanel : UserControl
    {
        public EditorPlayControlPanel()
        {
            InitializeComponent();
        }
    }
}
