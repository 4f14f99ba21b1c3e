namespace Common.CoreStandard.Helpers
{
	/// <summary>
	/// Analytics event sink (registered by the platform project).
	/// </summary>
	public interface IFirebaseAnalytics
	{
		void SendEvent(string eventName);

		void SendEvent(string eventName, string paramName, string value);
	}
}
