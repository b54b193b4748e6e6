/*
 * Steps through the positions of a flow set one at a time and shows how far along the user is.
 * Each step tells the app service which position is now selected, using the set's size and address
 * from the shared target. Every time the page appears, it returns to the first position. The Prev
 * and Next buttons are enabled or disabled so that the position always stays between 0 and SetSize
 * - 1.
 */
using System;
using Xamarin.Forms;
using JaldaLin.CommonAbstractions.Commands;
using JaldaLin.CommonAbstractions.Programs;
using JaldaLin.CommonAbstractions;

namespace JaldaLin
{
	public class FlowSetEditPage : BaseTargetEditPage
	{
		/// <summary>
		/// Zero-based index of the current position; SetPosition is the only method that changes
		/// it.
		/// </summary>
		int _position;
		Label _descriptionLabel;
		Label _flowSetSizeLabel;
		TextButton _nextPositionButton;
		TextButton _prevPositionButton;
        SelmerelImageButton _saveButton;

		public FlowSetEditPage (ITarget target) : base(target)
		{
			Title = Localization.Current.targets_name_flow_set;
            InitControls();
        }

		protected override void OnAppearing()
        {
			base.OnAppearing();

            // Runs each time the page becomes visible, including when the user comes back to it,
            // so the service is told about position 0 again and the buttons are reset.
            SetPosition(0);
        }

        #region == Init Controls ==

        void InitControls ()
		{
			Grid layout = new Grid { RowSpacing = 8, Padding = new Thickness(8) };
			// Uses the same six-row grid as the add page, so the two pages line up as the user
			// moves from one to the other.
			layout.RowDefinitions.Add (new RowDefinition { Height = 40 });  // Header
			layout.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
			layout.RowDefinitions.Add (new RowDefinition { Height = new GridLength (2, GridUnitType.Star) });
			layout.RowDefinitions.Add (new RowDefinition { Height = new GridLength (4, GridUnitType.Star) });
			layout.RowDefinitions.Add (new RowDefinition { Height = new GridLength (1, GridUnitType.Star) });
			layout.RowDefinitions.Add (new RowDefinition { Height = new GridLength (1, GridUnitType.Star) });

            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			layout.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });

			_descriptionLabel = new SelmerelLabel { VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.Silver, LineBreakMode = LineBreakMode.WordWrap };
			var lightCountLabel = new SelmerelLabel { VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.Silver, LineBreakMode = LineBreakMode.NoWrap, FontSize = 40, Text = Localization.Current.targets_positions };
			_flowSetSizeLabel = new SelmerelLabel { VerticalOptions = LayoutOptions.Start, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.Silver, FontSize = 40 };

			layout.Children.Add (_descriptionLabel, 0, 1); Grid.SetColumnSpan (_descriptionLabel, 2);
			layout.Children.Add (lightCountLabel, 0, 2); Grid.SetColumnSpan (lightCountLabel, 2);
			layout.Children.Add (_flowSetSizeLabel, 0, 3); Grid.SetColumnSpan (_flowSetSizeLabel, 2);

			_header = new SetHeaderView ();
			layout.Children.Add (_header); Grid.SetColumnSpan (_header, 2);
						
			_descriptionLabel.Text = Localization.Current.targets_create_flow_description;

			// Starts disabled because the page opens at position 0; SetPosition then keeps this
			// state up to date.
			_prevPositionButton = new TextButton { IsEnabled = false, Text = Localization.Current.general_prev };
			_prevPositionButton.Clicked += PreviousPositionHandler;

			_nextPositionButton = new TextButton { Text = Localization.Current.general_next };
			_nextPositionButton.Clicked += NextPositionHandler;

			layout.Children.Add (_prevPositionButton, 0, 4);
			layout.Children.Add (_nextPositionButton, 1, 4);

			Content = layout;
		}

		#endregion

		#region == position ==

		private void PreviousPositionHandler(object sender, EventArgs e)
        {
            SetPosition (_position - 1);
		}

		private void NextPositionHandler(object sender, EventArgs e)
        {
            SetPosition (_position + 1);
		}

        void SetPosition (int newPosition)
        {
			_position = newPosition;

            // The label shows positions counted from 1. Example: SetSize 4 at _position 0 reads
            // "... 1 ... 4".
            _flowSetSizeLabel.Text = SetCommon.FormatFlowSetLightsInPositionString(_target.SetSize, _position + 1);

            _prevPositionButton.IsEnabled = _position > 0;
            // Example: with SetSize 3 the positions are 0, 1 and 2. At 2 the check 3 < 3 fails, so
            // Next is disabled; at 0, Prev is disabled.
            _nextPositionButton.IsEnabled = _position + 1 < _target.SetSize;

			// Receives the zero-based position together with the set's size and address, each time
			// the position changes.
			App.Current.Service.SelectSetWizardTarget(_target.SetSize, _target.SetAddress, _position);
        }

		#endregion
	}
}
