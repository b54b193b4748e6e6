using System.Linq;

namespace JaldaLin.Keypad
{
    public static class KeypadInput
    {
        private enum Step
        {
            Start,        // nothing yet
            Number,       // a fixture number: THRU may follow
            RangeEnd,     // the number after THRU
            Item,         // a target
            Next,         // after THRU, + or RUNTIME: a number must follow (or a target after +)
            RuntimeValue, // the number after RUNTIME
            Name,         // after STORE or LOAD: GROUP must follow
            Done,         // the group's name is given
        }

        public static void Validate<T>(Keypad<T> pad, Input input) where T : IKeypadButton, new()
        {
            foreach (var entry in pad.Tokens)
                entry.Value.IsEnabled = Allows(input, entry.Key);
        }

        public static void HandleInput(Input input, Token token, string name)
        {
            if (token == Token.Clear)
            {
                input.Items.Clear();
                return;
            }
            if (token == Token.Exec || !Allows(input, token))
                return;

            var digit = Input.IsDigit(token);
            var last = input.Items.Count - 1;
            if (digit && last >= 0 && Input.IsDigit(input.Items[last].Token))
                input.Items[last] = (token, input.Items[last].Name + Input.TextOf(token));
            else
                input.Items.Add((token, digit ? Input.TextOf(token) : name));
        }

        public static bool Allows(Input input, Token token)
        {
            var digit = Input.IsDigit(token);
            switch (GetStep(input))
            {
                case Step.Start:
                    return digit || token == Token.Target || token == Token.Load || token == Token.Exec || token == Token.Clear;
                case Step.Number:
                case Step.RangeEnd:
                case Step.Item:
                    if (digit)
                        return GetStep(input) != Step.Item;
                    if (token == Token.Thru)
                        return GetStep(input) == Step.Number;
                    return token == Token.Plus || token == Token.Runtime || token == Token.Store || token == Token.Exec || token == Token.Clear;
                case Step.Next:
                    return digit || token == Token.Clear || (token == Token.Target && input.Items.Last().Token == Token.Plus);
                case Step.RuntimeValue:
                    return digit || token == Token.Exec || token == Token.Clear;
                case Step.Name:
                    return token == Token.Group || token == Token.Clear;
                default:
                    return token == Token.Exec || token == Token.Clear;
            }
        }

        private static Step GetStep(Input input)
        {
            var step = Step.Start;
            var previous = Token.Clear;
            foreach (var (token, _) in input.Items)
            {
                if (Input.IsDigit(token))
                    step = previous == Token.Thru ? Step.RangeEnd : previous == Token.Runtime ? Step.RuntimeValue : Step.Number;
                else if (token == Token.Target)
                    step = Step.Item;
                else if (token == Token.Store || token == Token.Load)
                    step = Step.Name;
                else if (token == Token.Group)
                    step = Step.Done;
                else
                    step = Step.Next;
                previous = token;
            }
            return step;
        }
    }
}
