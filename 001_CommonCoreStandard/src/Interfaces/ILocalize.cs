namespace Common.CoreStandard.Interfaces
{
	/// <summary>
	/// Sets the platform's language for its own controls.
	/// </summary>
	public interface ILocalize
	{
		void SetLocale(string culture);
	}
}
