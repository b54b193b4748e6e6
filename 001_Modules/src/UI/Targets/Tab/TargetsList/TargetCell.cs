/*
 * Builds one row of the targets list as a Grid of 3 rows and 7 columns. The row holds a target
 * icon with its name, a brightness button with a percentage under it, the last program's icon, an
 * identify button, and a restore button shown for deleted targets. All visual state comes from
 * bindings to the TargetCellViewModel in BindingContext, which the list sets for each recycled
 * row. Taps, clicks and long presses are forwarded unchanged to that view model through the
 * ViewModel property, so the cell keeps no state of its own.
 */
using System;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.Markup;

using Selmerel.Base.Logging;
using Selmerel.UI.Forms.Components;
using Selmerel.UI.Forms.ViewExtensions;
using Selmerel.UI.Forms.Bindings;
using Selmerel.UI.Forms.Popups;
using Selmerel.UI.Forms.Script;
using Selmerel.UI.Forms.Styles;
using Selmerel.UI.Forms.Scripts.Converters;
using Selmerel.UI.Forms.Utils.Extensions;
using Selmerel.UI.Forms.Icons;

namespace JaldaLin
{

    public class TargetCell : Grid
    {
        /// <summary>
        /// Cast of BindingContext, null until a TargetCellViewModel is bound; every handler below
        /// dereferences it, so they rely on the list having bound a row before any tap arrives.
        /// </summary>
        private TargetCellViewModel ViewModel => BindingContext as TargetCellViewModel;

        public TargetCell()
        {
            // With no row spacing, the 5/54/5 row heights give each cell a fixed height of 64
            // units; columns keep 5 units between them.
            RowSpacing = 0;
            ColumnSpacing = 5;

            RowDefinitions.Add(new RowDefinition { Height = new GridLength(5) });    //margin top
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(54) });   //icon, name
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(5) });    //margin bottom

            // The zero-width edge columns keep the column indices fixed: the background spans all
            // 7 columns, and content sits in columns 1 to 5.
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0) });  //margin left
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(54) }); //target icon
            // The star column takes whatever width is left after the three fixed 54-unit columns
            // and the Auto brightness column.
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });    //labels grow
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });    //brightness info
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(54) }); //last program
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(54) });    //identify
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0) });  //margin right

            // Background
            BoxView boxView = new BoxView
            {
                BackgroundColor = SelmerelColors.DefaultBackgroundColor
            };
            // The background is added first so every later child draws above it; the spans make it
            // cover the margin rows and edge columns too.
            this.Children_Add(boxView, 0, 0);
            SetColumnSpan(boxView, 7);
            SetRowSpan(boxView, 3);

            // Selection tap area
            BoxView select = new BoxView
            {
                BackgroundColor = Colors.Transparent
            };
            // This transparent box receives the row tap over columns 1 to 5 of the middle row; the
            // icon and name above it are InputTransparent so their touches fall through to it.
            TapGestureRecognizer selectTap = new TapGestureRecognizer();
            selectTap.Tapped += TargetTapHandler;
            select.GestureRecognizers.Add(selectTap);
            // Added before the buttons in columns 3 to 5, which therefore lie on top of it and
            // take their own taps.
            this.Children_Add(select, 1, 1);
            SetColumnSpan(select, 5);

            // Target image
            SkiaTargetIconBindable target = new SkiaTargetIconBindable { InputTransparent = true, IsFillFrame = true, WithTitle = false, IsSelected = false, BorderSize = SelmerelSizes.EffectRendererBorder, IsIconStretched = true };
            // Shares cell (1,1) with the tap box but is InputTransparent, so tapping the icon
            // still selects the row.
            this.Children_Add(target, 1, 1);

            // Name label (stretched)
            DoubleLabel nameLabel = new DoubleLabel { InputTransparent = true };
            this.Children_Add(nameLabel, 2, 1);

            // Brightness icon
            SelmerelImageButton brightnessInfoLabel = new SelmerelImageButton("ic_action_brightness_high.png", false);
            brightnessInfoLabel.Clicked += BrightnessButtonClickedHandler;
            // The button starts in the top margin row and spans 2 rows, while the percentage label
            // below starts in row 1 and spans to the bottom margin with text aligned to the end,
            // so the value shows under the icon in the same column.
            this.Children_Add(brightnessInfoLabel, 3, 0);
            SetRowSpan(brightnessInfoLabel, 2);

            // Info label (brightness value)
            SelmerelMicroLabel infoLabel = new SelmerelMicroLabel { InputTransparent = true, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.End };
            this.Children_Add(infoLabel, 3, 1);
            SetRowSpan(infoLabel, 2);

            // Program node edit tap block
            BoxView programTapBlock = new BoxView { BackgroundColor = Colors.Transparent };
            // The program icon added later sits over this box but is InputTransparent, so taps on
            // the icon reach this recognizer and start program editing.
            TapGestureRecognizer programTap = new TapGestureRecognizer();
            programTap.Tapped += ProgramTappedHandler;
            programTapBlock.GestureRecognizers.Add(programTap);
            this.Children_Add(programTapBlock, 4, 1);

            // Last program icon
            ProgramIconView programImage = new ProgramIconView { WithTitle = false, InputTransparent = true, BorderSize = SelmerelSizes.EffectRendererBorder, IsIconStretched = true };
            this.Children_Add(programImage, 4, 1);

            // Identify button
            SelmerelImageButton identifyButton = new SelmerelImageButton("icon_identify.png", true)
            {
                UnselectedColor = SelmerelColors.DefaultBackgroundColor
            };
            this.Children_Add(identifyButton, 5, 1);
            // A click toggles identify for this target only; a long press applies it to every
            // plain target in the list.
            identifyButton.Clicked += IdentifyButtonClickedHandler;
            identifyButton.LongPress += IdentifyButtonLongPressHandler;

            // Restore button
            TextButton restoreButton = new TextButton
            {
                Text = Localization.Current.targets_restore,
                IsVisible = false,
                BackgroundColor = Colors.Transparent,
                FontSize = SelmerelSizes.Micro,
                FontAttributes = FontAttributes.None,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Colors.Red,
            };
            restoreButton.Clicked += RestoreButtonClickedHandler;
            // Added last, so it lies above everything in columns 3 to 5 when visible.
            this.Children_Add(restoreButton, 3, 1);
            SetColumnSpan(restoreButton, 3);

            // bindings

            // general
            target.SetBinding(SkiaIconBase.IsSelectedProperty, nameof(TargetCellViewModel.IsSelected));
            // While IsArranging is true the tap box spans only column 1, the icon; otherwise it
            // spans 5 columns, covering columns 1 to 5.
            select.SetBinding(Grid.ColumnSpanProperty, nameof(TargetCellViewModel.IsArranging), converter: new FuncConverter<bool, int>(v => v ? 1 : 5));
            infoLabel.SetBinding(Label.TextProperty, nameof(TargetCellViewModel.Detail));
            brightnessInfoLabel.SetBinding(IsVisibleProperty, nameof(TargetCellViewModel.IsIconsVisible));
            infoLabel.SetBinding(IsVisibleProperty, nameof(TargetCellViewModel.IsIconsVisible));

            // brightness icon
            brightnessInfoLabel.SetBinding(SelmerelImageButton.IsSelectedProperty, nameof(TargetCellViewModel.IsBrightnessSelected));


            //program icon
            programImage.SetBinding(IsVisibleProperty, nameof(TargetCellViewModel.IsIconsVisible));

            // program tap block
            programTapBlock.SetBinding(IsVisibleProperty, nameof(TargetCellViewModel.IsIconsVisible));

            // identify icon
            identifyButton.SetBinding(IsVisibleProperty, nameof(TargetCellViewModel.IsIconsVisible));

            // delete
            restoreButton.SetBinding(IsVisibleProperty, nameof(TargetCellViewModel.IsDeleted));
            // Inverted, so a deleted row has no selection tap area at all.
            select.SetBinding(IsVisibleProperty, nameof(TargetCellViewModel.IsDeleted), converter: new BoolInvertConverter());

            // selection
            identifyButton.SetBinding(SelmerelImageButton.IsSelectedProperty, nameof(TargetCellViewModel.IsIdentifyActive));
            programImage.SetBinding(SkiaIconBase.IsSelectedProperty, nameof(TargetCellViewModel.IsLastProgramSelected));

            // last program
            programImage.SetBinding(ProgramIconView.ProgramProperty, nameof(TargetCellViewModel.ExistingLastProgram));

            // Deleted targets are drawn at half opacity, 0.5 instead of 1.0.
            target.SetBinding(VisualElement.OpacityProperty, nameof(TargetCellViewModel.IsDeleted), converter: new FuncConverter<bool, double>(deleted => deleted ? 0.5 : 1.0));
            target.SetBinding(SkiaTargetIconBindable.TargetProperty, nameof(TargetCellViewModel.Target));
            nameLabel.SetBinding(Label.TextColorProperty, nameof(TargetCellViewModel.IsDeleted), converter: new FuncConverter<bool, Color>(deleted => deleted ? Colors.DarkGray : Colors.White));
            // For a target of type All the localized all_target_prefix and a space go in front of
            // the localized name; any other type shows the localized name alone.
            nameLabel.SetBinding(DoubleLabel.TitleProperty, nameof(TargetCellViewModel.Target), converter: new FuncConverter<ITarget, string>(t => (t.Type == TargetTypes.All ? Localization.Current.all_target_prefix + " " : string.Empty) + Localization.Localize(t.Name)));
            // The second line reads "(" + targets_deleted + ")" for a deleted target and is empty
            // otherwise.
            nameLabel.SetBinding(DoubleLabel.DetailProperty, nameof(TargetCellViewModel.IsDeleted), converter: new FuncConverter<bool, string>(deleted => deleted ? "(" + Localization.Current.targets_deleted + ")" : string.Empty));
        }

        private void ProgramTappedHandler(object sender, EventArgs e)
        {
            // Opens the target's last program for editing through TargetNavigation.
            ViewModel.EditProgram();
        }

        private void TargetTapHandler(object sender, EventArgs e)
        {
            // Selects this target through DataService; the selection highlight changes only when
            // the list relays the resulting update back to the row.
            ViewModel.OnTargetTappedHandler();
        }

        private void RestoreButtonClickedHandler(object s, EventArgs args)
        {
            ViewModel.OnRestoreTappedHandler();
        }

        private void BrightnessButtonClickedHandler()
        {
            // Opens the brightness popup; the view model refreshes Detail after the popup closes.
            ViewModel.OnBrightnessTapped();
        }

        private void IdentifyButtonClickedHandler()
        {
            ViewModel.OnIdentifyTapped();
        }

        private void IdentifyButtonLongPressHandler()
        {
            // The long press toggles identify for all rows at once, using this row's identify
            // state to choose the new value.
            ViewModel.OnIdentifyAllTapped();
        }

    }
}
