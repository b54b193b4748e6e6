/*
 * Screen-wide touch receiver: CanTouch tests a point, and GlobalTouchHandler takes each touch type
 * with its coordinates.
 */
using Xamarin.Forms;

namespace JaldaLin
{
	public interface IGlobalTouchHandler
	{
		bool CanTouch(double x, double y);

		void GlobalTouchHandler(TouchActionType type, double x, double y);
	}
}
