// Stand-in for the Plugin.* packages (not served here): where their files live on this host.
using System;
using System.IO;

namespace Plugin
{
    internal static class DmHome
    {
        /// <summary>
        /// The folder named by DM_HOME, or LocalApplicationData/DM; created on first use.
        /// </summary>
        public static string Path(params string[] parts)
        {
            var home = Environment.GetEnvironmentVariable("DM_HOME");
            if (string.IsNullOrEmpty(home))
            {
                home = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DM");
            }
            var folder = System.IO.Path.Combine(home, System.IO.Path.Combine(parts));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
