/*
 * A vertical list of buttons, one for each bundled PDF manual. Tapping a button copies the named
 * resource into the cache directory and passes the resulting path, with the app name, to the
 * native service to open.
 */
namespace JaldaLin
{
	public class SidebarManualsView : SidebarVerticalStackLayout
	{
		public SidebarManualsView()
		{
			AddItem("PixelTube AX1", "AX1.pdf");
			AddItem("LightDrop AX3", "AX3.pdf");
			AddItem("TriplePAR AX5", "AX5.pdf");
			AddItem("SpotLite AX7", "AX7.pdf");
			AddItem("SpotMax AX10", "AX10.pdf");
			AddItem("Titan Tube FP1", "TITAN.pdf");
             AddItem(Localization.Current.sidebar_manual_for_dmx, "DMX.pdf");
		}

		void AddItem(string text, string file)
		{
			var item = new SidebarButton { Text = text };
			// Each lambda captures its own file argument, so every button opens its own manual.
			item.Clicked += (b, c) => OpenPdfFile(file);
			Children.Add(item);
		}

		void OpenPdfFile(string file)
		{
			var path = ResourceHelper.GetResourceAsFile(file, Xamarin.Essentials.FileSystem.CacheDirectory, true);
			var nativeService = SelmerelContainer.Current.Resolve<INativeService>();
			nativeService.OpenPdfFile(path, AppInfo.AppName);
		}
	}
}
