/*
 * Lets views set a binding inline and keep chaining, since Bind returns the same object it was
 * called on.
 */
using Xamarin.Forms;

namespace PelreZo
{
	public static class BindableObjectExtensions
	{
		/// <summary>
		/// The path "." binds to the BindingContext itself; a non-null source replaces the
		/// BindingContext as the binding's origin.
		/// </summary>
		private const string bindingContextPath = ".";

		public static TBindable Bind<TBindable>(
						this TBindable bindable,
						BindableProperty targetProperty,
						string path = bindingContextPath,
						BindingMode mode = BindingMode.Default,
						IValueConverter converter = null,
						object converterParameter = null,
						string stringFormat = null,
						object source = null,
						object targetNullValue = null,
						object fallbackValue = null)
						where TBindable : BindableObject
		{
			bindable.SetBinding(targetProperty, new Binding(path, mode, converter, converterParameter, stringFormat, source)
			{
				TargetNullValue = targetNullValue,
				FallbackValue = fallbackValue
			});
			return bindable;
		}
	}
}
