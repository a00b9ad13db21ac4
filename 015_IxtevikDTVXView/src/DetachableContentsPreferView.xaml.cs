/*
 * Shows the settings screen for new-arrival notifications of detachable content and binds it to
 * the view model from DetachableContentsPreferViewModel.GetInstance.
 */
using System.Windows.Controls;

namespace Ixtevik.DTV_X.View
{
    /// <summary>
    /// 分離型コンテンツ取得・再生の新着通知設定影画面
    /// </summary>
    public partial class DetachableContentsPreferView : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DetachableContentsPreferView()
        {
            InitializeComponent();
            DataContext = ViewModel.DetachableContentsPreferViewModel.GetInstance();
        }
    }
}
