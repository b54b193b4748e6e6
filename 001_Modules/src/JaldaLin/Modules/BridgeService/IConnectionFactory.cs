using System.Collections.Generic;

namespace JaldaLin
{
    public interface IConnectionFactory
    {
        IEnumerable<IBridgeScanner> CreateBridgeScanners(BridgeScanFlags flags);

        IController CreateController(ControllerType type);
    }
}
