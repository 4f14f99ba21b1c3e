using Common.CoreStandard.Model;

namespace Common.CoreStandard.Tools
{
	/// <summary>
	/// Opens a downloaded file in the platform's viewer (registered by the platform project).
	/// </summary>
	public interface IFileOpener
	{
		RequestResult FileOpen(string path);
	}
}
