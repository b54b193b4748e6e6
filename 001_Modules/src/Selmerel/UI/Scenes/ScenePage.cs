/*
 * Page for creating a scene program (Id 0) or editing an existing one. It has a name entry that
 * writes straight into the program, a description and a SceneTargetsListView of targets. The
 * accept toolbar button is enabled only while the list has selected targets. On accept, scene
 * editing is ended, the selected rows are mapped to SceneTarget records and the program is either
 * added or saved. Navigation then returns to the root and shows tab 2.
 */
using System.Linq;

namespace JaldaLin
{
    public class ScenePage : SelmerelPage
    {
        private readonly IProgram _program;

        private readonly SceneTargetsListView _listView;
        
        private readonly ToolbarButton _acceptButton;

        public ScenePage(IProgram program)
        {
            _program = program;

            // Id 0 marks a program that is not stored yet; OkButtonHandler uses the same test to
            // choose between adding and saving.
            Title = program.Id == 0 ? Localization.Current.scenes_page_create_title : Localization.Current.scenes_page_edit_title;

            var description = program.Id == 0 ? Localization.Current.scenes_page_create_description : Localization.Current.scenes_page_edit_description;
            var descriptionLabel = new SelmerelLabel
            {
                VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                LineBreakMode = Xamarin.Forms.LineBreakMode.WordWrap,
                Text = description
            };

            var nameEntry = new SelmerelEntry {Text = program.Name, Margin = SelmerelSizes.Spacing};
            // Name edits change the program object right away, before accept is pressed.
            nameEntry.TextChanged += SceneNameEntryTextChangedHandler;

            // The list receives this page as well as the program.
            _listView = new SceneTargetsListView(this, program);

            // Two columns in a 2:5 ratio; the first two rows size to content and the star row
            // gives the list all remaining height.
            var grid = new Xamarin.Forms.Grid
            {
                ColumnDefinitions =
                {
                    new Xamarin.Forms.ColumnDefinition{Width = new Xamarin.Forms.GridLength(2, Xamarin.Forms.GridUnitType.Star)},
                    new Xamarin.Forms.ColumnDefinition{Width = new Xamarin.Forms.GridLength(5, Xamarin.Forms.GridUnitType.Star)},
                },
                RowDefinitions =
                {
                    new Xamarin.Forms.RowDefinition {Height = Xamarin.Forms.GridLength.Auto},
                    new Xamarin.Forms.RowDefinition {Height = Xamarin.Forms.GridLength.Auto},
                    new Xamarin.Forms.RowDefinition {Height = Xamarin.Forms.GridLength.Star}
                },
                Children =
                {
                    { new SelmerelLabel
                    {
                        Text = Localization.Current.general_name,
                        VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                        HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center
                    }, 0, 0},
                    {nameEntry, 1, 0},
                    {descriptionLabel, 0, 1},
                    {_listView, 0, 2}
                }
            };

            // The description and the list span both columns; only the name row uses the
            // two-column split.
            Xamarin.Forms.Grid.SetColumnSpan(descriptionLabel, 2);
            Xamarin.Forms.Grid.SetColumnSpan(_listView, 2);

            _acceptButton = new ToolbarButton("toolbar_ic_action_accept.png");
            _acceptButton.Clicked += OkButtonHandler;
            
            AddNavigationBarItem(_acceptButton);

            SetContent(grid);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Reloads the rows each time the page appears, then sets the accept button from the
            // fresh selection.
            _listView.ReloadData();

            ValidateAcceptButton();
        }

        private void SceneNameEntryTextChangedHandler(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            _program.Name = e.NewTextValue;
        }

        /// <summary>
        /// Public, and also run on every appearing; enables accept only while at least one target
        /// is selected.
        /// </summary>
        public void ValidateAcceptButton()
        {
            _acceptButton.IsEnabled = _listView.SelectedTargets.Any();
        }

        private void OkButtonHandler()
        {
            // Runs before saving, so the programs tab refresh and the reset of EditedScene happen
            // before the new targets are stored.
            SceneNavigation.CancelSceneEditing();
            
            // Select is deferred, so each row is read when SetNewProgram or SaveScene enumerates
            // the targets, not here.
            var targets = _listView.SelectedItems.Select(vm => new SceneTarget
            {
                Target = vm.Target,
                HasSubmaster = vm.IsBrightnessSelected,
                LinkedTile = vm.IsLastProgramSelected
            });

            if (_program.Id == 0)
            {
                DataService.Instance.SetNewProgram(_program, targets);
            }
            else
            {
                DataService.Instance.SaveScene(_program, targets);

                // Only saving an existing scene triggers this notification; adding a new program
                // does not.
                PassOnControl.OnImportantChanges();
            }
            
            // The pop is not awaited, so ShowTab(2) is issued without waiting for the pop to
            // finish.
            SelmerelNavigation.Current.PopToRootAsync();
            SelmerelNavigation.Current.ShowTab(2);
        }
    }
}
