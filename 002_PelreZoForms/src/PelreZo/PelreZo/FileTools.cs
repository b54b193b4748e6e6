/*
 * Maps file names to full paths in the app data directory that holds the player's downloaded
 * content.
 */
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelreZo
{
	public static class FileTools
	{
		public static string RootFilePath => FileSystem.AppDataDirectory;

		public static string GetPath(string name)
		{
			// Null or empty names give "" rather than the root path.
			return string.IsNullOrEmpty(name) ? "" : Path.Combine(RootFilePath, name);
		}

		public static string ZipFilePath => GetPath("player.zip");
		public static string DownloadZipFilePath => GetPath("player.zip.download");
		public static string TxtFilePath => GetPath("download.txt");
	}
}
