/*
 * Binds the data collection settings control to the shared instance returned by
 * DataCollectPreferViewModel.GetInstance once the XAML is initialized.
 */
using System.Windows.Controls;
using Ixtevik.DTV_X.ViewModel;

namespace Ixtevik.DTV_X.View
{
    /// <summary>
    /// Logic of DataCollectPreferView.xaml
    /// </summary>
    public partial class DataCollectPreferView : UserControl
    {
        public DataCollectPreferView()
        {
            InitializeComponent();

            this.DataContext = DataCollectPreferViewModel.GetInstance();
        }

    }
}
