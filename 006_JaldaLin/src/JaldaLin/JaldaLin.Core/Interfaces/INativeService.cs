/*
 * Platform services the shared code calls through one interface: screen capture, sharing, file and
 * language lookups, orientation and global touch hooks, location and BLE checks, sound, image
 * resizing, Wi-Fi operations that a CancellationToken can cancel, and alert creation.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace JaldaLin
{
	public interface INativeService
	{
		Task<byte[]> CaptureScreen ();

		void ShareText (string data);
		void ShareFile (string path);
		string GetExternalStorage ();
		void OpenPdfFile (string path, string appName);
		string GetSystemLanguage ();

		void SetGlobalTouchHandler(IGlobalTouchHandler handler);

		void SetOrientationLock(bool value);

		/// <summary>
		/// The object that MulticastAcquire returns is the handle to pass back to MulticastRelease.
		/// </summary>
		object MulticastAcquire ();
		void MulticastRelease (object multicastLockObject);

		bool IsLocationEnabled();

		bool IsIOSApplicationOnMac();

		string GetDeviceInternetAddress();

		void OpenDeviceSettingsLocation();

		bool IsBleSupported();

		void PlaySound(System.IO.Stream soundStream);

		Task<System.Drawing.Size> GetResizedImage(string source, int compression, string destination);

		Task<bool> WifiConnect(string ssid, string password, CancellationToken token);

		Task<string> WifiGetCurrentNetwork(CancellationToken token);

		Task<IEnumerable<string>> WifiScanAvailableNetworks(CancellationToken token);

		SelmerelAlert CreateAlert(SelmerelAlertStyle style, string caller);
	}
}
