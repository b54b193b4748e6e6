/*
 * Android implementation of the shared native-service interface. It covers screen capture,
 * sharing, opening PDFs, Wi-Fi and multicast helpers, location checks, image resizing and sound
 * playback. Most members go through the current activity or the application context. The Wi-Fi
 * members hand the work to SelmerelWifiManagerTools.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Locations;
using Android.Media;
using Android.Net.Wifi;
using Android.OS;
using AndroidX.Core.Content;
using AndroidX.Core.Location;
using Selmerel.Core;
using Java.IO;
using Java.Util;
using Xamarin.Essentials;
using Environment = System.Environment;
using File = System.IO.File;
using Path = System.IO.Path;
using Uri = Android.Net.Uri;

namespace JaldaLin
{
	public class NativeService : INativeService
	{
		private const string TAG = "Connection/NativeService";
		static Activity CurrentActivity => Xamarin.Essentials.Platform.CurrentActivity;

		public async Task<byte[]> CaptureScreen()
		{
			// The `as` cast leaves stream null when the screenshot stream is not a MemoryStream,
			// and then null is returned.
			using (var stream = (await (await Xamarin.Essentials.Screenshot.CaptureAsync()).OpenReadAsync(ScreenshotFormat.Png)) as MemoryStream)
			{
				return stream?.ToArray();
			}
		}

		public void SetOrientationLock(bool isLocked)
		{
			CurrentActivity.RequestedOrientation = isLocked ? ScreenOrientation.Portrait : ScreenOrientation.User;
		}

		public void ShareText(string data)
		{
			Intent sendIntent = new Intent(Intent.ActionSend);
			sendIntent.SetType("text/plain");
			sendIntent.PutExtra(Intent.ExtraText, data);
			sendIntent.AddFlags(ActivityFlags.NewTask); //startActivity from outside of an existing activity 
			// NewTask is set on both the inner intent and the chooser because the chooser is
			// started from the application context.
			var intent = Intent.CreateChooser(sendIntent, "Choose an App");
			intent.AddFlags(ActivityFlags.NewTask); //startActivity from outside of an existing activity 
			Android.App.Application.Context.StartActivity(intent);
		}

		/// <summary>
		/// Copies the PDF into the app's private files directory in 1024-byte chunks under its own
		/// file name. It then opens the copy through a FileProvider URI with a read grant, so the
		/// viewer app can read it.
		/// </summary>
		public void OpenPdfFile(string path, string appName)
		{
			var file = Path.GetFileName(path);
			const int size = 1024;
			using (FileStream fileInputStream = new FileStream(path, FileMode.Open, FileAccess.Read))
			{
				using (Stream outputStream = CurrentActivity.OpenFileOutput(file, Android.Content.FileCreationMode.Private))
				{
					var buffer = new byte[size];
					int bufferLength;
					while ((bufferLength = fileInputStream.Read(buffer, 0, buffer.Length)) > 0)
					{
						outputStream.Write(buffer, 0, bufferLength);
					}

				}
			}

			var sampleFile = new Java.IO.File(CurrentActivity.FilesDir.ToString(), file);
			var appNameLower = appName.ToLower();
			// The provider authority comes from the lower-cased app name. "JaldaLin" maps to
			// "jaldalin10"; any other name is used as it is.
			var appNameID = appNameLower == "jaldalin" ? "jaldalin10" : appNameLower;
			var provider = "com.lanromex." + appNameID + ".fileprovider";
			var uri = FileProvider.GetUriForFile(Android.App.Application.Context, provider, sampleFile);
			var intent = new Intent(Intent.ActionView);
			intent.AddFlags(ActivityFlags.GrantReadUriPermission);
			intent.AddFlags(ActivityFlags.NewTask); //startActivity from outside of an existing activity 
			intent.SetDataAndType(uri, "application/pdf");
			Android.App.Application.Context.StartActivity(intent);
		}

		/// <summary>
		/// Takes the first two characters of the default locale string, so "en_US" gives "en".
		/// </summary>
		public string GetSystemLanguage() => Locale.Default.ToString().Substring(0, 2);

		public void SetGlobalTouchHandler(IGlobalTouchHandler handler)
		{
			if (CurrentActivity is IGlobalTouchSource source)
			{
				source.SetGlobalTouchHandler(handler);
			}
		}

		/// <summary>
		/// The returned lock is opaque to callers and must be handed back to MulticastRelease to
		/// release it.
		/// </summary>
		public object MulticastAcquire()
		{
			var wifi = (WifiManager)CurrentActivity.GetSystemService(Context.WifiService);
			var multicastLock = wifi.CreateMulticastLock("SelmerelMulticastLock");
			multicastLock.Acquire();
			return multicastLock;
		}

		public void MulticastRelease(object multicastLockObject)
		{
			try
			{
				// Objects that are not multicast locks are ignored; errors from Release are only
				// logged.
				if (multicastLockObject is WifiManager.MulticastLock multicastLock)
				{
					multicastLock.Release();
				}
			}
			catch (System.Exception e)
			{
				Logger.Error(TAG, e.Message);
			}
		}

		public bool IsLocationEnabled()
		{
			var locationManager = (LocationManager)CurrentActivity.GetSystemService(Context.LocationService);
			return LocationManagerCompat.IsLocationEnabled(locationManager);
		}

		public void OpenDeviceSettingsLocation()
		{
			var intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
			CurrentActivity.StartActivity(intent);
		}

		public SelmerelAlert CreateAlert(SelmerelAlertStyle style, string caller)
		{
			return new SelmerelAlert_android(style, caller);
		}

		public bool IsIOSApplicationOnMac() => false;

		public string GetDeviceInternetAddress()
		{
			var wifiManager = (WifiManager)Android.App.Application.Context.GetSystemService(Context.WifiService);

			var ip_int = wifiManager.ConnectionInfo.IpAddress;

			// A ConnectionInfo address of 0 means the device has no Wi-Fi IPv4 address, so null is
			// returned.
			if (ip_int == 0)
			{
				return null;
			}

			// Format like this : 10.0.0.254
			return Android.Text.Format.Formatter.FormatIpAddress(ip_int);
		}

		public void ShareFile(string path) => Share.RequestAsync(new ShareFileRequest { File = new ShareFile(path) });

		public string GetExternalStorage() => FileSystem.AppDataDirectory;

		/// <summary>
		/// BLE support is judged only by OS level: API 23 (M) or newer.
		/// </summary>
		public bool IsBleSupported()
		{
			return Build.VERSION.SdkInt >= BuildVersionCodes.M;
		}
		
		/// <summary>
		/// Re-encodes the image as JPEG at the given quality into destination. Then it reads back
		/// only the header (InJustDecodeBounds) to report the new width and height without loading
		/// pixels. It returns Size.Empty when the source cannot be decoded or compression fails.
		/// </summary>
		public async Task<Size> GetResizedImage(string source, int compression, string destination)
		{
			var bitmap = await BitmapFactory.DecodeFileAsync(source);

			if (bitmap == null)
			{
				return Size.Empty;
			}
				            
			await using (var ms = new FileStream(destination, FileMode.Create, FileAccess.ReadWrite))
			{
				if (!await bitmap.CompressAsync(Bitmap.CompressFormat.Jpeg, compression, ms))
				{
					// Compression failed.
					return Size.Empty;
				}
				// Compress success.
			}

			using BitmapFactory.Options options = new BitmapFactory.Options {InJustDecodeBounds = true};
			await BitmapFactory.DecodeFileAsync(destination, options);

			return new Size(options.OutWidth, options.OutHeight);
		}

		public Task<bool> WifiConnect(string ssid, string password, CancellationToken token)
		{
			return SelmerelWifiManagerTools.Connect(ssid, password, token);
		}

		public Task<string> WifiGetCurrentNetwork(CancellationToken token)
		{
			return SelmerelWifiManagerTools.GetCurrentNetwork();
		}

		/// <summary>
		/// A new tools instance is created for every scan.
		/// </summary>
		public async Task<IEnumerable<string>> WifiScanAvailableNetworks(CancellationToken token)
		{
			var tools = new SelmerelWifiManagerTools();
			return await tools.StartScan(token);
		}

		public async Task<bool> WifiDisconnect(CancellationToken token)
		{
			return await SelmerelWifiManagerTools.Disconnect(token);
		}

		/// <summary>
		/// Writes the sound to beep.wav in the documents folder and tries the path as the data
		/// source. If that fails it tries an encoded URI instead. The player is prepared
		/// synchronously and started before the file is deleted.
		/// </summary>
		public void PlaySound(Stream soundStream)
		{
			var player = new MediaPlayer();

			var pathToSave = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "beep.wav");
			var file = File.Create(pathToSave);

			soundStream.CopyTo(file);
			file.Close();

			try
			{
				player.SetDataSource(pathToSave);
			}
			catch
			{
				try
				{
					var context = Android.App.Application.Context;
					var path = Android.Net.Uri.Parse(Android.Net.Uri.Encode(pathToSave));
					player.SetDataSource(context, path);
				}
				catch
				{

				}

			}

			player.Prepare();
			player.Start();
			File.Delete(pathToSave);

		}

	}
}
