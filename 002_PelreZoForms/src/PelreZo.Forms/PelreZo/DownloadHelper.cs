/*
 * Downloads files over HTTP and maps a numeric code to a playlist archive URL.
 * GetPlayListUrlByCode downloads a space-separated index into a uniquely named cache file through
 * CreateDownloadTask. It then lets ParseCustom find the line whose first token equals the code and
 * delete the file, and appends ".zip" to that line's last token. BASE_URL and DownloadsUrl read
 * shared settings, and DownloadsUrl switches host on the developer-mode flag.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Essentials;
using System.Linq;
using System.Net.Http;

namespace PelreZo
{
	public static class DownloadHelper
	{
		public static readonly int BufferSize = 4096;
		public const string DefaultBaseUrl = "update.vendor.example/exhibition";
		public static string BASE_URL => JaldaLin.SelmerelPref.player_base_url;
		public static string DownloadsUrl => (JaldaLin.SystemInfo.Current.DeveloperMode ? "http://update.vendor.example/exhibition/test" : "http://download.vendor.example/ExhibitionPlayer_files");

		/// <summary>
		/// Streams the body in chunks of at most BufferSize bytes, reopening the target in append
		/// mode for each chunk, and reports the running total after every chunk. A 10000-byte body
		/// read in full chunks reports 4096, 8192 and 10000. An empty body leaves no file at
		/// saveToFilePath.
		/// </summary>
		public static async Task CreateDownloadTask(string urlToDownload,
													string saveToFilePath,
													IProgress<DownloadBytesProgress> progessReporter)
		{
			int receivedBytes = 0;
			int totalBytes = 0;

			var client = new WebClient();
			using (var stream = await client.OpenReadTaskAsync(urlToDownload))
			{
				byte[] buffer = new byte[BufferSize];
				totalBytes = int.Parse(client.ResponseHeaders[HttpResponseHeader.ContentLength]);

				// Deleting first makes the appends below start from an empty file rather than
				// extend an earlier download.
				if (File.Exists(saveToFilePath))
					File.Delete(saveToFilePath);

				while (true)
				{
					int bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length);
					if (bytesRead == 0)
					{
						await Task.Yield();
						break;
					}

					using (var fs = new FileStream(saveToFilePath, File.Exists(saveToFilePath) ? FileMode.Append : FileMode.OpenOrCreate, FileAccess.Write))
					{
						await fs.WriteAsync(buffer, 0, bytesRead);
					}

					receivedBytes += bytesRead;
					if (progessReporter != null)
					{
						var args = new DownloadBytesProgress(urlToDownload, receivedBytes, totalBytes);
						progessReporter.Report(args);
					}
				}
			}
		}

		public static async Task<string> GetPlayListUrlByCode(int code)
		{
			try
			{
				var urlToDownload = Path.Combine(DownloadsUrl, "playlists.txt");
				var destinationPath = Path.Combine(FileSystem.CacheDirectory, Guid.NewGuid().ToString());

				await DownloadHelper.CreateDownloadTask(urlToDownload, destinationPath, null);
				var value = await ParseCustom(destinationPath, code);

				if (string.IsNullOrEmpty(value))
					return null;

				return Path.Combine(DownloadsUrl, value + ".zip");
			}
			catch (Exception ex)
			{
				return null;
			}
		}

		static async Task<string> ParseCustom(string path, int firmwareCode)
		{
			try
			{
				if (File.Exists(path))
				{
					using (var reader = File.OpenText(path))
					{
						string line;
						// Reading stops at end of file or at the first blank line, and the first
						// matching line wins: for code 42, the line "42 show" yields "show".
						while (!string.IsNullOrEmpty(line = await reader.ReadLineAsync())){
							string[] lineParts = line.Split(' ');
							var linecode = string.Concat(lineParts.FirstOrDefault());
							var linezip = string.Concat(lineParts.LastOrDefault());
							if (Int32.TryParse(linecode, out int linecodeNum) && linecodeNum == firmwareCode){
								return linezip;
							}
						}
					}
				}
			}
			catch (Exception ex) { }
			finally
			{
				// The temporary file is deleted whether a match was found, none was, or an
				// exception was swallowed.
				if (File.Exists(path))
					File.Delete(path);
			}
			return null;
		}
	}
}
