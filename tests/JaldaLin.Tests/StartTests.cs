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
        private static string RunHost(string data, string commands, string link = "")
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
            using var host = Process.Start(start);
            host.StandardInput.Write(commands);
            host.StandardInput.Close();
            host.ErrorDataReceived += (s, e) => { };
            host.BeginErrorReadLine();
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
    }
}
