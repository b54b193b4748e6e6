/*
 * Progress popup for file transfers that passes its cancellation source to the base popup.
 */
using System.Threading;

namespace JaldaLin
{
    public class FileTransferProgressPopup : SelmerelProgressPopup
    {
        public FileTransferProgressPopup(CancellationTokenSource cts) : base(cts, false, null)
        {

        }
    }
}
