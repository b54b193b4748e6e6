using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace JaldaLin
{
    public interface IController
    {
        void Init(IControllerClient client);

        void Open();

        void Close();

        Task<ConnectResult> Connect(string address, CancellationToken token);

        Task<bool> Disconnect(CancellationToken token);

        void Send(byte[] data);

        void ClearErrors();

        IEnumerable<ControllerError> GetErrors();
    }
}
