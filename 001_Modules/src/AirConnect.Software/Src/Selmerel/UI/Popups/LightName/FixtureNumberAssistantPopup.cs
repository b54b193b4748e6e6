/*
 * Lets the user pick a start number and an increment, then previews the fixture number each light
 * would receive. On OK, the previewed items are passed to LightChangeNameHelper.Run in assistant
 * mode. The preview is rebuilt when the popup appears and whenever either entry changes. If the
 * run fails, the preview is rebuilt and the popup stays open; on success it closes with Ok.
 */
using System;
using System.Collections.Generic;
using Selmerel.Core;
using CoreAckReceiver;
using CoreBluetoothLE;
using Xamarin.Forms;

namespace JaldaLin
{
    public class FixtureNumberAssistantPopup : SelmerelPopup
    {
        const string TAG = "LightChangeName/FixtureNumberAssistantPopup";

        readonly IEnumerable<ILight> _lights;

        IEnumerable<LightChangeNameItem> _items;

        readonly FixtureNumberEntry _start;
        readonly SelmerelIntegerEntry _increment;
        readonly LightChangeNameListView _preview;

        public FixtureNumberAssistantPopup(IEnumerable<ILight> lights)
        {
            Logger.Info(TAG);

            _lights = lights;

            Title = Localization.Current.todo_fixture_number_assistant;

            // Starts at 100 within the FixtureNumberEntry range of 1 to 9999, and steps by 100
            // when incremented.
            _start = new FixtureNumberEntry(100);
            _start.ValueChanged += (a, b) => ReloadPreview();

            _increment = new SelmerelIntegerEntry(1, 1000, 1, 1);
            _increment.ValueChanged += (a, b) => ReloadPreview();

            _preview = new LightChangeNameListView
            {
                HeightRequest = 250
            };

            var content = new ElementGrid(10, 2, 5);

            var row = 0;
            content.AddElementControls(row++, new DoubleLabel { Title = Localization.Current.todo_start_name }, _start);
            content.AddElementControls(row++, new DoubleLabel { Title = Localization.Current.todo_increment }, _increment);

            content.AddElementControls(
                row++, new SelmerelLabel
                {
                    Text = Localization.Current.todo_preview,
                    HeightRequest = SelmerelSizes.StandardHeight,
                    VerticalTextAlignment = TextAlignment.End
                });

            content.AddElementControls(row, 0, null, _preview);
            Content = content;

            AddButton(Localization.Current.general_cancel, CancelHandler);
            AddButton(Localization.Current.general_ok, OkHandler);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            ReloadPreview();
        }

        void ReloadPreview()
        {
            // If either entry has no value, nothing is rebuilt, and both the preview and _items
            // keep their previous contents. For example, start 100 and increment 1 over three
            // lights preview as 100, 101 and 102.
            if (_start.Value == null || _increment.Value == null)
            {
                return;
            }

            var start = _start.Value.Value;
            var increment = _increment.Value.Value;
            _items = LightChangeNameItem.CreateFixtureNumberAssistantItems(_lights, start, increment);
            _preview.ItemsSource = _items;
        }

        void CancelHandler(object sender, EventArgs e)
        {
            Close();
        }

        void OkHandler(object sender, EventArgs e)
        {
            Process();
        }

        async void Process()
        {
            // OK submits the exact items shown in the preview.
            var ok = await LightChangeNameHelper.Run(_items, true);

            if (ok)
            {
                PopupResult = PopupResult.Ok;
                Close();
            }
            else
            {
                // Rebuilding after a failure creates new items, so each OldName re-reads the
                // light's current name.
                ReloadPreview();
            }
        }
    }

    public class FixtureNumberEntry : SelmerelIntegerEntry
    {
        public FixtureNumberEntry(int? value = null) : base(min: 1, max: 9999, increment: 100, value: value)
        {
        }
    }
}
