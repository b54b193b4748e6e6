using System.Collections.Generic;
using System.Threading.Tasks;

namespace JaldaLin.Keypad
{
    public interface ICommandExecutor
    {
        void ExecuteSelect(List<KeypadLight> selection);
        void ExecuteClear();
        void ExecuteStore(List<KeypadLight> selection, string name);
        Task ExecuteLoad(string name);
        void ExecuteRuntime(List<KeypadLight> selection, int runtimeValue);
    }
}
