/*
 * Shows the firmware-update page, where the user picks an update mode, checks for new firmware
 * and, in Batch mode, manages the update queue and scheduler. The page reads the stored mode
 * through UpdateTools, maps it to one of two list views, and rebuilds that view only when the mode
 * changes. Refresh runs when the page appears, on firmware broadcast messages, on online changes,
 * after a mode click and after an update check. While the page is visible, the screen stays on, a
 * timer reloads product infos, and the light observer mode follows the broadcaster's state.
 */
namespace JaldaLin
{
	using System;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Net.Http;
	using System.Collections.Generic;
	using Xamarin.Essentials;
	using Xamarin.Forms;

	public class UpdatePage : SelmerelPage, INavigationOnlineElement
	{
		const string TAG = "FirmwareBroadcast/UpdatePage";

		/// <summary>
		/// Short press runs a normal update check and long press first asks for a custom download
		/// code.
		/// </summary>
		readonly ToolbarButton _checkForUpdatesButton;
		/// <summary>
		/// Shown together with the scheduler button, and only in Batch mode while online (see
		/// Refresh).
		/// </summary>
		readonly ToolbarButton _queueButton;
		readonly UpdateSchedulerStartStopToolbarButton _schedulerButton;
		readonly UpdateModeRadioGroup _mode;
		readonly SelmerelLabel _info;
		readonly ContentView _content;
		/// <summary>
		/// Read from a preference once, at construction. It decides three things: whether the
		/// legacy label is shown, whether the Batch choice exists, and whether the _info label is
		/// created.
		/// </summary>
		readonly bool NewUI;
		/// <summary>
		/// Fires on a thread-pool thread every 10 s while the page is visible and is cleared in
		/// OnDisappearing.
		/// </summary>
		Timer _refreshTimer;

		public UpdatePage()
		{
			Logger.Info(TAG);

			NewUI = SelmerelPref.lights_firmware_page_v2;
			Title = Localization.Current.sidebar_update_lights;

			_checkForUpdatesButton = new ToolbarButton(@"ic_action_refresh.png", true);
			_checkForUpdatesButton.LongPress += new Action(async () => { await CheckForUpdates(true); });
			_checkForUpdatesButton.Clicked += new Action(async () => { await CheckForUpdates(false); });

			AddNavigationBarItem(_checkForUpdatesButton);

			_queueButton = new ToolbarButton(@"ic_action_indexcolors.png", false);
			_queueButton.Clicked += QueueHandler;
			AddNavigationBarItem(_queueButton);

			_schedulerButton = new UpdateSchedulerStartStopToolbarButton();
			AddNavigationBarItem(_schedulerButton);

			var display = new Grid
			{
				RowSpacing = 10,
				Margin = new Thickness(0, 0),
				RowDefinitions = new RowDefinitionCollection
				{
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Star },
				},
				ColumnDefinitions = new ColumnDefinitionCollection
				{
					 new ColumnDefinition { Width = GridLength.Auto },
					 new ColumnDefinition { Width = GridLength.Star }
				},
			};

			// Row counter: with NewUI the rows are mode, info, then content; without it they are
			// legacy label, mode, then content, so content always lands in the third, star-sized
			// row.
			var y = 0;
			if (!NewUI)
			{
				var label2 = new SelmerelLabel { Text = Localization.Current.lights_update_legacy_talkback };
				display.Children_Add(label2, 0, y++);
				Grid.SetColumnSpan(label2, 2);
			}

			var label = new SelmerelLabel
			{
				Text = "Update mode",
				VerticalOptions = LayoutOptions.Center,
				LineBreakMode = LineBreakMode.WordWrap,
			};

			var buttons = new Dictionary<FirmwareUpdateMode, IRadioButton>
			{
				{ FirmwareUpdateMode.Auto, new TextRadioButton { Text = "Auto" } },
				{ FirmwareUpdateMode.Manual, new TextRadioButton { Text = "Manual" } },
			};
			if (NewUI)
			{
				buttons.Add(FirmwareUpdateMode.Batch, new TextRadioButton { Text = "Batch(*)" });
			}

			_mode = new UpdateModeRadioGroup { Buttons = buttons };
			_mode.ValueChanged += ModeValueChangedHandler;
			_mode.ButtonClicked += ModeButtonClickedHandler;
			// Each button gets its own star column, so two or three choices share the width
			// equally.
			var grid = new Grid { ColumnSpacing = SelmerelSizes.Spacing };
			var i = 0;
			foreach (var button in _mode.Buttons.Values)
			{
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				grid.Children_Add(button as View, i++, 0);
			}

			display.Children_Add(label, 0, y);
			display.Children_Add(grid, 1, y++);

			if (NewUI)
			{
				_info = new SelmerelLabel();
				display.Children_Add(_info, 0, y++);
				Grid.SetColumnSpan(_info, 2);
			}

			_content = new ContentView();

			display.Children_Add(_content, 0, y);
			Grid.SetColumnSpan(_content, 2);

			SetContent(display);
		}

		protected override void OnAppearing()
		{
			Logger.Info(TAG);

			base.OnAppearing();

			DeviceDisplay.KeepScreenOn = true;

			// Registered before the first Refresh so that a broadcast change arriving during setup
			// also triggers a refresh.
			SelmerelMessaging.Current.Register<Messages.FirmwareBroadcast>(this, FirmwareBroadcastChangedHandler);

			EnsureBridgeLightsObserverMode();

			Refresh();

			Tiamat.Track(Tiamat.Events.PageOpen_UpdateLights);

			_refreshTimer = new Timer(TimerRefreshHandler);
			// First tick comes after 10 s, then one every 10 s.
			_refreshTimer.Change(10000, 10000);
		}

		static void TimerRefreshHandler(object state)
		{
			DataService.Instance.RefreshProductInfos();
		}

		protected override void OnDisappearing()
		{
			Logger.Info(TAG);

			base.OnDisappearing();
			_refreshTimer?.Stop();
			_refreshTimer = null;

			// Restores the user's own keep-screen-on preference instead of simply turning it off.
			DeviceDisplay.KeepScreenOn = SelmerelPref.screen_keepalive;
			SelmerelMessaging.Current.Unregister<Messages.FirmwareBroadcast>(this);

			AckReceiver.Current.SetLightsObserverMode(LightsObserverMode.Idle);
		}

		/// <summary>
		/// The button is disabled for the whole run and re-enabled in the outer finally. Downloads
		/// are paused before fetching and resumed afterwards, and the page is refreshed whatever
		/// the outcome. Early returns still run that finally but skip the tracking call at the end.
		/// </summary>
		async Task CheckForUpdates(bool custom)
		{
			Logger.Info(TAG, $"custom:{custom}");

			try
			{
				_checkForUpdatesButton.IsEnabled = false;

				if (custom)
				{
					// A cancelled or rejected code entry stops the check before anything is paused
					// or downloaded.
					if (!await SetCustomDownloadCode())
					{
						return;
					}
				}

				DownloadManager.AbortAndPause();

				if (!ConnectivityHelper.CheckInternetConnection())
				{
					await SelmerelNavigation.Current.DisplayAlert("No internet connection.");
					return;
				}

				// The popup owns the cancellation source, so closing it cancels the download.
				// Progress callbacks update its bar and its file/source text.
				var progress = new Progress<DownloadProgressArgs>();
				var cts = new CancellationTokenSource();
				var popup = new SelmerelProgressPopup(cts, true);

				progress.ProgressChanged += (s, args) =>
				{
					popup.Progress = args.PercentCompleteBytes;
					popup.Message = $"Processing {args.FilesCompletionString}\n{args.Source} ({args.FileName})";
				};

				// Snapshot of the files present before downloading, so that only the newly
				// downloaded ones are shown afterwards.
				var existing = ProductRepository.GetAllFileFirmwares().ToList();
				List<ProductFirmware> downloaded = null;
				try
				{
					SelmerelNavigation.Current.ShowPopup(popup);
					downloaded = await ForegroundDownloader.Download(progress, cts.Token);
				}
				catch (TaskCanceledException)
				{
				}
				catch (Exception ex)
				{
					Logger.Error(TAG, ex);
				}
				finally
				{
					SelmerelNavigation.Current.ClosePopup(popup);
				}

				// A null result, from cancellation or an error, or a cancelled token skips the
				// summary.
				if (downloaded != null && !cts.IsCancellationRequested)
				{
					await DownloadManager.DisplayDownloadedFirmwares(existing, downloaded);
				}
			}
			catch (Exception exc)
			{
				Logger.Error(TAG, exc);
			}
			finally
			{
				Refresh();
				DownloadManager.Resume();
				_checkForUpdatesButton.IsEnabled = true;
			}

			Tiamat.Track(Tiamat.Events.Utility_UpdateLightsSearch);
		}

		/// <summary>
		/// Returns false when the popup is dismissed or the sanitized code is rejected. Otherwise
		/// it stores the sanitized code and returns true.
		/// </summary>
		async Task<bool> SetCustomDownloadCode()
		{
			var code = SelmerelPref.custom_firmware_code_string;
			Logger.Info(TAG, "code:" + code);

			var popup = new TextEntryPopup(true, true)
			{
				Message = "Custom download code",
				Text = code
			};

			var popupResult = await SelmerelNavigation.Current.ShowPopup(popup);
			if (popupResult != PopupResult.Ok)
			{
				return false;
			}

			var safe = GetUrlSafeString(popup.Text);
			// The user is asked to confirm only when sanitizing changed the input.
			if (popup.Text != safe)
			{
				var message = $"Your input was changed to:\n" +
					$"{safe}\n" +
					$"Are you sure you want to continue?";

				if (!await SelmerelNavigation.Current.DisplayConfirmationAlert(message))
				{
					return false;
				}
			}

			SelmerelPref.custom_firmware_code_string = safe;
			Logger.Info(TAG, "code:" + code);
			return true;
		}

		/// <summary>
		/// Keeps letters, digits, '-' and '_', and decomposes accented letters first so their marks
		/// drop out. Example: "Café 1" becomes "Cafe1", because the accent mark and the space are
		/// both dropped. The regex then removes letters outside ASCII, so "ß" is dropped as well.
		/// </summary>
		static string GetUrlSafeString(string input)
		{
			if (string.IsNullOrEmpty(input))
			{
				return string.Empty;
			}

			var normalizedString = input.Normalize(System.Text.NormalizationForm.FormD);
			var stringBuilder = new System.Text.StringBuilder();

			foreach (var c in normalizedString)
			{
				var category = System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c);
				if (category == System.Globalization.UnicodeCategory.LowercaseLetter ||
					category == System.Globalization.UnicodeCategory.UppercaseLetter ||
					category == System.Globalization.UnicodeCategory.DecimalDigitNumber ||
					c == '-' ||
					c == '_')
				{
					stringBuilder.Append(c);
				}
			}

			return System.Text.RegularExpressions.Regex.Replace(
				stringBuilder.ToString().Replace(' ', '-'), @"[^a-zA-Z0-9\-_]", String.Empty);
		}

		void QueueHandler()
		{
			UpdateQueueTools.DisplayUpdatePageActions();
		}

		/// <summary>
		/// Passing Unknown only reads the stored mode. Any other value stores it and resets the
		/// scheduler queue (see UpdateTools).
		/// </summary>
		FirmwareUpdateMode UpdateMode(FirmwareUpdateMode mode)
		{
			return UpdateTools.UpdateMode(mode);
		}

		void FirmwareBroadcastChangedHandler(object s, Messages.FirmwareBroadcast state)
		{
			Logger.Info(TAG);

			EnsureBridgeLightsObserverMode();

			Refresh();
		}

		void EnsureBridgeLightsObserverMode()
		{
			var working = FirmwareBroadcaster.Current.IsWorking;
			var rebooting = FirmwareBroadcaster.Current.IsWaitingForLightsRebooting;
			Logger.Info(TAG, $"working:{working}, rebooting:{rebooting}");

			// Rebooting wins over working: rebooting gives RebootInProgress, working without
			// rebooting gives BatchUpdateInProgress, and neither gives Idle.
			var mode = working && !rebooting ? LightsObserverMode.BatchUpdateInProgress : LightsObserverMode.Idle;
			if (rebooting)
			{
				mode = LightsObserverMode.RebootInProgress;
			}

			Logger.Info(TAG, $"mode:{mode}");
			AckReceiver.Current.SetLightsObserverMode(mode);
		}

		void INavigationOnlineElement.OnMessage(bool online)
		{
			Logger.Info(TAG);

			Refresh();
		}

		/// <summary>
		/// Leaving Auto needs confirmation; a click while Manual or Batch is active applies
		/// directly. The clicked mode is stored, which also clears and restarts the queue.
		/// </summary>
		async void ModeButtonClickedHandler(FirmwareUpdateMode mode)
		{
			if (_mode.Value == FirmwareUpdateMode.Auto)
			{
				var title = Localization.Current.lights_update_disable_autoupdate_headline;
				var message = Localization.Current.lights_update_disable_autoupdate;

				var confirmed = await SelmerelNavigation.Current.CreateAlert()
					.SetTitle(title)
					.SetMessage(message)
					.DisplayConfirmation();

				if (!confirmed)
				{
					return;
				}
			}

			UpdateMode(mode);
			Refresh();
		}

		void ModeValueChangedHandler(object sender, ValueChangedEventArgsT<FirmwareUpdateMode> e)
		{
			Logger.Info(TAG, $"oldValue:{e.OldValue} newValue:{e.NewValue}");
		}

		string GetInfoText(FirmwareUpdateMode mode)
		{
			switch (mode)
			{
				case FirmwareUpdateMode.Auto:
					return "Firmware update is done in the background. The new version is installed on the next reboot of the lights.";

				case FirmwareUpdateMode.Manual:
					return "Please choose which lights you want to update";

				case FirmwareUpdateMode.Batch:
					return $"In batch helps you to update many lights at a time in a guided process.";
			}

			// Unlisted modes are logged and get an empty info text.
			Logger.Error(TAG, $"unknown mode:{mode}");
			return "";
		}

		/// <summary>
		/// Batch shows the broadcast task list. Every other mode shows the product list, built with
		/// false.
		/// </summary>
		View CreateContent(FirmwareUpdateMode mode)
		{
			if (mode == FirmwareUpdateMode.Batch)
			{
				return new FirmwareBroadcastTaskListView();
			}
			else
			{
				return new ProductInfoListView(false);
			}
		}

		void Refresh()
		{
			Logger.Info(TAG);

			// Batch can be stored from the new layout but has no button in the legacy one, so it
			// is stored back as Manual, which also resets the queue.
			var mode = UpdateMode(FirmwareUpdateMode.Unknown);
			if (mode == FirmwareUpdateMode.Batch && !_mode.Buttons.ContainsKey(FirmwareUpdateMode.Batch))
			{
				mode = UpdateMode(FirmwareUpdateMode.Manual);
			}

			// The comparison uses the radio value before it is updated below. Content is therefore
			// replaced only on a mode change or on the first refresh.
			if (_mode.Value != mode || _content.Content == null)
			{
				_content.Content = CreateContent(mode);
			}

			_mode.Value = mode;

			// refresh queue buttons
			_queueButton.IsVisible = _schedulerButton.IsVisible = mode == FirmwareUpdateMode.Batch && SystemInfo.Current.IsOnline;

			if (_schedulerButton.IsVisible)
			{
				_schedulerButton.Refresh();
			}

			if (_info != null)
			{
				_info.Text = GetInfoText(mode);
			}

			DataService.Instance.RefreshProductInfos();
		}
	}
}
