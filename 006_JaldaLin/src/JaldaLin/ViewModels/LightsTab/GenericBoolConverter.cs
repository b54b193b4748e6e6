/*
 * One-way value converter that maps a bool to one of two values of type T. The Func constructor
 * evaluates its delegate on every conversion, so the result can change over time, while the other
 * constructor captures fixed values.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace JaldaLin
{
	public class GenericBoolConverter<T> : IValueConverter
	{
		private readonly Func<T> _trueValueFunc;
		private readonly Func<T> _falseValueFunc;

		public GenericBoolConverter(T trueValue, T falseValue)
		{
			_trueValueFunc = () => trueValue;
			_falseValueFunc = () => falseValue;
		}

		public GenericBoolConverter(Func<T> trueValue, Func<T> falseValue)
		{
			_trueValueFunc = trueValue;
			_falseValueFunc = falseValue;
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Unboxes value directly, so anything other than a boxed bool throws.
			return ((bool)value) ? _trueValueFunc() : _falseValueFunc();
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Only the source-to-target direction is supported.
			throw new NotSupportedException();
		}
	}
}
