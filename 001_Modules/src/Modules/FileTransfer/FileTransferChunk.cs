/*
 * Holds one parsed reply to a chunk request and turns its status field into readable text.
 * ParseChunk fills the header fields from a 14-byte header and puts any trailing payload in bytes.
 * chunk_num_or_error_num carries either a chunk number or, from 0xFFF0 upward, an error code.
 * GetErrorString maps that code to the name of a filetransfer_socket_error_e member and appends
 * the raw value in hex and decimal.
 */
namespace JaldaLin
{
    public class FileTransferChunk
    {
        public ushort transfer_num;
        public ushort chunk_size;
        /// <summary>
        /// Bit 0 of the reply's flags word.
        /// </summary>
        public bool reply_type;
        /// <summary>
        /// Bit 1 of the reply's flags word.
        /// </summary>
        public bool socket_initialized;
        public ushort chunk_num_or_error_num;
        public ushort available_chunk_count;
        public uint file_size;
        
        /// <summary>
        /// Payload that follows the 28-hex-character header. It stays null when the reply has
        /// nothing after the header.
        /// </summary>
        public byte[] bytes;

        public override string ToString()
        {
            return $"transfer_num:{transfer_num}, reply_type:{reply_type}, chunk_num_or_error_num:{chunk_num_or_error_num}, file_size:{file_size}";
        }

        private bool IsError()
        {
            // Values 0xFFF0 to 0xFFFF are read as error codes, so only values below 0xFFF0 count
            // as chunk numbers.
            return chunk_num_or_error_num >= 0xFFF0;
        }

        public string GetErrorString()
        {
            var text = GetErrorStringEx();
            // For example, value 0x0010 lies below the error range and gives "FILETRANSFER_SUCCESS
            // (0010 / 16)".
            return $"{text} ({chunk_num_or_error_num:X4} / {chunk_num_or_error_num})";
        }

        private string GetErrorStringEx()
        {
            if (!IsError())
            {
                return "FILETRANSFER_SUCCESS";
            }
    
            switch (chunk_num_or_error_num)
            {
                case (ushort) filetransfer_socket_error_e.FILETRANSFER_ERROR_NOT_DEFINED:
                    return "FILETRANSFER_ERROR_NOT_DEFINED";
                case (ushort) filetransfer_socket_error_e.FILETRANSFER_ERROR_SOCKET_NOT_INITIALIZED:
                    return "FILETRANSFER_ERROR_SOCKET_NOT_INITIALIZED";
                case (ushort) filetransfer_socket_error_e.FILETRANSFER_ERROR_WRONG_TRANSFER_ID:
                    return "FILETRANSFER_ERROR_WRONG_TRANSFER_ID";
                case (ushort) filetransfer_socket_error_e.FILETRANSFER_ERROR_WRONG_CHUNK_NUMBER:
                    return "FILETRANSFER_ERROR_WRONG_CHUNK_NUMBER";
                case (ushort) filetransfer_socket_error_e.FILETRANSFER_ERROR_CHUNK_NOT_AVAILABLE:
                    return "FILETRANSFER_ERROR_CHUNK_NOT_AVAILABLE";
                case (ushort) filetransfer_socket_error_e.FILETRANSFER_ERROR_FILE_SIZE_ZERO:
                    return "FILETRANSFER_ERROR_FILE_SIZE_ZERO";
                case (ushort) filetransfer_socket_error_e.FILETRANSFER_ERROR_CODE_1:
                    return "FILETRANSFER_ERROR_CODE_1";
                case (ushort) filetransfer_socket_error_e.FILETRANSFER_ERROR_CODE_2:
                    return "FILETRANSFER_ERROR_CODE_2";
                case (ushort) filetransfer_socket_error_e.FILETRANSFER_ERROR_CODE_3:
                    return "FILETRANSFER_ERROR_CODE_3";
                // Reached by any value in the error range that matches none of the listed codes.
                default:
                    return "FILETRANSFER_UNKNOWN";
            }
        }
    }
}
