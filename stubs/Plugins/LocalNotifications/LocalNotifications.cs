// Stand-in for the Xam.Plugins.Notifier package (not served here). The head's files name its namespace and
// call nothing of it: notifications go through Android's NotificationManager (Common.CoreDroid.MainApplicationBase).
namespace Plugin.LocalNotifications
{
    public static class CrossLocalNotifications
    {
    }
}
