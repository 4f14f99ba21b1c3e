namespace Common.CoreStandard.Converters
{
	/// <summary>
	/// The name UrlEditPage uses for IsNotNullOrEmptyToBoolConverter.
	/// </summary>
	public class StringNotNullOrEmptyToBoolConverter : IsNotNullOrEmptyToBoolConverter
	{
	}
}
