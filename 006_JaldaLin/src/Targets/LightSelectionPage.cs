/*
 * Shows the lights that do not yet belong to the given set address and lets the user choose one or
 * several of them. Tapping a light toggles it. In single-select mode, a tap instead makes that
 * light the only one selected. In multi-select mode, a long press selects or clears every light at
 * once. OK is enabled only while at least one light is selected. Pressing OK gives the selection
 * to the Finished delegate; this page does not pop itself, so the caller decides where navigation
 * goes next.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Xamarin.Forms;

namespace JaldaLin
{
	public class LightSelectionPage : SelmerelPage, IFilteredLightsView
	{
		/// <summary>
		/// Lights for which GetLightSetIndex returns a value of 0 or more for this address are left
		/// out of the list.
		/// </summary>
		readonly int _setAddress;
		readonly bool _multiSelect;
		readonly FilteredLightsViewHelper _helper;

		readonly Grid _content;
		readonly LightSelectionListView _lightsView;
		readonly TextButton _okButton;

		/// <summary>
		/// Set by the caller before the user presses OK; if it is null, OK still runs the rest of
		/// its handler.
		/// </summary>
		public Action<IEnumerable<ILight>> Finished;

		public LightSelectionPage (int setAddress, bool multiSelect = true) : base(false)
		{
			_setAddress = setAddress;
			_multiSelect = multiSelect;
			_helper = new FilteredLightsViewHelper (this);

			Title = Localization.Current.targets_edit_flow_set_add_lights_headline;

			var filter = _helper.CreateFilterButton();
			_navigationBar.Children.Add(filter);

			var refresh = new JaldaLin.ToolbarButton ("toolbar_ic_action_refresh.png");
			refresh.Clicked += RefreshButtonHandler;
			_navigationBar.Children.Add(refresh);

			_content = new Grid { Padding = new Thickness(2, 10) };
			_content.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
			_content.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
			_content.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
			_content.RowDefinitions.Add (new RowDefinition { Height = GridLength.Star });
			_content.RowDefinitions.Add (new RowDefinition { Height = App.Sizes.StandardHeight });

			var headerLabel = new SelmerelLabel { TextColor = Color.Silver, Text = Localization.Current.targets_edit_flow_set_add_lights, HorizontalTextAlignment = TextAlignment.Center, LineBreakMode = LineBreakMode.WordWrap };
			_content.Children.Add(headerLabel);

			_lightsView = new LightSelectionListView();
			_lightsView.LightSelected += LightSelectedHandler;
			_lightsView.LightLongPress += LightLongPressHandler;
			_content.Children.Add(_lightsView, 0, 3);

			_okButton = new TextButton { Text = Localization.Current.general_ok,  IsEnabled = false };
			_okButton.Clicked += OkButtonHandler;
			_content.Children.Add (_okButton, 0, 4);

			Content = _content;
		}

		void LightLongPressHandler (LightCellViewModelBase vm)
		{
			if (!_multiSelect)
				return;

			bool wasSelected = vm.IsSelected;
			// Every row is set to the opposite of the pressed row's old state. Example: a long
			// press on an unselected row selects all rows, and a long press on a selected row
			// clears them all.
			foreach (var vmCur in _lightsView.Source)
				vmCur.IsSelected = !wasSelected;
			
			UpdateOkButton ();
		}

        protected override void OnAppearing()
        {
			base.OnAppearing();

            // The list is reloaded each time the page appears, so lights changed elsewhere show
            // up.
            _helper.Refresh();
		}

        protected override void OnDisappearing()
        {
			// Clears the lights that were being identified when the user leaves the page.
			LightIdentifyHelper.ClearLights();
			base.OnDisappearing();
		}

		void LightSelectedHandler (LightCellViewModelBase vm)
		{
			vm.IsSelected = !vm.IsSelected;
			if (!_multiSelect)
			{
				// Runs after the toggle, so a tap on the only selected light sets it back to
				// selected: in single-select mode a tap never leaves the list empty.
				foreach (var vmCur in _lightsView.Source)
					vmCur.IsSelected = ((object)vmCur == (object)vm);
			}
			UpdateOkButton ();
		}

		void RefreshButtonHandler()
		{
			RefreshLights();
		}

        public void AddLightsFilterBarLayout(View view)
        {
			// Called by the filter helper; the filter bar goes into row 1, between the header and
			// the list.
			_content.Children.Add(view, 0, 1);
		}

        public void RemoveLightsFilterBarLayout(View view)
        {
			_content.Children.Remove(view);
		}

        public void RefreshLights()
        {
            var lights = DataService.Instance.GetFilteredAndSortedLights().Where(l => DataService.GetLightSetIndex(l, _setAddress) < 0);
			_lightsView.RefreshLights(lights);
		}

		IEnumerable<ILight> SelectedLights
		{
			get
			{
				// Lazy query over the list's current rows, so each enumeration reflects the
				// selection as it is at that moment.
				return _lightsView.Source.Where (x => x.IsSelected).Select (x => x.Light);
			}
		}

		void UpdateOkButton ()
		{
			_okButton.IsEnabled = SelectedLights.Any ();
		}

		void OkButtonHandler (object sender, EventArgs e)
		{
			// lights is the same lazy query, so the Finished handler sees the selection as it
			// stands whenever it enumerates it.
			var lights = SelectedLights;
			if (!lights.Any ())
			{
				System.Diagnostics.Debugger.Break ();
				return;
			}

			Finished?.Invoke(lights);

			App.Current.OnImportantChanges();
        }
	}
}
