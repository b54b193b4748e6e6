namespace JaldaLin
{
    public class ACK_SET_INFO_013 : AckPayload
    {
        public ACK_SET_INFO_013(ack_013_set_info_t ack)
        {
            Type = 0x0D;
            Sets = ack.sets ?? new sets_protocol_t[4];
        }

        public sets_protocol_t[] Sets { get; set; }
    }
}
