/*
 * Wraps one partial wake lock, created on the first Acquire, so the CPU can keep running while the
 * screen is off.
 */
using Android.App;
using Android.OS;

namespace JaldaLin;

public class SelmerelWakeLock
{
	private const string TAG = "Connection/SelmerelWakeLock";
	PowerManager.WakeLock _wakeLock;

	public void Acquire()
	{
		Logger.Info(TAG);
		if (_wakeLock == null)
		{
			var powerManager = (PowerManager)Application.Context.GetSystemService(Android.Content.Context.PowerService);
			_wakeLock = powerManager.NewWakeLock(WakeLockFlags.Partial, "selmerel_bluetooth_comm");
			// Without reference counting, any number of Acquire calls is undone by a single
			// Release.
			_wakeLock.SetReferenceCounted(false);
		}
		_wakeLock.Acquire();
	}

	public void Release()
	{
		Logger.Info(TAG);
		// The IsHeld check makes Release before any Acquire, or a second Release, do nothing.
		if (_wakeLock != null && _wakeLock.IsHeld)
		{
			_wakeLock.Release();
		}
	}
}
