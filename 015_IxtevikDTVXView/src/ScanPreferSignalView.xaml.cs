/*
 * Binds the signal scan settings control to the shared instance from
 * ScanPreferSignalViewModel.GetInstance once the XAML is initialized.
 */
using System.Windows.Controls;
using Ixtevik.DTV_X.ViewModel;

namespace Ixtevik.DTV_X.View
{
    /// <summary>
    /// ScanPreferSignalView.xaml の相互作用ロジック
    /// </summary>
    public partial class ScanPreferSignalView : UserControl
    {
        public ScanPreferSignalView()
        {
            InitializeComponent();

            this.DataContext = ScanPreferSignalViewModel.GetInstance();
        }
    }
}
