/*
 * Base class for app pages. It sets the default background and applies a safe-area padding effect
 * in portrait, removing it in landscape. It wraps alerts and action sheets with the app's
 * localized title and buttons. Size changes are forwarded to a SizeAllocatedMixin that is built
 * with this page as its client. AddView and the please-wait overlay need Content to be a
 * Layout<View>.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace JaldaLin
{
    public class BasePage : ContentPage, ISizeAllocatedMixinClient
	{
        private View _pleaseWaitContainer;
        private Xamarin.Forms.Effect _effect;

        protected BasePage()
            : base()
        {
            _sizer = new SizeAllocatedMixin(this);

            BackgroundColor = SelmerelColors.DefaultBackgroundColor;

            AddSafeAreaEffect();
        }

        private void AddSafeAreaEffect()
        {
            // The effect is resolved by its registered name and kept in a field so the landscape
            // branch can remove it later.
            _effect = Xamarin.Forms.Effect.Resolve("JaldaLin.SafeAreaPaddingEffect");

            Effects.Add(_effect);
        }

        public Task DisplayAlert(string message)
        {
            return base.DisplayAlert(Localization.Current.general_jaldalin, message, Localization.Current.general_ok);
        }

        public Task<bool> DisplayConfirmationAlert()
        {
            return DisplayConfirmationAlert(Localization.Current.general_confirmation);
        }

        public Task<bool> DisplayConfirmationAlert(string title, string message)
        {
            return base.DisplayAlert(title, message, Localization.Current.general_yes, Localization.Current.general_no);
        }

        public Task<bool> DisplayConfirmationAlert(string message)
        {
            return DisplayConfirmationAlert(Localization.Current.general_jaldalin, message);
        }

        /// <summary>
        /// Throws unless Content is a Layout&lt;View&gt;. When Content is a Grid with more than one
        /// row or column, the view spans all of them; for example, a grid with 3 rows and 2 columns
        /// gives a row span of 3 and a column span of 2, so the view covers the whole grid.
        /// </summary>
        public void AddView(Xamarin.Forms.View view)
        {
            var layout = this.Content as Xamarin.Forms.Layout<View>;

            if (layout == null)
                throw new Exception("Page.Content is not a Layout<View>. " +
                    "You need a layout on the page content to use this method. " +
                    "For example you can set a Grid to the Page.Content property");

            layout.Children.Add(view);

            var grid = layout as Xamarin.Forms.Grid;

            if (grid != null)
            {
                if (grid.RowDefinitions != null && grid.RowDefinitions.Count > 1)
                {
                    Xamarin.Forms.Grid.SetRowSpan(view, grid.RowDefinitions.Count);
                }

                if (grid.ColumnDefinitions != null && grid.ColumnDefinitions.Count > 1)
                {
                    Xamarin.Forms.Grid.SetColumnSpan(view, grid.ColumnDefinitions.Count);
                }
            }
        }

		/// <summary>
		/// The choice comes back as button text, so it is matched in this order: cancel, then
		/// destruction, then the first command with that text. A dismissed sheet yields null, and
		/// nothing runs.
		/// </summary>
		public async Task DisplayActionSheetCommands(string title, CancelCommand cancel, DestructionCommand destruction, params ActionCommand[] buttons)
		{
            var result = await DisplayActionSheet(title,
                cancel?.Text,
                destruction?.Text,
                buttons.Select(c => c.Text).ToArray());

            if (result == null)
                return;

            if (result.Equals(cancel?.Text))
            {
                cancel?.Action?.Invoke();
                return;
            }

            if (result.Equals(destruction?.Text))
            {
                destruction?.Action?.Invoke();
                return;
            }

            ActionCommand button = buttons?.FirstOrDefault(c => result.Equals(c.Text));

            button?.Action?.Invoke();
		}

        public void ShowPleaseWaitView()
        {
            // A translucent black overlay with centered "..." text, placed over the page content
            // by AddView.
            _pleaseWaitContainer = new ContentView()
            {
                BackgroundColor = Color.FromRgba(0, 0, 0, 0.8),
                Content = new Label(){
                    TextColor = Color.White,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Text = "..."
                }
            };

            AddView(_pleaseWaitContainer);
        }

        public void HidePleaseWaitView()
        {
            var layout = this.Content as Xamarin.Forms.Layout<View>;
            if (layout == null)
                return;

            // Hiding when no overlay is shown breaks into an attached debugger and does nothing
            // else. When Content is not a layout, the method returns before this check.
            if (_pleaseWaitContainer == null)
            {
                Debugger.Break();
                return;
            }

            layout.Children.Remove(_pleaseWaitContainer);

            _pleaseWaitContainer = null;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            _sizer.OnSizeAllocated();
        }

        void ISizeAllocatedMixinClient.OnSizeAllocatedMixin(double width, double height)
        {
            // Landscape removes the safe-area effect and portrait adds it again; when width equals
            // height, neither branch runs.
            if (Width > Height)
            {
                Effects.Remove(_effect);
                _effect = null;
            }

            if (Height > Width)
            {
                AddSafeAreaEffect();
            }
        }

        double ISizeAllocatedMixinClient.Height { get { return Height; } }

        private readonly SizeAllocatedMixin _sizer;
	}
}
