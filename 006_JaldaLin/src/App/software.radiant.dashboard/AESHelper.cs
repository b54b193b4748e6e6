/*
 * Decrypts byte buffers with AES in CBC mode. The constructor sets a fixed IV and key table once
 * and builds one decryptor that every Decrypt call reuses. Padding is off, so the output is
 * exactly as long as the input, and the input must be whole 16-byte blocks.
 */
using System.Security.Cryptography;
using System.IO;

namespace JaldaLin
{
    public class AESHelper : Helper
    {
        static byte[] INITIAL_VECTOR = new byte[] {
            0x27, 0xf3, 0xb9, 0x13, 0x73, 0xbd, 0x8d, 0x3f,
            0x38, 0xd1, 0x68, 0xb3, 0x0c, 0xfe, 0x25, 0xed
        };

        static byte[] KEY_TABLE = new byte[] {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };
        
        const long INITIALVECTOR_3 = 670284051L;
        const long INITIALVECTOR_2 = 1941802303L;
        const long INITIALVECTOR_1 = 953247923L;
        const long INITIALVECTOR_0 = 217982445L;

        private readonly Aes _aes;
        private readonly ICryptoTransform _decryptor;

        public AESHelper()
        {
            _aes = Aes.Create();
            _aes.IV = INITIAL_VECTOR;
            _aes.Mode = CipherMode.CBC;
            // KeySize has to be set before Key, because assigning KeySize discards any key already
            // set and the table would be lost.
            _aes.KeySize = 256;
            _aes.Key = KEY_TABLE;
            _aes.Padding = PaddingMode.None;
            _decryptor = _aes.CreateDecryptor(_aes.Key, _aes.IV);
        }
        
        
        public byte[] Decrypt(byte[] buffer)
        {
            using (var memoryStream = new MemoryStream())
            {                
                using (var cryptoStream = new CryptoStream(memoryStream, _decryptor, CryptoStreamMode.Write))
                {
                    var cryptBuff = new byte[buffer.Length];

                    cryptoStream.Write(buffer, 0, buffer.Length);
                    cryptoStream.Flush();
                    // Rewinds over the bytes just written and reads them back. This covers the
                    // whole output only when the input length is a multiple of 16, since padding
                    // is off.
                    memoryStream.Position -= buffer.Length;
                    memoryStream.Read(cryptBuff, 0, buffer.Length);                    
                    return cryptBuff;
                }
            }
        }
    }
}
