/*
 * Reports an unhandled exception. When logging is enabled, it first writes the exception to the
 * log file. Unless a debugger is attached, it builds a platform crash report and sends it with an
 * anonymous CRASHREPORT.ADD call to the current server. If the current server is not the fixed
 * endpoint, it also pings that endpoint and sends a copy there. The return value is the result of
 * the send to the current server, and skipped reports count as success.
 */
using Common.CoreStandard.Interfaces;
using Common.CoreStandard.Model;
using System;
using System.Diagnostics;
using Xamarin.Forms;

namespace Common.CoreStandard.Helpers
{
    public static class CrashReportHelper
    {
        private const string _urlVendor = "https://m.vendor.example/ws/webservice.asmx";

        public static bool SendReport(Exception exception)
        {
            if (Settings.IsLoggingEnabled)
            {
                LogHelper.WriteToLog("CrashReport", exception.Message, exception.StackTrace);
                AsyncHelpers.RunSync(LogHelper.SaveInFile);
            }
            if (!Debugger.IsAttached)
            {
                // On UWP, or when the exception has no stack trace, the exception is unwrapped to
                // its innermost inner exception, and the report is built from that.
                while ((Device.RuntimePlatform == Device.UWP || exception.StackTrace == null) && exception.InnerException != null)
                {
                    exception = exception.InnerException;
                }

                var interfaceProvider = DependencyService.Get<ICrashReportProvider>();
                CrashReport report = interfaceProvider.CreateReport(exception);

                // Reports whose stack trace mentions ContentDialog or SignalR, matched without
                // regard to case, are dropped and treated as sent.
                if (report.StackTrace.IndexOf("ContentDialog", StringComparison.OrdinalIgnoreCase) != -1 ||
                    report.StackTrace.IndexOf("SignalR", StringComparison.OrdinalIgnoreCase) != -1)
                    return true;
                
                var result = AsyncHelpers.RunSync(() => WebServiceHelper.ExecuteBool("CRASHREPORT.ADD", new { report }, new ExecuteParameters { IsAnonymous = true }));

                if (Settings.Url == _urlVendor)
                    return result;

                // The copy to the fixed endpoint is best-effort, and its outcome does not change
                // the returned value.
                var pingResult = AsyncHelpers.RunSync(async () => await ConnectionHelper.Ping(_urlVendor));
                if (pingResult == PingStatus.Success)
                {
                    AsyncHelpers.RunSync(() => WebServiceHelper.ExecuteBool("CRASHREPORT.ADD", new { report }, new ExecuteParameters { IsAnonymous = true, CustomUrl = _urlVendor }));
                }

                return result;
            }
            else
            {
                return true;
            }
        }
    }
}
