namespace Common.CoreStandard.Interfaces
{
	public enum NotificationInteractionType
	{
		/// <summary>
		/// The user tapped the notification: its page opens at once.
		/// </summary>
		NotificationOpened,

		/// <summary>
		/// The notification came while the app was in use: the user is asked before its page
		/// opens.
		/// </summary>
		OpenPushedPage
	}
}
