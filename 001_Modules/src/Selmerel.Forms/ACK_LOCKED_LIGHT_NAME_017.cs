using System.Text;

namespace JaldaLin
{
    // The light's main (long, lockable) name, asked for with 603=11 while a fixture number stands in for it.
    public class ACK_LOCKED_LIGHT_NAME_017 : AckPayload
    {
        public ACK_LOCKED_LIGHT_NAME_017(ack_017_locked_light_name_t ack)
        {
            Type = 0x11;
            var name = ack.name ?? new byte[0];
            var length = System.Array.IndexOf(name, (byte)0);
            Name = Encoding.Latin1.GetString(name, 0, length < 0 ? name.Length : length);
        }

        public string Name { get; set; }
    }
}
