/*
 * Offers the three postpone choices, with their display text, in a combobox; Install and NONE are
 * not among them, so Install can only come from the popup's button. GetView centres and shrinks
 * the label, and UpdateView writes the entry's display text into it.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace JaldaLin
{
    public class BridgeUpdateDelayCombobox : TextComboBox<BridgeUpdateDelay>
    {
        public BridgeUpdateDelayCombobox()
        {
            AutomationId = "bridge_update_delay";
            Color = SelmerelColors.DarkGrayColor;
            Data = new Dictionary<BridgeUpdateDelay, string>()
            {
                { BridgeUpdateDelay.Later, "Later" },
                { BridgeUpdateDelay.ReminIn1Hour, "Remind in an hour" },
                { BridgeUpdateDelay.RemindIn24Hours, "Remind in 24 hours" },
            };
        }

        protected override Label GetView()
        {
            Label view = base.GetView();
            view.HorizontalTextAlignment = TextAlignment.Center;
            view.FontSize = SelmerelSizes.Micro;
            return view;
        }

        protected override void UpdateView(Label view, string viewModel)
        {
            view.Text = viewModel;
        }
    }
}
