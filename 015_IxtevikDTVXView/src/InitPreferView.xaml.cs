/*
 * Binds the initialization settings control to the shared instance from
 * InitPreferViewModel.GetInstance after the XAML is set up.
 */
using System.Windows;
using System.Windows.Controls;
using Ixtevik.DTV_X.ViewModel;

namespace Ixtevik.DTV_X.View
{
    /// <summary>
    /// Logic of InitPreferView.xaml
    /// </summary>
    public partial class InitPreferView : UserControl
    {
        public InitPreferView()
        {
            InitializeComponent();

            this.DataContext = InitPreferViewModel.GetInstance();
        }
    }
}
