/*
 * An integer scroller that shows each value through Runtime.GetString, while typed entry text
 * round-trips as the plain decimal number.
 */
namespace JaldaLin
{
    public class RuntimeScroller : Scroller<int>
	{
		protected override string FormatString(int value)
		{
			return Runtime.GetString(value);
		}

		protected override string FormatEntryText(int value)
		{
			return value.ToString();
		}

		protected override int ParseEntryText(string text)
		{
			if (int.TryParse(text, out int parsed))
			{
				return parsed;
			}
			// Text that is not an integer falls back to the base parser.
			return base.ParseEntryText(text);
		}
	}
}
