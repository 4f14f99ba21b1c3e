/*
 * Reads and changes documents through the web service: listing by filter, fetching details, moving
 * through the workflow, completing and searching. GetDocuments builds its parameters from a
 * DocumentFilter and MoveDocument from optional dialog state, adding some keys only when they are
 * set. The other methods pass their arguments straight through as anonymous objects, and every
 * method returns the Execute task without awaiting it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Common.CoreStandard;

using DM.Model;
using DM.Tools;

namespace DM.Repository
{
    public class DocumentRepository
    {
        public static Task<List<Dictionary<string, object>>> GetDocuments(DocumentFilter filter)
        {
            // Active status maps to ",*" and any other status to "+,-". HELPEREXEC is true only
            // when the status is Active and HelperExec is set, so with Done it is sent as false.
            var parameters = new Dictionary<string, object>
            {
                { "STATUS", filter.Status == DocumentFilter.StatusItem.Active ? ",*" : "+,-" },
                { "INCONTROL", filter.InControl },
                { "FOLDER", filter.Folder },
                { "HELPEREXEC", filter.Status == DocumentFilter.StatusItem.Active && filter.HelperExec }
            };

            // COUNT, DATEFROM and DATETO are optional keys, left out for a count of zero or less
            // or a DateTime.MinValue date. With the default filter from GetInstance, DATEFROM is
            // sent, while DATETO and COUNT are not.
            if (filter.Count > 0)
                parameters.Add("COUNT", filter.Count);

            if (filter.DateFrom != DateTime.MinValue)
                parameters.Add("DATEFROM", filter.DateFrom);

            if (filter.DateTo != DateTime.MinValue)
                parameters.Add("DATETO", filter.DateTo);

            return WebServiceHelper.Execute<List<Dictionary<string, object>>>("DOCMANAGER.GETTASKS", parameters);
        }

        public static Task<Dictionary<string, object>> GetDocumentDetails(int id)
        {
            var parameters = new
            {
                ID = id
            };

            return WebServiceHelper.Execute<Dictionary<string, object>>("DOCMANAGER.GETTASKINFO", parameters);
        }

        public static Task<Dictionary<string, object>> GetDocumentDetails(string arso, string keyValue, string kidCopy)
        {
            var parameters = new
            {
                ARSO = arso,
                KEYVALUE = keyValue,
                KIDCOPY = kidCopy
            };

            return WebServiceHelper.Execute<Dictionary<string, object>>("DOCMANAGER.GETDOCINFO", parameters);
        }

        /// <summary>
        /// When dialogParams is null, RESULT is sent as null. Otherwise RESULT becomes a map of
        /// DIALOG and RESULT taken from the dialog's type and result. htmlResult picks FORMAT
        /// "HTML" or "TEXT", and taskid goes out as COMPTASKID.
        /// </summary>
        public static Task<DocumentMoveResult> MoveDocument(string arso, string keyValue, string kidCopy, int moveMode, string comment, bool htmlResult, DocumentDialogParams dialogParams, int taskid)
        {
            Dictionary<string, object> dialogResult = null;
            if (dialogParams != null)
            {
                dialogResult = new Dictionary<string, object>
                {
                    { "DIALOG", dialogParams.DialogType },
                    { "RESULT", dialogParams.Result }
                };
            }
            
            var parameters = new
            {
                ARSO = arso,
                KEYVALUE = keyValue,
                KIDCOPY = kidCopy,
                MOVEMODE = moveMode,
                COMMENT = comment,
                FORMAT = htmlResult ? "HTML" : "TEXT",
                RESULT = dialogResult,
                COMPTASKID = taskid
            };

            return WebServiceHelper.Execute<DocumentMoveResult>("WFA_MOVE", parameters);
        }

        /// <summary>
        /// comment defaults to an empty string, so COMMENT is sent even when the caller gives none.
        /// </summary>
        public static Task<string> SetDocumentComplete(int id, string status, string comment = "")
        {
            var parameters = new
            {
                ID = id,
                STATUS = status,
                COMMENT = comment
            };

            return WebServiceHelper.Execute("DESKTOP.TASK.COMPLETE", parameters);
        }

        public static Task<List<Dictionary<string, object>>> SearchDocuments(string searchText)
        {
            var parameters = new
            {
                SEARCHTEXT = searchText
            };

            return WebServiceHelper.Execute<List<Dictionary<string, object>>>("DESKTOP.GETSEARCHDOCUMENTS", parameters);
        }
    }
}
