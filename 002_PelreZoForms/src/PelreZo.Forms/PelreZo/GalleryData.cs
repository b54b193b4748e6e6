/*
 * Builds the gallery list from files in the app data root in two passes. The first pass prepares
 * content: a zip found there is extracted after other files are cleared; otherwise each line of a
 * download list is fetched, and any zip it brings is extracted. Failures in this pass break into
 * an attached debugger and are otherwise dropped. The second pass reads the config file into
 * GalleryItems, adds unlisted mp4 files and resolves thumbnails, logging problems into the
 * returned Log instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PelreZo
{
	public class GalleryData : List<GalleryItem>
	{
		public string Log { get; set; }
	}

	public static class GalleryIO
	{
		public static bool HasConfig()
		{
			return !string.IsNullOrEmpty(new FileFinder().GetConfig());
		}

		public static async Task<GalleryData> Reload(Action<string> feedback = null, IProgress<DownloadBytesProgress> progessReporter = null)
		{
			var log = new StringBuilder();
			var data = new GalleryData();

			try
			{
				feedback?.Invoke("Initialization...");

				var container = new FileFinder();
				var zipFileName = container.FindZip();
				var downloadConfigFile = container.FindDownloadConfig();
				if (zipFileName != null)
				{
					container.CleanBeforeUnzip();
					await ExtractZip(zipFileName, feedback);
				}
				else if (downloadConfigFile != null)
				{
					// Needs a MainPage to show the prompt; the answer decides whether everything
					// but the download list is deleted before fetching.
					var removeOldFile = await Application.Current.MainPage.DisplayAlert("Selmerel Exhibition Player",
																						"Remove all files before downloading?",
																						"Yes", "No");
					if (removeOldFile)
						container.CleanAllExceptDownload();

					if (!string.IsNullOrEmpty(downloadConfigFile))
					{
						var downloadConfigPath = Path.Combine(FileTools.RootFilePath, downloadConfigFile);
						var lines = File.ReadAllLines(downloadConfigPath);
						foreach (var rawLink in lines)
						{
							var link = rawLink.Contains("http") ? rawLink : "http://" + DownloadHelper.BASE_URL + "/" + rawLink;
							var filename = Path.GetFileName(rawLink);
							await DownloadHelper.CreateDownloadTask(link, FileTools.GetPath(filename), progessReporter);

							// FindZip refreshes the listing and ExtractZip deletes the archive, so
							// each zip is extracted once even though this runs after every line.
							var zipFileFinish = container.FindZip();
							if (zipFileFinish != null)
							{
								await ExtractZip(zipFileFinish, feedback);
							}
						}
						File.Delete(downloadConfigPath);
					}
				}
			}
			catch (Exception ex)
			{
				Debugger.Break();
			}

			try
			{
				feedback?.Invoke("Reading files...");

				var container = new FileFinder();

				var configFile = container.GetConfig();
				if (configFile == null)
					log.AppendLine("Config file not found!");
				else
				{
					log.AppendLine("Config file found:" + configFile);
					var lines = File.ReadAllLines(Path.Combine(FileTools.RootFilePath, configFile));
					foreach (var rawLine in lines)
					{
						if (rawLine.StartsWith("#"))
							continue;

						var videoRaw = "";
						var thumbnailRaw = "";
						var nextRaw = "";

						// Each line has the form video;thumbnail;next: "intro;intro.png;loop"
						// gives Video "intro.mp4" if that file exists and Next "loop.mp4", with
						// the thumbnail resolved later.
						var lineItems = rawLine.Trim().Split(new[] { ';' });
						if (lineItems.Length >= 1)
							videoRaw = lineItems[0].Trim();
						if (lineItems.Length >= 2)
							thumbnailRaw = lineItems[1].Trim();
						if (lineItems.Length >= 3)
							nextRaw = lineItems[2].Trim();

						if (string.IsNullOrEmpty(videoRaw))
							continue;

						var video = container.GetVideo(videoRaw);
						if (video == null)
						{
							log.AppendLine("Config video file '" + videoRaw + "' not found.");
							continue;
						}

						var next = container.GetVideo(nextRaw);
						// A missing next video is logged only when one was named; the item is
						// still added with Next null.
						if (next == null && !string.IsNullOrEmpty(nextRaw))
						{
							log.AppendLine("Next '" + nextRaw + "' for '" + video + "' not found.");
						}

						var item = new GalleryItem
						{
							Video = video,
							Thumbnail = thumbnailRaw,
							Next = next
						};
						data.Add(item);
					}
				}

				// Config items come first, so listed mp4 files keep their config settings and the
				// rest are appended in listing order.
				foreach (var video in container.GetVideoFiles().ToList())
				{
					var inData = data.FirstOrDefault(i => i.Video.Equals(video));
					if (inData == null)
					{
						log.AppendLine("Auto added not config video: " + video + ".");

						inData = new GalleryItem { Video = video };
						data.Add(inData);
					}
				}

				foreach (var galleryItem in data)
				{
					galleryItem.Thumbnail = container.GetThumbnail(galleryItem.Video, galleryItem.Thumbnail);
					if (string.IsNullOrEmpty(galleryItem.Thumbnail))
					{
						log.AppendLine("Thumbnail file for video '" + galleryItem.Video + "' not found.");
					}
				}
			}
			catch (Exception ex)
			{
				log.AppendLine("EXCEPTION:" + ex.Message);
			}
			finally
			{
				data.Log = log.ToString();
			}
			return data;
		}

		/// <summary>
		/// The two-argument ExtractToDirectory throws when a target file already exists, which is
		/// why Reload clears other files before its first extraction. The archive is deleted only
		/// after extraction succeeds.
		/// </summary>
		private static async Task ExtractZip(string zip, Action<string> feedback = null)
		{
			var zipPath = Path.Combine(FileTools.RootFilePath, zip);

			feedback?.Invoke("Extracting zip archive...");
			await Task.Run(() =>
			{
				ZipFile.ExtractToDirectory(zipPath, FileTools.RootFilePath);
			});
			File.Delete(zipPath);
		}
	}

	public class GalleryItem
	{
		public string Video { get; set; }
		public string Thumbnail { get; set; }
		public string Next { get; set; }

		public override string ToString()
		{
			return "Video:" + Video + "\nThumbnail:" + Thumbnail + "\nNext:" + Next;
		}

		public string VideoPath => FileTools.GetPath(Video);
		public string ThumbnailPath => FileTools.GetPath(Thumbnail);
		public string NextPath => FileTools.GetPath(Next);
	}
}
