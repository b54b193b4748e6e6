using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using JaldaLin;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

// The app's services are singletons (DataService, SelmerelContainer, Localization...): test classes run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JaldaLin.Tests
{
    internal static class TestDataFolder
    {
        [ModuleInitializer]
        internal static void Init()
        {
            Environment.SetEnvironmentVariable("JALDALIN_DATA", Path.Combine(Path.GetTempPath(), "jaldalin-tests-" + Guid.NewGuid()));
        }
    }

    [Collection("DataService")]
    public class DataTests
    {
        public DataTests()
        {
        }

        private static string NewDatabase()
        {
            var path = Path.Combine(Path.GetTempPath(), "jaldalin-" + Guid.NewGuid() + ".db");
            DataService.Instance.Initialize(path, null);
            return path;
        }

        private static IProgram NewProgram(string name, int page, int place)
        {
            var program = ProgramFactory.CreateProgram();
            program.SetDefaultValues();
            program.Name = name;
            program.IsTile = true;
            program.Position = TilePositionCalc.GetPosition(page, place);
            return program;
        }

        [Fact]
        public void TargetCreatedAndSelectedIsFoundAfterReopen()
        {
            var path = NewDatabase();
            var target = TargetFactory.Create();
            target.Name = "Stage left";
            DataService.Instance.AddSetTarget(target);
            DataService.Instance.SelectTarget(target);

            DataService.Instance.Initialize(path, null);

            var found = DataService.Instance.FindTarget(t => t.Name == "Stage left");
            Assert.True(found.IsSelected);
            Assert.Equal(TargetTypes.Set, found.Type);
            Assert.Single(DataService.Instance.GetSelectedTargets());
        }

        [Fact]
        public void ProgramsAndScenesListedByPageAndProgramCloned()
        {
            NewDatabase();
            var red = NewProgram("Red", 0, 0);
            red.SetColor(TrueColorFactory.RED, 0);
            DataService.Instance.SavePrograms(new[] { red, NewProgram("Blue", 1, 3) });
            var target = TargetFactory.Create();
            DataService.Instance.AddSetTarget(target);
            DataService.Instance.SaveLastProgram(red, new[] { target });
            int current = 0, count = 1;
            DataService.Instance.GenerateProgramPages(false, ref current, ref count);
            DataService.Instance.SaveScene(red, new[] { new SceneTarget { Target = target } });

            Assert.Equal(2, count);
            Assert.NotNull(DataService.Instance.GetProgramPage(1));

            var onPage1 = DataService.Instance.GetPrograms(false).Where(p => TilePositionCalc.GetPage(p.Position) == 1);
            Assert.Equal("Blue", onPage1.Single().Name);
            Assert.Equal(target.Id, DataService.Instance.GetScenePrograms(red).Single().SetId);
            var clone = DataService.CreateClonedProgram(DataService.Instance.GetProgram(red.UniqueId), false);
            Assert.Equal(red.UniqueId, clone.UniqueId);
            Assert.Equal(TrueColorFactory.RED.GetRGBInt(), clone.GetColor(0).GetRGBInt());
        }

        [Fact]
        public void OldDatabaseIsUpgraded()
        {
            NewDatabase();
            var connection = DataService.Instance.Connection;
            connection.Insert(new Target { Name = "Old", LastProgram = 7 });
            connection.Execute("PRAGMA user_version = 20");

            var version = connection.GetDatabaseVersion();
            Assert.True(connection.CanBeUpgraded(version));
            connection.UpgradeDatabase(version);
            connection.SetDatabaseVersion();

            Assert.Equal(-1, DataService.Instance.FindTarget(t => t.Name == "Old").LastProgram);
            Assert.Equal(SelmerelConnection.DB_VERSION, connection.GetDatabaseVersion());
        }

        [Fact]
        public void TooOldDatabaseIsReset()
        {
            NewDatabase();
            var connection = DataService.Instance.Connection;
            DataService.Instance.AddSetTarget(TargetFactory.Create());
            connection.Execute("PRAGMA user_version = 3");

            Assert.False(connection.CanBeUpgraded(connection.GetDatabaseVersion()));
            connection.ResetDatabase();

            Assert.Empty(DataService.Instance.GetAllTargets());
        }
    
        private static void SetupServices()
        {
            SelmerelContainer.Setup2(new ServiceCollection()
                .AddSingleton<IPrefService, PrefServiceImplementation>()
                .AddSingleton<ISelmerelMessaging, SelmerelMessagingImplementation>()
                .BuildServiceProvider());
        }

        [Fact]
        public void PreferenceIsReadBackByANewStore()
        {
            SetupServices();
            SelmerelPref.sp_tap_sync_interval = 1234;

            SetupServices();

            Assert.Equal(1234, SelmerelPref.sp_tap_sync_interval);
        }

        [Fact]
        public void MessagingDeliversUntilUnregistered()
        {
            SetupServices();
            var receiver = new object();
            var received = 0;
            SelmerelMessaging.Current.Register<string>(receiver, (r, m) => received++);

            SelmerelMessaging.Current.Send("first");
            SelmerelMessaging.Current.Unregister<string>(receiver);
            SelmerelMessaging.Current.Send("second");

            Assert.Equal(1, received);
        }
    }
}
