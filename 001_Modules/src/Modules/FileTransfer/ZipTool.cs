/*
 * Inflates deflate-compressed data using SharpZipLib's InflaterInputStream. The byte-array, path
 * and stream overloads all lead into Decompress(Stream, Stream), which copies the inflated data in
 * 2000-byte reads until the stream reports its end. That method returns the total number of bytes
 * written. The two overloads that take an output byte array do a single Read instead, so they
 * return only what that one call yields, at most the array's length.
 */
using System.IO;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace JaldaLin
{
    public static class ZipTools
    {
        public static int Decompress(byte[] inputData, string outputPath)
        {
            using (var input = new MemoryStream(inputData))
            {
                return Decompress(input, outputPath);
            }
        }

        public static int Decompress(string inputPath, string outputPath)
        {
            var fi = new FileInfo(inputPath);

            using (var input = fi.OpenRead())
            {
                return Decompress(input, outputPath);
            }
        }

        /// <summary>
        /// File.Create overwrites any existing file at outputPath.
        /// </summary>
        public static int Decompress(Stream input, string outputPath)
        {
            using (var output = File.Create(outputPath))
            {
                return Decompress(input, output);
            }
        }

        public static int Decompress(Stream input, Stream output)
        {
            var buffer = new byte[2000];
            var totalLength = 0;
            using (var s = new InflaterInputStream(input))
            {
                while (true)
                {
                    var n = s.Read(buffer, 0, buffer.Length);
                    // Read returns 0 only at the end of the inflated data, which ends the copy.
                    if (n == 0)
                    {
                        break;
                    }

                    output.Write(buffer, 0, n);
                    // For example, reads of 2000, 2000 and 517 bytes give a total of 4517.
                    totalLength += n;
                }
            }

            return totalLength;
        }

        public static int Decompress(byte[] inputData, byte[] outputData)
        {
            using (var input = new MemoryStream(inputData))
            {
                return Decompress(input, outputData);
            }
        }

        public static int Decompress(Stream input, byte[] buffer)
        {
            using (var s = new InflaterInputStream(input))
            { 
                return s.Read(buffer, 0, buffer.Length);
            }
        }
    }
}
