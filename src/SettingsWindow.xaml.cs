using System.Windows;

namespace DaldaLix
{
    /// <summary>
    /// Asks whether the devices take their time from GPS or NTP and, for NTP, from which server.
    /// </summary>
    public partial class SettingsWindow : Window
    {
        public bool UseGps { get; private set; }
        public string NtpIp { get; private set; }
        public int NtpPort { get; private set; }
        public bool UsePool { get; private set; }

        public SettingsWindow()
        {
            InitializeComponent();
            App.WindowThemeHelper.ApplyDarkTitleBar(this, ((App)Application.Current).IsDarkModeEnabled());
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            bool useGps = GpsRadio.IsChecked == true;
            bool usePool = PoolRadio.IsChecked == true;
            string ntpIp = NtpIpBox.Text.Trim();
            int ntpPort = 0;

            if (!useGps)
            {
                if (!usePool && !IPConfigWindow.IsIPv4(ntpIp))
                {
                    MessageBox.Show("Please enter a valid NTP server IP address.");
                    return;
                }

                if (!int.TryParse(NtpPortBox.Text.Trim(), out ntpPort) || ntpPort < 1 || ntpPort > 65535)
                {
                    MessageBox.Show("Please enter a port from 1 to 65535.");
                    return;
                }
            }

            UseGps = useGps;
            NtpIp = ntpIp;
            NtpPort = ntpPort;
            UsePool = usePool;
            DialogResult = true;
        }
    }
}
