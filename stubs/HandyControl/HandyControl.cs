// Stand-in for the HandyControl library, which the package registry here does not serve.
// It holds only what this program uses: hc:ComboBox, hc:TimePicker and ConfigHelper.SetLang.
// See the README for using the real package instead.
using System;
using System.Globalization;
using System.Windows.Markup;

[assembly: XmlnsDefinition("https://handyorg.github.io/handycontrol", "HandyControl.Controls")]

namespace HandyControl.Controls
{
    /// <summary>A plain WPF ComboBox.</summary>
    public class ComboBox : System.Windows.Controls.ComboBox
    {
    }

    /// <summary>
    /// Lets the user pick a time of day with the mouse from a drop-down in 15-minute steps;
    /// Text is the picked time as "HH:mm:ss".
    /// </summary>
    public class TimePicker : System.Windows.Controls.ComboBox
    {
        public TimePicker()
        {
            for (var time = TimeSpan.Zero; time < TimeSpan.FromDays(1); time += TimeSpan.FromMinutes(15))
            {
                Items.Add(time.ToString(@"hh\:mm\:ss"));
            }
        }
    }
}

namespace HandyControl.Tools
{
    public class ConfigHelper
    {
        public static ConfigHelper Instance { get; } = new ConfigHelper();

        /// <summary>Sets the UI culture of the program to the given language.</summary>
        public void SetLang(string lang)
        {
            var culture = new CultureInfo(lang);
            CultureInfo.CurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
        }
    }
}
