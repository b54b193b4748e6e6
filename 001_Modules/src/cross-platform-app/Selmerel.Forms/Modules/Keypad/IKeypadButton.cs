namespace JaldaLin.Keypad
{
    public interface IKeypadButton
    {
        string Text { get; set; }
        bool IsEnabled { get; set; }
        Token Token { get; set; }
    }
}
