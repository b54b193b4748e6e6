namespace JaldaLin
{
    public class ACK_CMD_RESULT_200 : AckPayload
    {
        public ACK_CMD_RESULT_200(ack_200_cmd_result_t ack)
        {
            Type = 200;
            Command = ack.command;
            Result1 = ack.result == null ? 0 : (int)ack.result[0];
        }

        public int Command { get; set; }
        public int Result1 { get; set; }
    }
}
