/*
 * Code-behind for the login preferences panel; it keeps the PasswordBox and the shared view
 * model's LoginPassword in step by hand, in both directions.
 */
using Ixtevik.DTV_X.ViewModel;
using System.Windows;

namespace Ixtevik.DTV_X.View
{
    public partial class LoginInformationPreferView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// True only while the Loaded handler copies the stored password into the box.
        /// </summary>
        private bool m_loading = false;

        public LoginInformationPreferView()
        {
            InitializeComponent();
            DataContext = LoginInformationPreferViewModel.GetInstance();
        }

        private void passwordBox_PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            // Setting Password in the Loaded handler raises this event, so the flag keeps that
            // copy from being written straight back.
            if (m_loading == false)
            {
                LoginInformationPreferViewModel.GetInstance().LoginPassword = passwordBox.Password;
            }
        }

        private void passwordBox_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            m_loading = true;

            passwordBox.Password = LoginInformationPreferViewModel.GetInstance().LoginPassword;

            m_loading = false;
        }

    }
}
