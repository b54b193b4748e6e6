using System;
using System.Linq;
using System.Threading.Tasks;

namespace JaldaLin.Keypad
{
    public static class CommandExecutorHelper
    {
        public static async Task Execute(ICommandExecutor executor, KeypadCommand command)
        {
            var selection = command.Action == KeypadCommand.Actions.Select || command.Action == KeypadCommand.Actions.Store;
            if (selection && !command.Selection.Any())
                throw new Exception("No light matches the selection");

            switch (command.Action)
            {
                case KeypadCommand.Actions.Clear:
                    executor.ExecuteClear();
                    break;
                case KeypadCommand.Actions.Select:
                    executor.ExecuteSelect(command.Selection);
                    break;
                case KeypadCommand.Actions.Runtime:
                    executor.ExecuteRuntime(command.Selection, command.Value);
                    break;
                case KeypadCommand.Actions.Store:
                    executor.ExecuteStore(command.Selection, command.Name);
                    break;
                case KeypadCommand.Actions.Load:
                    await (executor.ExecuteLoad(command.Name) ?? Task.CompletedTask);
                    break;
            }
        }
    }
}
