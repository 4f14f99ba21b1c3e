// Common.CoreDroid (the project's Android base library, missing from the repository): the base of the app's
// Application class. It receives the push messages of the app's sender id and shows them as a notification
// or hands them to the running app, as the app's GetNotificationParameters decides.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Runtime;
using Common.CoreStandard.Interfaces;
using Newtonsoft.Json;

namespace Common.CoreDroid
{
    public class MainApplicationBase : Android.App.Application
    {
        private int _notificationId;

        public MainApplicationBase(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        /// <summary>
        /// The push sender (project number) the app registers with.
        /// </summary>
        public string NotificationSenderId { get; set; }

        /// <summary>
        /// How a notification is shown: by default with the payload's title, visible; the app sets
        /// the activity it opens (ActivityType) and its icon.
        /// </summary>
        public virtual NotificationParameters GetNotificationParameters(NotificationPayload notificationPayload)
        {
            return new NotificationParameters
            {
                Title = notificationPayload.Title,
                Visible = true
            };
        }

        /// <summary>
        /// A push message arrived with its data ("title", "message" or "body", and the app's keys).
        /// A visible notification goes to the notification area, with the title and icon of the parameters and
        /// the push's data for the activity it opens; otherwise the running app gets it and asks the user
        /// before its page opens.
        /// </summary>
        public virtual void OnMessageReceived(IDictionary<string, object> data)
        {
            var payload = new NotificationPayload
            {
                Title = getText(data, "title"),
                Message = getText(data, "message") ?? getText(data, "body"),
                Payload = new Dictionary<string, object>(data),
                NotificationInteractionType = NotificationInteractionType.OpenPushedPage
            };

            var parameters = GetNotificationParameters(payload);
            if (parameters.Visible)
            {
                var intent = new Intent(this, parameters.ActivityType).PutExtra(MainActivityBase.PayloadExtra, JsonConvert.SerializeObject(data));
                var notification = new Notification.Builder(this)
                    .SetContentTitle(parameters.Title)
                    .SetContentText(payload.Message)
                    .SetSmallIcon(parameters.Icon)
                    .SetContentIntent(PendingIntent.GetActivity(this, ++_notificationId, intent, 0))
                    .Build();
                ((NotificationManager)GetSystemService(NotificationService)).Notify(_notificationId, notification);
                return;
            }

            MainActivityBase.SendPayload(payload);
        }

        private static string getText(IDictionary<string, object> data, string key)
        {
            return data.TryGetValue(key, out var value) && value != null ? Convert.ToString(value) : null;
        }
    }
}
