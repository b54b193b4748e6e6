// Stand-in for Xamarin.Android's Android.Content, Android.Content.PM and Android.App: context, intents, broadcast
// receivers, the application context and the activity, as part 007 uses them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string WifiService = "wifi";
        public const string ConnectivityService = "connectivity";
        public const string LocationService = "location";
        public const string PowerService = "power";
        public const string BluetoothService = "bluetooth";

        private static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> Receivers = new List<(BroadcastReceiver, IntentFilter)>();
        private static readonly Dictionary<string, Java.Lang.Object> Services = new Dictionary<string, Java.Lang.Object>();

        public Java.Lang.Object GetSystemService(string name)
        {
            lock (Services)
            {
                if (!Services.TryGetValue(name, out var service))
                {
                    service = name switch
                    {
                        WifiService => new Android.Net.Wifi.WifiManager(),
                        ConnectivityService => new Android.Net.ConnectivityManager(),
                        LocationService => new Android.Locations.LocationManager(),
                        PowerService => new Android.OS.PowerManager(),
                        BluetoothService => new Android.Bluetooth.BluetoothManager(),
                        _ => null
                    };
                    Services[name] = service;
                }
                return service;
            }
        }

        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (Receivers)
            {
                Receivers.Add((receiver, filter));
            }
            return null;
        }

        // Delivers the intent to every registered receiver whose filter names its action, one after the other.
        public void SendBroadcast(Intent intent)
        {
            List<BroadcastReceiver> targets;
            lock (Receivers)
            {
                targets = Receivers.Where(r => r.Filter.HasAction(intent.Action)).Select(r => r.Receiver).ToList();
            }
            Task.Run(() =>
            {
                foreach (var receiver in targets)
                {
                    receiver.OnReceive(this, intent);
                }
            });
        }

        // No other app is installed: the request is printed.
        public virtual void StartActivity(Intent intent)
        {
            Console.WriteLine($"[android] start activity: {intent}");
        }
    }

    public partial class Intent : Java.Lang.Object
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ExtraText = "android.intent.extra.TEXT";

        private readonly Dictionary<string, object> _extras = new Dictionary<string, object>();
        private ActivityFlags _flags;
        private string _type;
        private Android.Net.Uri _data;

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; set; }

        public static Intent CreateChooser(Intent target, string title)
        {
            var intent = new Intent("android.intent.action.CHOOSER");
            intent._extras["android.intent.extra.INTENT"] = target;
            intent._extras["android.intent.extra.TITLE"] = title;
            return intent;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            _flags |= flags;
            return this;
        }

        public Intent SetType(string type)
        {
            _type = type;
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            _data = data;
            _type = type;
            return this;
        }

        public Intent PutExtra(string name, string value) => Put(name, value);

        public Intent PutExtra(string name, int value) => Put(name, value);

        public Intent PutExtra(string name, short value) => Put(name, value);

        public Intent PutExtra(string name, Java.Lang.Object value) => Put(name, value);

        private Intent Put(string name, object value)
        {
            _extras[name] = value;
            return this;
        }

        public int GetIntExtra(string name, int defaultValue) => _extras.TryGetValue(name, out var v) && v is int i ? i : defaultValue;

        public short GetShortExtra(string name, short defaultValue) => _extras.TryGetValue(name, out var v) && v is short s ? s : defaultValue;

        public Java.Lang.Object GetParcelableExtra(string name) => _extras.TryGetValue(name, out var v) ? v as Java.Lang.Object : null;

        public override string ToString()
        {
            var extras = string.Join(", ", _extras.Select(e => $"{e.Key}={e.Value}"));
            return $"{Action} type:{_type} data:{_data} flags:{_flags} extras:[{extras}]";
        }
    }

    public class IntentFilter : Java.Lang.Object
    {
        private readonly List<string> _actions = new List<string>();

        public IntentFilter()
        {
        }

        public IntentFilter(string action)
        {
            AddAction(action);
        }

        public void AddAction(string action) => _actions.Add(action);

        public bool HasAction(string action) => _actions.Contains(action);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        NewTask = 0x10000000
    }

    public enum FileCreationMode
    {
        Private = 0
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Portrait = 1,
        User = 2
    }

    public class ApplicationInfo : Java.Lang.Object
    {
    }

    public class PackageInfo : Java.Lang.Object
    {
    }

    [Flags]
    public enum PackageManagerFlags
    {
        None = 0
    }
}

namespace Android.App
{
    public class Application : Android.Content.Context
    {
        public static Android.Content.Context Context { get; } = new Application();
    }

    public partial class Activity : Android.Content.Context
    {
        public Android.Content.PM.ScreenOrientation RequestedOrientation { get; set; } = Android.Content.PM.ScreenOrientation.Unspecified;

        // The app's private files folder: under $JALDALIN_DATA (default ~/.local/share/jaldalin), like the Essentials stand-in.
        public Java.IO.File FilesDir
        {
            get
            {
                var root = Environment.GetEnvironmentVariable("JALDALIN_DATA");
                if (string.IsNullOrEmpty(root))
                {
                    root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "jaldalin");
                }
                var dir = Path.Combine(root, "files");
                Directory.CreateDirectory(dir);
                return new Java.IO.File(dir);
            }
        }

        public Stream OpenFileOutput(string name, Android.Content.FileCreationMode mode)
        {
            return new FileStream(Path.Combine(FilesDir.ToString(), name), FileMode.Create, FileAccess.Write);
        }

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState)
        {
        }

        // The window hands each touch of the screen to the activity first; the base passes it on to the views
        // (false: the screen then gives it to the touched view).
        public virtual bool DispatchTouchEvent(Android.Views.MotionEvent ev) => false;
    }
}
