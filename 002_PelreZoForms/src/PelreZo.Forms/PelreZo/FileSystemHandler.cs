/*
 * Finds and deletes files in the app data root by name, using a snapshot of file names taken at
 * construction. FindZip and CleanAllExceptDownload refresh the snapshot first, while the other
 * lookups read it as it stands. The clean-up methods remove deleted names from the snapshot, so
 * later lookups stay consistent. All matching is case-insensitive regex.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace PelreZo
{
	public class FileFinder
	{
		private List<string> _names;

		public FileFinder()
		{
			var dInfo = new DirectoryInfo(FileTools.RootFilePath);
			_names = dInfo.EnumerateFiles().Select(f => f.Name).ToList();
		}

		private void RefreshNames()
		{
			var dInfo = new DirectoryInfo(FileTools.RootFilePath);
			_names = dInfo.EnumerateFiles().Select(f => f.Name).ToList();
		}

		public string FindZip()
		{
			RefreshNames();

			return _names.FirstOrDefault(n => RegexIsMatch(n, ".zip$"));
		}

		/// <summary>
		/// Uses the snapshot without refreshing and deletes every non-zip file in it, so the
		/// archive found by FindZip survives.
		/// </summary>
		public void CleanBeforeUnzip()
		{
			foreach (var name in _names.Where(n => !RegexIsMatch(n, ".zip$")).ToList())
			{
				File.Delete(Path.Combine(FileTools.RootFilePath, name));
				_names.Remove(name);
			}
		}

		public string FindDownloadConfig()
		{
			return _names.FirstOrDefault(n => RegexIsMatch(n, "download.txt$"));
		}

		public void CleanAllExceptDownload()
		{
			RefreshNames();
			foreach (var name in _names.Where(n => !RegexIsMatch(n, "download.txt")).ToList())
			{
				File.Delete(Path.Combine(FileTools.RootFilePath, name));
				_names.Remove(name);
			}
		}
		public string GetConfig()
		{
			return _names.FirstOrDefault(n => RegexIsMatch(n, "^config.*\\.txt$"));
		}

		public string GetVideo(string name)
		{
			// A bare name gets ".mp4": "intro" matches only a file named "intro.mp4", in any
			// letter case.
			name = Path.HasExtension(name) ? name : name + ".mp4";
			return _names.FirstOrDefault(n => RegexIsMatch(n, "^" + Regex.Escape(name) + "$"));
		}

		public IEnumerable<string> GetVideoFiles()
		{
			return _names.Where(n => RegexIsMatch(n, "\\.mp4$"));
		}

		public string GetThumbnail(string video, string name)
		{
			if (string.IsNullOrEmpty(name))
				name = Path.GetFileNameWithoutExtension(video);

			if (Path.HasExtension(name))
				return _names.FirstOrDefault(n => RegexIsMatch(n, "^" + Regex.Escape(name) + "$"));

			// Without an extension, ".jpg" is preferred over ".png": for video "intro.mp4" and no
			// name, "intro.jpg" is tried, then "intro.png".
			var result = _names.FirstOrDefault(n => RegexIsMatch(n, "^" + Regex.Escape(name) + "\\.jpg$"));
			return result ?? _names.FirstOrDefault(n => RegexIsMatch(n, "^" + Regex.Escape(name) + "\\.png$"));
		}

		private bool RegexIsMatch(string input, string pattern)
		{
			const RegexOptions options = RegexOptions.CultureInvariant | RegexOptions.IgnoreCase;
			return Regex.IsMatch(input, pattern, options);
		}
	}
}
