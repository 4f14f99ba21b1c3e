// Stand-in for the Android.App part of Mono.Android (Xamarin.Android, not available here): Application and
// Activity as plain Contexts, the manifest attributes (read by the launcher), ActivityManager, PendingIntent,
// Notification and NotificationManager.
// Host hooks (no Android counterpart; the launcher calls them, as Android's framework does):
// Activity.PerformCreate(bundle) runs OnCreate, Activity.PerformNewIntent(intent) runs OnNewIntent,
// Activity.PerformStop() (the Home key) runs OnPause and OnStop, Activity.PerformRestart() (back to the front)
// runs OnResume; NotificationManager.Posted gets each notification the app posts.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    public class Application : Context
    {
        private static Context _context;

        public Application()
        {
            _context = this;
        }

        protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            _context = this;
        }

        /// <summary>
        /// The application's context: the Application the launcher created (a plain one if none was).
        /// </summary>
        public static Context Context => _context ?? new Application();

        public virtual void OnCreate()
        {
        }
    }

    public class Activity : Context
    {
        public Intent Intent { get; set; }

        public Android.Views.Window Window { get; } = new Android.Views.Window();

        public bool IsFinishing { get; private set; }

        /// <summary>
        /// Host hook: whether the app is on the screen (not sent to the background by PerformStop).
        /// </summary>
        public static bool InForeground { get; private set; } = true;

        public virtual void SetTheme(int resid)
        {
        }

        public virtual void Finish()
        {
            IsFinishing = true;
        }

        /// <summary>
        /// Host hook: runs OnCreate, as Android does when it starts the activity.
        /// </summary>
        public void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Host hook: hands a new intent to the running activity (single-top), as Android does.
        /// </summary>
        public void PerformNewIntent(Intent intent)
        {
            OnNewIntent(intent);
        }

        /// <summary>
        /// Host hook: the Home key: the activity is paused and stopped, the app is in the background.
        /// </summary>
        public void PerformStop()
        {
            if (InForeground)
            {
                OnPause();
                OnStop();
                InForeground = false;
            }
        }

        /// <summary>
        /// Host hook: the app comes back to the front: its stopped activity resumes.
        /// </summary>
        public void PerformRestart()
        {
            if (!InForeground)
            {
                InForeground = true;
                OnResume();
            }
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnResume()
        {
        }
    }

    public enum Importance
    {
        Foreground = 100,
        Background = 400
    }

    public class ActivityManager : Java.Lang.Object
    {
        /// <summary>
        /// This process, in the foreground unless the app was sent to the background.
        /// </summary>
        public IList<RunningAppProcessInfo> RunningAppProcesses => new List<RunningAppProcessInfo>
        {
            new RunningAppProcessInfo
            {
                ProcessName = Application.Context.PackageName,
                Importance = Activity.InForeground ? Importance.Foreground : Importance.Background
            }
        };

        public class RunningAppProcessInfo : Java.Lang.Object
        {
            public string ProcessName { get; set; }

            public Importance Importance { get; set; }
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        private PendingIntent(Context context, Intent intent)
        {
            Context = context;
            Intent = intent;
        }

        internal Context Context { get; }

        /// <summary>
        /// Host hook: the intent it sends (the launcher starts the activity it names).
        /// </summary>
        public Intent Intent { get; }

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent(context, new Intent(intent));
        }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent(context, new Intent(intent));
        }
    }

    public class Notification : Java.Lang.Object
    {
        public string Title { get; private set; }

        public string Text { get; private set; }

        public int Icon { get; private set; }

        public PendingIntent ContentIntent { get; private set; }

        public class Builder : Java.Lang.Object
        {
            private readonly Notification _notification = new Notification();

            public Builder(Context context)
            {
            }

            public Builder SetContentTitle(string title)
            {
                _notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                _notification.Text = text;
                return this;
            }

            public Builder SetSmallIcon(int icon)
            {
                _notification.Icon = icon;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                _notification.ContentIntent = intent;
                return this;
            }

            public Notification Build()
            {
                return _notification;
            }
        }
    }

    public class NotificationManager : Java.Lang.Object
    {
        /// <summary>
        /// Host hook: the device's notification area (the launcher prints each notification and taps it).
        /// </summary>
        public static Action<int, Notification> Posted { get; set; }

        public void Notify(int id, Notification notification)
        {
            Posted?.Invoke(id, notification);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Icon { get; set; }

        public bool UsesCleartextTraffic { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public string Name { get; set; }

        public string Icon { get; set; }

        public string Theme { get; set; }

        public bool MainLauncher { get; set; }

        public LaunchMode LaunchMode { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }

        public bool AlwaysRetainTaskState { get; set; }

        public bool StateNotNeeded { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }

        public string[] Categories { get; set; }

        public string DataScheme { get; set; }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// The host reports Lollipop, the first level with the calls the app makes on newer devices.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Lollipop;
        }
    }
}

namespace Android.Views
{
    // The console screen draws no status bar and no window background, so these change nothing.
    public class Window : Java.Lang.Object
    {
        public void SetStatusBarColor(Android.Graphics.Color color)
        {
        }

        public void SetBackgroundDrawableResource(int resId)
        {
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        private readonly int _argb;

        public Color(int argb)
        {
            _argb = argb;
        }

        /// <summary>
        /// Parses #RRGGBB or #AARRGGBB.
        /// </summary>
        public static Color ParseColor(string colorString)
        {
            if (colorString != null && colorString.StartsWith("#") && (colorString.Length == 7 || colorString.Length == 9))
            {
                var value = Convert.ToUInt32(colorString.Substring(1), 16);
                if (colorString.Length == 7)
                {
                    value |= 0xFF000000;
                }
                return new Color(unchecked((int)value));
            }
            throw new ArgumentException("Unknown color");
        }
    }
}

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object
    {
        public abstract string Scheme { get; }

        public abstract string Host { get; }

        public static Uri Parse(string uriString)
        {
            return new StringUri(uriString);
        }

        private sealed class StringUri : Uri
        {
            private readonly string _value;

            public StringUri(string value)
            {
                _value = value;
            }

            public override string Scheme
            {
                get
                {
                    var colon = _value.IndexOf(':');
                    return colon > 0 ? _value.Substring(0, colon) : null;
                }
            }

            public override string Host =>
                System.Uri.TryCreate(_value, UriKind.Absolute, out var uri) ? uri.Host : null;

            public override string ToString()
            {
                return _value;
            }
        }
    }
}
