using System;
using System.Globalization;
using System.Windows;

namespace DaldaLix
{
    /// <summary>
    /// Asks for the time ("HH:mm:ss") and date ("dd.MM.yyyy") to set, filled from the PC's clock.
    /// </summary>
    public partial class SetTimeWindow : Window
    {
        public string EnteredTime { get; private set; }
        public string EnteredDate { get; private set; }

        public SetTimeWindow()
        {
            InitializeComponent();
            App.WindowThemeHelper.ApplyDarkTitleBar(this, ((App)Application.Current).IsDarkModeEnabled());

            DateTime now = DateTime.Now;
            TimeBox.Text = now.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
            DateBox.Text = now.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            string time = TimeBox.Text.Trim();
            string date = DateBox.Text.Trim();

            if (!DateTime.TryParseExact(time, "HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
            {
                MessageBox.Show("Please enter the time as HH:mm:ss.");
                return;
            }

            if (!DateTime.TryParseExact(date, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
            {
                MessageBox.Show("Please enter the date as dd.MM.yyyy.");
                return;
            }

            EnteredTime = time;
            EnteredDate = date;
            DialogResult = true;
        }
    }
}
