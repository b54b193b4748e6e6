/*
 * Keeps one SelmerelPeripheralView child per peripheral, up to maxCount, plus a "..." button when
 * the list is cut short. Refresh reuses existing views, adds or removes views to match the count,
 * and then sets each peripheral as a view's BindingContext, which makes that view redraw itself.
 * Clicking the button raises ShowAll.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Xamarin.Forms;

namespace JaldaLin
{
    public class SelmerelPeripheralStackView : StackLayout
    {
        public event Action ShowAll;

        public SelmerelPeripheralStackView()
        {
            // The button is not added to Children here; Refresh adds it only when the list is
            // truncated.
            var button = new TextButton
            {
                Text = "...",
                FontSize = SelmerelSizes.Micro,
                BackgroundColor = SelmerelColors.GrayColor
            };
            _showAllButton = button;
            _showAllButton.Clicked += (s, e) =>
            {
                ShowAll.Invoke();
            };
        }

        public void Refresh(List<SelmerelPeripheral> peripherals, int maxCount = int.MaxValue)
        {
            try
            {
                var originalCount = peripherals.Count;
                _peripherals = peripherals.Take(maxCount).ToList();

                var peripheralCount = _peripherals.Count;
                // Counts only peripheral views, so the "..." button is not included.
                var columnCount = Children.Count(x => x as SelmerelPeripheralView != null);
                var count = (peripheralCount - columnCount);
                // Removing the button first leaves only peripheral views in Children, so the
                // removals at index 0 and the binding loop below touch peripheral views alone.
                Children.Remove(_showAllButton);
                // For example, with 5 peripherals, maxCount 3 and 1 existing view, count is 2. Two
                // views are added, and because 5 > 3 the button is appended after them.
                if (count > 0)
                {
                    for (var index = 0; index < count; index++)
                    {
                        var view = new SelmerelPeripheralView();
                        Children.Add(view);
                    }
                }
                else if (count < 0)
                {
                    // A negative count removes that many views from the front; for example, -2
                    // removes two.
                    for (var index = count; index < 0; index++)
                    {
                        Children.RemoveAt(0);
                    }
                }

                if (originalCount > maxCount)
                    Children.Add(_showAllButton);
                else
                    Children.Remove(_showAllButton);

                // Children[0..peripheralCount-1] are all peripheral views at this point, and the
                // button, if present, is last.
                for (var index = 0; index < peripheralCount; index++)
                {
                    var view = Children[index];
                    var peripheral = _peripherals[index];
                    view.BindingContext = peripheral;
                }
            }
            catch (Exception)
            {
                // Any exception is caught here and not rethrown. Debugger.Break pauses an attached
                // debugger.
                Debugger.Break();
            }
        }

        private void OnShowAllButtonClicked(object sender, EventArgs e)
        {
            ShowAll.Invoke();
        }

        private List<SelmerelPeripheral> _peripherals;
        private readonly TextButton _showAllButton;
    }
}
