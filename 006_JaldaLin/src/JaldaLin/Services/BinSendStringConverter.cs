/*
 * Turns a text command string into a compact binary frame. Convert splits the input into commands
 * on '&' and newlines, CommandNumberFromCommandString pulls a parameter number and an optional
 * value out of each one (remapping a few numbers), and
 * ble_bin_parameter_description_t.CreateForParam says whether the number is supported, how its
 * value is typed and whether it is written in hex. For each accepted command the number is written
 * through CompressedNumberFormat.Compress, followed by the value bytes its type calls for.
 * Unsupported numbers, and typed numbers left without a value, add nothing to the output.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace JaldaLin
{
    public static class BinSendStringConverter
    {
        /// <summary>
        /// The result is each kept command's compressed number and value bytes, joined in input
        /// order. Commands are handled independently, so skipping one does not affect the others.
        /// Example: "$P45=10" finds number 45, which CreateForParam marks as U8, and yields
        /// Compress(45) (the single byte 45) followed by the Union's uint8_0 byte of the parsed 10.
        /// </summary>
        public static byte[] Convert(string sendstring)
        {
            List<byte> binecmdvalue = new List<byte>();

            string[] commandarray;
            try
            {
                // RemoveEmptyEntries drops the blanks left by doubled separators or a trailing '&'
                // or newline, so "a&&b\n" gives exactly two commands, "a" and "b".
                commandarray = sendstring.Split(new String[] { "&", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            }
            catch (Exception)
            {
                commandarray = null;
            }

            ushort number;
            string value;
            // One Union is shared by all commands. Each scalar command writes it in the parse just
            // before its bytes are read.
            Union var = new Union();

            foreach (string command in commandarray)
            {
                // A command whose number cannot be found is skipped entirely.
                if (CommandNumberFromCommandString(command, out number, out value))
                {
                    ble_bin_parameter_description_t info = ble_bin_parameter_description_t.CreateForParam(number);

                    // Parameters 2000, 701 and 697 default to "0" when no value is given. These
                    // defaults come before the missing-value check below, so a bare "X2000" still
                    // sends a value byte instead of being dropped.
                    if (number == 2000 && value == null)
                    {
                        value = "0";
                    }
                    // CreateForParam marks 7007 as a hex U32. A value starting with "1" gets two
                    // zero digits appended, which shifts it one byte left: "12" becomes "1200" and
                    // is parsed as 0x1200.
                    if (number == 7007 && value != null && value.StartsWith("1"))
                    {
                        value = value + "00";
                    }

                    if (number == 701 && value == null)
                    {
                        value = "0";
                    }

                    if (number == 697 && value == null)
                    {
                        value = "0";
                    }

                    // Unsupported numbers contribute no bytes. These include the 0xffff and
                    // unmapped 2011 that CommandNumberFromCommandString can return.
                    if (!info.is_supported)
                    {
                        continue;
                    }

                    // A parameter that needs a value but has none is dropped before its number is
                    // written.
                    if ((info.command_type != ble_bin_parameter_type_t.BLE_BIN_TYPE_NO_PARAMETER) && (value == null))
                    {
                        continue;
                    }


                    // Numbers up to 127 take one byte, larger ones take two.
                    foreach (byte b in CompressedNumberFormat.Compress(number))
                    {
                        binecmdvalue.Add(b);
                    }

                    // Value-less parameters end with just the number, and any value text given for
                    // them is ignored. This is how the remapped 124, 125 and 126 are sent.
                    if (info.command_type == ble_bin_parameter_type_t.BLE_BIN_TYPE_NO_PARAMETER)
                    {
                        continue;
                    }

                    // Hex values allow surrounding whitespace but no "0x" prefix. Decimal values
                    // use NumberStyles.Integer, which allows surrounding whitespace and a leading
                    // sign.
                    var convertstyle = info.command_as_hex ? (NumberStyles.HexNumber | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite) : (NumberStyles.Integer);

                    if (info.command_type == ble_bin_parameter_type_t.BLE_BIN_TYPE_ARRAY)
                    {
                        // The length prefix counts bytes: two hex digits per byte, or one byte per
                        // ASCII character. An odd trailing hex digit is dropped both here, by
                        // integer division, and by the pair loop below. For example "0A1F3" gives
                        // length 2 and the bytes 0x0A and 0x1F.
                        ushort arraylength = (ushort)(info.command_as_hex ? value.Length / 2 : value.Length);
                        foreach (byte lengthbyte in CompressedNumberFormat.Compress(arraylength))
                        {
                            binecmdvalue.Add(lengthbyte);
                        }

                        if (info.command_as_hex)
                        {
                            for (int pos = 0; pos + 1 < value.Length; pos += 2)
                            {
                                byte hexbyte;
                                if (byte.TryParse(value.Substring(pos, 2), convertstyle, null, out hexbyte))
                                {
                                    binecmdvalue.Add(hexbyte);
                                }
                            }
                        }
                        else
                        {
                            // Non-hex arrays are sent as raw ASCII text: "abc" gives length 3,
                            // then 0x61 0x62 0x63. Characters outside ASCII are encoded as '?',
                            // still one byte each, so the length still matches.
                            foreach (byte asciibyte in Encoding.ASCII.GetBytes(value))
                            {
                                binecmdvalue.Add(asciibyte);
                            }
                        }
                        continue;
                    }

                    // '%' is stripped from both ends, so a value written as "50%" parses as 50.
                    string parsedstring = value?.Trim(new char[] { '%' });
                    // U64 values are parsed as unsigned into uint64, and every other scalar type
                    // as a signed long into int64. The flag is true only when parsing succeeded.
                    bool is_positive = info.command_type == ble_bin_parameter_type_t.BLE_BIN_TYPE_U64 ? ulong.TryParse(parsedstring, convertstyle, null, out var.uint64) : long.TryParse(parsedstring, convertstyle, null, out var.int64);
                    if (!is_positive)
                    {
                        if (value == null)
                        {
                            var.int64 = 0;
                        }
                        // else Value is not NULL, but not parse
                        else
                        {
                            continue;
                        }
                    }

                    // The goto chain makes each wider type emit its extra bytes and then fall into
                    // the narrower cases. U64 writes eight bytes (uint8_7 down to uint8_0),
                    // U32/S32 four, U16/S16 two and U8/S8 one. In every case the Union's byte
                    // fields are appended from highest-numbered to lowest.
                    switch (info.command_type)
                    {
                        case ble_bin_parameter_type_t.BLE_BIN_TYPE_U64:
                            binecmdvalue.Add(var.uint8_7);
                            binecmdvalue.Add(var.uint8_6);
                            binecmdvalue.Add(var.uint8_5);
                            binecmdvalue.Add(var.uint8_4);
                            goto case ble_bin_parameter_type_t.BLE_BIN_TYPE_S32;
                        case ble_bin_parameter_type_t.BLE_BIN_TYPE_U32:
                        case ble_bin_parameter_type_t.BLE_BIN_TYPE_S32:
                            binecmdvalue.Add(var.uint8_3);
                            binecmdvalue.Add(var.uint8_2);
                            goto case ble_bin_parameter_type_t.BLE_BIN_TYPE_U16;
                        case ble_bin_parameter_type_t.BLE_BIN_TYPE_U16:
                        case ble_bin_parameter_type_t.BLE_BIN_TYPE_S16:
                            binecmdvalue.Add(var.uint8_1);
                            goto case ble_bin_parameter_type_t.BLE_BIN_TYPE_S8;
                        case ble_bin_parameter_type_t.BLE_BIN_TYPE_S8:
                        case ble_bin_parameter_type_t.BLE_BIN_TYPE_U8:
                            binecmdvalue.Add(var.uint8_0);
                            break;
                        default:
                            break;
                    }
                }
            }
            // The array is empty when no command produced output.
            return binecmdvalue.ToArray();
        }
        /// <summary>
        /// Splits one command on '=' into a name part and an optional value. It then finds the
        /// number by dropping leading characters of the name part until the rest parses as a
        /// ushort. Returns false if no number is found; commandNum and commandValue are set either
        /// way.
        /// </summary>
        private static bool CommandNumberFromCommandString(string command, out ushort commandNum, out string commandValue)
        {
            bool ret = true;
            string[] commandarray = new string[0];
            try
            {
                // Because empty entries are removed, "X5=" yields only "X5", so the value comes
                // back null. Text after a second '=' is ignored.
                commandarray = command.Split(new String[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
            }
            catch (Exception)
            {
                ret = false;
            }
            int i = 0;
            ushort cmdnumber = 0;
            string cmdsearch;
            // The first character is always skipped, and the search stops once only two characters
            // remain. "$P45" parses at i = 2 as 45, and "X5" parses at i = 1. "XY5" fails, because
            // the lone "5" is never tried.
            do
            {
                cmdsearch = commandarray[0];
                i = i + 1;
            } while (!UInt16.TryParse(cmdsearch.Substring(i), out cmdnumber) && i < (commandarray[0].Length - 2));
            // The final substring is parsed again because the loop can end on its length limit
            // without a successful parse.
            if (!UInt16.TryParse(cmdsearch.Substring(i), out cmdnumber))
            {
                ret = false;
            }



            // first coreection slots numbers
            ushort x_0;
            // Parameters 2011 and 2012 are turned into value-less commands chosen by their value.
            // 2011=2 becomes 124 and 2011=1 becomes 125. Any other 2011 value keeps the number
            // 2011, which CreateForParam does not support.
            if (cmdnumber == 2011)//pb15 parameter choice second column Close/Open
            {
                ushort.TryParse(commandarray[1], out x_0);
                if (x_0 == 2)//Close Column first
                {
                    cmdnumber = 124;
                }
                else if (x_0 == 1)//Open Column first
                {
                    cmdnumber = 125;
                }
            }
            else if (cmdnumber == 2012)//pb15 parameter choice first column Close/Open
            {
                // ushort.TryParse sets x_0 to 0 when it fails, so a 2012 value that is not a
                // number also maps to 126. Every non-zero value maps to 0xffff, which
                // CreateForParam treats as unsupported.
                ushort.TryParse(commandarray[1], out x_0);
                if (x_0 == 0)//Close Column first
                {
                    cmdnumber = 126;
                }
                else
                {
                    cmdnumber = 0xffff;
                }
            }


            commandNum = cmdnumber;
            // Only the text between the first and second '=' is returned as the value.
            commandValue = commandarray.Length > 1 ? commandarray[1] : null;

            return ret;
        }
    }

    #region - Hardcode all parameters a yet, for more easy create code -
    /// <summary>
    /// Describes how one parameter number is encoded. Convert reads is_supported, command_type and
    /// command_as_hex; the response fields are filled in here but Convert does not read them.
    /// </summary>
    public struct ble_bin_parameter_description_t
    {
        /// <summary>
        /// False only for numbers that reach the default case.
        /// </summary>
        public bool is_supported;
        public ble_bin_parameter_type_t command_type;
        /// <summary>
        /// When set, the command value is hex text: scalars are parsed with NumberStyles.HexNumber
        /// and arrays as pairs of digits.
        /// </summary>
        public bool command_as_hex;
        public ble_bin_parameter_type_t response_type;
        public bool response_as_hex;

        /// <summary>
        /// Starts from a supported, value-less description and lets the switch fill in the types,
        /// so any number not listed ends up unsupported. Convert passes ushort numbers here,
        /// including 0xffff (65535), which is not listed.
        /// </summary>
        public static ble_bin_parameter_description_t CreateForParam(int param)
        {
            ble_bin_parameter_description_t info = new ble_bin_parameter_description_t
            {
                command_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_NO_PARAMETER,
                command_as_hex = false,
                response_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_NO_PARAMETER,
                response_as_hex = false,
                is_supported = true
            };

            switch (param)
            {
                case 0:
                    info.command_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_U8;
                    info.response_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_U8;
                    break;
                case 1:
                    info.command_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_U16;
                    info.response_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_U16;
                    break;
                case 603:
                    // goto case lets 603 set the hex flag and then share the U8 settings of the
                    // group below. Entries 4007/4009, 505/507/812, 501 and the hex array group use
                    // the same pattern.
                    info.command_as_hex = true;
                    goto case 4;
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                case 16:
                case 17:
                case 18:
                case 19:
                case 20:
                case 21:
                case 22:
                case 23:
                case 24:
                case 25:
                case 26:
                case 27:
                case 28:
                case 29:
                case 30:
                case 31:
                case 32:
                case 34:
                case 35:
                case 36:
                case 37:
                case 38:
                case 39:
                case 40:
                case 41:
                case 42:
                case 43:
                case 45:
                case 46:
                case 49:
                case 51:
                case 55:
                case 56:
                case 59:
                case 64:
                case 84:
                case 87:
                case 88:
                case 89:
                case 91:
                case 92:
                case 93:
                case 94:
                case 95:
                case 96:
                case 97:
                case 98:
                case 99:
                case 2001:
                case 2012:
                case 2069:
                case 5000:
                case 5002:
                case 5003:
                case 7006:
                    info.command_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_U8;
                    info.response_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_NO_PARAMETER;
                    break;
                // Convert pads 7007 values that start with "1" with two zero digits before they
                // are parsed as hex here.
                case 7007:
                    info.command_as_hex = true;
                    info.command_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_U32;
                    info.response_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_NO_PARAMETER;
                    break;
                case 2006:
                case 129:
                case 130:
                case 131:
                case 132:
                case 133:
                case 134:
                case 135:
                case 136:
                case 146:
                case 147:
                case 148:
                case 149:
                case 150:
                case 151:
                case 152:
                case 153:
                case 154:
                case 155:
                case 156:
                case 157:
                case 158:
                case 159:
                case 160:
                case 161:
                case 162:
                case 2000:
                case 2003:
                case 2004:
                case 2031:
                case 145:
                    info.command_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_U8;
                    info.response_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_U8;
                    break;
                case 57:
                case 58:
                case 5001:
                    info.command_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_U16;
                    info.response_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_NO_PARAMETER;
                    break;
                case 60:
                case 63:
                case 137:
                case 140:
                case 139:
                case 138:
                    info.command_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_U16;
                    info.response_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_U16;
                    break;
                case 54:
                case 79:
                case 81:
                case 86:
                case 805:
                case 2015:
                case 2021:
                    info.command_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_U32;
                    info.response_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_U32;
                    break;
                case 4007:
                case 4009:
                    info.command_as_hex = true;
                    goto case 163;
                case 163:
                case 181:
                case 699:
                case 703:
                case 4005:
                case 4006:
                case 4008:
                    // Array commands carry a compressed length prefix before their bytes. 163 and
                    // the rest of this group send ASCII text, while 4007 and 4009 send hex pairs.
                    info.command_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_ARRAY;
                    info.response_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_ARRAY;
                    break;
                case 245:
                case 249:
                case 3001:
                    info.command_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_NO_PARAMETER;
                    info.response_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_S32;
                    break;
                case 253:
                    info.command_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_NO_PARAMETER;
                    info.response_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_S32;
                    break;
                case 127:
                    info.command_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_NO_PARAMETER;
                    info.response_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_U32;
                    break;
                case 500:
                case 1004:
                    info.command_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_NO_PARAMETER;
                    info.response_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_U8;
                    break;
                case 501:
                    info.response_as_hex = true;
                    goto case 697;
                case 697:
                case 701:
                    info.command_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_U8;
                    info.response_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_ARRAY;
                    break;
                case 5011:
                    info.command_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_U16;
                    info.response_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_ARRAY;
                    info.response_as_hex = true;
                    break;
                case 505:
                case 507:
                case 812:
                    info.command_as_hex = true;
                    goto case 506;
                case 506:
                case 620:
                case 621:
                case 622:
                case 623:
                case 624:
                case 625:
                case 626:
                case 627:
                case 705:
                case 706:
                case 2005:
                    info.command_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_U32;
                    info.response_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_NO_PARAMETER;
                    break;
                case 605:
                case 601:
                case 602:
                case 606:
                case 607:
                case 608:
                case 609:
                case 610:
                case 611:
                case 693:
                case 694:
                case 695:
                case 696:
                case 700:
                case 800:
                case 801:
                case 802:
                case 803:
                case 804:
                case 5010:
                    info.command_as_hex = true;
                    goto case 600;
                case 604:
                case 612:
                case 1100:
                case 600:
                    info.command_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_ARRAY;
                    info.response_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_NO_PARAMETER;
                    break;
                case 702:
                case 698:
                case 3000:
                    info.command_as_hex = true;
                    info.command_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_ARRAY;
                    info.response_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_U32;
                    break;
                case 810:
                case 811:
                case 813:
                case 2002:
                    info.command_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_NO_PARAMETER;
                    info.response_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_NO_PARAMETER;
                    break;
                case 1000:
                case 1001:
                case 1002:
                case 7004:
                    info.command_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_NO_PARAMETER;
                    info.response_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_ARRAY;
                    break;
                case 2030:
                    info.command_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_S8;
                    info.response_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_S8;
                    break;
                // This is the only U64 entry, so it is the only parameter parsed as unsigned that
                // emits eight value bytes.
                case 2037:
                    info.command_as_hex = true;
                    info.command_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_U64;
                    info.response_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_NO_PARAMETER;
                    break;
                case 2060:
                case 2061:
                case 2062:
                case 2063:
                    info.command_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_S32;
                    info.response_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_S32;
                    break;
                // These are the targets of the 2011/2012 remapping in
                // CommandNumberFromCommandString; they send only the number.
                case 126:
                case 124:
                case 125:
                    info.command_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_NO_PARAMETER;
                    info.response_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_NO_PARAMETER;
                    break;
                case 613:
                case 614:
                    info.command_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_ARRAY;
                    info.command_as_hex = true;
                    info.response_type = ble_bin_parameter_type_t.BLE_BIN_TYPE_ARRAY;
                    info.response_as_hex = true;
                    break;

                default:
                    info.is_supported = false;
                    break;
            }

            return info;
        }
    };
    #endregion
}
