/*
 * Code-behind for a preferences panel; it builds the XAML content and binds it to the shared
 * SmartSpeakerPreferViewModel instance.
 */
using Ixtevik.DTV_X.ViewModel;

namespace Ixtevik.DTV_X.View
{
    public partial class SmartSpeakerPreferView : System.Windows.Controls.UserControl
    {
        public SmartSpeakerPreferView()
        {
            InitializeComponent();
            DataContext = SmartSpeakerPreferViewModel.GetInstance();
        }
    }
}
