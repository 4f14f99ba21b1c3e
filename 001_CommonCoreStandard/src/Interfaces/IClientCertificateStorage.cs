using Common.CoreStandard.Model;

namespace Common.CoreStandard.Interfaces
{
	/// <summary>
	/// Client certificates for TLS, one per service address (registered by the platform project).
	/// </summary>
	public interface IClientCertificateStorage
	{
		/// <summary>
		/// The certificate saved for the address, or null.
		/// </summary>
		ClientCertificate FindCertificateForService(string url);

		/// <summary>
		/// Saves the certificate under its ServerUrl, replacing one saved there before.
		/// </summary>
		void Save(ClientCertificate certificate);

		void Delete(string url);
	}
}
