// Common.CoreDroid (the project's Android base library, missing from the repository): a crash report with the
// app's and the device's details.
using System;
using System.Reflection;
using Common.CoreStandard;
using Common.CoreStandard.Interfaces;
using Common.CoreStandard.Model;

namespace Common.CoreDroid
{
    public class CrashReportProvider : ICrashReportProvider
    {
        public CrashReport CreateReport(Exception exception)
        {
            return new CrashReport
            {
                Date = DateTime.Now,
                AppId = ApplicationBase.Current?.AppId,
                AppVersion = Assembly.GetEntryAssembly()?.GetName().Version?.ToString(),
                Platform = "Android",
                OsVersion = ((int)Android.OS.Build.VERSION.SdkInt).ToString(),
                Device = Environment.MachineName,
                ExceptionType = exception.GetType().FullName,
                Message = exception.Message,
                StackTrace = exception.StackTrace ?? string.Empty
            };
        }
    }
}
