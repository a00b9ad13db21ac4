/*
 * Binds the audio settings control to the one shared AudioPreferViewModel, taken from GetInstance
 * after the XAML is initialized.
 */
using System.Windows.Controls;
using Ixtevik.DTV_X.ViewModel;

namespace Ixtevik.DTV_X.View
{
    /// <summary>
    /// Logic of AudioPreferView.xaml
    /// </summary>
    public partial class AudioPreferView : UserControl
    {
        public AudioPreferView()
        {
            InitializeComponent();

            this.DataContext =  AudioPreferViewModel.GetInstance();
        }
    }
}
