using System;
using System.IO;
using System.Threading.Tasks;

namespace JaldaLin
{
    /// <summary>
    /// The actions the browser remote control's API calls.
    /// </summary>
    public interface IUserActions_Api
    {
        object GetStatus();
        Task GetProgramTile(Guid uuid, int size, Stream httpStream);
        object GetPrograms();
        object Launch(Guid uuid, string name, int page, int tile);
        void Launch(IProgram program);
        object GetTargets();
        object GetTarget(int id, string name, int page, int tile);
        object SelectTarget(int id, string name, int page, int tile);
        object SetBrightness(int id, string name, int page, int tile, int brightness);
        object SetPower(int value);
        object DevAction(string command);
        object GetLog();
        void ClearLog();
        object GetBrightnessTargets();
    }
}
