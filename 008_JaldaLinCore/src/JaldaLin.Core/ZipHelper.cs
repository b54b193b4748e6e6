/*
 * Gzip-compresses one file into another and decompresses it back, streaming through GZipStream
 * rather than loading whole files. Destination files are created or overwritten.
 */
using System.IO;
using System.IO.Compression;

namespace JaldaLin
{
    public static class ZipHelper
    {
        public static void CompressFile(string srcPath, string destPath)
        {
            using (var fileStream = new FileStream(srcPath, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (var zipStream =
                new FileStream(destPath, FileMode.Create, FileAccess.Write))
            using (var stream = new GZipStream(zipStream, CompressionMode.Compress))
            {
                // The using blocks dispose the GZipStream before the file stream beneath it, so
                // the gzip trailer is flushed before the file closes.
                fileStream.CopyTo(stream);
            }
        }

        public static void ExtractFile(string srcPath, string destPath)
        {
            using (var fileStream = new FileStream(srcPath, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (var stream = new FileStream(destPath, FileMode.Create, FileAccess.Write))
            using (var zipStream =
                new GZipStream(fileStream, CompressionMode.Decompress))
            {
                zipStream.CopyTo(stream);
            }
        }
    }
}
