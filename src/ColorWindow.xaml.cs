/*
 * Lets the user choose colours for each part of the clock display plus a wave format, and sends
 * the choices to every device selected in the main window over HTTP GET. LoadOptions fills each
 * combo box with single-digit codes and sets defaults. Save_Click checks that every box has a
 * selection, builds one query and sends it to each device in turn with Basic authentication.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace DaldaLix
{
    public partial class ColorWindow : Window
    {
        private readonly DiscoveredDevice _device;
        public ColorWindow(DiscoveredDevice device)
        {
            InitializeComponent();
            _device = device;
            LoadOptions();
            App.WindowThemeHelper.ApplyDarkTitleBar(this, ((App)Application.Current).IsDarkModeEnabled());
        }

        /// <summary>
        /// All seven colour lists use codes 0 Red, 1 Green and 2 Yellow, which are single digits
        /// unlike the two-digit clock codes. Each box gets its own list.
        /// </summary>
        private void LoadOptions()
        {
            hoursColor.ItemsSource = new List<OptionItem>
            {
                new OptionItem("Red", "0"),
                new OptionItem("Green", "1"),
                new OptionItem("Yellow", "2")
            };
            secondsColor.ItemsSource = new List<OptionItem>
            {
                new OptionItem("Red", "0"),
                new OptionItem("Green", "1"),
                new OptionItem("Yellow", "2")
            };
            timeColor.ItemsSource = new List<OptionItem>
            {
                new OptionItem("Red", "0"),
                new OptionItem("Green", "1"),
                new OptionItem("Yellow", "2")
            };
            dateColor.ItemsSource = new List<OptionItem>
            {
                new OptionItem("Red", "0"),
                new OptionItem("Green", "1"),
                new OptionItem("Yellow", "2")
            };
            tempColor.ItemsSource = new List<OptionItem>
            {
                new OptionItem("Red", "0"),
                new OptionItem("Green", "1"),
                new OptionItem("Yellow", "2")
            };
            humidityColor.ItemsSource = new List<OptionItem>
            {
                new OptionItem("Red", "0"),
                new OptionItem("Green", "1"),
                new OptionItem("Yellow", "2")
            };
            stopColor.ItemsSource = new List<OptionItem>
            {
                new OptionItem("Red", "0"),
                new OptionItem("Green", "1"),
                new OptionItem("Yellow", "2")
            };
            // Wave format codes: 0 Regular, 1 Negative, 2 Dot.
            waveFormat.ItemsSource = new List<OptionItem>
            {
                new OptionItem("Regular", "0"),
                new OptionItem("Negative", "1"),
                new OptionItem("Dot", "2")
            };
            // Defaults are set by code: hours yellow, seconds red, time red, date green,
            // temperature yellow, humidity red, stop green and regular wave.
            hoursColor.SelectedValue = "2";
            secondsColor.SelectedValue = "0";
            timeColor.SelectedValue = "0";
            dateColor.SelectedValue = "1";
            tempColor.SelectedValue = "2";
            humidityColor.SelectedValue = "0";
            stopColor.SelectedValue = "1";
            waveFormat.SelectedValue = "0";
        }

        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If any box has no selection, nothing is sent to any device and the window stays
                // open.
                if (hoursColor.SelectedValue == null ||
                    secondsColor.SelectedValue == null ||
                    timeColor.SelectedValue == null ||
                    dateColor.SelectedValue == null ||
                    tempColor.SelectedValue == null ||
                    tempColor.SelectedValue == null ||
                    humidityColor.SelectedValue == null ||
                    stopColor.SelectedValue == null ||
                    waveFormat.SelectedValue == null)
                {
                    MessageBox.Show("Please select a valid option");
                    return;
                }
                // Key order: C1 hours, C2 seconds, Ct time, Cd date, CC temperature, CH humidity,
                // CS stop, WF wave format. One query serves all devices.
                string query = $"C1={hoursColor.SelectedValue}&" +
                               $"C2={secondsColor.SelectedValue}&" +
                                $"Ct={timeColor.SelectedValue}&" +
                                $"Cd={dateColor.SelectedValue}&" +
                                $"CC={tempColor.SelectedValue}&" +
                                $"CH={humidityColor.SelectedValue}&" +
                                $"CS={stopColor.SelectedValue}&" +
                                $"WF={waveFormat.SelectedValue}";
                // The shared client gets a fresh Authorization header for each device, and devices
                // are updated one at a time.
                using var client = new System.Net.Http.HttpClient();
                bool allUpdated = true;
                foreach (var dev in MainWindowViewModel.Current.SelectedDevices)
                {
                    var origDevType = dev.DeviceType.ToLower();
                    // Unlike the clock window, the last character is always removed here, whatever
                    // the type. A one-character type yields an empty user name, and an empty type
                    // throws, which the catch below reports.
                    var devType = origDevType.Remove(origDevType.Length - 1);
                    var data = System.Text.Encoding.ASCII.GetBytes(devType + ":PASSWORD_PLACEHOLDER");
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", Convert.ToBase64String(data));
                    // Settings go as a GET query to the admin col.htm page at each device's IP
                    // address.
                    var url = $"http://{dev.IP}/admin/col.htm?{query}";
                    var response = await client.GetAsync(url);
                    // Each failing device gets its own message; the success message and closing
                    // happen only when every device answered with success.
                    if (!response.IsSuccessStatusCode)
                    {
                        MessageBox.Show($"Failed to update {dev.Hostname} ({dev.IP})");
                        allUpdated = false;
                    }
                }
                if (!allUpdated)
                    return;
                MessageBox.Show("Successfully updated the devices");
                Close();
            }
            catch (Exception ex)
            {
                // An exception stops the remaining sends, while devices already updated keep the
                // new colours.
                MessageBox.Show("Error sending request: " + ex.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
