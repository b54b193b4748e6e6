using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using JaldaLin;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace JaldaLin.Tests
{
    [Collection("DataService")]
    public class FirmwareTests
    {
        private const string Ax1 = "AX1_LPC4330_5.9.0.U_SELMEREL_2019-10-25_15-14.FR2";
        private const string Ax3 = "AX3_LPC4330_5.9.0.U_SELMEREL_2019-10-25_15-13.FR2";
        private readonly List<string> _hits = new List<string>();

        public FirmwareTests()
        {
            if (SelmerelContainer.Current == null)
                SelmerelContainer.Setup2(new ServiceCollection().AddSingleton<IPrefService, PrefServiceImplementation>().BuildServiceProvider());
            DataService.Instance.Initialize(Path.Combine(Path.GetTempPath(), "jaldalin-" + Guid.NewGuid() + ".db"), null);
            ProductRepositoryHelper.Init();
        }

        // A small file server on 127.0.0.1 that the download_server preference points at.
        private HttpListener Serve(Dictionary<string, byte[]> files)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var context = await listener.GetContextAsync();
                    var path = context.Request.Url.AbsolutePath;
                    lock (_hits) _hits.Add(path);
                    context.Response.StatusCode = files.TryGetValue(path, out var data) ? 200 : 404;
                    context.Response.ContentLength64 = data?.Length ?? 0;
                    context.Response.OutputStream.Write(data ?? new byte[0]);
                    context.Response.Close();
                }
            });
            SelmerelPref.download_server = $"http://127.0.0.1:{port}";
            return listener;
        }

        // as UpdatePage does: the background downloader pauses, the foreground one runs
        private static Task Download()
        {
            DownloadManager.AbortAndPause();
            return ForegroundDownloader.Download(new Progress<DownloadProgressArgs>(), CancellationToken.None);
        }

        [Fact]
        public async Task FirmwareFromServerLandsInFolderAsLatestAndIsNotFetchedAgain()
        {
            using var server = Serve(new Dictionary<string, byte[]>
            {
                ["/firmwares/current/index.txt"] = Encoding.ASCII.GetBytes("# current\n" + Ax1 + "\n"),
                ["/firmwares/current/" + Ax1] = new byte[] { 5, 9, 0, ProductId.AX1_35, 1, 0xAA },
            });

            await Download();
            Assert.True(File.Exists(Path.Combine(SelmerelFileTools.FirmwaresCurrentDirectory, Ax1)));
            Assert.Equal("5.9.0", ProductRepository.GetProduct(ProductId.AX1_35, 1).Firmwares.GetLatest().VersionStringUser);

            await Download();
            Assert.Single(_hits, h => h.EndsWith(".FR2"));
        }

        [Fact]
        public async Task FailedDownloadLeavesNoFirmware()
        {
            using var server = Serve(new Dictionary<string, byte[]>
            {
                ["/firmwares/current/index.txt"] = Encoding.ASCII.GetBytes(Ax3 + "\n"),
            });

            await Download();

            Assert.Contains("/firmwares/current/" + Ax3, _hits);
            Assert.Empty(Directory.GetFiles(SelmerelFileTools.FirmwaresCurrentDirectory, "AX3_*"));
        }

        // a download broken off in an earlier run left its part behind: the new download replaces it, not appends to it
        [Fact]
        public async Task LeftoverPartOfAnEarlierDownloadIsReplaced()
        {
            var firmware = new byte[] { 5, 9, 0, 27, 1, 0xAA };
            using var server = Serve(new Dictionary<string, byte[]>
            {
                ["/firmwares/current/index.txt"] = Encoding.ASCII.GetBytes(Ax3 + "\n"),
                ["/firmwares/current/" + Ax3] = firmware,
            });
            var path = Path.Combine(SelmerelFileTools.FirmwaresCurrentDirectory, Ax3);
            Directory.CreateDirectory(SelmerelFileTools.FirmwaresCurrentDirectory);
            File.WriteAllBytes(path + DownloadHelper.DOWNLOADED, new byte[] { 5, 9 });
            try
            {
                await Download();
                Assert.Equal(firmware, File.ReadAllBytes(path));
            }
            finally
            {
                File.Delete(path);
                File.Delete(path + DownloadHelper.DOWNLOADED);
                ProductRepositoryHelper.Init();
            }
        }
    }
}
