/*
 * Lets the user pick clock display settings and sends them to every device selected in the main
 * window, as a query string on an HTTP GET. The constructor checks the passed device's type to
 * decide whether it is an EDMC device. That flag drives LoadOptions, which fills or hides combo
 * boxes and sets defaults, and Save_Click, which builds one of two query layouts. LoadOptions must
 * run after InitializeComponent because it reads the named controls. OptionItem supplies the
 * display text and code for every choice list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace DaldaLix
{
    /// <summary>
    /// Pairs the text shown in a choice list with the short code string the window uses for that
    /// choice.
    /// </summary>
    public class OptionItem
    {
        public string Display { get; set; }
        public string Value { get; set; }
        public OptionItem(string display, string value)
        {
            Display = display;
            Value = value;
        }
    }

    public partial class ClockConfigWindow : Window
    {
        private readonly DiscoveredDevice _device;
        /// <summary>
        /// True when the device type contains EDMC in any letter case, and false for a null or
        /// empty type. It is set once in the constructor and read by LoadOptions and Save_Click.
        /// </summary>
        private bool _isEdmcDevice;

        public ClockConfigWindow(DiscoveredDevice device)
        {
            InitializeComponent();
            _device = device;
            _isEdmcDevice = !string.IsNullOrEmpty(device.DeviceType) && device.DeviceType.Contains("EDMC", StringComparison.OrdinalIgnoreCase);
            LoadOptions();
            App.WindowThemeHelper.ApplyDarkTitleBar(this, ((App)Application.Current).IsDarkModeEnabled());
        }

        private void LoadOptions()
        {
            // Each duration box gets its own list from BuildDurationOptions rather than sharing
            // one list.
            DurationOfTime.ItemsSource = BuildDurationOptions();
            // EDMC devices get no date, humidity or beep-timer settings, so those controls are
            // hidden and left without items, and Save_Click does not read them in that case.
            if (_isEdmcDevice)
            {
                durationDatetext.Visibility = Visibility.Collapsed;
                DurationOfDate.Visibility = Visibility.Collapsed;
                durationOfHumText.Visibility = Visibility.Collapsed;
                DurationOfHumidity.Visibility = Visibility.Collapsed;
                beepTimerText.Visibility = Visibility.Collapsed;
                BeepTimer.Visibility = Visibility.Collapsed;
            }
            else
            {
                DurationOfDate.ItemsSource = BuildDurationOptions();
                DurationOfHumidity.ItemsSource = BuildDurationOptions();
                BeepTimer.ItemsSource = new List<OptionItem> { new OptionItem("No", "00"), new OptionItem("Yes", "01") };
            }
            DurationOfTemp.ItemsSource = BuildDurationOptions();
            Intensity.ItemsSource = new List<OptionItem>
            {
                new OptionItem("OFF", "00"), new OptionItem("10%", "01"), new OptionItem("20%", "02"), new OptionItem("30%", "03"), new OptionItem("40%", "04"),
                new OptionItem("50%", "05"), new OptionItem("60%", "06"), new OptionItem("70%", "07"), new OptionItem("80%", "08"), new OptionItem("90%", "09"), new OptionItem("100%", "10")
            };
            DaylightSaving.ItemsSource = new List<OptionItem> { new OptionItem("No", "00"), new OptionItem("Yes", "01") };
            // Offsets of zero or more use the hour count as the code, and negative offsets use 20
            // plus the hour count: -1 h is 21, -12 h is 32 and +0 h is 00.
            TimeZone.ItemsSource = new List<OptionItem>
            {
                new OptionItem("-12 h", "32"), new OptionItem("-11 h", "31"), new OptionItem("-10 h", "30"), new OptionItem("-9 h", "29"), new OptionItem("-8 h", "28"), new OptionItem("-7 h", "27"), new OptionItem("-6 h", "26"), new OptionItem("-5 h", "25"), new OptionItem("-4 h", "24"), new OptionItem("-3 h", "23"), new OptionItem("-2 h", "22"), new OptionItem("-1 h", "21"), new OptionItem("+0 h", "00"), new OptionItem("+1 h", "01"), new OptionItem("+2 h", "02"), new OptionItem("+3 h", "03"), new OptionItem("+4 h", "04"), new OptionItem("+5 h", "05"), new OptionItem("+6 h", "06"), new OptionItem("+7 h", "07"), new OptionItem("+8 h", "08"), new OptionItem("+9 h", "09"), new OptionItem("+10 h", "10"), new OptionItem("+11 h", "11"), new OptionItem("+12 h", "12")
            };
            // The language row is made visible only for EDMC devices; otherwise it keeps the
            // visibility set in the markup and has no items.
            if (_isEdmcDevice)
            {
                languageText.Visibility = Visibility.Visible;
                language.Visibility = Visibility.Visible;
                language.ItemsSource = new List<OptionItem> { new OptionItem("Croatian", "00"), new OptionItem("Slovenian", "01"), new OptionItem("English", "02") };
            }
            TimeFormat.ItemsSource = new List<OptionItem> { new OptionItem("12H", "00"), new OptionItem("24H", "01") };
            BeepClock.ItemsSource = new List<OptionItem> { new OptionItem("No", "00"), new OptionItem("Yes", "01") };
            // Non-EDMC defaults go by position in the duration list: index 6 is "6 sec" (code 06),
            // index 2 is "2 sec" and index 0 is OFF. BeepTimer index 1 is Yes.
            if (!_isEdmcDevice)
            {
                DurationOfTime.SelectedIndex = 6;
                DurationOfTemp.SelectedIndex = 0;
                DurationOfDate.SelectedIndex = 2;
                DurationOfHumidity.SelectedIndex = 0;
                BeepTimer.SelectedIndex = 1;
            }
            else
            {
                // EDMC defaults are set by code instead: 4 seconds for time and temperature, and
                // language code 00, Croatian.
                DurationOfTime.SelectedValue = "04";
                DurationOfTemp.SelectedValue = "04";
                language.SelectedValue = "00";
            }
            // Shared defaults: intensity index 7 is 70%, daylight saving Yes, time zone code 01
            // (+1 h), 24H format and clock beep Yes.
            Intensity.SelectedIndex = 7;
            DaylightSaving.SelectedIndex = 1;
            TimeZone.SelectedValue = "01";
            TimeFormat.SelectedIndex = 1;
            BeepClock.SelectedIndex = 1;
        }

        /// <summary>
        /// Returns 16 items: OFF with code 00, then 1 to 15 seconds with the count zero-padded to
        /// two digits by D2, so 5 gives 05 and 15 stays 15.
        /// </summary>
        private List<OptionItem> BuildDurationOptions()
        {
            var options = new List<OptionItem> { new OptionItem("OFF", "00") };
            for (int i = 1; i <= 15; i++)
                options.Add(new OptionItem($"{i} sec", i.ToString("D2")));
            return options;
        }

        /// <summary>
        /// Builds the settings query once, then sends it to every device selected in the main
        /// window, not only the one passed to the constructor.
        /// </summary>
        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string query;
                // The EDMC layout sends time and temperature durations, intensity, daylight
                // saving, language, time format and clock beep. The other layout adds date and
                // humidity durations, time zone and beep timer, and leaves out language.
                if (_isEdmcDevice)
                {
                    query = $"dt={DurationOfTime.SelectedValue}&" +
                            $"dc={DurationOfTemp.SelectedValue}&" +
                            $"in={Intensity.SelectedValue}&" +
                            $"dL={DaylightSaving.SelectedValue}&" +
                            $"La={language.SelectedValue}&" +
                            $"tF={TimeFormat.SelectedValue}&" +
                            $"BC={BeepClock.SelectedValue}";
                }
                else
                {
                    query = $"dt={DurationOfTime.SelectedValue}&" +
                            $"dd={DurationOfDate.SelectedValue}&" +
                            $"dc={DurationOfTemp.SelectedValue}&" +
                            $"dh={DurationOfHumidity.SelectedValue}&" +
                            $"in={Intensity.SelectedValue}&" +
                            $"dL={DaylightSaving.SelectedValue}&" +
                            $"t2={TimeZone.SelectedValue}&" +
                            $"tF={TimeFormat.SelectedValue}&" +
                            $"BC={BeepClock.SelectedValue}&" +
                            $"BT={BeepTimer.SelectedValue}";
                }
                // One client serves all devices, so the Authorization header is overwritten before
                // each request. Requests run one after another.
                using var client = new System.Net.Http.HttpClient();
                bool allUpdated = true;
                foreach (var dev in MainWindowViewModel.Current.SelectedDevices)
                {
                    var devType = dev.DeviceType.ToLower();
                    // The EDES check is case-sensitive on the original type, and the lowercased
                    // copy then loses its last character, so a type of EDESX authenticates as
                    // edes.
                    if (dev.DeviceType.Contains("EDES"))
                    {
                        // remove the last character
                        devType = devType.Remove(devType.Length - 1);
                    }
                    // Basic authentication: the adjusted type is the user name, joined with a
                    // fixed password and Base64-encoded from ASCII bytes.
                    var data = System.Text.Encoding.ASCII.GetBytes(devType + ":PASSWORD_PLACEHOLDER");
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", Convert.ToBase64String(data));
                    var url = $"http://{dev.IP}/admin/clock.htm?{query}";
                    var response = await client.GetAsync(url);
                    // A non-success status is reported and the loop goes on to the next device;
                    // any such failure keeps the window open.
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
                // An exception, such as an unreachable host or a null type, ends the loop, so
                // later devices get nothing while earlier ones keep their new settings.
                MessageBox.Show("Error sending request: " + ex.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
