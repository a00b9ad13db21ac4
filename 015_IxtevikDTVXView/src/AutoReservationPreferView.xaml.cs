/*
 * Shows the automatic-reservation settings screen, binding its XAML to the view model instance
 * returned by AutoReservationPreferViewModel.GetInstance.
 */
using System.Windows.Controls;

namespace Ixtevik.DTV_X.View
{
    /// <summary>
    /// 自動予約設定画面
    /// </summary>
    public partial class AutoReservationPreferView : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AutoReservationPreferView()
        {
            InitializeComponent();
            DataContext = ViewModel.AutoReservationPreferViewModel.GetInstance();
        }
    }
}
