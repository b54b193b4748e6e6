using System.Linq;
using Xamarin.Forms;

[assembly: ResolutionGroupName("JaldaLin")]
[assembly: ExportEffect(typeof(JaldaLin.TouchEffectPlatform), "TouchEffectPlatform")]

namespace JaldaLin;

public partial class TouchEffectPlatform
{
	protected override void OnAttached()
	{
		_view = Control ?? Container;
		_effect = Element.Effects.OfType<TouchEffect>().FirstOrDefault();
		_formsElement = Element;
		var density = Xamarin.Essentials.DeviceDisplay.MainDisplayInfo.Density;
		_fromPixels = px => px / density;
		_listener = new Listener(this);
		_view.SetOnTouchListener(_listener);
	}
}
