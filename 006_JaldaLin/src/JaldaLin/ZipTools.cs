/*
 * Inflates compressed data with SharpZipLib's InflaterInputStream into a file or stream and
 * returns the number of decompressed bytes written. The byte-array and path overloads wrap their
 * input in a stream, and each overload ends in the stream-to-stream one.
 */
using System.IO;

namespace JaldaLin {
	public static class ZipTools {

		public static int Decompress(byte[] inputData, string outputPath) {
			using (var memory = new MemoryStream(inputData)) {
				return Decompress(memory, outputPath);
			}
		}

		public static int Decompress(string inputPath, string outputPath) {
			var fileToDecompress = new FileInfo(inputPath);
			using (var originalFileStream = fileToDecompress.OpenRead()) {
				return Decompress(originalFileStream, outputPath);
			}
		}

		public static int Decompress(Stream input, string outputPath) {
			using (var output = File.Create(outputPath)) {
				using (var decompress = new ICSharpCode.SharpZipLib.Zip.Compression.Streams.InflaterInputStream(input)) {
					return Decompress(input, output);
				}
			}
		}

		public static int Decompress(Stream memory, Stream output) {
			var buffer = new byte[2000];
			var n = 0;
			using (var decompress = new ICSharpCode.SharpZipLib.Zip.Compression.Streams.InflaterInputStream(memory)) {
				// Reads up to 2000 bytes at a time until Read returns 0, and n sums the counts,
				// e.g. reads of 2000, 2000 and 500 return 4500.
				while (true) {
					var read = decompress.Read(buffer, 0, buffer.Length);
					if (read == 0)
						break;

					output.Write(buffer, 0, read);

					n += read;
				}
			}

			return n;
		}
	}
}
