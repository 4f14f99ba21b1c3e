// Common.CoreDroid (the project's Android base library, missing from the repository): the platform's HTTP
// handler for the library's HTTP clients.
using System.Net;
using System.Net.Http;
using Common.CoreStandard.Interfaces;

namespace Common.CoreDroid
{
    public class HttpClientHandlerProvider : IHttpClientHandlerProvider
    {
        public HttpMessageHandler CreateHandler(int timeoutSec)
        {
            return new HttpClientHandler
            {
                AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
            };
        }
    }
}
