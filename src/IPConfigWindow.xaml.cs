/*
 * Lets the user edit one discovered device's host name, MAC and IPv4 settings and sends them to
 * the device. The constructor fills the boxes from the device, and Save_Click checks every
 * address, builds a form from the boxes and posts it over HTTP with Basic authentication. Each
 * outcome is reported in a message box, and the window closes only after the device accepts the
 * form.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Windows;

namespace DaldaLix
{
    /// <summary>
    /// Edits the network settings of one device and posts them to its /admin/config.htm page.
    /// </summary>
    public partial class IPConfigWindow : Window
    {
        private readonly DiscoveredDevice _device;

        public IPConfigWindow(DiscoveredDevice device)
        {
            InitializeComponent();
            // The device is kept so Save_Click can use its type for the user name and its IP for
            // the URL, even if IpBox is edited.
            _device = device;
            HostBox.Text = device.Hostname;
            MacBox.Text = device.MAC;
            IpBox.Text = device.IP;
            App.WindowThemeHelper.ApplyDarkTitleBar(this, ((App)Application.Current).IsDarkModeEnabled());
        }

        /// <summary>True for a dotted IPv4 address of four numbers, such as 192.168.1.10.</summary>
        public static bool IsIPv4(string text)
        {
            return IPAddress.TryParse(text, out IPAddress address) &&
                   address.AddressFamily == AddressFamily.InterNetwork &&
                   text.Split('.').Length == 4;
        }

        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            bool dhcp = DhcpCheck.IsChecked == true;
            string ip = IpBox.Text.Trim();
            string sub = SubnetBox.Text.Trim();
            string gw = GatewayBox.Text.Trim();
            string dns1 = Dns1Box.Text.Trim();
            string dns2 = Dns2Box.Text.Trim();

            // IP and subnet mask are needed when DHCP is off; the other addresses may be empty.
            var addresses = new (string Name, string Text, bool Needed)[]
            {
                ("IP address", ip, !dhcp),
                ("subnet mask", sub, !dhcp),
                ("gateway", gw, false),
                ("primary DNS", dns1, false),
                ("secondary DNS", dns2, false)
            };
            foreach (var address in addresses)
            {
                // An empty optional field is skipped, but an empty needed field fails because
                // empty text does not parse. The first bad field stops the save before anything is
                // sent.
                if ((address.Needed || address.Text.Length > 0) && !IsIPv4(address.Text))
                {
                    MessageBox.Show($"Please enter a valid {address.Name}.");
                    return;
                }
            }

            var form = new Dictionary<string, string>
            {
                ["host"] = HostBox.Text.Trim(),
                ["mac"] = MacBox.Text.Trim()
            };
            // The dhcp key is sent only when the box is checked, while the address keys are always
            // sent, even if empty.
            if (dhcp)
                form["dhcp"] = "1";
            form["ip"] = ip;
            form["gw"] = gw;
            form["sub"] = sub;
            form["dns1"] = dns1;
            form["dns2"] = dns2;

            try
            {
                using var client = new HttpClient();

                // Basic Auth (ASCII)
                string username = _device.DeviceType.ToLower();
                // For types containing EDES, the lowercased name loses its last character, so
                // "EDESX" gives the user name "edes".
                if (_device.DeviceType.Contains("EDES")) { username = username.Remove(username.Length - 1); }
                string pwd = "YOUR_PASSWORD";
                var authBytes = System.Text.Encoding.ASCII.GetBytes(username + ":" + pwd);
                client.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue("Basic", Convert.ToBase64String(authBytes));

                string url = "http://" + _device.IP + "/admin/config.htm";
                var response = await client.PostAsync(url, new FormUrlEncodedContent(form));

                // A non-success status leaves the window open with its values, so the user can try
                // again.
                if (!response.IsSuccessStatusCode)
                {
                    MessageBox.Show($"Failed: {response.StatusCode}");
                    return;
                }

                MessageBox.Show("IP configuration saved.");
                Close();
            }
            catch (Exception ex)
            {
                // Network failures and invalid URLs end up here, and the window also stays open.
                MessageBox.Show("Error sending request: " + ex.Message);
            }
        }
    }
}
