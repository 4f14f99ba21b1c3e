namespace Common.CoreStandard.Tools
{
	/// <summary>
	/// A page holding MessagingCenter subscriptions, dropped when it leaves the navigation stack.
	/// </summary>
	public interface ISubscriber
	{
		void UnsubscribeFromMessages();
	}
}
