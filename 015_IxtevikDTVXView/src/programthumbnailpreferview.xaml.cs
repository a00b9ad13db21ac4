/*
 * Code-behind for a preferences panel; it builds the XAML content and binds it to the shared
 * ProgramThumbnailPreferViewModel instance.
 */
using Ixtevik.DTV_X.ViewModel;

namespace Ixtevik.DTV_X.View
{
    public partial class ProgramThumbnailPreferView : System.Windows.Controls.UserControl
    {
        public ProgramThumbnailPreferView()
        {
            InitializeComponent();
            DataContext = ProgramThumbnailPreferViewModel.GetInstance();
        }
    }
}
