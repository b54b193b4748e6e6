namespace JaldaLin.Keypad
{
    public enum Token
    {
        D0, D1, D2, D3, D4, D5, D6, D7, D8, D9,
        Thru,
        Plus,
        Runtime,
        Target,
        Group,
        Box,
        Store,
        Load,
        Clear,
        Exec,
    }
}
