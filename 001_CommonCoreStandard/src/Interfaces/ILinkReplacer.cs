namespace Common.CoreStandard.Interfaces
{
	/// <summary>
	/// Rewrites the links of HTML text for the platform (used by HtmlView when registered).
	/// </summary>
	public interface ILinkReplacer
	{
		string Exec(string text);
	}
}
