/*
 * Assigns DMX start addresses one after another to a list of lights and sends them to the lights.
 * After the user leaves the address field, the value is clamped to 1 to 512. The page then builds
 * a text report of each light's channels and one command per light that still fits. Send transmits
 * the commands as an acknowledged batch; the progress listener's Finished or Failed event hides
 * the entry controls and shows an alert. Three labels share one grid row, and visibility decides
 * which one shows: the prompt at first, the preview after entry, the report after sending.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Xamarin.Forms;

namespace JaldaLin
{
	public class SequentialAddressingPage : SelmerelPage
	{
		private readonly Grid _contentGrid;
		private TextButton _sendButton;
		private SelmerelImageButton _shareButton;
		private Label _dmxAddressLabel;
		private DmxAddressCustomEntry _dmxAddressEntry;
		private Label _descriptionAddressLabel;
		private Label _previewLabel;
		private Label _footprintDescriptionLabel;
		private Label _footprintLabel;
		private ScrollView _scroll;

		/// <summary>
		/// Starts at 1, the lowest accepted address.
		/// </summary>
		private int _dmxAddressValue = 1;
		private readonly MultiUuidProgressListener _progressListener;

		private readonly List<ILight> _lights;
		/// <summary>
		/// Rebuilt on every address entry; it holds only lights whose start address is at most 512.
		/// </summary>
		private readonly List<BoxCommand> _commands = new List<BoxCommand>();

		public SequentialAddressingPage(List<ILight> lights)
			: base(false)
		{
			_lights = lights;

			_contentGrid = new Grid
			{
				Padding = new Thickness(App.Sizes.EditorPadding),
				RowDefinitions =
				{
					new RowDefinition {Height = GridLength.Auto},
					new RowDefinition {Height = GridLength.Auto},
					new RowDefinition {Height = GridLength.Auto},
					new RowDefinition {Height = GridLength.Star}
				},
				ColumnDefinitions =
				{
					new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
					new ColumnDefinition {Width = new GridLength(2, GridUnitType.Star)}
				}
			};

			InitNavbar();
			InitContent();

			_progressListener = new MultiUuidProgressListener();
			_progressListener.Failed += ProgressListenerFailedHandler;
			_progressListener.Finished += ProgressListenerFinishedHandler;

			Content = _contentGrid;
		}

		private void InitNavbar()
		{
			Title = Localization.Current.lights_dmx_wizard_headline;

			// The share button stays hidden until the first address is entered, so the report text
			// exists when it is shared.
			_shareButton = new SelmerelImageButton
			{
				IsVisible = false,
				WidthRequest = 40,
				Source = Device.RuntimePlatform == Device.iOS ?
						 ResourceHelper.GetImageSource("toolbar_ic_action_share_ios.png") :
						 ResourceHelper.GetImageSource("toolbar_ic_action_share.png"),
				HorizontalOptions = LayoutOptions.End
			};
			_navigationBar.Children.Add(_shareButton);
			_shareButton.Clicked += ShareButtonClickedHandler;
		}

		private void InitContent()
		{
			_dmxAddressLabel = new SelmerelLabel
			{
				Text = Localization.Current.lights_dmx_wizard_address,
				TextColor = Color.Silver,
				VerticalOptions = LayoutOptions.Center,
				LineBreakMode = LineBreakMode.TailTruncation,
				Margin = new Thickness(App.Sizes.Spacing, 0)
			};

			_dmxAddressEntry = new DmxAddressCustomEntry
			{
				SelectAllOnFocus = true,
				BackgroundColor = Color.Black,
				TextColor = Color.White,
				Keyboard = Keyboard.Numeric,
				VerticalOptions = LayoutOptions.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				Margin = new Thickness(App.Sizes.Spacing, 0)
			};
			_dmxAddressEntry.Unfocused += DmxAddressEntryUnfocusedHandler;

			_sendButton = new TextButton
			{
				Text = Localization.Current.general_send,
				HeightRequest = App.Sizes.StandardHeight,
				Margin = new Thickness(App.Sizes.Spacing, 0),
				IsEnabled = false
			};
			_sendButton.Clicked += SendClickedHandler;
			
			_descriptionAddressLabel = new SelmerelLabel
			{
				Text = Localization.Current.lights_dmx_wizard_enter_address,
				TextColor = Color.Silver,
				VerticalOptions = LayoutOptions.Center,
				FontSize = App.Sizes.Large,
				LineBreakMode = LineBreakMode.TailTruncation,
				Margin = new Thickness(App.Sizes.Spacing, 0)
			};

			_previewLabel = new SelmerelLabel
			{
				Text = Localization.Current.lights_dmx_preview,
				TextColor = Color.Silver,
				VerticalOptions = LayoutOptions.Center,
				FontSize = App.Sizes.Large,
				LineBreakMode = LineBreakMode.TailTruncation,
				IsVisible = false,
				Margin = new Thickness(App.Sizes.Spacing, 0)
			};

			_footprintDescriptionLabel = new SelmerelLabel
			{
				Text = Localization.Current.lights_dmx_report,
				TextColor = Color.Silver,
				VerticalOptions = LayoutOptions.Center,
				FontSize = App.Sizes.Large,
				LineBreakMode = LineBreakMode.TailTruncation,
				IsVisible = false,
				Margin = new Thickness(App.Sizes.Spacing, 0)
			};

			_footprintLabel = new SelmerelLabel
			{
				TextColor = Color.Silver,
				LineBreakMode = LineBreakMode.TailTruncation,
				Margin = new Thickness(App.Sizes.Spacing, 0)
			};

			_scroll = new ScrollView
			{
				Content = _footprintLabel,
				VerticalOptions = LayoutOptions.Fill
			};
			
			_contentGrid.Children.Add(_dmxAddressLabel, 0, 0);
			_contentGrid.Children.Add(_dmxAddressEntry, 1, 0);
			_contentGrid.Children.Add(_sendButton, 0, 1);
			Grid.SetColumnSpan(_sendButton, 2);

			_contentGrid.Children.Add(_descriptionAddressLabel, 0, 2);
			Grid.SetColumnSpan(_descriptionAddressLabel, 2);
			// The prompt, preview and report labels share row 2; the code keeps exactly one of
			// them visible.
			_contentGrid.Children.Add(_previewLabel, 0, 2);
			Grid.SetColumnSpan(_previewLabel, 2);
			_contentGrid.Children.Add(_footprintDescriptionLabel, 0, 2);
			Grid.SetColumnSpan(_footprintDescriptionLabel, 2);
			_contentGrid.Children.Add(_scroll, 0, 3);
			Grid.SetColumnSpan(_scroll, 2);
		}

		private void DmxAddressEntryUnfocusedHandler(object sender, FocusEventArgs e)
		{
			// If parsing fails, the value becomes 0 and is then clamped to 1. "600" becomes 512
			// and "0" becomes 1, and the field is rewritten with the clamped value.
			int.TryParse(_dmxAddressEntry.Text, out _dmxAddressValue);
			
			_dmxAddressValue = _dmxAddressValue > 512 ? 512 : _dmxAddressValue;
			_dmxAddressValue = _dmxAddressValue < 1 ? 1 : _dmxAddressValue;

			_dmxAddressEntry.Text = _dmxAddressValue.ToString();

			// The report is filled before the preview label shows, so the preview never shows
			// stale text.
			FillFootprint();

			_descriptionAddressLabel.IsVisible = false;
			_previewLabel.IsVisible = true;
			_sendButton.IsEnabled = true;
			_shareButton.IsVisible = true;
		}

		private void FillFootprint()
		{
			// Clearing here lets a repeated entry replace the commands instead of adding to them.
			_commands.Clear();

			int address = _dmxAddressValue;
			var sb = new StringBuilder();
			foreach(ILight light in _lights)
			{
				Product product = ProductRepository.GetProduct(light.ProdId, light.HwRev);
				// A light with no known product is skipped. It takes up no channels and gets no
				// command; Debugger.Break only stops when a debugger is attached.
				if(product == null)
				{
					Debugger.Break();
					continue;
				}

				int pixelsPerCh;
				// None uses one pixel per channel; the other settings take their counts from the
				// product. Any other value throws, which stops the whole report.
				switch(light.DmxPixels)
				{
					case DmxPixels.None:
						pixelsPerCh = 1;
						break;
					case DmxPixels.Quarter:
						pixelsPerCh = product.PixelCountQuarter;
						break;
					case DmxPixels.Half:
						pixelsPerCh = product.PixelCountHalf;
						break;
					case DmxPixels.All:
						pixelsPerCh = product.PixelCountAll;
						break;
					default:
						Debugger.Break();
						throw new Exception(string.Format("Unknown pixels {0}", light.DmxPixels));
				}

				// Strobe On gives 0, Off gives 1, and any other setting reuses pixelsPerCh.
				int strobesPerPixel = light.DmxStrobe == DmxStrobe.On ? 0 : light.DmxStrobe == DmxStrobe.Off ? 1 : pixelsPerCh;

				List<string> footprint = DmxFootprintBuilder.Build(address, pixelsPerCh, light.DmxTable, strobesPerPixel);

				// Lights whose start is beyond 512 still appear in the report but get no command.
				// With a start of 500 and footprints of 10 and 5 channels, the lights start at
				// 500, 510 and 515, and only the first two are sent.
				if(address <= 512)
				{
					BoxCommand cmd = CreateCommand(address, light.Uuid);
					_commands.Add(cmd);
				}

				// The next light starts right after this light's channels, so the addresses run
				// without gaps.
				address += footprint.Count;

				// The report has the light name, one line per channel and a blank line between
				// lights.
				sb.AppendLine(light.Name);
				foreach(string channel in footprint)
				{
					sb.AppendLine(channel);
				}
				sb.AppendLine();
			}

			_footprintLabel.Text = sb.ToString();
		}

		private BoxCommand CreateCommand(int address, long uuid)
		{
			var lightCommand = new BoxCommand();
			// The interpolation formats the constant 1 as two hex digits, "01", for parameter 603;
			// parameter 1 carries the start address.
			lightCommand.AddParam(603, $"{1:X02}");
			lightCommand.AddParam(1, address);
			ITarget target = TargetFactory.Create(uuid);
			lightCommand.AddTarget(target);

			return lightCommand;
		}

		private void ShareButtonClickedHandler()
		{
			var native = DependencyService.Get<INativeService>();
			native.ShareText(_footprintLabel.Text);
		}

		private void SendClickedHandler(object sender, EventArgs e)
		{
			// The send does nothing if no light got a command, for example when every product
			// lookup failed.
			if(_commands.Count == 0)
			{
				return;
			}

			App.Current.Service.SendBatchWithAck(_commands, _progressListener);
		}

		private void ProgressListenerFinishedHandler()
		{
			OnSent(Localization.Current.lights_dmx_wizard_success);
		}

		private void ProgressListenerFailedHandler(int completed, int failed, int total, List<long> failedLights)
		{
			// Only the number of failed lights goes into the message; the other counts are not
			// used.
			OnSent(string.Format("{0} {1}", failedLights.Count, Localization.Current.lights_updating_lights_failed));
		}

		/// <summary>
		/// After a send, the address entry, its label and the send button are hidden, so the page
		/// cannot send again. The share button stays visible.
		/// </summary>
		private void OnSent(string message)
		{
			_previewLabel.IsVisible = false;
			_footprintDescriptionLabel.IsVisible = true;
			_dmxAddressEntry.IsVisible = false;
			_dmxAddressLabel.IsVisible = false;
			_sendButton.IsVisible = false;

			App.CurrentPage.DisplayAlert(message);
		}

		protected override void OnAppearing()
		{
			// Focus is only requested while the entry is visible, that is, before a send.
			if(_dmxAddressEntry.IsVisible)
			{
				_dmxAddressEntry.Focus();
			}

			base.OnAppearing();
		}

		protected override void OnDisappearing()
		{
			// Transmission stops and the listener handlers are removed, so later progress events
			// no longer change this page.
			App.Current.Service.StopTransmit(true, 0);

			_progressListener.Failed -= ProgressListenerFailedHandler;
			_progressListener.Finished -= ProgressListenerFinishedHandler;

			base.OnDisappearing();
		}
	}
}
