using System.Threading.Tasks;
using EUSignStandardCommon.Model;

namespace Common.CoreStandard.Repository
{
    public class KCCRepository
    {
        /// <summary>
        /// A null args value goes to the service as the request body. The result is returned
        /// unchanged.
        /// </summary>
        public static async Task<CertificationFileModel> GetKCCs(object args = null)
        {
            return await WebServiceHelper.Execute<CertificationFileModel>("GETCASANDCERTIFICATEFILES", args);
        }

        /// <summary>
        /// Sends the versions the client already holds, so the server can tell whether newer files
        /// exist.
        /// </summary>
        public static Task<CertificationFileModel> GetKCCs(string versionCas, string versionCert)
        {
            return GetKCCs(new { versionCas, versionCert });
        }
    }
}
