/*
 * Posts comment text to the web service, either against an integer task id or against a document
 * identified by ARSO, KEYVALUE and KIDCOPY. Both return the server reply as a string task without
 * awaiting it.
 */
using System.Threading.Tasks;

using Common.CoreStandard;

namespace DM.Repository
{
    public class CommentRepository
    {
        public static Task<string> AddComment(int id, string text)
        {
            var parameters = new
            {
                ID = id,
                TEXT = text
            };

            return WebServiceHelper.Execute("DESKTOP.TASK.ADDCOMMENT", parameters);
        }

        public static Task<string> AddComment(string arso, string keyValue, string kidCopy, string text)
        {
            var parameters = new
            {
                ARSO = arso,
                KEYVALUE = keyValue,
                KIDCOPY = kidCopy,
                TEXT = text
            };

            return WebServiceHelper.Execute("DESKTOP.DOCUMENT.ADDCOMMENT", parameters);
        }
    }
}
