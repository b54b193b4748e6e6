/*
 * Receiver for the info-response notifications that CrmxTools.OnInfoResponse_127 forwards.
 */
namespace JaldaLin
{
    public interface ICrmxStatusListener
    {
        void OnInfoResponse_127(bool changed);
    }
}
