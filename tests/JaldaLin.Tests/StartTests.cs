using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace JaldaLin.Tests
{
    // The start runs as `dotnet run --project host` runs it, in a process of its own: the app's singletons and
    // background work (downloads, reconnects) stay out of the other tests.
    public class StartTests
    {
        // the host with its standard input open for commands
        internal static Process StartHost(string data, string link = "")
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "JaldaLin.sln")))
                dir = dir.Parent;
            var config = new DirectoryInfo(Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory)).Parent.Name;
            var start = new ProcessStartInfo("dotnet", Path.Combine(dir.FullName, "host", "bin", config, "net10.0", "JaldaLin.Host.dll") + " " + link)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.Environment["JALDALIN_DATA"] = data;
            var host = Process.Start(start);
            host.ErrorDataReceived += (s, e) => { };
            host.BeginErrorReadLine();
            return host;
        }

        private static string RunHost(string data, string commands, string link = "")
        {
            using var host = StartHost(data, link);
            host.StandardInput.Write(commands);
            host.StandardInput.Close();
            var output = host.StandardOutput.ReadToEnd();
            Assert.True(host.WaitForExit(60000));
            return output;
        }

        [Fact]
        public void HostStartsTheAppOnTheCorePageTabsChangeAndTheNextStartOpensItsDatabase()
        {
            var data = Path.Combine(Path.GetTempPath(), "jaldalin-start-" + Guid.NewGuid());
            var first = RunHost(data, "wait 2\ntap #targetstab_button\nquit\n");
            Assert.Contains("page: SelmerelCorePage", first);
            Assert.Contains("#navbar_mode", first); // the targets tab's toolbar
            var database = Assert.Single(Directory.GetFiles(Path.Combine(data, "databases")));
            var size = new FileInfo(database).Length;

            var second = RunHost(data, "wait 2\nquit\n");
            Assert.Contains("page: SelmerelCorePage", second);
            Assert.DoesNotContain("! ", second);
            Assert.True(new FileInfo(database).Length >= size);
        }

        // a link that starts the app is kept until the core page is up, which then shows the lights to configure
        [Fact]
        public void BlackoutLinkThatStartsTheAppShowsTheBlackoutBanner()
        {
            var data = Path.Combine(Path.GetTempPath(), "jaldalin-start-" + Guid.NewGuid());
            var output = RunHost(data, "wait 2\nquit\n", "\"asteranext://blackout?addr=1,10&name=A,B\"");
            Assert.Contains("Please, select 2 lights", output);
            Assert.DoesNotContain("unable to recognize", output);
        }

        // a scan tool link that starts the app opens the tool once the splash has started the app
        [Fact]
        public void ScanToolLinkThatStartsTheAppIsOnTopAfterTheSplash()
        {
            var data = Path.Combine(Path.GetTempPath(), "jaldalin-start-" + Guid.NewGuid());
            var output = RunHost(data, "wait 2\nquit\n", "\"asteranext://scantool?order\"");
            Assert.Contains("finishing splash", output);
            Assert.Contains("page: ScanPage", output.Substring(output.LastIndexOf("==== screen")));
        }

        // Backup and Restore → a new backup, then a program added; Restore Backup → OK: the splash restores the backup
        [Fact]
        public void BackupRestoredThroughItsConfirmationTakesBackWhatCameAfter()
        {
            var data = Path.Combine(Path.GetTempPath(), "jaldalin-start-" + Guid.NewGuid());
            var output = RunHost(data, "wait 2\ntap #hamburger_button\ntap APP SETTINGS\ntap Backup and Restore\ntap 2\ntap OK\nback\n"
                + "tap #hamburger_button\ntap 1\ntap 3\ntap Auto place\ntap #hamburger_button\ntap Backup and Restore\ntap Restore Backup\ntap OK\nwait 1\nquit\n");
            var restored = output.Substring(output.LastIndexOf("> tap OK"));
            Assert.Contains("tile: New Program", output.Substring(output.IndexOf("> tap Auto place")));
            Assert.Contains("finishing splash", restored);
            Assert.Contains("page: SelmerelCorePage", restored);
            Assert.DoesNotContain("New Program", restored);
        }
    }
}
