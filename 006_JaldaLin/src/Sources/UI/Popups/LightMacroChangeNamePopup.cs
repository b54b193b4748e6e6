/*
 * Renames several lights at once from a start number and an increment, shows the generated items
 * in a preview list, and on OK runs them through LightChangeNameHelper in macro mode.
 * ReloadPreview rebuilds _items when either entry changes, when the popup appears and after a
 * failed run, and the preview shows that same list, so OK submits the items on display. A
 * successful run closes with OK, and a failed one keeps the popup open with fresh items.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace JaldaLin
{
    public class LightMacroChangeNamePopup : SelmerelPopup
    {
        private readonly IEnumerable<ILight> _lights;

        /// <summary>
        /// Rebuilt as a new list on every reload; both the preview and Process read it.
        /// </summary>
        private IEnumerable<LightChangeNameItem> _items;

        private readonly SelmerelIntegerEntry _start;
        private readonly SelmerelIntegerEntry _increment;

        private readonly LightChangeNameListView _preview;

        public LightMacroChangeNamePopup(IEnumerable<ILight> lights)
        {
            _lights = lights;

            Title = LocalizationTodo.TODO("Macro Rename");

            // From, increment

            _start = new SelmerelIntegerEntry(0, 100000, 0, 101); // 0 allow start from 00001
            _start.ValueChanged += (o, n) => ReloadPreview();

            // Minimum and default are 1, so names always advance by at least one.
            _increment = new SelmerelIntegerEntry(1, 100000, 1, 1);
            _increment.ValueChanged += (o, n) => ReloadPreview();

            ElementGrid parameters = new ElementGrid(10);
            int index = 0;
            parameters.AddElementControls(index++, new DoubleLabel() {TextColor = SelmerelColors.WhiteTextColor, Text = LocalizationTodo.TODO("Start Name") }, _start);
            parameters.AddElementControls(index++, new DoubleLabel() { TextColor = SelmerelColors.WhiteTextColor, Text = LocalizationTodo.TODO("Increment") }, _increment);
            parameters.AddElementControls(index++, new SelmerelLabel() { TextColor = SelmerelColors.WhiteTextColor, Text = LocalizationTodo.TODO("Preview"), HeightRequest = SelmerelSizes.StandardHeight, VerticalTextAlignment = TextAlignment.End });


            // Preview
            _preview = new LightChangeNameListView();
            _preview.HeightRequest = 250;

            parameters.AddElementControls(index++, 0, null, _preview);
            Content = parameters;

            this.AddButton(Localization.Current.general_cancel, CancelHandler);
            this.AddButton(Localization.Current.general_ok, OkHandler);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            ReloadPreview();
        }

        private void ReloadPreview()
        {
            // Empty entries fall back to start 0 and increment 1.
            int start = _start.Value ?? 0;
            int increment = _increment.Value ?? 1;

            _items = LightChangeNameItem.CreateMacroChangeNameItems(_lights, start, increment);
            _preview.ItemsSource = _items;
        }

        private void CancelHandler(object sender, EventArgs e)
        {
            // Closes without setting PopupResult.
            Close();
        }

        private void OkHandler(object sender, EventArgs e)
        {
            Process();
        }

        private async void Process()
        {
            // Runs in macro mode, so the progress popup shows each item as it is processed.
            bool success = await LightChangeNameHelper.Run(_items, true);

            if (success)
            {
                PopupResult = PopupResult.OK;
                Close();
            }
            else
            {
                // Rebuilds the items after a failure so the preview reflects the lights' current
                // state.
                ReloadPreview();
            }
        }
    }
}
