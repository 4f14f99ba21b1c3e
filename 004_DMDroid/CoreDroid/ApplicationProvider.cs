// Common.CoreDroid (the project's Android base library, missing from the repository): the running app;
// closing it finishes its activity.
using Android.App;
using Common.CoreStandard.Interfaces;

namespace Common.CoreDroid
{
    public class ApplicationProvider : IApplicationProvider
    {
        private readonly Activity _activity;

        public ApplicationProvider(Activity activity)
        {
            _activity = activity;
        }

        public void Close()
        {
            _activity.Finish();
        }
    }
}
