// Common.CoreDroid (the project's Android base library, missing from the repository): the analytics events,
// written to the app's event log.
using Common.CoreStandard.Helpers;

namespace Common.CoreDroid
{
    public class FirebaseAnalytics : IFirebaseAnalytics
    {
        public void SendEvent(string eventName)
        {
            LogHelper.WriteToLog("Analytics", eventName);
        }

        public void SendEvent(string eventName, string paramName, string value)
        {
            LogHelper.WriteToLog("Analytics", eventName, paramName + "=" + value);
        }
    }
}
