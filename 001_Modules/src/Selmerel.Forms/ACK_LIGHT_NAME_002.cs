using System.Text;

namespace JaldaLin
{
    public class ACK_LIGHT_NAME_002 : AckPayload
    {
        public ACK_LIGHT_NAME_002()
        {
            Type = 0x02;
        }

        public ACK_LIGHT_NAME_002(ack_002_light_name_t ack) : this()
        {
            var name = ack.name ?? new byte[0];
            var length = System.Array.IndexOf(name, (byte)0);
            Name = Encoding.Latin1.GetString(name, 0, length < 0 ? name.Length : length);
            NameIsLocked = (ack.flags & 1) != 0;
            IsTemporaryName = (ack.flags & 2) != 0; // a fixture number stands in for the main name (flag bits as in 600)
        }

        public string Name { get; set; }
        public bool NameIsLocked { get; set; }
        public bool IsTemporaryName { get; set; }
    }
}
