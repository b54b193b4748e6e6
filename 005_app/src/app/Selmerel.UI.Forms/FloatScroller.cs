/*
 * Parses typed entry text to float through EntryHelper and returns the out value whether or not
 * parsing succeeded.
 */
namespace JaldaLin
{
    class FloatScroller : Scroller<float>
    {
        protected override float ParseEntryText(string text)
        {
            EntryHelper.TryParseFloatValue(text, out var value);
            return value;
        }
    }
}
