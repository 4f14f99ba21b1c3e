// Stand-in for FormsAppCompatActivity of Xamarin.Forms.Platform.Android (not available here): the activity that
// hosts a Xamarin.Forms application; here it hands the application to the console screen.
using System;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        private Application _application;

        /// <summary>
        /// The layout of the toolbar that the navigation bar is drawn with (nothing is drawn here).
        /// </summary>
        public static int ToolbarResource { get; set; }

        /// <summary>
        /// Shows the application's pages on the screen; the application starts (OnStart) once the
        /// activity's creation is over, as Android's start follows its create.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            if (application == null)
            {
                throw new ArgumentNullException(nameof(application));
            }
            _application = application;
            Application.Current = application;
            ConsoleScreen.BackPressed = OnBackPressed;
            ConsoleScreen.Attach(application);
            MainLooper.Current.Post(() => application.SendStart());
        }

        /// <summary>
        /// The hardware back key: the page on top handles it; otherwise the activity finishes, as
        /// Android's default does.
        /// </summary>
        public virtual void OnBackPressed()
        {
            if (ConsoleScreen.SendBackPressed())
            {
                return;
            }
            Finish();
        }

        /// <summary>
        /// The app's only window closes with its activity: the screen ends.
        /// </summary>
        public override void Finish()
        {
            base.Finish();
            ConsoleScreen.Print("[activity finished]");
            ConsoleScreen.Quit();
        }
    }
}
