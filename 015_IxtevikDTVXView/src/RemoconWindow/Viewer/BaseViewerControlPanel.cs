using System.Windows.Controls;
using System.Windows.Input;
using Ixtevik.DTV_X.ViewModel;

namespace Ixtevik.DTV_X.View.RemoconWindow.Viewer
{
    /// <summary>
    /// 視聴画面の操作パネルの基底クラス (データ放送ボタンの押下・解放を、タブのデータ放送に d キーとして送る)
    /// DataContext はタブ (TabViewModel)。
    /// </summary>
    public class BaseViewerControlPanel : UserControl
    {
        /// <summary>
        /// データ放送ボタンの押下と解放をデータ放送に送るようにする
        /// </summary>
        /// <param name="dataButton">データ放送ボタン</param>
        protected void InitializeHandlers(Button dataButton)
        {
            dataButton.PreviewMouseLeftButtonDown += (sender, e) => SendDataKey(true);
            dataButton.PreviewMouseLeftButtonUp += (sender, e) => SendDataKey(false);
        }

        private void SendDataKey(bool isKeyDown)
        {
            TabViewModel tab = this.DataContext as TabViewModel;
            if (tab != null)
            {
                tab.SetBmlKey(BmlKeyCode.Data, isKeyDown);
            }
        }
    }
}
