/*
 * Code-behind for a preferences panel; it builds the XAML content and binds it to the shared
 * ProgramScanPreferViewModel instance.
 */
using Ixtevik.DTV_X.ViewModel;

namespace Ixtevik.DTV_X.View
{
    public partial class ProgramScanPreferView : System.Windows.Controls.UserControl
    {
        public ProgramScanPreferView()
        {
            InitializeComponent();
            DataContext = ProgramScanPreferViewModel.GetInstance();
        }
    }
}
