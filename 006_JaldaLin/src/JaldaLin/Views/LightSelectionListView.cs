/*
 * List of selectable light rows backed by a LightViewModelObservableCollection. RefreshLights
 * reconciles the collection with new lights, and each row's view model calls back into this list.
 * The list then raises selection and long presses as events, or toggles identify for all lights.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace JaldaLin
{
	public class LightSelectionListView : ListView
	{
		private readonly LightViewModelObservableCollection _source;

		public LightViewModelObservableCollection Source => _source;

		public LightSelectionListView()
		{
			// Two 30-unit cell rows plus the cell's 1-unit top and bottom margins: 30+30+1+1 = 62.
			RowHeight = 62;
			BackgroundColor = Color.Transparent;
			SeparatorVisibility = SeparatorVisibility.None;
			SeparatorColor = Color.Transparent;

			_source = new LightViewModelObservableCollection();
			ItemsSource = _source;

			DataTemplate template = new DataTemplate(() =>
            {
				var result = new LightSelectionCellView { IsSelectable = true, Margin = new Thickness(0, 1) };
				return new ViewCell { View = result };
            });
			ItemTemplate = template;

			var allowsSelectionEffect = new AllowsSelectionEffect();
			Effects.Add(allowsSelectionEffect);
		}

		public void RefreshLights(IEnumerable<ILight> lights)
		{
			try
			{
				// Exceptions from the reconcile are caught and dropped, so a failed refresh leaves
				// the rows as they were at that point.
				_source.UpdateFromLights(lights, light => new LightSelectionCellViewModel(this, light));
            }
            catch { }
		}

        public void OnLightSelected(LightSelectionCellViewModel vm)
		{
			LightSelected?.Invoke(vm);
		}

        public void OnLightLongPress(LightSelectionCellViewModel vm)
        {
            LightLongPress?.Invoke(vm);
        }

        public void IdentifyLongPressHandler(LightSelectionCellViewModel vm)
		{
			// The new state is the inverse of the long-pressed light's and goes to every light in
			// the list, e.g. long-pressing a light with identify off turns it on for all of them.
			var identifyActive = !LightIdentifyHelper.IsIdentifyActive(vm.Light);

			LightIdentifyHelper.SetIdentifyForLights(_source.Select(l => l.Light), identifyActive);
			foreach (var l in _source)
			{
				l.Update();
			}
		}

		public event Action<LightCellViewModelBase> LightSelected;
		public event Action<LightCellViewModelBase> LightLongPress;
	}
}
