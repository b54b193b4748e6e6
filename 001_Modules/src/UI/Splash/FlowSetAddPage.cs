/*
 * Lets the user choose how many positions a new flow set has, from 2 up to MAX_SIZE, using +1 and
 * -1 buttons. On OK the header name is copied into the target, and FlowSetEditPage is pushed with
 * the same target and DeletedTarget. The page itself stores nothing. Going back pops to the root.
 */
namespace JaldaLin
{
	using Xamarin.Forms;

	public class FlowSetAddPage : BaseTargetPage
	{
		/// <summary>
		/// These are the bounds for `_target.SetSize`, which are kept only by disabling the
		/// buttons.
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

		public FlowSetAddPage(ITarget target) : base(target)
		{
			Title = Localization.Current.targets_name_flow_set;

			InitControls();

			LoadData();

			UpdateSizeControls();
		}

		void InitControls()
		{
			// Rows, top to bottom, are: header (40), description (auto), positions caption, size
			// number, the -1/+1 buttons, and OK. The star rows share the leftover height in the
			// ratio 2:4:1:1.
			_layout = new Grid
			{
				Padding = 8,
				RowSpacing = 8,
			};
			_layout.RowDefinitions.Add(new RowDefinition { Height = 40 });
			_layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			_layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
			_layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(4, GridUnitType.Star) });
			_layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			_layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

			_layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			_layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			_descriptionLabel = new SelmerelLabel
			{
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				LineBreakMode = LineBreakMode.WordWrap
			};
			var positionLabel = new SelmerelLabel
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

			_layout.Children_Add(_descriptionLabel, 0, 1);
			Grid.SetColumnSpan(_descriptionLabel, 2);
			_layout.Children_Add(positionLabel, 0, 2);
			Grid.SetColumnSpan(positionLabel, 2);
			_layout.Children_Add(_flowSetSizeLabel, 0, 3);
			Grid.SetColumnSpan(_flowSetSizeLabel, 2);

			_header = new SetHeaderView();

			_layout.Children_Add(_header, 0, 0);
			Grid.SetColumnSpan(_header, 2);

			InitCreateControls();

			SetContent(_layout);
		}

		void InitCreateControls()
		{
			_descriptionLabel.Text = Localization.Current.targets_create_flow_description_size;
			_incSizeButton = new TextButton { Text = "+1" };
			_incSizeButton.Clicked += IncreaseSize;
			// This starts disabled because the flow target arrives at size 2. UpdateSizeControls
			// resets both buttons after each change.
			_decSizeButton = new TextButton { Text = "-1", IsEnabled = false };
			_decSizeButton.Clicked += DecreaseSize;
			_confirmButton = new TextButton { Text = Localization.Current.general_ok };
			_confirmButton.Clicked += ConfirmHandler;

			_layout.Children_Add(_incSizeButton, 1, 4);
			_layout.Children_Add(_decSizeButton, 0, 4);
			_layout.Children_Add(_confirmButton, 0, 5);
			Grid.SetColumnSpan(_confirmButton, 2);
		}

		void IncreaseSize(object sender, System.EventArgs e)
		{
			SetSize(_target.SetSize + 1);
		}

		void DecreaseSize(object sender, System.EventArgs e)
		{
			SetSize(_target.SetSize - 1);
		}

		/// <summary>
		/// No clamping is done here. The range holds because the buttons disable at the ends: from
		/// 31, +1 gives 32 and disables +1, and from 3, -1 gives 2 and disables -1.
		/// </summary>
		void SetSize(int size)
		{
			_target.SetSize = size;
			UpdateSizeControls();
		}

		/// <summary>
		/// The increment button ends up enabled only below MAX_SIZE, and the decrement button only
		/// above 2.
		/// </summary>
		void UpdateSizeControls()
		{
			_flowSetSizeLabel.Text = _target.SetSize.ToString();
			_incSizeButton.IsEnabled = true;
			_decSizeButton.IsEnabled = _target.SetSize > 2;
			_incSizeButton.IsEnabled = _target.SetSize < MAX_SIZE;
		}

		/// <summary>
		/// Only the name is saved here. SetSize already holds the chosen count, and the target
		/// object is shared with the next page.
		/// </summary>
		private async void ConfirmHandler(object sender, System.EventArgs e)
		{
			SaveData();

			var page = new FlowSetEditPage(_target) { DeletedTarget = DeletedTarget };
			await SelmerelNavigation.Current.PushAsync(page);
		}

		void LoadData()
		{
			_header.Name = _target.Name;
		}

		void SaveData()
		{
			_target.Name = _header.Name;
		}

		protected override void OnNavigatingBack()
		{
			SelmerelNavigation.Current.PopToRootAsync();
		}
	}
}
