/*
 * View model for one row of a light selection list; it keeps selection on itself rather than on
 * the light and hands taps and long presses to the owning list view.
 */
namespace JaldaLin
{
	public class LightSelectionCellViewModel : LightCellViewModelBase
	{
		private bool _isSelected;
		private readonly LightSelectionListView _container;
		public override bool IsSelected
		{
			get
			{
				return _isSelected;
			}
			set
			{
				// The cell view binds its touch box color to this property, so the notification
				// recolors the row.
				SetProperty(ref _isSelected, value, nameof(IsSelected));
			}
		}

		public LightSelectionCellViewModel(LightSelectionListView container, ILight light)
            : base(light)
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
