/*
 * Code-behind for a preferences panel; it builds the XAML content and binds it to the shared
 * DMSPreferViewModel instance.
 */
using Ixtevik.DTV_X.ViewModel;

namespace Ixtevik.DTV_X.View
{
    public partial class DMSPreferView : System.Windows.Controls.UserControl
    {
        public DMSPreferView()
        {
            InitializeComponent();
            DataContext = DMSPreferViewModel.GetInstance();
        }
    }
}
