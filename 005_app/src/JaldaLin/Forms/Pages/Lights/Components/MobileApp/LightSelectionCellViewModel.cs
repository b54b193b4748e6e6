/*
 * View model for one row in a LightSelectionListView. It holds the selected flag and raises a
 * change notification through SetProperty. Tap, icon long press and identify long press are
 * forwarded to the owning list, which re-raises them as its public events.
 */
using System.Timers;
using Selmerel.Core;
using Xamarin.Forms;

namespace JaldaLin
{
    public class LightSelectionCellViewModel : LightCellViewModelBase
    {
        private bool _isSelected = false;

        public override bool IsSelected
        {
            get => _isSelected;
            set
            {
                this.SetProperty(ref _isSelected, value, "IsSelected");
            }
        }

        private readonly LightSelectionListView _container;

        public LightSelectionCellViewModel(LightSelectionListView container, ILight light) : base(light)
        {
            _container = container;
        }

        public void OnItemTapped()
        {
            _container.OnLightSelected(this);
        }

        public void OnIconLongPress()
        {
            _container.OnLightLongPress(this);
        }

        public void OnIdentifyLongPress()
        {
            _container.IdentifyLongPressHandler(this);
        }
    }
}
