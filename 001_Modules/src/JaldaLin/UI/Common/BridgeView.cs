/*
 * Shows one bridge as a single grid row: a product image, several lines of status text, an
 * optional CRMX button, a battery or spinner, and an expand arrow. The row rebuilds its content
 * from the BridgeViewModel binding context in two cases: when the context is replaced, and when
 * the bound ChangedAt timestamp moves to a new value other than the minimum. FormatExtra works out
 * from the bridge state flags whether the CRMX button, arrow and spinner show, then builds the
 * text. Taps and clicks are passed on as messages or navigation and are not handled here.
 */
using Selmerel.Base;
using Selmerel.Core;
using Selmerel.UI.Forms;
using System;
using System.Diagnostics;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.Markup;

namespace JaldaLin
{
	/// <summary>
	/// Five columns: image (0), text (1), CRMX button (2), battery and spinner sharing (3), and
	/// arrow (4). A header instance has no tap overlay, and its CRMX button and arrow stay hidden.
	/// </summary>
	public class BridgeView : Grid
	{
		/// <summary>
		/// The default is DateTime.MinValue, which SetChangedAt ignores, so the default value alone
		/// triggers no refresh.
		/// </summary>
		public static readonly BindableProperty ChangedAtProperty = BindableProperty.Create("ChangedAt", typeof(DateTime), typeof(BridgeView), DateTime.MinValue, BindingMode.OneWay, propertyChanged: OnChangedAtChanged);

		private readonly bool _header;

		private readonly ProductImageView _image;

		private readonly SelmerelLabel _extra;

		private readonly SelmerelImageButton _crmx;

		private readonly BatteryView _battery;

		private readonly ActivityIndicator _activity;

		private readonly SelmerelImageButton _arrow;

		/// <summary>
		/// The last timestamp acted on; a binding update that repeats it is skipped.
		/// </summary>
		private DateTime _lastChangedAt;

		public DateTime ChangedAt
		{
			get
			{
				return (DateTime)GetValue(ChangedAtProperty);
			}
			set
			{
				SetValue(ChangedAtProperty, value);
			}
		}

		public BridgeView()
			: this(header: false)
		{
		}

		public BridgeView(bool header)
		{
			_header = header;
			base.BackgroundColor = SelmerelColors.GrayColor;
			base.ColumnSpacing = 2.0;
			base.Padding = new Thickness(4.0);
			base.RowSpacing = 0.0;
			double standardHeight = SelmerelSizes.StandardHeight;
			// Only the row height uses ScaleFactor; column widths use the unscaled standard
			// height. Example: a standard height of 40 and a scale of 1.5 give a row of 105, and
			// the CRMX button below gets 105 × 0.68 = 71.4 wide.
			double height = standardHeight * 1.75 * SelmerelPref.ScaleFactor;
			base.HeightRequest = height;
			base.RowSpacing = 0.0;
			base.ColumnSpacing = 2.0;
			base.ColumnDefinitions.Add(new ColumnDefinition
			{
				Width = standardHeight * 1.3
			});
			base.ColumnDefinitions.Add(new ColumnDefinition
			{
				Width = GridLength.Star
			});
			base.ColumnDefinitions.Add(new ColumnDefinition
			{
				Width = GridLength.Auto
			});
			base.ColumnDefinitions.Add(new ColumnDefinition
			{
				Width = standardHeight * 1.0
			});
			base.ColumnDefinitions.Add(new ColumnDefinition
			{
				Width = standardHeight * 0.8
			});
			double crmxWidth = height * 0.68;
			// IsConnected is also bound straight to the context's State, so the image can follow
			// connection changes between full refreshes.
			_image = new ProductImageView(useEventBus: true)
			{
				WidthRequest = standardHeight * 1.3
			}.Bind(ProductImageView.IsConnectedProperty, "State", BindingMode.Default, new FuncConverter<BridgeState, bool>((BridgeState s) => s.HasFlag(BridgeState.CONNECTED)));
			this.Children_Add(_image, 0, 0);
			_extra = new SelmerelLabel();
			this.Children_Add(_extra, 1, 0);
			_battery = new BatteryView() {
				HeightRequest = SelmerelSizes.StandardHeight,
				InputTransparent = true,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Fill,
				IsVisible = false
			};
			// The battery stays hidden while BatteryUpdate is null and appears once data arrives.
			_battery.SetBinding(VisualElement.IsVisibleProperty, new Binding("BatteryUpdate", BindingMode.Default, new FuncConverter<BatteryUpdateData, bool>((BatteryUpdateData data) => data != null)));
			_battery.SetBinding(BatteryView.BatteryUpdateProperty, "BatteryUpdate");
			this.Children_Add(_battery, 3, 0);
			_activity = new ActivityIndicator
			{
				Color = Colors.White,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};
			// The spinner shares column 3 with the battery; FormatExtra turns it on and off
			// through IsRunning.
			this.Children_Add(_activity, 3, 0);
			_arrow = new SelmerelImageButton("ic_action_collapse.png", useEventBus: false) {
				HeightRequest = SelmerelSizes.StandardHeight,
				Rotation = 90.0,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};
			_arrow.Clicked += ArrowClickedHandler;
			this.Children_Add(_arrow, 4, 0);
			// The box is added after the image, text, battery and spinner and spans columns 0–3,
			// so it sits on top of them and takes taps across the row except the arrow column. The
			// CRMX button is added later, so it stays above the box and keeps its own clicks.
			if (!header)
			{
				BoxView view = new BoxView
				{
					AutomationId = "bridge_view"
				};
				this.Children_Add(view, 0, 0);
				Grid.SetColumnSpan(view, 4);
				TapGestureRecognizer gestureRecognizer = new TapGestureRecognizer();
				gestureRecognizer.Tapped += TappedHandler;
				view.GestureRecognizers.Add(gestureRecognizer);
			}
			SelmerelImageButton selmerelImageButton = new SelmerelImageButton("crmx_logo.png", useEventBus: false);
			selmerelImageButton.HeightRequest = SelmerelSizes.StandardHeight;
			selmerelImageButton.WidthRequest = crmxWidth;
			selmerelImageButton.VerticalOptions = LayoutOptions.Center;
			_crmx = selmerelImageButton;
			_crmx.Clicked += CrmxClickedHandler;
			this.Children_Add(_crmx, 2, 0);
			// Binds ChangedAt to the context's property of the same name, which is what drives
			// SetChangedAt.
			this.SetBinding(ChangedAtProperty, "ChangedAt");
		}

		private static void OnChangedAtChanged(BindableObject bindable, object oldValue, object newValue)
		{
			BridgeView bridgeView = (BridgeView)bindable;
			DateTime changedAt = (DateTime)newValue;
			bridgeView.SetChangedAt(changedAt);
		}

		private void SetChangedAt(DateTime changedAt)
		{
			// Acts only on a new timestamp other than MinValue. The stamp is recorded before the
			// context check, so a failed check is not retried for the same value.
			if (!(_lastChangedAt == changedAt) && !changedAt.Equals(DateTime.MinValue))
			{
				_lastChangedAt = changedAt;
				if (!(base.BindingContext is BridgeViewModel bridge))
				{
					// Reached when a timestamp arrives while the context is not a BridgeViewModel;
					// nothing is redrawn.
					Debugger.Break();
				}
				else
				{
					FormatExtra(bridge);
					UpdateImage(bridge);
				}
			}
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			// Refreshes on every context change whatever _lastChangedAt holds, and leaves it
			// unchanged.
			if (base.BindingContext is BridgeViewModel bridge)
			{
				FormatExtra(bridge);
				UpdateImage(bridge);
			}
		}

		private void UpdateImage(BridgeViewModel bridge)
		{
			// Reads the runtime state directly here, not through the bound State.
			_image.IsConnected = bridge.Runtime.State.HasFlag(BridgeState.CONNECTED);
			_image.ConnectionMethod = bridge.ConnectionMethod;
			_image.CanBluetooth = bridge.CanBluetooth;
			_image.CanWifi = bridge.CanWifi;
			_image.ProdKey = bridge.ProdKey;
		}

		private void FormatExtra(BridgeViewModel bridge)
		{
			// A WIFI flag counts as connecting and cancels DISCONNECTED, so DISCONNECTED|WIFI is
			// shown as WIFI discovery in progress.
			BridgeState state = bridge.Runtime.State;
			bool wifi = state.HasFlag(BridgeState.WIFI);
			bool connecting = state.HasFlag(BridgeState.CONNECTING) || wifi;
			bool connected = state.HasFlag(BridgeState.CONNECTED);
			bool disconnecting = state.HasFlag(BridgeState.DISCONNECTING);
			bool disconnected = state.HasFlag(BridgeState.DISCONNECTED) && !wifi;
			bool pairing = state.HasFlag(BridgeState.PAIRING);
			bool longConnecting = bridge.LongConnecting;
			// Firmware data comes from the shared BridgeData.Current, not from the bridge passed
			// in.
			FirmwareVersion firmwareVersion = BridgeData.Current.FirmwareVersion;
			bool supportsCrmx = BridgeData.Current.CheckFirmwareVersion_5_12_0();
			// A bridge that is connected but has no valid firmware version yet is shown as still
			// connecting, so the CRMX button stays hidden and the spinner runs until the version
			// is read.
			bool readingFirmware = connected && !firmwareVersion.Valid;
			if (readingFirmware)
			{
				connected = false;
				connecting = true;
			}
			// The CRMX button needs a non-header row, a connected bridge whose firmware has been
			// read, a product key that IsBox accepts, and firmware that passes the 5.12.0 check.
			_crmx.IsVisible = !_header && connected && ProductId.IsBox(bridge.Runtime.ProdKey) && supportsCrmx;
			// The arrow hides only while disconnecting or pairing without also connecting;
			// connecting takes precedence.
			_arrow.IsVisible = !_header && (connecting || (!disconnecting && !pairing));
			_activity.IsRunning = (disconnecting || connecting);
			FormattedString formattedString = new FormattedString();
			string title = BridgeName.GetDisplayTitle(bridge.Name);
			formattedString.Spans.Add(new Span
			{
				Text = title,
				TextColor = Colors.Silver,
				FontAttributes = FontAttributes.Bold,
				FontSize = SelmerelSizes.Small
			});
			if (connected)
			{
				formattedString.Spans.Add(new Span
				{
					Text = Environment.NewLine
				});
				formattedString.Spans.Add(new Span
				{
					FontSize = SelmerelSizes.Micro,
					Text = " V" + firmwareVersion.VersionStringUser,
					TextColor = Colors.Silver
				});
				formattedString.Spans.Add(new Span
				{
					Text = Environment.NewLine
				});
				formattedString.Spans.Add(new Span
				{
					FontSize = SelmerelSizes.Micro,
					Text = $"Connected via {bridge.Runtime.ConnectionMethod}",
					TextColor = Colors.Silver
				});
			}
			if (SystemInfo.Current.DeveloperMode)
			{
				formattedString.Spans.Add(new Span
				{
					Text = Environment.NewLine
				});
				formattedString.Spans.Add(new Span
				{
					FontSize = SelmerelSizes.Micro,
					Text = $"rssi:{bridge.Runtime.Rssi}"
				});
			}
			string availableOn = bridge.FormatAvailableOn();
			if (!string.IsNullOrEmpty(availableOn))
			{
				formattedString.Spans.Add(new Span
				{
					Text = Environment.NewLine
				});
				formattedString.Spans.Add(new Span
				{
					FontSize = SelmerelSizes.Micro,
					Text = "Available via: " + availableOn
				});
			}
			if (!string.IsNullOrEmpty(bridge.Label))
			{
				formattedString.Spans.Add(new Span
				{
					Text = Environment.NewLine
				});
				formattedString.Spans.Add(new Span
				{
					Text = bridge.Label,
					TextColor = Colors.Silver
				});
			}
			if (bridge.SaveRadioPin)
			{
				// The PIN is zero-padded to four digits, so 42 shows as "0042".
				string radioPin = $"{Localization.Current.sidebar_radio_pin}:{bridge.SavedRadioPin:0000}";
				formattedString.Spans.Add(new Span
				{
					Text = Environment.NewLine
				});
				formattedString.Spans.Add(new Span
				{
					Text = radioPin
				});
			}
			string status = string.Empty;
			Color textColor = Colors.Silver;
			// Status order is connected, then disconnecting, then disconnected, then connecting,
			// and only the first match sets text. A connected bridge shows a status only in
			// developer mode with a non-zero UUID.
			if (connected)
			{
				if (SystemInfo.Current.DeveloperMode && bridge.Esp32Uuid != 0)
				{
					status = $"uuid:{bridge.Esp32Uuid}";
				}
			}
			else if (disconnecting)
			{
				status = Localization.Current.todo_disconnecting;
			}
			else if (disconnected)
			{
				status = (pairing ? Localization.Current.sidebar_tap_to_pair : Localization.Current.sidebar_tap_to_connect);
			}
			else if (connecting)
			{
				if (readingFirmware)
				{
					status = Localization.Current.todo_reading_firmware_version;
				}
				else
				{
					// Within connecting, pairing wins over WIFI discovery, which wins over the
					// method text. A ConnectionMethod of 0 falls back to the generic localized
					// message.
					status = ((!pairing) ? ((!wifi) ? ((bridge.Runtime.ConnectionMethod != 0) ? ($"Connecting via {bridge.Runtime.ConnectionMethod}...") : Localization.Current.sidebar_connecting) : "Discovering WIFI connection") : Localization.Current.todo_setting_up_security);
					if (longConnecting)
					{
						// Long connecting adds a second line with the wait note.
						status = status + "\n(" + Localization.Current.todo_this_take_one_minute + ")";
					}
				}
			}
			// An empty status adds no trailing line.
			if (!string.IsNullOrEmpty(status))
			{
				formattedString.Spans.Add(new Span
				{
					Text = Environment.NewLine
				});
				formattedString.Spans.Add(new Span
				{
					Text = status,
					TextColor = textColor
				});
			}
			_extra.FormattedText = formattedString;
		}

		private Bridge GetContext()
		{
			if (base.BindingContext is BridgeViewModel bridgeViewModel)
			{
				return bridgeViewModel.Bridge;
			}
			return null;
		}

		/// <summary>
		/// GetContext gives null when the binding context is not a BridgeViewModel, and that null
		/// goes into the action unchanged.
		/// </summary>
		private void ArrowClickedHandler()
		{
			SelmerelMessaging.Current.Send(new BridgeAction(GetContext(), BridgeActionType.EXPAND));
		}

		private void TappedHandler(object sender, EventArgs e)
		{
			SelmerelMessaging.Current.Send(new BridgeAction(GetContext(), BridgeActionType.BLINK));
		}

		private void CrmxClickedHandler()
		{
			CrmxNavigation.Main();
		}
	}
}
