namespace JaldaLin.Keypad
{
    public enum State
    {
        NOT_SET,
        SET,
    }
}
