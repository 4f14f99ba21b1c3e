/*
 * Wraps attachment operations on the web service: fetching, adding and removing files, plus
 * fetching a detail file. Each method packs its arguments into an anonymous object whose property
 * names become the parameter keys. It then passes the operation name and that object to
 * WebServiceHelper.Execute and returns the task without awaiting it. Overloads differ by how the
 * target is identified: an integer id, or an ARSO and KEYVALUE pair. The single-argument
 * RemoveAttachment takes a long and uses its own operation.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Common.CoreStandard;

namespace DM.Repository
{
    public class AttachmentRepository
    {
        /// <summary>
        /// Uses the generic Execute, so the reply comes back as a key-value map rather than as a
        /// string.
        /// </summary>
        public static Task<Dictionary<string, object>> GetAttachmentFile(int id, int ndor)
        {
            var parameters = new
            {
                ID = id,
                NDOR = ndor
            };

            return WebServiceHelper.Execute<Dictionary<string, object>>("DESKTOP.TASK.GETATTACHMENT", parameters);
        }

        /// <summary>
        /// Same result shape as the id overload, but sent to the WFA1ORIG operation with ARSO and
        /// KEYVALUE in place of ID.
        /// </summary>
        public static Task<Dictionary<string, object>> GetAttachmentFile(string arso, string keyValue, int ndor)
        {
            var parameters = new
            {
                ARSO = arso,
                KEYVALUE = keyValue,
                NDOR = ndor
            };

            return WebServiceHelper.Execute<Dictionary<string, object>>("WFA1ORIG", parameters);
        }

        /// <summary>
        /// Both FILENAME and TEMPFILENAME are sent; the non-generic Execute returns the reply as a
        /// string.
        /// </summary>
        public static Task<string> AddAttachment(int id, string fileName, string tempName)
        {
            var parameters = new
            {
                ID = id,
                FILENAME = fileName,
                TEMPFILENAME = tempName
            };

            return WebServiceHelper.Execute("DESKTOP.TASK.ADDATTACHMENT", parameters);
        }

        public static Task<string> AddAttachment(string arso, string keyValue, string fileName, string tempName)
        {
            var parameters = new
            {
                ARSO = arso,
                KEYVALUE = keyValue,
                FILENAME = fileName,
                TEMPFILENAME = tempName
            };

            return WebServiceHelper.Execute("DESKTOP.DOCUMENT.ADDATTACHMENT", parameters);
        }

        public static Task<string> RemoveAttachment(int id, int ndor)
        {
            var parameters = new
            {
                ID = id,
                NDOR = ndor
            };

            return WebServiceHelper.Execute("DESKTOP.TASK.DELETEATTACH", parameters);
        }

        public static Task<string> RemoveAttachment(string arso, string keyValue, int ndor)
        {
            var parameters = new
            {
                ARSO = arso,
                KEYVALUE = keyValue,
                NDOR = ndor
            };

            return WebServiceHelper.Execute("DESKTOP.DOCUMENT.DELETEATTACH", parameters);
        }

        /// <summary>
        /// A call with one id argument binds here, because the other overloads need two or three
        /// arguments and an int converts implicitly to long.
        /// </summary>
        public static Task<string> RemoveAttachment(long id)
        {
            var parameters = new
            {
                ID = id
            };

            return WebServiceHelper.Execute("DELETEATTACHMENTBYID", parameters);
        }

        /// <summary>
        /// Returns a string reply from DESKTOP.DOCUMENT.GETDETAILFILE, keyed by ARSO, KEYVALUE and
        /// KIDCOPY rather than by NDOR.
        /// </summary>
        public static Task<string> GetAdditionalInfoFile(string arso, string keyValue, string kidCopy)
        {
            var parameters = new
            {
                ARSO = arso,
                KEYVALUE = keyValue,
                KIDCOPY = kidCopy
            };

            return WebServiceHelper.Execute("DESKTOP.DOCUMENT.GETDETAILFILE", parameters);
        }
    }
}
