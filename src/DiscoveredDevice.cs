namespace DaldaLix
{
    /// <summary>
    /// A device that answered the discovery broadcast.
    /// </summary>
    public class DiscoveredDevice : ObservableObject
    {
        public string Hostname { get; set; }
        public string IP { get; set; }
        public string MAC { get; set; }
        public string DeviceType { get; set; }

        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }
    }
}
