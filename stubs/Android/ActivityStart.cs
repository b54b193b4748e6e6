// Stand-in for the part of Android that starts an app: the launcher picks the activity marked MainLauncher in the
// app, gives it the Intent it was opened with (a link or a file, or none) and calls OnCreate, as the OS does.
using System;
using System.Linq;
using System.Reflection;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    public partial class Activity
    {
        public Android.Content.Intent Intent { get; set; }

        // The OS starts the app's main launcher activity; null when the app has none.
        public static Activity Launch(Assembly app, Android.Content.Intent intent)
        {
            var type = app.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            if (type == null)
                return null;
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent ?? new Android.Content.Intent(Android.Content.Intent.ActionMain);
            activity.OnCreate(null);
            return activity;
        }
    }
}

namespace Android.Content
{
    public partial class Intent
    {
        public const string ActionMain = "android.intent.action.MAIN";

        public Android.Net.Uri Data => _data;

        public Intent SetData(Android.Net.Uri data)
        {
            _data = data;
            return this;
        }
    }
}

namespace Android.Net
{
    public partial class Uri
    {
        // The path of the link; for a file:// link, the file.
        public string Path => System.Uri.TryCreate(_value, UriKind.Absolute, out var u) ? (u.IsFile ? u.LocalPath : u.AbsolutePath) : _value;
    }
}
