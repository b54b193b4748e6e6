using System.Collections.Generic;

namespace JaldaLin.Keypad
{
    public class Keypad<T> where T : IKeypadButton, new()
    {
        // the order of the pad, four a row
        private static readonly Token[] Layout =
        {
            Token.D7, Token.D8, Token.D9, Token.Thru,
            Token.D4, Token.D5, Token.D6, Token.Plus,
            Token.D1, Token.D2, Token.D3, Token.Runtime,
            Token.D0, Token.Target, Token.Group, Token.Store,
            Token.Load, Token.Clear, Token.Exec,
        };

        public Dictionary<Token, IKeypadButton> Tokens { get; } = new Dictionary<Token, IKeypadButton>();

        public Keypad()
        {
            foreach (var token in Layout)
                Tokens.Add(token, new T { Token = token, Text = Input.TextOf(token) });
        }
    }
}
