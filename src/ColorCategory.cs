using System.Windows.Media;

namespace DaldaLix
{
    /// <summary>
    /// One display part (time, date, temperature, humidity) with its own RGB colour.
    /// </summary>
    public class ColorCategory : ObservableObject
    {
        public ColorCategory(string name)
        {
            Name = name;
        }

        public string Name { get; }

        private byte _r;
        public byte R
        {
            get => _r;
            set
            {
                if (SetProperty(ref _r, value))
                    UpdatePreview();
            }
        }

        private byte _g;
        public byte G
        {
            get => _g;
            set
            {
                if (SetProperty(ref _g, value))
                    UpdatePreview();
            }
        }

        private byte _b;
        public byte B
        {
            get => _b;
            set
            {
                if (SetProperty(ref _b, value))
                    UpdatePreview();
            }
        }

        // A slider's ValueChanged can come before its binding stores the value, so each setter
        // refreshes the preview too.
        public Brush Preview => new SolidColorBrush(Color.FromRgb(R, G, B));

        public void UpdatePreview()
        {
            OnPropertyChanged(nameof(Preview));
        }
    }
}
