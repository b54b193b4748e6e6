using Android.App;
using Android.OS;
using Microsoft.Extensions.DependencyInjection;

namespace JaldaLin;

[Activity(Label = "JaldaLin", MainLauncher = true)]
public class MainActivity : Activity
{
	protected override void OnCreate(Bundle savedInstanceState)
	{
		base.OnCreate(savedInstanceState);
		Xamarin.Essentials.Platform.Init(this, savedInstanceState);

		var services = new ServiceCollection();
		SelmerelConnectionInitializer.Init(services);
		Xamarin.Forms.Application.Current = new App(services);

		var data = Intent?.Data;
		if (data != null)
			DeepLinkParser.OpenUrl(data.ToString(), data.Path);
	}
}
