using System;

namespace Common.CoreStandard.Model
{
	/// <summary>
	/// A crash sent with CRASHREPORT.ADD; built by the platform's ICrashReportProvider.
	/// </summary>
	public class CrashReport
	{
		public DateTime Date { get; set; }

		public string AppId { get; set; }

		public string AppVersion { get; set; }

		public string Platform { get; set; }

		public string OsVersion { get; set; }

		public string Device { get; set; }

		public string ExceptionType { get; set; }

		public string Message { get; set; }

		public string StackTrace { get; set; }
	}
}
