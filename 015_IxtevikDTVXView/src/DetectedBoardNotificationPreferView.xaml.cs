/*
 * Shows the settings screen for sending device information to the management server and binds it
 * to the view model from DetectedBoardNotificationPreferViewModel.GetInstance.
 */
using System.Windows.Controls;

namespace Ixtevik.DTV_X.View
{
    /// <summary>
    /// 運用管理サーバへの機器情報送信設定影画面
    /// </summary>
    public partial class DetectedBoardNotificationPreferView : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DetectedBoardNotificationPreferView()
        {
            InitializeComponent();
            DataContext = ViewModel.DetectedBoardNotificationPreferViewModel.GetInstance();
        }
    }
}
