// Stand-in for the app's server (webservice.asmx, which can't be had), not the real one.
// Connectivity and start-up: PING, INIT, CRASHREPORT.ADD, SM.GETPROPERTIES.
using System;
using System.Collections.Generic;
using System.Linq;

namespace WebService
{
    public static partial class Methods
    {
        private static void AddSystem()
        {
            Add("PING", true, c => new Dictionary<string, object> { { "Result", true } });
            Add("INIT", true, Init);
            Add("CRASHREPORT.ADD", true, c =>
            {
                c.State.CrashReports.Add(new CrashReportEntry { Received = DateTime.Now, Report = (c.Get("report") ?? c.Parameters).ToString() });
                return true;
            });
            Add("SM.GETPROPERTIES", false, c => new Dictionary<string, bool>(c.State.Data.Properties));
        }

        /// <summary>
        /// The start-up check, from data.json "init": the module (system) and the object (var; empty:
        /// the app runs at any) must be allowed, and the app's version (osversion) is compared with the newest one for its appid and
        /// ostype.
        /// </summary>
        private static object Init(CallContext c)
        {
            var init = c.State.Data.Init ?? new InitSettings();
            var reply = new Dictionary<string, object> { { "Status", "Ok" } };
            if (init.Modules != null && !init.Modules.Contains(c.Str("system"), StringComparer.OrdinalIgnoreCase))
            {
                reply["Status"] = "SystemModuleNotAllowed";
                return reply;
            }
            if (init.Objects != null && c.Str("var").Length > 0 && !init.Objects.Contains(c.Str("var"), StringComparer.OrdinalIgnoreCase))
            {
                reply["Status"] = "SystemObjectKeyNotAllowed";
                return reply;
            }
            var version = (init.Versions ?? new List<AppVersion>()).FirstOrDefault(v =>
                string.Equals(v.AppId, c.Str("appid"), StringComparison.OrdinalIgnoreCase) &&
                (string.IsNullOrEmpty(v.OsType) || string.Equals(v.OsType, c.Str("ostype"), StringComparison.OrdinalIgnoreCase)));
            if (version == null)
                return reply;
            var current = c.Str("osversion");
            if (!string.IsNullOrEmpty(version.MinVersion) && CompareVersions(current, version.MinVersion) < 0)
                reply["Status"] = "NewVersionForced";
            else if (!string.IsNullOrEmpty(version.Version) && CompareVersions(current, version.Version) < 0)
                reply["Status"] = "NewVersionExists";
            else
                return reply;
            reply["Version"] = version.Version;
            reply["Url"] = version.Url ?? "";
            return reply;
        }

        /// <summary>
        /// Compares dotted versions part by part, numerically where both parts are numbers.
        /// </summary>
        private static int CompareVersions(string a, string b)
        {
            var left = (a ?? "").Split('.');
            var right = (b ?? "").Split('.');
            for (var i = 0; i < Math.Max(left.Length, right.Length); i++)
            {
                var l = i < left.Length ? left[i] : "0";
                var r = i < right.Length ? right[i] : "0";
                var result = int.TryParse(l, out var ln) && int.TryParse(r, out var rn) ? ln.CompareTo(rn) : string.CompareOrdinal(l, r);
                if (result != 0)
                    return result;
            }
            return 0;
        }
    }
}
