using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android.Runtime;
using Common.CoreStandard.Helpers;
using WebService;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DM.Tests
{
    /// <summary>
    /// One server stand-in on a free loopback port for the test run, a fresh DM_HOME, and Xamarin.Forms
    /// on the headless platform of the host stand-in.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        public static readonly string Root = findRoot();

        public static readonly string DataFile = Path.Combine(Root, "stubs", "WebService", "data.json");

        /// <summary>
        /// The built head (004_DMDroid) of the configuration these tests are built in.
        /// </summary>
        public static readonly string Head = Path.Combine(Root, "004_DMDroid", "bin",
            new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)).Parent.Name, "net10.0", "DM.Droid.dll");

        public RunningServer Server { get; }

        public DM.App App { get; }

        public ServerFixture()
        {
            Environment.SetEnvironmentVariable("DM_HOME", Path.Combine(Path.GetTempPath(), "dm-tests-" + Guid.NewGuid().ToString("N")));
            Xamarin.Forms.Forms.Init(new HostApplication(), null);
            new Thread(MainLooper.Current.Run) { IsBackground = true }.Start();
            App = new DM.App();
            Server = StubServer.Start(DataFile);
            Settings.Url = Server.ServiceUrl;
        }

        /// <summary>
        /// Runs the work on the app's main thread, where the view models expect to run, and waits for it.
        /// </summary>
        public static Task OnMain(Func<Task> work)
        {
            var done = new TaskCompletionSource<bool>();
            MainLooper.Current.Post(async () =>
            {
                try
                {
                    await work();
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task;
        }

        public void Dispose()
        {
            Server.Dispose();
        }

        private static string findRoot()
        {
            var dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Security.sln")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }

    public class HostApplication : Android.App.Application
    {
        public HostApplication() : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
