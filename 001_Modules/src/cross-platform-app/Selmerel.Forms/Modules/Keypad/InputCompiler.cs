using System;
using System.Linq;

namespace JaldaLin.Keypad
{
    public static class InputCompiler
    {
        public static KeypadCommand Compile(Input input)
        {
            var items = input.Items;
            var command = new KeypadCommand { Action = items.Any() ? KeypadCommand.Actions.Select : KeypadCommand.Actions.Clear };
            for (var i = 0; i < items.Count; i++)
            {
                var (token, name) = items[i];
                var previous = i > 0 ? items[i - 1].Token : Token.Clear;
                if (Input.IsDigit(token) && int.TryParse(name, out var number))
                {
                    if (previous == Token.Runtime)
                        command.Value = number;
                    else if (previous == Token.Thru && int.TryParse(items[i - 2].Name, out var first))
                        AddFixtures(command, Math.Min(first, number), Math.Max(first, number));
                    else if (i + 1 == items.Count || items[i + 1].Token != Token.Thru)
                        AddFixtures(command, number, number);
                }
                else if (token == Token.Target)
                {
                    var target = KeypadData.Targets.FirstOrDefault(t => t.Name == name);
                    if (target != null)
                        command.Selection.AddRange(KeypadData.Lights.Where(l => l.SetAddr.Contains(target.Address) && !command.Selection.Contains(l)));
                }
                else if (token == Token.Runtime)
                    command.Action = KeypadCommand.Actions.Runtime;
                else if (token == Token.Store)
                    command.Action = KeypadCommand.Actions.Store;
                else if (token == Token.Load)
                    command.Action = KeypadCommand.Actions.Load;
                else if (token == Token.Group)
                    command.Name = name;
            }
            return command;
        }

        private static void AddFixtures(KeypadCommand command, int first, int last)
        {
            command.Selection.AddRange(KeypadData.Lights.Where(l => l.State == State.SET && l.FixtureNumber >= first && l.FixtureNumber <= last && !command.Selection.Contains(l)));
        }
    }
}
