using Ixtevik.DTV_X.ViewModel;

namespace Ixtevik.DTV_X.View
{
    public partial class RecContentsManageToolPreferView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Code-behind that only builds the XAML-defined control; it sets no DataContext in code.
        /// </summary>
        public RecContentsManageToolPreferView()
        {
            InitializeComponent();
        }
    }
}
