// Stand-in for the Xam.Plugins.Notifier package (not served here): a local notification is a line on the console.
using Acr.UserDialogs;

namespace Plugin.LocalNotifications
{
    public static class CrossLocalNotifications
    {
        public static ILocalNotifications Current { get; set; } = new ConsoleNotifications();
    }

    public interface ILocalNotifications
    {
        void Show(string title, string body, int id = 0);
    }

    internal class ConsoleNotifications : ILocalNotifications
    {
        public void Show(string title, string body, int id = 0)
        {
            UserDialogs.Print($"[notification {id}] {title}: {body}");
        }
    }
}
