// Stand-in for Android's part in running the app (the device's process start and activity manager, not
// available here); compiled into the head. It does only what Android does: registers the head's resources,
// creates the [Application] class and calls its OnCreate, then creates the MainLauncher activity and calls its
// OnCreate, all on the main thread of the console screen, which then runs until `quit` or the end of input.
// Host commands: `link <url>` delivers a view intent to the activity whose intent filter has the link's
// scheme (a single-top activity that runs gets it in OnNewIntent); `push <json>` delivers a push message's
// data to the app's Application (Common.CoreDroid.MainApplicationBase.OnMessageReceived); `home` sends the app
// to the background and `open` brings it back; a notification the app posts is printed with its id, and
// `notification N` taps it: its intent goes to the activity it names, as a link's does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms.Platform.Android;

namespace Android.Host
{
    public static class Launcher
    {
        private const string ActionMain = "android.intent.action.MAIN";

        private static Application _application;
        private static Activity _activity;
        private static Type _resourceType;
        private static readonly Dictionary<int, Notification> _notifications = new Dictionary<int, Notification>();

        public static int Main(string[] args)
        {
            var assembly = Assembly.GetEntryAssembly();
            var types = assembly.GetTypes();
            var applicationType = types.FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>() != null);
            var activityType = types.FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            _resourceType = types.FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("String") != null);
            if (activityType == null)
            {
                Console.Error.WriteLine("No activity with MainLauncher = true in " + assembly.GetName().Name);
                return 1;
            }

            // As on Android, the app's ApplicationData folder is .config in its files folder (XDG_CONFIG_HOME here).
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateDirectory(Path.Combine(Application.Context.FilesDir.AbsolutePath, ".config")).FullName);

            ConsoleScreen.AddCommand("link", "link <url>         open a link: a view intent to the app's activity for its scheme", link);
            ConsoleScreen.AddCommand("push", "push <json>        a push message with this data arrives, e.g. push {\"message\":\"New task\",\"TASKID\":5}", push);
            ConsoleScreen.AddCommand("home", "home               the Home key: the app goes to the background", arg => _activity.PerformStop());
            ConsoleScreen.AddCommand("open", "open               the app's icon: the app comes back to the front", arg => _activity.PerformRestart());
            ConsoleScreen.AddCommand("notification", "notification N     tap the app's notification N: its intent goes to the activity it names", notification);
            NotificationManager.Posted = posted;

            ConsoleScreen.Run(() =>
            {
                if (_resourceType != null)
                {
                    Context.RegisterResources(_resourceType, Path.Combine(AppContext.BaseDirectory, "Resources"));
                }

                _application = applicationType != null
                    ? (Application)Activator.CreateInstance(applicationType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer }, null)
                    : new Application();
                _application.OnCreate();

                _activity = (Activity)Activator.CreateInstance(activityType);
                _activity.Intent = new Intent(ActionMain);
                _activity.PerformCreate(null);
            });
            return 0;
        }

        /// <summary>
        /// As Android resolves a view intent: the activity whose intent filter has the view action and the
        /// link's scheme gets it; a single-top activity that runs gets it as a new intent.
        /// </summary>
        private static void link(string url)
        {
            url = url.Trim();
            var data = Android.Net.Uri.Parse(url);
            var types = Assembly.GetEntryAssembly().GetTypes();
            var target = types.FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t)
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(Intent.ActionView)
                    && string.Equals(f.DataScheme, data.Scheme, StringComparison.OrdinalIgnoreCase)));
            if (target == null)
            {
                ConsoleScreen.Print("[link] no activity of the app opens " + url);
                return;
            }

            startActivity(target, new Intent(Intent.ActionView) { Data = data });
        }

        /// <summary>
        /// As Android starts an activity: the app comes to the front; a single-top activity that runs gets the
        /// intent as a new intent.
        /// </summary>
        private static void startActivity(Type target, Intent intent)
        {
            _activity?.PerformRestart();
            var mode = target.GetCustomAttribute<ActivityAttribute>()?.LaunchMode ?? LaunchMode.Multiple;
            if (_activity != null && _activity.GetType() == target && !_activity.IsFinishing && mode != LaunchMode.Multiple)
            {
                _activity.PerformNewIntent(intent);
                return;
            }

            // A standard (multiple) activity, or none running: a new instance starts with the intent.
            _activity = (Activity)Activator.CreateInstance(target);
            _activity.Intent = intent;
            _activity.PerformCreate(null);
        }

        /// <summary>
        /// A push message: its data (a JSON object) goes to the app's Application.
        /// </summary>
        private static void push(string json)
        {
            Dictionary<string, object> data;
            try
            {
                data = JObject.Parse(json).Properties().ToDictionary(p => p.Name, p => p.Value is Newtonsoft.Json.Linq.JValue value ? value.Value : (object)p.Value.ToString(Formatting.None));
            }
            catch (JsonException e)
            {
                ConsoleScreen.Print("push <json>: " + e.Message);
                return;
            }

            if (_application is Common.CoreDroid.MainApplicationBase receiver)
            {
                receiver.OnMessageReceived(data);
            }
            else
            {
                ConsoleScreen.Print("[push] the app receives no push messages");
            }
        }

        /// <summary>
        /// The device's notification area: a notification the app posts (a new one with the same id replaces it).
        /// </summary>
        private static void posted(int id, Notification notification)
        {
            _notifications[id] = notification;
            var icon = _resourceType?.GetNestedType("Drawable")?.GetFields().FirstOrDefault(f => Equals(f.GetValue(null), notification.Icon));
            ConsoleScreen.Print($"[notification {id}] {notification.Title}: {notification.Text} (icon {icon?.Name ?? notification.Icon.ToString()})");
        }

        /// <summary>
        /// The user taps notification N: its content intent starts the activity it names.
        /// </summary>
        private static void notification(string id)
        {
            if (!int.TryParse(id.Trim(), out var n) || !_notifications.TryGetValue(n, out var notification))
            {
                ConsoleScreen.Print("[notification] no notification " + id);
                return;
            }
            startActivity(notification.ContentIntent.Intent.Component, notification.ContentIntent.Intent);
        }
    }
}
