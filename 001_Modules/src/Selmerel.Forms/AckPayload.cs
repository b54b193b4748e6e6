using System;

namespace JaldaLin
{
    /// <summary>The body of an ack: the packed ack_0xx struct of BleDataModelAcks.cs, first byte the ack type.</summary>
    public class AckPayload
    {
        public int Type { get; set; }

        public static AckPayload Create(byte[] bytes)
        {
            switch (bytes[0])
            {
                case 0x01:
                    return new ACK_GENERAL_INFO_001(SequentialStructParser.GetStruct<ack_001_general_info_t>(bytes));
                case 0x02:
                    return new ACK_LIGHT_NAME_002(SequentialStructParser.GetStruct<ack_002_light_name_t>(bytes));
                case 0x0D:
                    return new ACK_SET_INFO_013(SequentialStructParser.GetStruct<ack_013_set_info_t>(bytes));
                case 0x11:
                    return new ACK_LOCKED_LIGHT_NAME_017(SequentialStructParser.GetStruct<ack_017_locked_light_name_t>(bytes));
                case 0x0E:
                    return new ACK_MORE_INFO_014(SequentialStructParser.GetStruct<ack_014_more_info_t>(bytes));
                case 200:
                    return new ACK_CMD_RESULT_200(SequentialStructParser.GetStruct<ack_200_cmd_result_t>(bytes));
            }
            return new AckPayload { Type = bytes[0] };
        }

        public override string ToString()
        {
            return $"{GetType().Name}:{Type:X2}";
        }
    }
}
