/*
 * Button whose touch lifecycle hooks are settable actions, invoked by the matching On... methods.
 * A hook that is unset is simply skipped.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
	public class TouchButton : Button
	{

		/// <summary>
		/// Defaults to false and binds two-way.
		/// </summary>
		public static readonly BindableProperty LongPressEnabledProperty =
			BindableProperty.Create(nameof(LongPressEnabled), typeof(bool), typeof(TouchButton), false, BindingMode.TwoWay);

		public Action TouchBeginAction { get; set; }
		public Action LongPress { get; set; }

		public Action TouchEndAction { get; set; }

		public Action TouchCancelledAction { get; set; }

		public bool LongPressEnabled
		{
			get
			{
				return (bool)GetValue(LongPressEnabledProperty);
			}
			set
			{
				SetValue(LongPressEnabledProperty, value);
			}
		}



		public virtual void OnTouchBegin()
		{
			TouchBeginAction?.Invoke();
		}

		public virtual void OnTouchEnd()
		{
			TouchEndAction?.Invoke();
		}

		public virtual void OnTouchCancelled()
		{
			// A cancel runs the end action first, so end cleanup happens whether the touch
			// finishes or is cancelled.
			TouchEndAction?.Invoke();
			TouchCancelledAction?.Invoke();
		}

		public void OnLongPress()
		{
			LongPress?.Invoke();
		}

	}
}
