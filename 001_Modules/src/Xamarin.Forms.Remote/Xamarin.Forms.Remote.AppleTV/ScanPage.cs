/*
 * Assigns consecutive DMX start addresses, and optionally consecutive fixture numbers, to a list
 * of lights and shows the resulting channel layout. Whenever the address, offset, fixture number
 * or switch changes, PrepareImpl walks the lights in list order and works out each light's channel
 * footprint from its product and DMX settings. It fills AddressWorker with address commands and
 * AddressFixtureNumberWorker with rename items, and renders the footprints both as HTML for the
 * web view and as plain text for sharing. The send handler pushes fixture numbers first when the
 * switch is on, then addresses, and afterwards turns the page into a read-only report.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JaldaLin
{
    public class MultiLightAutoAddressPage : SelmerelPage, INavigationOnlineRequiredElement
    {
        /// <summary>
        /// Log tag passed to every Logger call on this page.
        /// </summary>
        private const string TAG = "LightChangeName/MultiLightAutoAddressPage";

        private readonly Grid _contentGrid;
        private TextButton _sendButton;
        private ToolbarButton _shareButton;

        private Label _addressLabel;
        private DmxAddressEntry _addressEntry;

        private Label _addressOffsetLabel;
        private DmxAddressNumericEntryControl _addressOffset;

        private Label _fixtureNumberLabel;
        private FixtureNumberEntry _fixtureNumber;
        private SelmerelSwitch _fixtureNumberSwitch;
        private Row _fixtureNumberRow;

        private Label _descriptionAddressLabel;
        private Label _previewLabel;
        private Label _footprintDescriptionLabel;
        private SelmerelWebView _footprintLabel;

        /// <summary>
        /// Stored as the caller's list reference; its order decides which light gets the lowest
        /// address.
        /// </summary>
        private readonly System.Collections.Generic.List<ILight> _lights;
        private readonly AddressWorker _addressWorker;
        private readonly AddressFixtureNumberWorker _fixtureNumberWorker;

        /// <summary>
        /// Collects report lines in order, each optionally marked red, and renders them either as
        /// plain text or as an HTML page.
        /// </summary>
        private class FootprintHtml
        {
            private class Item
            {
                public string Color;
                public string Content;
            }

            /// <summary>
            /// Kept in insertion order; a null Color means a normal line.
            /// </summary>
            private readonly System.Collections.Generic.List<Item> _items;

            public FootprintHtml()
            {
                _items = new System.Collections.Generic.List<Item>();
            }

            public void Add(string content)
            {
                _items.Add(new Item { Color = null, Content = content });
            }

            public void AddRed(string content)
            {
                _items.Add(new Item { Color = "red", Content = content });
            }

            /// <summary>
            /// Plain-text form used for sharing: red lines are fenced between ERROR marker lines
            /// instead of being coloured.
            /// </summary>
            public string ToText()
            {
                var sb = new System.Text.StringBuilder();
                foreach (var i in _items)
                {
                    if (i.Color == null)
                    {
                        sb.AppendLine(i.Content);
                    }
                    else
                    {
                        sb.AppendLine(">>>>>> ERROR >>>>>");
                        sb.AppendLine(i.Content);
                        sb.AppendLine("<<<<<< ERROR <<<<<");
                    }
                }
                return sb.ToString();
            }

            /// <summary>
            /// HTML form shown in the web view: normal lines go in as they are, red lines are
            /// wrapped in a coloured div.
            /// </summary>
            public string ToHtml()
            {
                var sb = new System.Text.StringBuilder();
                foreach (var i in _items)
                {
                    if (i.Color == null)
                    {
                        sb.AppendLine(i.Content);
                    }
                    else
                    {
                        sb.Append("<div style='color:" + i.Color + ";'>");
                        sb.AppendLine(i.Content);
                        sb.Append("</div>");
                    }
                }
                // Everything sits inside one pre block, so line breaks and spacing from the
                // footprint strings are kept; the viewport meta fixes the scale so the text is not
                // zoomed.
                return $"<html><head><meta name='viewport' content='width=device-width,initial-scale=1,maximum-scale=1' /></head><body><pre style='font-size: 24px; color: white'>{sb}</pre></body></html>";
            }
        }

        /// <summary>
        /// Start address for the first light; stays 1 until the address entry loses focus holding a
        /// value.
        /// </summary>
        private int _dmxAddressValue = 1;

        /// <summary>
        /// Queues one BoxCommand per light and sends the whole batch in one call.
        /// </summary>
        private class AddressWorker
        {
            private readonly System.Collections.Generic.List<BoxCommand> _commands = new System.Collections.Generic.List<BoxCommand>();

            public void Clear()
            {
                _commands.Clear();
            }

            public void Add(ILight light, int address)
            {
                var cmd = CreateCommand(light.Uuid, address);
                _commands.Add(cmd);
            }

            /// <summary>
            /// Parameter 1 carries the start address; parameter 603 gets the literal 1 formatted as
            /// two hex digits, giving "01". The command targets the light's Uuid only.
            /// </summary>
            private BoxCommand CreateCommand(long uuid, int address)
            {
                var cmd = new BoxCommand();
                cmd.AddParam(1, address);
                cmd.AddParam(603, $"{1:X02}");

                var target = TargetFactory.Create(uuid);
                cmd.AddTarget(target);
                return cmd;
            }

            /// <summary>
            /// Returns a user-facing message: a success text when no command failed, otherwise the
            /// failure count followed by the failure text.
            /// </summary>
            public async Task<string> Send()
            {
                if (_commands.Count == 0)
                {
                    // With no queued commands it stops here, breaking into an attached debugger,
                    // and returns null without sending anything.
                    System.Diagnostics.Debugger.Break();
                    return null;
                }

                var numErrors = await MultiUuidSenderAsync.SendCommands(_commands);
                var message = (numErrors == 0) ? Localization.Current.lights_dmx_wizard_success : $"{numErrors} {Localization.Current.lights_updating_lights_failed}";
                return message;
            }
        }

        /// <summary>
        /// Queues one rename item per light, carrying the fixture number as its text, and runs them
        /// as one batch.
        /// </summary>
        private class AddressFixtureNumberWorker
        {
            private readonly System.Collections.Generic.List<LightChangeNameItem> _items;

            public AddressFixtureNumberWorker()
            {
                _items = new System.Collections.Generic.List<LightChangeNameItem>();
            }

            public void Clear()
            {
                _items.Clear();
            }

            public void Add(ILight light, int fixtureNumber)
            {
                var fixtureNumberString = fixtureNumber.ToString();
                var item = new LightChangeNameItem(light, fixtureNumberString, true, true, 0);
                _items.Add(item);
            }

            /// <summary>
            /// Returns null on success so the caller can go on to the address batch. On failure,
            /// the count in the message is the number of queued items, not the number that failed.
            /// </summary>
            public async Task<string> Send()
            {
                var ok = await LightChangeNameHelper.Run(_items, true);
                var message = ok ? null : $"{_items.Count} {Localization.Current.lights_updating_lights_failed}";
                return message;
            }
        }

        /// <summary>
        /// The share button starts hidden and is shown by the first Prepare, once there is report
        /// text to share.
        /// </summary>
        private void InitNavbar()
        {
            Title = Localization.Current.lights_dmx_wizard_headline;

            _shareButton = new ToolbarButton(ToolbarButton.Type.Share) { IsVisible = false };
            AddNavigationBarItem(_shareButton);
            _shareButton.Clicked += ShareButtonClickedHandler;
        }

        private void InitContent()
        {
            _addressLabel = new SelmerelLabel
            {
                Text = Localization.Current.lights_dmx_wizard_address,
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                Margin = new Thickness(SelmerelSizes.Spacing, 0),
            };
            // Built with 512, the same upper bound PrepareImpl applies to start addresses.
            _addressEntry = new DmxAddressEntry(512)
            {
                SelectAllOnFocus = true,
                Keyboard = Keyboard.Numeric,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
            };
            // Losing focus commits the typed address and rebuilds the preview. Gaining focus
            // resets the text colour that PrepareImpl may have set to crimson.
            _addressEntry.Unfocused += AddressEntryUnfocusedHandler;
            _addressEntry.Focused += AddressEntryFocusedHandler;

            _addressOffsetLabel = new SelmerelLabel
            {
                Text = "Address offset",
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                Margin = new Thickness(SelmerelSizes.Spacing, 0),
            };
            // Offset is the gap of unused channels left between one light's footprint and the next
            // light's start.
            _addressOffset = new DmxAddressNumericEntryControl
            {
                MinimumValue = 0,
                Step = 1,
                VerticalOptions = LayoutOptions.Center
            };
            _addressOffset.ValueChanged += AddressOffsetValueChangedHandler;

            _fixtureNumberLabel = new SelmerelLabel
            {
                Text = Localization.Current.todo_fixture_number,
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                Margin = new Thickness(SelmerelSizes.Spacing, 0),
            };
            _fixtureNumber = new FixtureNumberEntry(null);
            _fixtureNumber.Unfocused += FixtureNumberUnfocusedHandler;

            _fixtureNumberSwitch = new SelmerelSwitch();
            _fixtureNumberSwitch.Toggled += FixtureNumberSwitchToggledHandler;

            _fixtureNumberRow = new Row();
            _fixtureNumberRow.Children_Add(_fixtureNumber, 0, 0);
            _fixtureNumberRow.Children_Add(_fixtureNumberSwitch, 1, 0);

            // Disabled until Prepare has filled the workers at least once.
            _sendButton = new TextButton
            {
                Text = Localization.Current.general_send,
                HeightRequest = SelmerelSizes.StandardHeight,
                Margin = new Thickness(SelmerelSizes.Spacing, 0),
                IsEnabled = false,
            };
            _sendButton.Clicked += SendClickedHandler;

            _descriptionAddressLabel = new SelmerelLabel
            {
                Text = Localization.Current.lights_dmx_wizard_enter_address,
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                Margin = new Thickness(SelmerelSizes.Spacing, 0),
            };

            _previewLabel = new SelmerelLabel
            {
                Text = Localization.Current.lights_dmx_preview,
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                IsVisible = false,
                Margin = new Thickness(SelmerelSizes.Spacing, 0),
            };
            _footprintDescriptionLabel = new SelmerelLabel
            {
                Text = Localization.Current.lights_dmx_report,
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                IsVisible = false,
                Margin = new Thickness(SelmerelSizes.Spacing, 0),
            };
            _footprintLabel = new SelmerelWebView
            {
                Margin = new Thickness(SelmerelSizes.Spacing, 0),
            };

            // Rows 0 to 3 hold the inputs and the send button; row 4 holds three labels on top of
            // each other; row 5, the star-height row, holds the web view.
            int rowIndex = 0;
            _contentGrid.Children_Add(_addressLabel, 0, rowIndex);
            _contentGrid.Children_Add(_addressEntry, 1, rowIndex);
            rowIndex++;
            _contentGrid.Children_Add(_addressOffsetLabel, 0, rowIndex);
            _contentGrid.Children_Add(_addressOffset, 1, rowIndex);
            rowIndex++;
            _contentGrid.Children_Add(_fixtureNumberLabel, 0, rowIndex);
            _contentGrid.Children_Add(_fixtureNumberRow, 1, rowIndex);
            rowIndex++;
            _contentGrid.Children_Add(_sendButton, 0, rowIndex);
            Grid.SetColumnSpan(_sendButton, 2);
            rowIndex++;
            // Only one of these three stacked labels is meant to be visible at a time: the
            // description at first, the preview label after Prepare, and the report label after
            // sending.
            _contentGrid.Children_Add(_descriptionAddressLabel, 0, rowIndex);
            Grid.SetColumnSpan(_descriptionAddressLabel, 2);
            _contentGrid.Children_Add(_previewLabel, 0, rowIndex);
            Grid.SetColumnSpan(_previewLabel, 2);
            _contentGrid.Children_Add(_footprintDescriptionLabel, 0, rowIndex);
            Grid.SetColumnSpan(_footprintDescriptionLabel, 2);
            rowIndex++;
            _contentGrid.Children_Add(_footprintLabel, 0, rowIndex);
            Grid.SetColumnSpan(_footprintLabel, 2);
        }

        /// <summary>
        /// Two-column row: the fixture number entry takes the remaining width and the switch gets
        /// only the width it needs.
        /// </summary>
        private class Row : Grid
        {
            public Row()
            {
                ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            }
        }

        /// <summary>
        /// Offset changes rebuild the preview immediately, without waiting for focus to leave.
        /// </summary>
        private void AddressOffsetValueChangedHandler(int? arg1, int? arg2)
        {
            Prepare();
        }

        private void AddressEntryFocusedHandler(object sender, FocusEventArgs e)
        {
            ((DmxAddressEntry)sender).TextColor = Colors.White;
        }

        private void FixtureNumberUnfocusedHandler(object sender, FocusEventArgs e)
        {
            Prepare();
        }

        private void FixtureNumberSwitchToggledHandler(object sender, ToggledEventArgs e)
        {
            Prepare();
        }

        /// <summary>
        /// An empty or unparsable entry keeps the previous start address and skips the rebuild.
        /// </summary>
        private void AddressEntryUnfocusedHandler(object sender, FocusEventArgs e)
        {
            if (!_addressEntry.Value.HasValue)
            {
                return;
            }
            _dmxAddressValue = _addressEntry.Value.Value;
            Prepare();
        }

        /// <summary>
        /// Rebuilds the plan, then switches the page from its initial description to preview mode
        /// and enables sending and sharing.
        /// </summary>
        private void Prepare()
        {
            PrepareImpl();
            _descriptionAddressLabel.IsVisible = false;
            _previewLabel.IsVisible = true;
            _sendButton.IsEnabled = true;
            _shareButton.IsVisible = true;
        }

        /// <summary>
        /// Recomputes the whole plan from scratch: the queued commands, the rename items and the
        /// report text.
        /// </summary>
        private void PrepareImpl()
        {
            var withFixtureNumber = _fixtureNumberSwitch.IsToggled;
            // Both workers are cleared first, so each rebuild replaces the queued work instead of
            // appending to it.
            _addressWorker.Clear();
            _fixtureNumberWorker.Clear();
            // Nullable; when empty, no rename items are queued and the report shows an empty
            // number.
            var fixtureNumber = _fixtureNumber.Value;
            var address = _dmxAddressValue;
            var footprintHtml = new FootprintHtml();
            foreach (var iLight in _lights)
            {
                // A light with no known product is skipped entirely: it gets no command, no report
                // lines and does not advance the address.
                var product = ProductRepository.GetProduct(iLight.ProdId, iLight.HwRev);
                if (product == null)
                {
                    System.Diagnostics.Debugger.Break();
                    continue;
                }

                int numPixels;
                // Pixel count comes from the light's DMX pixel mode; One is fixed at 1, the other
                // modes read the product's counts. Any other mode aborts the whole rebuild with an
                // exception.
                switch (iLight.DmxPixels)
                {
                    case DmxPixels.One: numPixels = 1; break;
                    case DmxPixels.Quarter: numPixels = product.PixelCountQuarter; break;
                    case DmxPixels.Half: numPixels = product.PixelCountHalf; break;
                    case DmxPixels.All: numPixels = product.PixelCountAll; break;
                    default:
                        System.Diagnostics.Debugger.Break();
                        throw new Exception($"Unknown pixels {iLight.DmxPixels}");
                }

                // No strobe adds no channel, Yes adds one shared channel, and any other setting
                // adds one strobe channel per pixel.
                int numStrobeChannels;
                if (iLight.DmxStrobe == DmxStrobe.No)
                {
                    numStrobeChannels = 0;
                }
                else if (iLight.DmxStrobe == DmxStrobe.Yes)
                {
                    numStrobeChannels = 1;
                }
                else
                {
                    numStrobeChannels = numPixels;
                }

                var fanByDmx = (iLight.FanByDmx == DmxFan.Yes);
                // The footprint is a list of channel description strings; its length is the number
                // of channels the light occupies.
                var footprint = DmxFootprintBuilder.Build(address, numPixels, iLight.DmxTable, numStrobeChannels, fanByDmx);

                // Flagged when more than one footprint entry contains the text "512:".
                var superAddress = footprint.Count(ch => ch.Contains("512:")) > 1;
                // Only lights starting at 512 or below and not flagged get an address command and
                // a rename item; the others still appear in the report.
                if (address <= 512 && !superAddress)
                {
                    _addressWorker.Add(iLight, address);

                    if (fixtureNumber != null)
                    {
                        _fixtureNumberWorker.Add(iLight, fixtureNumber.Value);
                    }
                }
                // The next start address follows this footprint plus the offset. Example: start 1,
                // 10 footprint entries, offset 2 gives 13. It advances even for lights that were
                // not queued.
                address = address + footprint.Count + _addressOffset.Value.GetValueOrDefault();

                // With numbering on, each supported light is shown with its number; unsupported
                // lights are reported in red and do not use up a number in the report.
                if (withFixtureNumber)
                {
                    if (LightChangeNameItem.FixtureNumberSupported(iLight))
                    {
                        footprintHtml.Add($"{iLight.Name} -> {fixtureNumber}");
                        // A null number stays null instead of becoming 1.
                        fixtureNumber = fixtureNumber == null ? null : (fixtureNumber + 1);
                    }
                    else
                    {
                        footprintHtml.AddRed(iLight.Name ?? "");
                        footprintHtml.AddRed(Localization.Current.todo_firmware_too_old);
                    }
                }
                else
                {
                    footprintHtml.Add(iLight.Name);
                }

                // The text before the first ':' is read as a channel number; when the light is
                // flagged, channels from 512 upward are shown in red.
                foreach (var ch in footprint)
                {
                    var chStart = ch.Split(':').FirstOrDefault();
                    if (superAddress && int.TryParse(chStart, out var chInt) && chInt >= 512)
                    {
                        footprintHtml.AddRed(ch);
                    }
                    else
                    {
                        footprintHtml.Add(ch);
                    }
                }

                // Blank line separating one light's block from the next.
                footprintHtml.Add("");
                // Set on each pass, so after the loop it reflects the last light that had a
                // product.
                _addressEntry.TextColor = superAddress ? Colors.Crimson : Colors.White;
            }
            // Plain-text copy of the same report, kept for the share button.
            _text = footprintHtml.ToText();

            var footprintHtmlSource = new HtmlWebViewSource { Html = footprintHtml.ToHtml() };
            _footprintLabel.Source = footprintHtmlSource;
        }

        /// <summary>
        /// Null until the first Prepare; sharing does nothing while it is null or empty.
        /// </summary>
        private string _text;
        private void ShareButtonClickedHandler()
        {
            if (string.IsNullOrEmpty(_text))
            {
                return;
            }

            SelmerelContainer.Current.Resolve<INativeService>().ShareText(_text);
        }

        /// <summary>
        /// Sends the queued work, then always switches the page to report mode and shows a result
        /// alert, even on failure.
        /// </summary>
        private async void SendClickedHandler(object sender, EventArgs e)
        {
            Logger.Info(TAG, "", nameof(SendClickedHandler));
            string message = null;
            try
            {
                var withFixtureNumber = _fixtureNumberSwitch.IsToggled;
                Logger.Info(TAG, $"withFixtureNumber:{withFixtureNumber}", nameof(SendClickedHandler));
                // With numbering on, fixture numbers go first; a non-null message means that batch
                // failed, so addresses are not sent, although the finally block still runs.
                if (withFixtureNumber)
                {
                    message = await _fixtureNumberWorker.Send();
                    Logger.Info(TAG, "message:" + message, nameof(SendClickedHandler));
                    if (message != null)
                    {
                        return;
                    }
                }
                {
                    // Runs when numbering is off or the fixture number batch succeeded; its
                    // message replaces the null one from the fixture batch.
                    message = await _addressWorker.Send();
                    Logger.Info(TAG, "message:" + message, nameof(SendClickedHandler));
                }
            }
            catch (Exception ex)
            {
                Logger.Error(TAG, ex, "", nameof(SendClickedHandler));
                // Any exception from either batch ends up as the generic failure text in the
                // alert.
                message = Localization.Current.lights_updating_lights_failed;
            }
            finally
            {
                // Hides every input and the send button, leaving only the report label and the web
                // view, so the same plan cannot be sent a second time from this page.
                _previewLabel.IsVisible = false;
                _footprintDescriptionLabel.IsVisible = true;
                _fixtureNumberLabel.IsVisible = false;
                _fixtureNumberRow.IsVisible = false;
                _addressEntry.IsVisible = false;
                _addressLabel.IsVisible = false;
                _addressOffset.IsVisible = false;
                _addressOffsetLabel.IsVisible = false;
                _sendButton.IsVisible = false;
                await SelmerelNavigation.Current.DisplayAlert(message);
            }
        }

        /// <summary>
        /// Focuses the address entry only while it is still visible, which is before a send.
        /// </summary>
        protected override void OnAppearing()
        {
            if (_addressEntry.IsVisible)
            {
                _addressEntry.Focus();
            }
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // Leaving the page calls StopTransmit(true) on the core service.
            CoreService.Current.StopTransmit(true);
            base.OnDisappearing();
        }

        /// <summary>
        /// Order matters: the grid must exist before InitContent adds children to it. The workers
        /// are created afterwards, which works because they are only used from user-triggered
        /// handlers.
        /// </summary>
        public MultiLightAutoAddressPage(System.Collections.Generic.List<ILight> lights)
        {
            Logger.Info(TAG, "", ".ctor");

            _lights = lights;

            // Five auto-height rows for the address, the offset, the fixture number, the send
            // button and the stacked labels; the sixth row takes the remaining height for the web
            // view. Columns split the width 1:2 between labels and inputs.
            _contentGrid = new Grid
            {
                Padding = new Thickness(SelmerelSizes.EditorPadding),
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition {Height = GridLength.Auto},
                    new RowDefinition {Height = GridLength.Auto},
                    new RowDefinition {Height = GridLength.Auto},
                    new RowDefinition {Height = GridLength.Auto},
                    new RowDefinition {Height = GridLength.Auto},
                    new RowDefinition {Height = GridLength.Star}, // extra filler
                },
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                }
            };

            InitNavbar();
            InitContent();

            _addressWorker = new AddressWorker();
            _fixtureNumberWorker = new AddressFixtureNumberWorker();

            SetContent(_contentGrid);
        }
    }
}
