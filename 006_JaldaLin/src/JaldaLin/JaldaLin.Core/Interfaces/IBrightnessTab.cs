/*
 * A brightness tab that lays out controls by row index, optionally with a DoubleLabel, and sends
 * float values to targets.
 */
using Xamarin.Forms;

namespace JaldaLin
{
	public interface IBrightnessTab
	{
		void AddElementControls(int rowIndex, params View[] controls);
		void AddElementControls(int rowIndex, DoubleLabel label, params View[] controls);

		void SendValue(ITarget target, float value);
	}
}
