using Xamarin.Forms;

namespace JaldaLin
{
	public interface IGlobalTouchHandler
	{
		void GlobalTouchHandler(Point point);
	}
}
