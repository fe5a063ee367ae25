using System;

namespace DaldaLix
{
    /// <summary>
    /// The set-time dialog for one EMC or ERM device: the fields and checks of SetTimeWindow, and
    /// on OK it sends the time and date to that device itself.
    /// </summary>
    public class SetTimeEMC : SetTimeWindow
    {
        private readonly DiscoveredDevice _device;

        public SetTimeEMC(DiscoveredDevice device)
        {
            _device = device;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            if (DialogResult == true)
            {
                _ = MainWindowViewModel.Current.SetTimeAndDateForDevices(EnteredTime, EnteredDate, new[] { _device });
            }
        }
    }
}
