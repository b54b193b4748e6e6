/*
 * A full-screen barcode scanner view that raises Scanned with the text of each accepted code. The
 * ZXing scanner view and its default overlay fill the grid, together with a torch button. When
 * DeveloperMode is set, the view also shows a focus-timer toggle and a debug button that fakes
 * scans. A timer asks the camera to autofocus every two seconds; it starts in the constructor and
 * stops on Dispose or from the toggle.
 */
namespace JaldaLin
{
	public class ScanView : Xamarin.Forms.Grid, System.IDisposable
	{
		/// <summary>
		/// An icon button bordered in the given colour, with a half-alpha fill, sized square at 1.5
		/// times the standard height.
		/// </summary>
		private class ImageScanButton : Xamarin.Forms.ImageButton
		{
			public ImageScanButton (Xamarin.Forms.Color color)
			{
				base.Source = ResourceHelper.GetImageSource ("ic_action_brightness_high.png");
				base.BorderColor = color;
				base.BackgroundColor = color.MultiplyAlpha (0.5);
				base.HeightRequest = (base.WidthRequest = SelmerelSizes.StandardHeight * 1.5);
				base.BorderWidth = 2.0;
				base.Margin = 22.0;
			}
		}

		private class TextScanButton : Xamarin.Forms.Button
		{
			public TextScanButton (Xamarin.Forms.Color color)
			{
				base.BorderColor = color;
				base.BackgroundColor = color.MultiplyAlpha (0.5);
				base.HeightRequest = (base.WidthRequest = 66.0);
				// A radius of half the 66-unit height, which is 33, makes the button a circle.
				base.BorderRadius = (int)(base.HeightRequest / 2.0);
				base.BorderWidth = 2.0;
				base.Margin = 22.0;
			}
		}

		private readonly ZXing.Net.Mobile.Forms.ZXingScannerView _scanner;

		private readonly ZXing.Net.Mobile.Forms.ZXingDefaultOverlay _overlay;

		private readonly ScanView.TextScanButton _continuousFocusButton;

		private readonly SelmerelLabel _infoLabel;

		private System.Threading.Timer _timer;

		public event System.Action<string> Scanned;

		/// <summary>
		/// Counter for fake barcodes. Each debug tap emits the current value and then increments
		/// it, so the first tap gives 123456 and the next gives 123457.
		/// </summary>
		private int _debugBarcode = 123456;

		public ScanView ()
		{
			this._scanner = new ZXing.Net.Mobile.Forms.ZXingScannerView();
			this._scanner.Options.AutoRotate = new bool?(true);
			System.Collections.Generic.List<ZXing.BarcodeFormat> formats = new System.Collections.Generic.List<ZXing.BarcodeFormat>
			{
				ZXing.BarcodeFormat.AZTEC,
				ZXing.BarcodeFormat.QR_CODE,
				ZXing.BarcodeFormat.CODABAR,
				ZXing.BarcodeFormat.CODE_39,
				ZXing.BarcodeFormat.CODE_93,
				ZXing.BarcodeFormat.CODE_128,
				ZXing.BarcodeFormat.DATA_MATRIX,
				ZXing.BarcodeFormat.EAN_13,
				ZXing.BarcodeFormat.ITF,
				ZXing.BarcodeFormat.MAXICODE,
				ZXing.BarcodeFormat.PDF_417,
				ZXing.BarcodeFormat.QR_CODE,
				ZXing.BarcodeFormat.RSS_14,
				ZXing.BarcodeFormat.RSS_EXPANDED,
				ZXing.BarcodeFormat.UPC_A,
				ZXing.BarcodeFormat.UPC_EAN_EXTENSION,
				ZXing.BarcodeFormat.PLESSEY,
				ZXing.BarcodeFormat.IMB
			};
			this._scanner.OnScanResult += delegate (ZXing.Result result)
			{
				// Results whose format is not in the list are ignored. For an accepted code,
				// analysis pauses first. Then, on the main thread, the format is shown and Scanned
				// is raised with the text. After two seconds the label clears and analysis
				// resumes.
				if (formats.Contains(result.BarcodeFormat))
				{
					this._scanner.IsAnalyzing = false;
					Xamarin.Forms.Device.BeginInvokeOnMainThread(async delegate
					{
						this._infoLabel.Text = string.Format("{0}", result.BarcodeFormat);
						System.Action<string> scanned = this.Scanned;
						scanned?.Invoke(result.Text);
						await System.Threading.Tasks.Task.Delay(2000);
						this._infoLabel.Text = "";
						this._scanner.IsAnalyzing = true;
					});
				}
			};
			this._overlay = new ZXing.Net.Mobile.Forms.ZXingDefaultOverlay
			{
				ShowFlashButton = this._scanner.HasTorch
			};
			// The overlay's flash button and the image button below both flip the same torch
			// state.
			this._overlay.FlashButtonClicked += delegate (Xamarin.Forms.Button sender, System.EventArgs e)
			{
				this._scanner.IsTorchOn = !this._scanner.IsTorchOn;
			};
			base.Children.Add(this._scanner);
			base.Children.Add(this._overlay);
			if (SystemInfo.Current.DeveloperMode)
			{
				this._continuousFocusButton = new ScanView.TextScanButton(Xamarin.Forms.Color.Aqua)
				{
					HorizontalOptions = Xamarin.Forms.LayoutOptions.Center,
					VerticalOptions = Xamarin.Forms.LayoutOptions.End,
					Text = "..."
				};
				this._continuousFocusButton.Clicked += this.StartStopTimer;
				base.Children.Add(this._continuousFocusButton);
			}
			ScanView.ImageScanButton imageScanButton = new ScanView.ImageScanButton(SelmerelColors.AccentColor)
			{
				HorizontalOptions = Xamarin.Forms.LayoutOptions.End,
				VerticalOptions = Xamarin.Forms.LayoutOptions.End
			};
			imageScanButton.Clicked += delegate (object a, System.EventArgs b)
			{
				this._scanner.IsTorchOn = !this._scanner.IsTorchOn;
			};
			base.Children.Add(imageScanButton);
			if (SystemInfo.Current.DeveloperMode)
			{
				ScanView.TextScanButton textScanButton = new ScanView.TextScanButton(Xamarin.Forms.Color.Red)
				{
					HorizontalOptions = Xamarin.Forms.LayoutOptions.Start,
					VerticalOptions = Xamarin.Forms.LayoutOptions.Start,
					Text = "D"
				};
				textScanButton.Clicked += this.DebugButtonHandler;
				base.Children.Add(textScanButton);
			}
			this._infoLabel = new SelmerelLabel
			{
				HorizontalOptions = Xamarin.Forms.LayoutOptions.Start,
				VerticalOptions = Xamarin.Forms.LayoutOptions.End,
				TextColor = SelmerelColors.AccentColor
			};
			base.Children.Add(this._infoLabel);
			// Scanning begins immediately, and the autofocus timer starts even when the toggle
			// button was not created.
			this._scanner.IsScanning = true;
			this.StartTimer();
			this.UpdateButtons();
		}

		private void DebugButtonHandler (object sender, System.EventArgs e)
		{
			System.Action<string> scanned = this.Scanned;
			scanned?.Invoke(string.Format("first\n{0}\n last ", this._debugBarcode++));
		}

		private void UpdateButtons ()
		{
			if (this._continuousFocusButton != null)
			{
				// "C+" means the timer is stopped and a tap will start it; "C-" means it is
				// running.
				this._continuousFocusButton.Text = ((this._timer == null) ? "C+" : "C-");
			}
		}

		private void StartStopTimer (object sender, System.EventArgs e)
		{
			if (this._timer == null)
			{
				this.StartTimer();
			}
			else
			{
				this.StopTimer();
			}
			this.UpdateButtons();
		}

		private void StartTimer ()
		{
			if (this._timer != null)
			{
				// When a timer already exists, this calls Debugger.Break and returns without
				// replacing the timer.
				System.Diagnostics.Debugger.Break();
				return;
			}
			this._timer = new System.Threading.Timer(this.TimerHandler);
			// A due time of 0 fires the first autofocus immediately, then again every 2000 ms.
			this._timer.Change(0, 2000);
		}

		private void StopTimer ()
		{
			if (this._timer != null)
			{
				this._timer.Dispose();
				this._timer = null;
			}
		}

		private void TimerHandler (object state)
		{
			// The timer callback runs on a thread-pool thread, so the autofocus call is passed to
			// the main thread.
			Xamarin.Forms.Device.BeginInvokeOnMainThread(delegate
			{
				this._scanner.AutoFocus();
			});
		}

		public void Dispose ()
		{
			this.StopTimer();
		}
	}
}
