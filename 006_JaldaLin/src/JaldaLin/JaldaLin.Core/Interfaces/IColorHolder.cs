/*
 * Holds a selected TrueColor, can update it when CanUpdateColor allows, and scrolls to its
 * selector.
 */
using System;

namespace JaldaLin
{
	public interface IColorHolder
	{
		TrueColor SelectedColor { get; }
		bool CanUpdateColor();

		void UpdateColor();

		void ScrollToColorSelector(Action callback = null);
	}
}
