/*
 * Shows the license text in a window that gets its own new EulaPreferViewModel. The text block is
 * filled from the eula resource string when it loads. Yes sets DialogResult to true and No sets it
 * to false, and each then closes the window. That is the value ShowDialog returns when the window
 * was opened that way.
 */
using System.Windows;
using Ixtevik.DTV_X.View.Properties;
using Ixtevik.DTV_X.ViewModel;

namespace Ixtevik.DTV_X.View
{
    /// <summary>
    /// Logic of EulaPreferView.xaml
    /// </summary>
    public partial class EulaPreferView : Window
    {
        public EulaPreferView()
        {
            InitializeComponent();

            this.DataContext = new EulaPreferViewModel();
        }

        public void OnButtonYesClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        public void OnButtonNoClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void EulaTextBlock_OnLoaded(object sender, RoutedEventArgs e)
        {
            EulaTextBlock.Text = Properties.Resources.eula;
        }
    }
}
