/*
 * Reads low-power settings from the dialog's combo boxes and time pickers and sends them as a GET
 * to /admin/lopwr.htm on every device checked in the main view model. The window closes only if
 * every device answers with success.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using HandyControl.Controls;
using HandyControl.Tools;
using Button = System.Windows.Controls.Button;
using ComboBoxItem = System.Windows.Controls.ComboBoxItem;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MessageBox = System.Windows.MessageBox;
using Window = System.Windows.Window;

namespace DaldaLix
{
    public partial class PowerSaveWindow : Window
    {
        private readonly DiscoveredDevice _device;
        private bool _isSaveBlocked = false;

        public PowerSaveWindow(DiscoveredDevice device)
        {
            InitializeComponent();
            _device = device;

            // Sets HandyControl's language to English, which its controls use for their own text.
            ConfigHelper.Instance.SetLang("en");
            // Marking every key press as handled blocks typing, so the times can only be chosen
            // with the picker.
            this.ToTimeBox.PreviewKeyDown += (s, e) =>
            {
                e.Handled = true;
            };
            this.FromTimeBox.PreviewKeyDown += (s, e) =>
            {
                e.Handled = true;
            };

            bool darkMode = ((App)Application.Current).IsDarkModeEnabled();
            App.WindowThemeHelper.ApplyDarkTitleBar(this, darkMode);

        }

        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            // If no item is selected, ?. yields null and the parameter is sent empty.
            string flag = (EnableLowPowerCombo.SelectedItem as ComboBoxItem)?.Tag.ToString();
            string intensity = (IntensityCombo.SelectedItem as ComboBoxItem)?.Tag.ToString();
            string beep = (BeepCombo.SelectedItem as ComboBoxItem)?.Tag.ToString();

            string timeFrom = FromTimeBox.Text;
            string timeTo = ToTimeBox.Text;

            try
            {
                using var client = new HttpClient();
                bool allSaved = true;

                // The targets are the main view model's checked devices, not only the device
                // passed to the constructor.
                foreach (var dev in MainWindowViewModel.Current.SelectedDevices)
                {
                    // Basic Auth with ASCII
                    string username = dev.DeviceType.ToLower();
                    if (dev.DeviceType.Contains("EDES")) // remove s at end
                    {
                        username = username.Remove(username.Length - 1);
                    }
                    var authBytes = System.Text.Encoding.ASCII.GetBytes(username + ":YOUR_PASSWORD");
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", Convert.ToBase64String(authBytes));

                    //Build the device URL
                    string url =
                        $"http://{dev.IP}/admin/lopwr.htm?en={flag}&in={intensity}&be={beep}" +
                        $"&fr={WebUtility.UrlEncode(timeFrom)}&to={WebUtility.UrlEncode(timeTo)}";

                    //Send the GET request
                    var response = await client.GetAsync(url);

                    // A failing device shows its status and clears allSaved, but the loop goes on
                    // to the remaining devices; the window then stays open.
                    if (!response.IsSuccessStatusCode)
                    {
                        MessageBox.Show($"Failed: {response.StatusCode}");
                        allSaved = false;
                    }
                }

                if (!allSaved)
                    return;

                MessageBox.Show("Power save configuration saved.");
                Close();
            }
            catch (Exception ex)
            {
                // An exception ends the loop at the device that threw, so later devices are not
                // sent and the window stays open.
                MessageBox.Show("Error sending request: " + ex.Message);
            }
        }

    }
}
