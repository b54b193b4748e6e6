/*
 * Sync set page: it fills defaults for a new target, tells the service on each appearance which
 * set the wizard works on, and shows the header above a fixed description.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class SyncSetPage : BaseTargetEditPage
    {
        public SyncSetPage(ITarget target) : base(target)
        {
            // Id 0 marks a target not yet saved; it gets the short default name and a size of one.
            if (_target.Id == 0)
            {
                _target.Name = Localization.Current.targets_name_sync_set_short;
                _target.SetSize = 1;
            }

            Title = Localization.Current.targets_name_sync_set;
            InitControls();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance with the current size and address, and 0 as the third
            // argument.
            App.Current.Service.SelectSetWizardTarget(_target.SetSize, _target.SetAddress, 0);
        }

        /// <summary>
        /// Row 0 is fixed at 40 for the header, row 1 takes the rest for the wrapped description.
        /// </summary>
        void InitControls()
        {
            var grid = new Grid
            {
                RowSpacing = 8,
                Padding = 8,
                RowDefinitions =
                {
                    new RowDefinition
                    {
                        Height = 40
                    },
                    new RowDefinition
                    {
                        Height = GridLength.Star
                    }
                },
            };

            var targetsView = new SelmerelLabel
            {
                Text = Localization.Current.targets_create_sync_description,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Silver,
                LineBreakMode = LineBreakMode.WordWrap
            };

            grid.Children.Add(_header);
            grid.Children.Add(targetsView, 0, 1);

            Content = grid;
        }

    }
}
