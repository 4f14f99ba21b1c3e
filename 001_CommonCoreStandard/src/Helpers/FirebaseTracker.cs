/*
 * Forwards analytics events to the IFirebaseAnalytics implementation that the static constructor
 * resolves from DependencyService once, on first use of the class.
 */
using Xamarin.Forms;

namespace Common.CoreStandard.Helpers
{
    public class FirebaseTracker
    {
        private static IFirebaseAnalytics eventTracker;

        static FirebaseTracker ()
        {
            eventTracker = DependencyService.Get<IFirebaseAnalytics>();
        }

        public static void SendEvent(string eventName)
        {
            eventTracker.SendEvent(eventName);
        }

        public static void SendEvent(string eventName, string paramName, string value)
        {
            eventTracker.SendEvent(eventName, paramName, value);
        }
    }
}
