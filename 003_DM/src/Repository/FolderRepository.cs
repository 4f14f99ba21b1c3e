/*
 * Fetches the folder list for the document filter. The DocumentFilter overload maps status and the
 * helper flag the same way DocumentRepository.GetDocuments does, but does not send Folder or
 * Count. The explicit overload sends DATEFROM and DATETO only when they differ from
 * DateTime.MinValue.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Common.CoreStandard;

using DM.Model;
using DM.Tools;

namespace DM.Repository
{
    public class FolderRepository
    {
        public static Task<List<DocFolder>> GetFolders(DocumentFilter filter)
        {
            return GetFolders(filter.Status == DocumentFilter.StatusItem.Active ? ",*" : "+,-", filter.InControl, filter.DateFrom, filter.DateTo, filter.Status == DocumentFilter.StatusItem.Active && filter.HelperExec);
        }

        public static Task<List<DocFolder>> GetFolders(string status, int inControl, DateTime dateFrom, DateTime dateTo, bool helperExec)
        {
            var parameters = new Dictionary<string, object>()
            {
                { "STATUS", status },
                { "INCONTROL", inControl },
                { "HELPEREXEC", helperExec }
            };

            if (dateFrom != DateTime.MinValue)
                parameters.Add("DATEFROM", dateFrom);
            if (dateTo != DateTime.MinValue)
                parameters.Add("DATETO", dateTo);

            return WebServiceHelper.Execute<List<DocFolder>>("DESKTOP.GETTASKSFOLDERS", parameters);
        }
    }
}
