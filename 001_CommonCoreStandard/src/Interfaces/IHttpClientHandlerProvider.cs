using System.Net.Http;

namespace Common.CoreStandard.Interfaces
{
	/// <summary>
	/// The platform's HTTP handler, used when the app does not ask for the native one.
	/// </summary>
	public interface IHttpClientHandlerProvider
	{
		HttpMessageHandler CreateHandler(int timeoutSec);
	}
}
