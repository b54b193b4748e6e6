using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace JaldaLin
{
    /// <summary>
    /// One row of the lights list: the light and what the list shows of it.
    /// </summary>
    public class LightVM : INotifyPropertyChanged
    {
        public LightVM(ILight light)
        {
            Light = light;
            _isIdentifyActive = light.IsIdentifyActive;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ILight Light { get; }

        public bool IsSelected
        {
            get => Light.IsSelected;
            set
            {
                Light.IsSelected = value;
                OnPropertyChanged();
            }
        }

        // The row's own flag: the list flips it after LightIdentifyHelper has set the light's (LightsTab).
        private bool _isIdentifyActive;

        public bool IsIdentifyActive
        {
            get => _isIdentifyActive;
            set
            {
                _isIdentifyActive = Light.IsIdentifyActive = value;
                OnPropertyChanged();
            }
        }

        private bool _isPicked;

        public bool IsPicked
        {
            get => _isPicked;
            set
            {
                _isPicked = value;
                OnPropertyChanged();
            }
        }

        public bool IsStandBy => Light.IsStandby;

        public bool IsPoweredOn => Light.IsPoweredOn;

        public void Refresh()
        {
            OnPropertyChanged(string.Empty);
        }

        private void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
