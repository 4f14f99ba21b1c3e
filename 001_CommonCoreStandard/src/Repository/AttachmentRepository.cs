using System.Threading.Tasks;
using Common.CoreStandard;
using Common.CoreStandard.Model;

// Namespace Common rather than Common.CoreStandard.Repository: DM has its own
// DM.Repository.AttachmentRepository, and its pages import both repository namespaces.
namespace Common
{
	public static class AttachmentRepository
	{
		/// <summary>
		/// Has the server put the attachment of the table row (keyValue) with the number ndor into
		/// a temporary file, and gives its stored name to download; the counterpart of
		/// ADDATTACHMENT.
		/// </summary>
		public static Task<AttachmentTempFile> LoadTempFile(string table, string keyValue, int ndor)
		{
			return WebServiceHelper.Execute<AttachmentTempFile>("GETATTACHMENT", new { table, keyValue, ndor });
		}
	}
}
