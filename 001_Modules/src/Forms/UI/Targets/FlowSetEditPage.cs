/*
 * Provides the page that steps through the positions of a flow set one at a time. Each time the
 * page appears it resets to the first position. The previous and next buttons move the stored
 * position by one. Every step rewrites the position label, recomputes both buttons for the new
 * bounds and tells CoreService which set address and zero-based position to select. Out-of-range
 * positions are kept out only by the button states, because SetPosition itself checks no bounds.
 */
using System;
using SelmerelCore.Commands;
using SelmerelForms;
using Xamarin.Forms;

namespace JaldaLin
{
	public class FlowSetEditPage : BaseTargetEditPage
	{
		/// <summary>
		/// Zero-based index of the selected position; it is shown to the user as a one-based
		/// number.
		/// </summary>
		private int _position = 0;

		private Label _descriptionLabel;
		private Label _flowSetSizeLabel;
		private TextButton _nextPositionButton;
		private TextButton _prevPositionButton;

		public FlowSetEditPage(ITarget target) : base(target)
		{
			Title = Localization.Current.targets_name_flow_set;
			InitControls();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			SetPosition(0);
		}

		private void InitControls()
		{
			// Row 0 holds the header, row 1 the description, row 2 the positions caption, row 3
			// the count label and row 4 the two buttons, one in each star column.
			Grid grid = new Grid { RowSpacing = 8, Padding = new Thickness(8) };
			grid.RowDefinitions.Add(new RowDefinition { Height = 40 });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(4, GridUnitType.Star) });
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			_descriptionLabel = new SelmerelLabel {
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				LineBreakMode = LineBreakMode.WordWrap
			};

			var flowSetInfoLabel = new SelmerelLabel
			{
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				LineBreakMode = LineBreakMode.TailTruncation,
				FontSize = SelmerelSizes.Small * 2,
				Text = Localization.Current.targets_positions
			};

			_flowSetSizeLabel = new SelmerelLabel
			{
				VerticalOptions = LayoutOptions.Start,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = SelmerelSizes.Small * 2
			};

			grid.Children.Add(_descriptionLabel, 0, 1);
			Grid.SetColumnSpan(_descriptionLabel, 2);
			grid.Children.Add(flowSetInfoLabel, 0, 2);
			Grid.SetColumnSpan(flowSetInfoLabel, 2);

			grid.Children.Add(_flowSetSizeLabel, 0, 3);
			Grid.SetColumnSpan(_flowSetSizeLabel, 2);

			Header = new SetHeaderView();
			grid.Children.Add(Header, 0, 0);
			Grid.SetColumnSpan(Header, 2);

			_descriptionLabel.Text = Localization.Current.targets_create_flow_description;
			// Previous starts disabled because the page opens at position 0; SetPosition
			// recomputes both buttons afterwards.
			_prevPositionButton = new TextButton { IsEnabled = false, Text = Localization.Current.general_prev };
			_prevPositionButton.Clicked += PreviousPositionHandler;
			_nextPositionButton = new TextButton { Text = Localization.Current.general_next };
			_nextPositionButton.Clicked += NextPositionHandler;
			grid.Children.Add(_prevPositionButton, 0, 4);
			grid.Children.Add(_nextPositionButton, 1, 4);

			SetContent(grid);
		}

		private void PreviousPositionHandler(object sender, EventArgs e)
		{
			SetPosition(_position - 1);
		}

		private void NextPositionHandler(object sender, EventArgs e)
		{
			SetPosition(_position + 1);
		}

		private void SetPosition(int newPosition)
		{
			_position = newPosition;
			// The label is one-based, so a set of size 3 at index 2 gets the count text with 3 and
			// 3.
			_flowSetSizeLabel.Text = SetCommon.FormatFlowSetLightsInPositionString(_target.SetSize, _position + 1);

			_prevPositionButton.IsEnabled = _position > 0;
			// With SetSize 3, index 1 enables next (2 < 3) and index 2 disables it (3 < 3 is
			// false), so next cannot step past the last position.
			_nextPositionButton.IsEnabled = _position + 1 < _target.SetSize;

			// The selection uses the zero-based index, unlike the label above.
			CoreService.Current.SelectSetWizardTarget(_target.SetSize, _target.SetAddress, _position);
		}
	}
}
