// Common.CoreDroid (the project's Android base library, missing from the repository): how a notification is
// shown.
using System;

namespace Common.CoreDroid
{
    public class NotificationParameters
    {
        public string Title { get; set; }

        /// <summary>
        /// Drawable resource id of the notification's icon.
        /// </summary>
        public int Icon { get; set; }

        /// <summary>
        /// The activity that the notification opens.
        /// </summary>
        public Type ActivityType { get; set; }

        /// <summary>
        /// Whether the notification is shown in the notification area (false: the running app gets it).
        /// </summary>
        public bool Visible { get; set; }
    }
}
