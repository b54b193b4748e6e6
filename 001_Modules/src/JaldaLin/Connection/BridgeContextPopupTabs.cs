/*
 * Supplies the three tabs of the bridge popup and their shared base class. The container maps
 * index 0, 1 and 2 to the manage, WiFi and node tabs, each built with the popup and the bridge.
 * The base tab keeps those references. When a subclass asks for the firmware check and it fails,
 * the base tab replaces its content with a view offering the legacy menu, whose button leads back
 * to the popup's LegacyHandler.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class BridgeContextPopupTabContainer : SelmerelTabContainer
    {
        private readonly BridgeContextPopup2 _popup;
        private readonly Bridge _bridge;


        /// <summary>
        /// base(3) sets the tab count, matching the three indexes CreateTab handles.
        /// </summary>
        public BridgeContextPopupTabContainer(BridgeContextPopup2 popup, Bridge bridge) : base(3)
        {
            _popup = popup;
            _bridge = bridge;
        }

        protected override SelmerelTab CreateTab(int index)
        {
            return index switch
            {
                0 => new BridgeContextManageTab(_popup, _bridge),
                1 => new BridgeContextWifiTab(_popup, _bridge),
                2 => new BridgeContextNodeTab(_popup, _bridge),
                _ => throw new System.Exception(),
            };
        }
    }

    public class BridgeContextTab : SelmerelTab
    {
        protected readonly BridgeContextPopup2 Popup;
        protected readonly Bridge Bridge;
        protected readonly bool Legacy;


        protected BridgeContextTab(BridgeContextPopup2 popup, Bridge bridge, bool legacyCheck = false)
        {
            Popup = popup;
            Bridge = bridge;

            // True only when the subclass asks for the check and the firmware check returns false;
            // with legacyCheck false it stays false whatever the firmware.
            Legacy = legacyCheck && !BridgeData.Current.CheckFirmwareVersion_5_15_42();
            if (Legacy)
            {
                // Set in the base constructor, so a subclass that assigns Content afterwards
                // replaces this view; subclasses can read Legacy to avoid that.
                Content = new BridgeContextTabLegacyView(LegacyHandler);
            }
        }

        /// <summary>
        /// Called by the popup on each refresh for the current tab; the base does nothing.
        /// </summary>
        public virtual void Refresh()
        {
        }

        private void LegacyHandler()
        {
            Popup.LegacyHandler();
        }

        protected class MyLabel : SelmerelLabel
        {
            public MyLabel(string text)
            {
                Text = text;
                VerticalOptions = LayoutOptions.Center;
                LineBreakMode = LineBreakMode.WordWrap;
                VerticalTextAlignment = TextAlignment.Start;
            }
        }
    }

    public class BridgeContextTabLegacyView : StackLayout
    {
        public BridgeContextTabLegacyView(System.Action legacyHandler)
        {
            Padding = SelmerelSizes.Spacing;
            Spacing = SelmerelSizes.Spacing;
            Orientation = StackOrientation.Vertical;

            var label = new SelmerelLabel
            {
                Text = LocalizationTodo.TODO("To use this feature, you need to update your SelmerelBox to at least firmware version 5.15.40. Alternatively, you can use the legacy menu.")
            };

            var button = new SelmerelButton
            {
                Text = "Open Legacy Menu"
            };
            // The null-conditional invoke makes the button do nothing when no handler was passed.
            button.Clicked += (sender, args) => legacyHandler?.Invoke();

            Children.Add(label);
            Children.Add(button);
        }
    }
}
