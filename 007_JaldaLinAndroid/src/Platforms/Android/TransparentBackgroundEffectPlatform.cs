/*
 * Sets the native control's background to transparent on attach; detaching leaves it unchanged.
 */
using Android.Graphics;
using Xamarin.Forms.Platform.Android;

namespace JaldaLin;

public class TransparentBackgroundEffectPlatform : PlatformEffect
{
	protected override void OnAttached()
	{
		Control?.SetBackgroundColor(Color.Transparent);
	}

	protected override void OnDetached()
	{
	}
}
