using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace JaldaLin
{
	public interface INativeService
	{
		byte[] CaptureScreen ();

		void PlayButtonTap ();
		void PlaySound (System.IO.Stream soundStream);
		void ShareText (string data);
		void ShareFile (string path);
		string GetExternalStorage ();
		void OpenPdfFile (string path);
		string GetSystemLanguage ();

		void SetGlobalTouchHandler(IGlobalTouchHandler handler);

		void SetOrientationLock(bool value);

		object MulticastAcquire ();
		void MulticastRelease (object multicastLockObject);

		bool IsLocationEnabled();

		bool IsIOSApplicationOnMac();

		void OpenDeviceSettingsLocation();

		Task<ConfirmationResult> DisplayConfirmationAlert(string title, string message, string defaultButton, string destructiveButton, string cancelButton);

		bool IsiOSApplicationOnMac();

		Task<IEnumerable<string>> WifiScanAvailableNetworks(CancellationToken token);

		SelmerelAlert CreateAlert(SelmerelAlertStyle style, string caller);

		Task<System.Drawing.Size> GetResizedImage(string source, int compression, string destination);
	}
}
