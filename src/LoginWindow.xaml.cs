using System.Configuration;
using System.Windows;

namespace DaldaLix
{
    /// <summary>
    /// Asks for the user name and password of the settings LoginUser and LoginPassword in
    /// App.config before any action; closes with true once they match.
    /// </summary>
    public partial class LoginWindow : Window
    {
        public LoginWindow()
        {
            InitializeComponent();
            App.WindowThemeHelper.ApplyDarkTitleBar(this, ((App)Application.Current).IsDarkModeEnabled());
        }

        private void Login_Click(object sender, RoutedEventArgs e)
        {
            string user = UserNameBox.Text;
            string password = PasswordBox.Password;

            if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(password))
            {
                MessageBox.Show("Please enter both user name and password.");
                return;
            }

            if (user != ConfigurationManager.AppSettings["LoginUser"] ||
                password != ConfigurationManager.AppSettings["LoginPassword"])
            {
                MessageBox.Show("Wrong user name or password.");
                return;
            }

            Globals.IsLoggedIn = true;
            Globals.LoggedUser = user;
            DialogResult = true;
        }
    }
}
