/*
 * A sign-in form that passes the typed username, password and remember-me choice to whoever
 * subscribes to LoginInformationEntered. It keeps no state of its own.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ixneren.Twitter.WPF.App
{
    public delegate void LoginInformationEnteredDelegate(String username, String password, bool persist);

    /// <summary>
    /// Interaction logic for Login.xaml
    /// </summary>
    public partial class Login : UserControl
    {
        public event LoginInformationEnteredDelegate LoginInformationEntered;

        public Login()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // With no subscriber, the click does nothing.
            if (LoginInformationEntered != null)
            {
                LoginInformationEntered(txtUsername.Text, txtPassword.Password, chkRememberMe.IsChecked.Value);
            }
        }
    }
}
