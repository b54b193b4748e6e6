using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using JalreZo;
using Microsoft.Extensions.DependencyInjection;
using PelreZo;
using SkiaSharp;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing;
using Xunit;

namespace JaldaLin.Tests
{
    [Collection("DataService")]
    public class ModesTests
    {
        public class SoundRecorder : DispatchProxy
        {
            public static int Played;
            protected override object Invoke(MethodInfo method, object[] args) { if (method.Name == "PlaySound") Played++; return null; }
        }

        public ModesTests()
        {
            SelmerelContainer.Setup2(new ServiceCollection()
                .AddSingleton<IPrefService, PrefServiceImplementation>()
                .AddSingleton<ISelmerelMessaging, SelmerelMessagingImplementation>()
                .AddSingleton(DispatchProxy.Create<INativeService, SoundRecorder>())
                .BuildServiceProvider());
        }

        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private static void WaitFor(Func<bool> done)
        {
            for (var i = 0; i < 100 && !done(); i++) Thread.Sleep(100);
            Assert.True(done());
        }

        [Fact]
        public void ScanTool_AddsScannedCodeToOrderAndExportsIt()
        {
            var pixels = new BarcodeWriterPixelData { Format = BarcodeFormat.QR_CODE, Options = new ZXing.Common.EncodingOptions { Width = 200, Height = 200 } }.Write("024-0000001");
            var camera = Path.Combine(Path.GetTempPath(), "jaldalin-camera-" + Guid.NewGuid() + ".png");
            using (var bitmap = new SKBitmap(new SKImageInfo(pixels.Width, pixels.Height, SKColorType.Bgra8888, SKAlphaType.Premul)))
            {
                Marshal.Copy(pixels.Pixels, 0, bitmap.GetPixels(), pixels.Pixels.Length);
                File.WriteAllBytes(camera, bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray());
            }
            Environment.SetEnvironmentVariable("JALDALIN_CAMERA", camera);

            var page = new ScanPage();
            page.Init(() => { });
            ((Grid)page.Content).Children.OfType<ImageScanButton>().Last().SendClicked();

            WaitFor(() => SoundRecorder.Played == 1); // the OK beep follows the added item
            Assert.Equal("AX10", Data.Current.Items.First(i => i.Barcode == "024-0000001").Name);
            page.StopScan();

            Data.Export();
            var csv = File.ReadAllText(Path.Combine(FileSystem.AppDataDirectory, "selmerel_order.csv"));
            Assert.Contains("AX10\t024-0000001", csv);
        }

        [Fact]
        public void ScanTool_RefusesMalformedAndRepeatedCodes()
        {
            var order = new CustomerOrder { Code = "", Items = new System.Collections.Generic.List<Item>() };
            Assert.False(order.AddItem2("24-0000001"));
            Assert.True(order.AddItem2("038-0202801"));
            Assert.False(order.AddItem2("038-0202801"));
            Assert.Equal("FP1-BTB", order.Items.Single().Name);
        }

        [Fact]
        public void Player_ListsAndPlaysTheGalleryOfADownloadedZip()
        {
            var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            {
                foreach (var (name, text) in new[] { ("config.txt", "intro;intro.jpg"), ("intro.mp4", "video"), ("intro.jpg", "image") })
                    using (var w = new StreamWriter(archive.CreateEntry(name).Open())) w.Write(text);
            }
            var port = FreePort();
            var server = new HttpListener();
            server.Prefixes.Add($"http://127.0.0.1:{port}/");
            server.Start();
            Task.Run(async () =>
            {
                var context = await server.GetContextAsync();
                context.Response.ContentLength64 = zip.Length;
                context.Response.OutputStream.Write(zip.ToArray());
                context.Response.Close();
            });
            SelmerelPref.player_base_url = $"127.0.0.1:{port}";

            var page = new PlayerPage();
            new Application().MainPage = page;
            page.Init(null);
            page.OpenUrl("gallery.zip");

            var gallery = ((StackLayout)page.Content).Children.OfType<GalleryItemCollectionView>().Single();
            WaitFor(() => gallery.ItemsSource != null);
            server.Stop();
            var item = (GalleryItemView)gallery.ItemViews.Single();
            Assert.Equal("intro.mp4", ((GalleryItem)item.BindingContext).Video);

            item.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(item);
            var media = ((StackLayout)page.Content).Children.OfType<MediaElement>().Single();
            Assert.True(media.IsPlaying);
            Assert.Equal(FileTools.GetPath("intro.mp4"), media.Source.ToString());
        }

        [Fact]
        public async Task Player_FindsVideoAndThumbnailNamedWithParentheses()
        {
            var files = new[] { ("config.txt", "Intro (1);Intro (1).jpg"), ("Intro (1).mp4", "video"), ("Intro (1).jpg", "image") };
            foreach (var (name, text) in files)
                File.WriteAllText(FileTools.GetPath(name), text);

            var data = await GalleryIO.Reload();
            foreach (var (name, _) in files)
                File.Delete(FileTools.GetPath(name));

            Assert.DoesNotContain("'Intro (1)' not found", data.Log);
            Assert.Equal("Intro (1).jpg", data.Single(i => i.Video == "Intro (1).mp4").Thumbnail);
        }

        [Fact]
        public async Task RemoteControl_ServesTheTargetsPageOnLoopback()
        {
            if (Localization.Current == null) Localization.Init("en", "en");
            DataService.Instance.Initialize(Path.Combine(Path.GetTempPath(), "jaldalin-" + Guid.NewGuid() + ".db"), null);
            var target = TargetFactory.Create();
            target.Name = "Stage left";
            DataService.Instance.AddSetTarget(target);
            DataService.Instance.SelectTarget(target);
            SelmerelPref.remotecontrol_port = FreePort();

            var remote = new RemoteControl();
            remote.Start();
            try
            {
                Assert.StartsWith("http://127.0.0.1:", remote.GetUrl());
                var page = await (await new HttpClient().GetAsync(remote.GetUrl())).Content.ReadAsStringAsync();
                Assert.Contains("bg-primary text-white", page);
                Assert.Contains("<h4>Stage left</h4>", page);
                Assert.Contains($"api_targets_select('{target.Id}')", page);
                var picture = await new HttpClient().GetAsync(remote.GetUrl() + page.Split("src=\"/")[1].Split('"')[0]);
                Assert.Equal(HttpStatusCode.OK, picture.StatusCode); // the target's picture
            }
            finally
            {
                remote.Stop();
            }
            Assert.False(remote.IsStarted);
        }
    }
}
