/*
 * Binds the viewing restriction settings control to the shared RestrictPreferViewModel instance
 * after InitializeComponent.
 */
using System.Windows.Controls;
using Ixtevik.DTV_X.ViewModel;

namespace Ixtevik.DTV_X.View
{
    /// <summary>
    /// Logic of RestrictPreferView.xaml
    /// </summary>
    public partial class RestrictPreferView : UserControl
    {
        public RestrictPreferView()
        {
            InitializeComponent();

            this.DataContext = RestrictPreferViewModel.GetInstance();
        }
    }
}
