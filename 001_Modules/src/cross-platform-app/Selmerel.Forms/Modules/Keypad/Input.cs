using System.Collections.Generic;
using System.Linq;

namespace JaldaLin.Keypad
{
    public class Input
    {
        // a number keeps its digits in Name, a target or group its name
        public List<(Token Token, string Name)> Items { get; } = new List<(Token Token, string Name)>();

        public static bool IsDigit(Token token) => token <= Token.D9;

        public static string TextOf(Token token) => IsDigit(token) ? ((int)token).ToString() : token == Token.Plus ? "+" : token.ToString().ToUpperInvariant();

        public string Show() =>
            string.Join(" ", Items.Select(i => IsDigit(i.Token) ? i.Name : i.Name == null ? TextOf(i.Token) : $"{TextOf(i.Token)} {i.Name}"));
    }
}
