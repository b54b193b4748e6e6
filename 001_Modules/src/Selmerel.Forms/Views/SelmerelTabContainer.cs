using System;
using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// Holds a fixed number of tabs in one place, makes each on first show (CreateTab) and shows one at a time.
    /// </summary>
    public abstract class SelmerelTabContainer : Grid
    {
        private const String TAG = "SelmerelTabContainer";

        private readonly SelmerelTab[] _tabs;

        public int CurrentTabIndex { get; private set; } = -1;

        public SelmerelTab CurrentTab => CurrentTabIndex >= 0 ? _tabs[CurrentTabIndex] : null;

        protected SelmerelTabContainer(int length)
        {
            _tabs = new SelmerelTab[length];
        }

        protected abstract SelmerelTab CreateTab(int index);

        /// <summary>
        /// Shows the tab at index; false when it is already shown or out of range.
        /// </summary>
        public bool ShowTab(int index)
        {
            if (index < 0 || index >= _tabs.Length || index == CurrentTabIndex)
                return false;

            Logger.Info(TAG, $"ShowTab {index}");
            var old = CurrentTab;
            if (old != null)
            {
                old.OnDisappearing();
                old.IsVisible = false;
            }

            CurrentTabIndex = index;
            if (_tabs[index] == null)
            {
                _tabs[index] = CreateTab(index);
                Children.Add(_tabs[index]);
            }
            _tabs[index].IsVisible = true;
            _tabs[index].OnAppearing();
            return true;
        }
    }
}
