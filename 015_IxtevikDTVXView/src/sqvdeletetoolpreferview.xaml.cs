/*
 * Code-behind that only builds the XAML-defined control; it sets no DataContext in code.
 */
using Ixtevik.DTV_X.ViewModel;

namespace Ixtevik.DTV_X.View
{
    public partial class SQVDeleteToolPreferView : System.Windows.Controls.UserControl
    {
        public SQVDeleteToolPreferView()
        {
            InitializeComponent();
        }
    }
}
