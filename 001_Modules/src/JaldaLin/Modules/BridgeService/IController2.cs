using System.Threading.Tasks;

namespace JaldaLin
{
    public interface IController2 : IController
    {
        Task<string> SendAsync(byte[] data);
    }
}
