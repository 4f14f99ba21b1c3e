using System;
using Common.CoreStandard.Model;

namespace Common.CoreStandard.Interfaces
{
	/// <summary>
	/// Builds a crash report with the device's details (registered by the platform project).
	/// </summary>
	public interface ICrashReportProvider
	{
		CrashReport CreateReport(Exception exception);
	}
}
