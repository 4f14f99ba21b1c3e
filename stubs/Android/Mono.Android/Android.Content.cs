// Stand-in for the Android.Content part of Mono.Android (Xamarin.Android, not available here): the app's
// Context on this host.
// Host hooks (no Android counterpart; the launcher calls them):
// - Context.RegisterResources(resourceClass, resDir): the head's Resource class (its nested String class maps
//   ids to names) and the folder holding values/strings.xml, read by GetString(int). PackageName is the
//   "package" of AndroidManifest.xml in the app's base directory (or its Properties folder), else the entry
//   assembly's name.
// - Context.SendBroadcast(intent) delivers the intent to every receiver registered for its action.
// Storage: files live under $DM_HOME/files (DM_HOME defaults to LocalApplicationData/DM).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Hardware.Usb;

namespace Android.Content
{
    /// <summary>
    /// All Context instances share the string table, the receiver list, the package name and the
    /// USB and activity managers. These are static and guarded by one lock, so whatever one
    /// instance registers, every other instance sees.
    /// </summary>
    public enum FileCreationMode
    {
        Private = 0
    }

    public abstract class Context : Java.Lang.Object
    {
        public const string ActivityService = "activity";
        public const string UsbService = "usb";
        public const string NotificationService = "notification";

        private static readonly object _lock = new object();
        private static readonly List<Tuple<BroadcastReceiver, IntentFilter, Context>> _receivers =
            new List<Tuple<BroadcastReceiver, IntentFilter, Context>>();
        private static Dictionary<int, string> _strings = new Dictionary<int, string>();
        private static string _packageName;
        private static UsbManager _usbManager;
        private static Android.App.ActivityManager _activityManager;

        protected Context()
        {
        }

        protected Context(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        /// <summary>
        /// Host hook: maps the ids of resourceClass's nested String class to the strings of
        /// resDir/values/strings.xml.
        /// </summary>
        public static void RegisterResources(Type resourceClass, string resDir)
        {
            var values = XDocument.Load(Path.Combine(resDir, "values", "strings.xml")).Root
                .Elements("string")
                .ToDictionary(e => (string)e.Attribute("name"), e => Unescape(e.Value));
            var strings = new Dictionary<int, string>();
            var stringClass = resourceClass.GetNestedType("String", BindingFlags.Public);
            if (stringClass != null)
            {
                foreach (var field in stringClass.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    if (values.TryGetValue(field.Name, out var value))
                    {
                        strings[(int)field.GetValue(null)] = value;
                    }
                }
            }
            lock (_lock)
            {
                _strings = strings;
            }
        }

        /// <summary>
        /// Host hook: delivers the intent to every registered receiver whose filter has its action.
        /// </summary>
        public static void SendBroadcast(Intent intent)
        {
            List<Tuple<BroadcastReceiver, IntentFilter, Context>> receivers;
            lock (_lock)
            {
                receivers = _receivers.Where(r => r.Item2.HasAction(intent.Action)).ToList();
            }
            foreach (var r in receivers)
            {
                r.Item1.OnReceive(r.Item3, intent);
            }
        }

        public virtual string GetString(int resId)
        {
            lock (_lock)
            {
                if (_strings.TryGetValue(resId, out var value))
                {
                    return value;
                }
            }
            // A missing id throws a plain Java.Lang.Throwable whose message names the exception,
            // whereas Android throws Resources.NotFoundException. Code that catches that specific
            // type will not catch this one.
            throw new Java.Lang.Throwable("Resources.NotFoundException: String resource ID #0x" + resId.ToString("x"));
        }

        public virtual string PackageName
        {
            get
            {
                lock (_lock)
                {
                    return _packageName ?? (_packageName = ReadPackageName());
                }
            }
        }

        public virtual Java.IO.File FilesDir => new Java.IO.File(MakeDir(Path.Combine(HomeDir(), "files")));

        public virtual Java.IO.File GetExternalFilesDir(string type)
        {
            // External storage is only a folder inside FilesDir here. A file written under
            // GetExternalFilesDir(null) can therefore be read back with OpenFileInput, unlike on
            // Android, where internal and external app storage are separate directories.
            var dir = FilesDir.AbsolutePath;
            return new Java.IO.File(type == null ? dir : MakeDir(Path.Combine(dir, type)));
        }

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            lock (_lock)
            {
                switch (name)
                {
                    case UsbService:
                        return _usbManager ?? (_usbManager = new UsbManager(HomeDir()));
                    case ActivityService:
                        return _activityManager ?? (_activityManager = new Android.App.ActivityManager());
                    case NotificationService:
                        return new Android.App.NotificationManager();
                    default:
                        return null;
                }
            }
        }

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (_lock)
            {
                _receivers.Add(Tuple.Create(receiver, filter, this));
            }
            return null;
        }

        public virtual Stream OpenFileInput(string name)
        {
            try
            {
                return new FileStream(Path.Combine(FilesDir.AbsolutePath, name), FileMode.Open, FileAccess.Read);
            }
            catch (FileNotFoundException ex)
            {
                throw new Java.IO.FileNotFoundException(ex.Message);
            }
        }

        public virtual Stream OpenFileOutput(string name, FileCreationMode mode)
        {
            return new FileStream(Path.Combine(FilesDir.AbsolutePath, name), FileMode.Create, FileAccess.Write);
        }

        private static string HomeDir()
        {
            var home = Environment.GetEnvironmentVariable("DM_HOME");
            if (string.IsNullOrEmpty(home))
            {
                home = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DM");
            }
            return MakeDir(home);
        }

        private static string MakeDir(string path)
        {
            Directory.CreateDirectory(path);
            return Path.GetFullPath(path);
        }

        private static string ReadPackageName()
        {
            foreach (var dir in new[] { AppContext.BaseDirectory, Path.Combine(AppContext.BaseDirectory, "Properties") })
            {
                var manifest = Path.Combine(dir, "AndroidManifest.xml");
                if (File.Exists(manifest))
                {
                    var package = (string)XDocument.Load(manifest).Root.Attribute("package");
                    if (!string.IsNullOrEmpty(package))
                    {
                        return package;
                    }
                }
            }
            return Assembly.GetEntryAssembly()?.GetName().Name;
        }

        private static string Unescape(string value)
        {
            return value.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\\\", "\\");
        }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryDefault = "android.intent.category.DEFAULT";

        private readonly Dictionary<string, object> _extras = new Dictionary<string, object>();

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public Intent(Intent o)
        {
            Action = o.Action;
            Data = o.Data;
            Component = o.Component;
            foreach (var extra in o._extras)
            {
                _extras[extra.Key] = extra.Value;
            }
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; set; }

        /// <summary>
        /// The activity the intent names (Android's ComponentName; its class here).
        /// </summary>
        public Type Component { get; }

        public Intent PutExtra(string name, Java.Lang.Object value)
        {
            _extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, bool value)
        {
            _extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            _extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name)
        {
            return _extras.TryGetValue(name, out var value) ? value as string : null;
        }

        public Java.Lang.Object GetParcelableExtra(string name)
        {
            return _extras.TryGetValue(name, out var value) ? value as Java.Lang.Object : null;
        }

        public bool GetBooleanExtra(string name, bool defaultValue)
        {
            return _extras.TryGetValue(name, out var value) && value is bool b ? b : defaultValue;
        }
    }

    public class IntentFilter : Java.Lang.Object
    {
        private readonly List<string> _actions = new List<string>();

        public IntentFilter(string action)
        {
            _actions.Add(action);
        }

        public bool HasAction(string action)
        {
            return _actions.Contains(action);
        }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }
}
