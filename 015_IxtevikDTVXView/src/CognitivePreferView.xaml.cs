/*
 * Shows the cognitive settings screen and binds it to the view model instance from
 * CognitivePreferViewModel.GetInstance.
 */
using System.Windows.Controls;

namespace Ixtevik.DTV_X.View
{
    /// <summary>
    /// 認知設定画面
    /// </summary>
    public partial class CognitivePreferView : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CognitivePreferView()
        {
            InitializeComponent();
            DataContext = ViewModel.CognitivePreferViewModel.GetInstance();
        }
    }
}
