/*
 * Edits display colours and sends them over HTTP to every device selected in the main view model.
 * A mode combo switches between one universal colour set by three sliders and separate colours for
 * four categories shown in a list. Saving builds a query string from the active mode and sends a
 * GET request with basic authentication to each selected device. The window closes only if every
 * device answered with a success status.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DaldaLix
{
    public partial class SetColorRGB : Window
    {
        private readonly DiscoveredDevice _device;
        public ObservableCollection<ColorCategory> Categories { get; set; }

        public SetColorRGB(DiscoveredDevice device)
        {
            InitializeComponent();
            _device = device;

            bool isDarkMode = ((App)Application.Current).IsDarkModeEnabled();
            App.WindowThemeHelper.ApplyDarkTitleBar(this, isDarkMode);

            // BtnSave_Click looks these up by the upper-cased names TIME, DATE, TEMPERATURE and
            // HUMIDITY, so renaming or removing one makes that lookup throw, and two names that
            // match after upper-casing make ToDictionary throw.
            Categories = new ObservableCollection<ColorCategory>
            {
                new ColorCategory("TIME") { R = 255, G = 0, B = 0 },
                new ColorCategory("DATE") { R = 0, G = 255, B = 0 },
                new ColorCategory("TEMPERATURE") { R = 255, G = 255, B = 0 },
                new ColorCategory("HUMIDITY") { R = 0, G = 0, B = 255 }
            };

            ColorCategories.ItemsSource = Categories;

            // Running the mode handler after load sets the section visibility and the default
            // slider values once all named elements exist; the null arguments are fine because the
            // handler never reads them.
            this.Loaded += (s, e) => ModeCombo_SelectionChanged(null, null);
        }

        private void SliderUniversal_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Slider value changes can fire during InitializeComponent before the rectangle
            // exists, so the handler returns until it does.
            if (RectUniversal == null) return;

            // The cast truncates the slider's double, so 127.9 becomes 127.
            byte r = (byte)SliderR_U.Value;
            byte g = (byte)SliderG_U.Value;
            byte b = (byte)SliderB_U.Value;

            ValR_U.Text = r.ToString();
            ValG_U.Text = g.ToString();
            ValB_U.Text = b.ToString();

            RectUniversal.Fill = new SolidColorBrush(Color.FromRgb(r, g, b));
        }

        private void SliderIndividual_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Only sliders whose DataContext is a ColorCategory, that is those inside a category
            // item, refresh that category's preview.
            if (sender is Slider slider && slider.DataContext is ColorCategory category)
            {
                category.UpdatePreview();
            }
        }

        private void ModeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (UniversalSection == null || IndividualSection == null) return;

            // Tag "01" selects individual mode; any other tag, a missing tag or no selection shows
            // the universal section.
            if (ModeCombo.SelectedItem is ComboBoxItem item && item.Tag?.ToString() == "01")
            {
                UniversalSection.Visibility = Visibility.Collapsed;
                IndividualSection.Visibility = Visibility.Visible;
            }
            else
            {
                UniversalSection.Visibility = Visibility.Visible;
                IndividualSection.Visibility = Visibility.Collapsed;

                // Each switch to universal mode resets the sliders to pure red (255, 0, 0),
                // discarding earlier values, and raises SliderUniversal_ValueChanged to refresh
                // the labels and preview.
                SliderR_U.Value = 255;
                SliderG_U.Value = 0;
                SliderB_U.Value = 0;
            }
        }

        private async void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var modeItem = ModeCombo.SelectedItem as ComboBoxItem;
                // With no selection or no tag the mode falls back to "00", the universal mode.
                string modeCode = modeItem?.Tag?.ToString() ?? "00";
                
                // A code other than "00" or "01" leaves the suffix empty, so the request carries a
                // bare query.
                string endpointSuffix = "";

                if (modeCode == "00")
                {
                    byte r = (byte)SliderR_U.Value;
                    byte g = (byte)SliderG_U.Value;
                    byte b = (byte)SliderB_U.Value;
                    // Sliders at 255, 128 and 0 give "CEN=00&RLS=255&GLS=128&BLS=0".
                    endpointSuffix = $"CEN={modeCode}&RLS={r}&GLS={g}&BLS={b}";
                }
                else if (modeCode == "01")
                {
                    var lookup = Categories.ToDictionary(c => c.Name.ToUpper(), c => c);

                    // Each category adds three parameters ending in its own letter: C for TIME, D
                    // for DATE, T for TEMPERATURE, H for HUMIDITY, so TIME's red goes out as RLC.
                    endpointSuffix = $"CEN={modeCode}&RLC={lookup["TIME"].R}&GLC={lookup["TIME"].G}&BLC={lookup["TIME"].B}" +
                                $"&RLD={lookup["DATE"].R}&GLD={lookup["DATE"].G}&BLD={lookup["DATE"].B}" +
                                $"&RLT={lookup["TEMPERATURE"].R}&GLT={lookup["TEMPERATURE"].G}&BLT={lookup["TEMPERATURE"].B}" +
                                $"&RLH={lookup["HUMIDITY"].R}&GLH={lookup["HUMIDITY"].G}&BLH={lookup["HUMIDITY"].B}";
                    }

                // One client serves every device; its Authorization header is replaced before each
                // request.
                using (HttpClient client = new HttpClient())
                {
                    bool allUpdated = true;
                    foreach (var device in MainWindowViewModel.Current.SelectedDevices)
                    {
                        // The user name is the device type in lower case, joined to a fixed
                        // password string.
                        var username = device.DeviceType.ToLower();
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.ASCII.GetBytes(username + ":DEVICE_PASSWORD_PLACEHOLDER")));

                        string url = $"http://{device.IP}/admin/color.htm?{endpointSuffix}";
                        // A network error throws and ends the loop at this device, while a
                        // non-success status is reported, the loop goes on and the window stays open.
                        var response = await client.GetAsync(url);

                        if (!response.IsSuccessStatusCode)
                        {
                            MessageBox.Show($"Failed to update {device.Hostname} ({device.IP})");
                            allUpdated = false;
                        }
                    }
                    // Any failed device leaves the window open so the user can try again; only a
                    // full success closes it.
                    if (!allUpdated)
                        return;
                    MessageBox.Show("Successfully updated the devices");
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                // Network errors and a missing category key land here, and devices handled before
                // the failing one may already have been updated.
                MessageBox.Show($"Error sending configuration:\n{ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
