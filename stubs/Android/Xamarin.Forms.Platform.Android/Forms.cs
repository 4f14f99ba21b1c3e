// Stand-in for Xamarin.Forms.Forms of Xamarin.Forms.Platform.Android (not available here): Init puts the
// headless platform services in place so that Xamarin.Forms' core runs on this host.
using System.IO;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            if (IsInitialized)
            {
                return;
            }
            Device.PlatformServices = new ConsolePlatformServices(Path.Combine(activity.FilesDir.AbsolutePath, ".isolated-storage"));
            Device.Info = new ConsoleDeviceInfo();
            // As on Android: a screen whose smaller side has 600 dp or more is a tablet's.
            var size = Device.Info.ScaledScreenSize;
            Device.SetIdiom(System.Math.Min(size.Width, size.Height) >= 600 ? TargetIdiom.Tablet : TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            DependencyService.Register<ISystemResourcesProvider, ConsoleSystemResourcesProvider>();
            IsInitialized = true;
        }
    }
}
