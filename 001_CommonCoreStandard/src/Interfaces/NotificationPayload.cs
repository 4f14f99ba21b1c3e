namespace Common.CoreStandard.Interfaces
{
	/// <summary>
	/// A push notification handed to the app (Messages.IncomingPayloadReceived).
	/// </summary>
	public class NotificationPayload
	{
		public NotificationInteractionType NotificationInteractionType { get; set; }

		public string Title { get; set; }

		public string Message { get; set; }

		/// <summary>
		/// The notification's data, as a Dictionary&lt;string, object&gt;.
		/// </summary>
		public object Payload { get; set; }
	}
}
