/*
 * A keypad grid. Row 0 shows the current input, row 1 holds three small buttons, and the pad's
 * token buttons fill four per row from row 2. Each click can first prompt for a name, then feeds
 * the token to KeypadInput. An Exec token compiles and executes the input, then clears it. Refresh
 * re-validates the pad against the input and redraws the label after every change.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using JaldaLin.Keypad;

namespace JaldaLin
{
    public class KeypadView : Grid
    {

        private readonly Keypad.Keypad<KeypadButton> _pad;

        private readonly SelmerelLabel _inputLabel;
        private readonly Input _input;

        public KeypadView()
        {
            _pad = new Keypad.Keypad<KeypadButton>();
            // Leaves one standard height of space below the last row.
            Padding = new Thickness(0, 0, 0, SelmerelSizes.StandardHeight);

            // Four equal 2* columns, so each takes a quarter of the width.
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) }
            };

            // Only the label row and the small-button row are defined here; token rows are added
            // during layout.
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = SelmerelSizes.StandardHeight * 2 },
                new RowDefinition { Height = GridLength.Auto }
            };

            _inputLabel = new SelmerelLabel();
            SetColumnSpan(_inputLabel, 4);
            ViewExtensions.Children_Add(this, _inputLabel, 0, 0);

            var wandButton = new SelmerelButton { FontSize = SelmerelSizes.Micro, Text = "<magic wand>" };
            var highlightButton = new SelmerelButton { FontSize = SelmerelSizes.Micro, Text = "<highlight>" };
            var strikethroughButton = new SelmerelButton { FontSize = SelmerelSizes.Micro, Text = "<highlight strikethrough>" };

            ViewExtensions.Children_Add(this, wandButton, 0, 1);
            ViewExtensions.Children_Add(this, highlightButton, 1, 1);
            ViewExtensions.Children_Add(this, strikethroughButton, 2, 1);

            _input = new Input();

            var left = 0;
            var top = 2;

            // j counts the buttons placed. After every fourth button the layout wraps to column 0
            // of the next row and adds a row of 1.5 standard heights. With ten tokens, rows are
            // added after the 4th and 8th buttons.
            var j = 0;
            foreach (var entry in _pad.Tokens)
            {
                var button = entry.Value as KeypadButton;
                button.Clicked += ButtonClickedHandler;

                ViewExtensions.Children_Add(this, button, left, top);

                if (((j + 1) % 4) == 0)
                {
                    left = 0;
                    top += 1;
                    RowDefinitions.Add(new RowDefinition { Height = SelmerelSizes.StandardHeight * 1.5 });
                }
                else
                {
                    left++;
                }

                j++;
            }

            // Shows the validated initial input before any click.
            Refresh();
        }

        private void Refresh()
        {
            KeypadInput.Validate(_pad, _input);

            _inputLabel.Text = _input.Show();
        }

        /// <summary>
        /// A Group or Box token first asks for a name, and a Target token opens a picker. An empty
        /// or cancelled name abandons the click, leaving the input untouched and skipping Refresh.
        /// </summary>
        private async void ButtonClickedHandler(object sender, EventArgs e)
        {
            var button = sender as IKeypadButton;
            var token = button.Token;

            string targetName = null;
            if (token == Token.Group || token == Token.Box)
            {
                var group = await SelmerelNavigation.Current.DisplayPromptAsync(null, $"Enter {token}'s name");
                if (string.IsNullOrEmpty(group)) return;
                targetName = group;
            }

            if (token == Token.Target)
            {
                targetName = await PickKeypadTarget();
                if (string.IsNullOrEmpty(targetName)) return;
            }

            // The token is recorded before an Exec is compiled, so Exec is part of the compiled
            // input.
            KeypadInput.HandleInput(_input, token, targetName);

            if (token == Token.Exec)
            {
                var command = InputCompiler.Compile(_input);
                try
                {
                    var executor = new CommandExecutorApp();
                    await CommandExecutorHelper.Execute(executor, command);
                }
                catch (Exception exc)
                {
                    // The alert is not awaited, so the handler goes on to clear the input at once.
                    var _ = SelmerelNavigation.Current.DisplayAlert(exc.Message);
                }

                // Runs after success or a caught failure, so each Exec starts the next input
                // empty.
                KeypadInput.HandleInput(_input, Token.Clear, null);
            }

            Refresh();
        }

        /// <summary>
        /// Completes only when the pushed page sets the TaskCompletionSource; a null result gives a
        /// null name.
        /// </summary>
        private async Task<string> PickKeypadTarget()
        {
            var cts = new TaskCompletionSource<KeypadTarget>();
            await SelmerelNavigation.Current.PushAsync(new KeypadTargetSelectionPage(cts));
            var result = await cts.Task;
            return result?.Name;
        }
    }
}
