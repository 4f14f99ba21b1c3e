namespace Common.CoreStandard.Interfaces
{
	/// <summary>
	/// Sender of the keys typed on a hardware keyboard (Messages.KeyboardListener, with the char).
	/// </summary>
	public interface IKeyboardListener
	{
	}
}
