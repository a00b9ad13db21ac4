/*
 * Code-behind for a preferences panel; it builds the XAML content and binds it to the shared
 * HMDPreferViewModel instance.
 */
using Ixtevik.DTV_X.ViewModel;

namespace Ixtevik.DTV_X.View
{
    public partial class HMDPreferView : System.Windows.Controls.UserControl
    {
        public HMDPreferView()
        {
            InitializeComponent();
            DataContext = HMDPreferViewModel.GetInstance();
        }
    }
}
