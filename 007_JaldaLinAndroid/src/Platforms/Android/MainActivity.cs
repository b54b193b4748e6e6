using Android.App;
using Android.OS;
using Android.Views;
using Microsoft.Extensions.DependencyInjection;

namespace JaldaLin;

[Activity(Label = "JaldaLin", MainLauncher = true)]
public class MainActivity : Activity, IGlobalTouchSource
{
	IGlobalTouchHandler _touchHandler;
	bool _touchKept;

	public void SetGlobalTouchHandler(IGlobalTouchHandler handler) => _touchHandler = handler;

	// Every touch of the screen comes here before the views: the handler sees it in page units and keeps the
	// gesture from the views when it can take the press (CanTouch).
	public override bool DispatchTouchEvent(MotionEvent ev)
	{
		var handler = _touchHandler;
		if (handler == null)
			return base.DispatchTouchEvent(ev);
		var density = Xamarin.Essentials.DeviceDisplay.MainDisplayInfo.Density;
		double x = ev.GetX(0) / density, y = ev.GetY(0) / density;
		if (ev.ActionMasked == MotionEventActions.Down)
			_touchKept = handler.CanTouch(x, y);
		var kept = _touchKept;
		handler.GlobalTouchHandler(ev.ActionMasked switch { MotionEventActions.Down => TouchActionType.Pressed, MotionEventActions.Move => TouchActionType.Moved,
			MotionEventActions.Up => TouchActionType.Released, _ => TouchActionType.Cancelled }, x, y);
		return kept || base.DispatchTouchEvent(ev);
	}

	protected override void OnCreate(Bundle savedInstanceState)
	{
		base.OnCreate(savedInstanceState);
		Xamarin.Essentials.Platform.Init(this, savedInstanceState);

		var services = new ServiceCollection();
		SelmerelConnectionInitializer.Init(services);
		Xamarin.Forms.Application.Current = new App(services);

		// the link or file of the launch is handed on once the splash has started the app (its page goes)
		var data = Intent?.Data;
		var splash = (Xamarin.Forms.Application.Current.MainPage as Xamarin.Forms.NavigationPage)?.RootPage as SelmerelSplashPage;
		if (data != null && splash != null)
			splash.Disappearing += (s, e) => Xamarin.Forms.Device.BeginInvokeOnMainThread(() => DeepLinkParser.OpenUrl(data.ToString(), data.Path));
		else if (data != null)
			DeepLinkParser.OpenUrl(data.ToString(), data.Path);
	}
}
