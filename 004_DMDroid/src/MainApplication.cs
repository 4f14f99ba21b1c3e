/*
 * Application class that supplies the settings for each local notification.
 * GetNotificationParameters starts from the base parameters and fills in a default title from
 * resources when the payload gives none. It also sets the large icon and MainActivity as the
 * activity to open. The notification is shown only while IsAppInForeground reports false, that is,
 * while the app is not in the foreground.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Common.CoreDroid;
using Common.CoreStandard.Interfaces;
using Java.Lang;
using Plugin.LocalNotifications;
using System;

namespace DM.Droid
{
	[Application(Icon = "@drawable/icon", UsesCleartextTraffic = true)]
	public class MainApplication : MainApplicationBase
	{
		public MainApplication(IntPtr handle, JniHandleOwnership transer)
			  : base(handle, transer)
		{
			NotificationSenderId = "YOUR_NOTIFICATION_SENDER_ID";
		}

        public override NotificationParameters GetNotificationParameters(NotificationPayload notificationPayload)
        {
            var parameters = base.GetNotificationParameters(notificationPayload);

            // Both a null title and an empty title fall back to the resource string.
            if (string.IsNullOrEmpty(parameters.Title))
            {
                parameters.Title = GetString(Resource.String.title_notification);
            }
            parameters.Icon = Resource.Drawable.LargeIcon;

            parameters.ActivityType = typeof(MainActivity);

            // For example, if the app's own process is in the foreground, Visible becomes false
            // and the notification stays hidden.
            parameters.Visible = !IsAppInForeground();

            return parameters;
        }

        /// <summary>
        /// Walks the running processes and looks for one whose name equals the package name and
        /// whose importance is Foreground. A null process list counts as background, so
        /// notifications are then shown.
        /// </summary>
        public bool IsAppInForeground()
        {
            var context = Android.App.Application.Context;

            var activityManager = (ActivityManager)context.GetSystemService(ActivityService);
            var runningAppProcesses = activityManager.RunningAppProcesses;

            if (runningAppProcesses == null)
            {
                return false;
            }

            var myPackage = context.PackageName;

            foreach (var appProcess in runningAppProcesses)
            {
                if (appProcess.Importance == Importance.Foreground
                   && appProcess.ProcessName == myPackage) return true;
            }

            return false;
        }
    }
}
