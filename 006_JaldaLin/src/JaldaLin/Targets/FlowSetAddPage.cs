/*
 * Lets the user name a new flow set and choose how many positions it has before the per-position
 * edit page opens. The constructor builds the controls, copies the target's name into the header
 * and then syncs the size label and buttons, in that order, because each step needs the controls
 * made by the one before it. The +1 and -1 handlers write the new size straight into the shared
 * target, so the next page sees it without a separate save. Only the name waits for OK: it is
 * copied back from the header just before FlowSetEditPage is pushed.
 */
using System;
using Xamarin.Forms;
using JaldaLin.CommonAbstractions;

namespace JaldaLin
{
	/// <summary>
	/// Holds no size of its own: _target.SetSize is read and written directly, and the label and
	/// buttons are refreshed from it after each change.
	/// </summary>
	public class FlowSetAddPage : BaseTargetPage
	{
		/// <summary>
		/// The size limits are kept only by enabling and disabling the buttons; SetSize itself
		/// accepts any value it is given.
		/// </summary>
		private const int MIN_SIZE = 2;
		private const int MAX_SIZE = 32;

		Grid _layout;
		SetHeaderView _header;
		Label _descriptionLabel;
		Label _flowSetSizeLabel;
		TextButton _incSizeButton;
		TextButton _decSizeButton;
		TextButton _confirmButton;

		public FlowSetAddPage (ITarget target) : base(target, false)
		{
			Title = Localization.Current.targets_name_flow_set;
			// LoadData writes to _header and UpdateSizeControls reads the buttons, so both must
			// run after InitControls has created them.
			InitControls ();
			LoadData ();
			UpdateSizeControls ();
		}

		#region == Init Controls ==

		void InitControls ()
		{
			_layout = new Grid { RowSpacing = 8, Padding = 8 };
			// Rows from top to bottom: header, description, the positions caption, the size
			// number, the -1/+1 buttons and the OK button.
			_layout.RowDefinitions.Add (new RowDefinition { Height = 40 });  // Header
			_layout.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
			_layout.RowDefinitions.Add (new RowDefinition { Height = new GridLength (2, GridUnitType.Star) });
			_layout.RowDefinitions.Add (new RowDefinition { Height = new GridLength (4, GridUnitType.Star) });
			_layout.RowDefinitions.Add (new RowDefinition { Height = new GridLength (1, GridUnitType.Star) });
			_layout.RowDefinitions.Add (new RowDefinition { Height = new GridLength (1, GridUnitType.Star) });

			_layout.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });
			_layout.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });

			_descriptionLabel = new SelmerelLabel { VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.Silver, LineBreakMode = LineBreakMode.WordWrap };
			var lightCountLabel = new SelmerelLabel { VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.Silver, LineBreakMode = LineBreakMode.NoWrap, FontSize = 40, Text = Localization.Current.targets_positions };
			_flowSetSizeLabel = new SelmerelLabel { VerticalOptions = LayoutOptions.Start, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.Silver, FontSize = 40 };

			_layout.Children.Add (_descriptionLabel, 0, 1); Grid.SetColumnSpan (_descriptionLabel, 2);
			_layout.Children.Add (lightCountLabel, 0, 2); Grid.SetColumnSpan (lightCountLabel, 2);
			_layout.Children.Add (_flowSetSizeLabel, 0, 3); Grid.SetColumnSpan (_flowSetSizeLabel, 2);

			_header = new SetHeaderView ();
			// Added without a row or column, so the header lands in row 0, the fixed 40-unit
			// header row.
			_layout.Children.Add (_header); Grid.SetColumnSpan (_header, 2);

			InitCreateControls ();

			// Back returns to the navigation root instead of the previous page, which skips any
			// pages pushed before this one.
			_navigationBar.Back += BackNavigationHandler;

			Content = _layout;
		}

		void InitCreateControls ()
		{
			_descriptionLabel.Text = Localization.Current.targets_create_flow_description_size;

			_incSizeButton = new TextButton { Text = "+1" };
			_incSizeButton.Clicked += IncreaseSize;

			// Starts disabled, but UpdateSizeControls runs at the end of the constructor and sets
			// the real state from the target's size.
			_decSizeButton = new TextButton { Text = "-1", IsEnabled = false };
			_decSizeButton.Clicked += DecreaseSize;

			_confirmButton = new TextButton { Text = Localization.Current.general_ok };
			_confirmButton.Clicked += ConfirmHandler;

			_layout.Children.Add (_incSizeButton, 1, 4);
			// -1 sits in the left column and +1 in the right, both on the button row.
			_layout.Children.Add (_decSizeButton, 0, 4);
			_layout.Children.Add (_confirmButton, 0, 5); Grid.SetColumnSpan (_confirmButton, 2);
		}

		#endregion

		#region == size ==

		void IncreaseSize (object sender, EventArgs e)
		{
			SetSize (_target.SetSize + 1);
		}

		void DecreaseSize (object sender, EventArgs e)
		{
			SetSize (_target.SetSize - 1);
		}

		void SetSize (int size)
		{
			_target.SetSize = size;
			UpdateSizeControls ();
		}

		void UpdateSizeControls ()
		{
			_flowSetSizeLabel.Text = _target.SetSize.ToString ();
			_incSizeButton.IsEnabled = true;
			// Example: size 2 disables -1 and size 32 disables +1. Any value in between enables
			// both, so clicks can never move the size outside 2 to 32.
			_decSizeButton.IsEnabled = _target.SetSize > MIN_SIZE;
			_incSizeButton.IsEnabled = _target.SetSize < MAX_SIZE;
		}

		#endregion

		async void ConfirmHandler (object sender, EventArgs e)
		{
			// Only the name needs copying back here, because the size was already written to the
			// target on each click.
			SaveData ();
			// DeletedTarget is handed on so the edit page still knows about any deleted target
			// this flow began from.
			await SelmerelNavigation.PushAsync (new FlowSetEditPage (_target) { DeletedTarget = DeletedTarget });
		}

		void LoadData ()
		{
			_header.Name = _target.Name;
		}

		void SaveData ()
		{
			_target.Name = _header.Name;
		}

		async void BackNavigationHandler ()
		{
			await SelmerelNavigation.PopToRootAsync ();
		}
	}
}
