/*
 * Shows up to three tappable text actions stacked in a grid. The constructor places three
 * TouchLabels in rows that start at zero height. SetActions shows a label only when its text is
 * non-empty, hides the whole view when all three texts are empty, and then sizes the rows.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class LightProductActions
    {
        public string Text1;
        public string Text2;
        public string Text3;
    }
    public class LightProductActionsView : Grid
    {
        public readonly TouchLabel Action1;
        public readonly TouchLabel Action2;
        public readonly TouchLabel Action3;

        public LightProductActionsView()
        {
            RowSpacing = SelmerelSizes.Spacing;
            WidthRequest = SelmerelSizes.StandardHeight * 3;

            for (int i = 0; i < 3; i++)
            {
                // Rows start collapsed, so nothing takes space until SetActions gives them star
                // heights.
                RowDefinitions.Add(new RowDefinition() { Height = 0 });
            }

            Action1 = new TouchLabel();
            Children.Add(Action1);

            Action2 = new TouchLabel();
            Children.Add(Action2, 0, 1);

            Action3 = new TouchLabel();
            Children.Add(Action3, 0, 2);
        }

        public void SetActions(LightProductActions actions)
        {
            var vis1 = !String.IsNullOrEmpty(actions.Text1);
            var vis2 = !String.IsNullOrEmpty(actions.Text2);
            var vis3 = !String.IsNullOrEmpty(actions.Text3);

            this.Action1.IsVisible = vis1;
            this.Action2.IsVisible = vis2;
            this.Action3.IsVisible = vis3;

            this.IsVisible = vis1 | vis2 | vis3;

            // Text is assigned only when it differs from what the label already shows, and a
            // hidden label keeps its old text.
            if (vis1 && !actions.Text1.Equals(Action1.Text))
            {
                this.Action1.Text = actions.Text1;
            }
                
            if (vis2 && !actions.Text2.Equals(Action2.Text))
            {
                this.Action2.Text = actions.Text2;
            }
                
            if (vis3 && !actions.Text3.Equals(Action3.Text))
            {
                this.Action3.Text = actions.Text3;
            }
                

            // Rows 0 and 1 always share the height equally, and row 2 gets an equal share only
            // when the third text is present; for example, two actions give two half-height rows
            // and a zero-height third row.
            RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
            RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
            RowDefinitions[2].Height = new GridLength(vis3 ? 1 : 0, GridUnitType.Star);
        }
    }
}
