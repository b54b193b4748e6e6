/*
 * Lets the user create or edit a scene: its name and the targets it contains. A program Id of 0
 * means a new scene, and that choice selects the texts and the save call. The name is written into
 * the program as the user types, and the target list turns the accept button on or off. Accept
 * stores the selected targets, then returns to the root page and shows the programs tab.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace JaldaLin
{
	public class ScenePage : SelmerelPage
	{
		private readonly IProgram _program;
		private readonly SceneTargetsListView _targetsListView;

		private readonly ToolbarButton _acceptButton;

		public ScenePage(IProgram program)
			: base(false)
		{
			_program = program;

			// Id 0 marks a program not yet stored.
			Title = program.Id == 0 ? Localization.Current.scenes_page_create_title : Localization.Current.scenes_page_edit_title;
			string description = program.Id == 0 ? Localization.Current.scenes_page_create_description : Localization.Current.scenes_page_edit_description;


			Label descriptionLabel = new SelmerelLabel
			{
				VerticalTextAlignment = TextAlignment.Center,
				TextColor = Color.Silver,
				LineBreakMode = LineBreakMode.TailTruncation,
				HorizontalTextAlignment = TextAlignment.Center,
				Text = description
			};

			Entry nameEntry = new SelmerelEntry
			{
				Text = program.Name,
				Margin = App.Sizes.Spacing
			};
			// Each keystroke changes the passed program at once, before accept is pressed.
			nameEntry.TextChanged += EntryTextChangedHandler;

			// The list starts from the program and reports selection changes through a callback
			// instead of an event.
			_targetsListView = new SceneTargetsListView(program)
			{
				TargetsSelectionChanged = TargetsSelectionChangedHandler
			};

			Grid grid = new Grid
			{
				ColumnDefinitions =
				{
					new ColumnDefinition
					{
						Width = new GridLength(2, GridUnitType.Star)
					},
					new ColumnDefinition
					{
						Width = new GridLength(5, GridUnitType.Star)
					}
				},
				RowDefinitions =
				{
					new RowDefinition
					{
						Height = GridLength.Auto
					},
					new RowDefinition
					{
						Height = GridLength.Auto
					},
					new RowDefinition
					{
						Height = GridLength.Star
					}
				},
				Children =
				{
                    new SelmerelLabel
                    {
                        TextColor = App.Colors.TextColor,
                        Text = Localization.Current.general_name,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Center
                    },
					{ nameEntry, 1, 0 }
				}
			};
			grid.Children.Add(descriptionLabel, 0, 1);
			Grid.SetColumnSpan(descriptionLabel, 2);

			grid.Children.Add(_targetsListView, 0, 2);
			Grid.SetColumnSpan(_targetsListView, 2);

			_acceptButton = new ToolbarButton(ResourceHelper.IC_ACTION_ACCEPT);
			_acceptButton.Clicked += OkButtonHandler;
			// This constructor does not set the accept button's enabled state;
			// TargetsSelectionChangedHandler changes it.
			_navigationBar.Children.Add(_acceptButton);

			Content = grid;
		}

		private void EntryTextChangedHandler(object sender, TextChangedEventArgs e)
		{
			_program.Name = e.NewTextValue;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// The base runs first on appearing, and the list runs before the base on disappearing,
			// which mirrors the order.
			_targetsListView.OnAppeared();
		}

		protected override void OnDisappearing()
		{
			_targetsListView.OnDisappearing();
			base.OnDisappearing();
		}

		private void TargetsSelectionChangedHandler()
		{
			// The button is enabled while at least one target is selected.
			_acceptButton.IsEnabled = _targetsListView.SelectedTargets.Any();
		}

		private void OkButtonHandler()
		{
			// Scene editing is cancelled before the save.
			App.Current.CorePage.CancelSceneEditing();

			// Select is deferred, so the SceneTarget objects are built when the DataService call
			// enumerates them, not here. The brightness and last-program flags map to HasSubmaster
			// and LinkedTile.
			IEnumerable<SceneTarget> targets = _targetsListView.SelectedItems.Select(vm => new SceneTarget
			{
				Target = vm.Target,
				HasSubmaster = vm.IsBrightnessSelected,
				LinkedTile = vm.IsLastProgramSelected
			});

			if(_program.Id == 0)
			{
				DataService.Instance.SetNewProgram(_program, targets);
			}
			else
			{
				// Only an edit of an existing scene triggers OnImportantChanges.
				DataService.Instance.SaveScene(_program, targets);
				App.Current.OnImportantChanges();
			}

			// The pop is not awaited; the programs tab is shown right after it starts.
			SelmerelNavigation.PopToRootAsync();
			App.Current.CorePage.ShowProgramsTab();
		}
	}
}
