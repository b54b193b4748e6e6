namespace JaldaLin
{
    // The entry of a light's name or fixture number.
    public class LightNameEntry : SelmerelEntry
    {
        public LightNameEntry()
        {
            MaxLength = 44;
            SelectAllOnFocus = true;
            TextColor = SelmerelColors.TextColor;
        }
    }
}
