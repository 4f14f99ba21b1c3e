/*
 * Lists delegated users, selects one, and adds a delegation over a date range. Each is a single
 * web service call whose anonymous-object property names become the parameter keys.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Common.CoreStandard;

using DM.Model;

namespace DM.Repository
{
    public class DelegatedUserRepository
    {
        public static Task<List<DelegatedUser>> GetUsers()
        {
            // An empty anonymous object is passed, so the request carries no parameters.
            var parameters = new { };
            return WebServiceHelper.Execute<List<DelegatedUser>>("GETDELEGATEDUSERS", parameters);
        }

        public static Task<Dictionary<string, object>> SelectUser(string userId)
        {
            var parameters = new
            {
                USERID = userId
            };

            return WebServiceHelper.Execute<Dictionary<string, object>>("DELEGATEFROMUSER", parameters);
        }

        /// <summary>
        /// Both dates are sent as DateTime values, and the reply is returned as a key-value map,
        /// the same shape as SelectUser.
        /// </summary>
        public static Task<Dictionary<string, object>> DelegateRights(string userId, DateTime dateFrom, DateTime dateTo)
        {
            var parameters = new
            {
                USERID = userId,
                DATEFROM = dateFrom,
                DATETO = dateTo
            };

            return WebServiceHelper.Execute<Dictionary<string, object>>("ADDDELEGATEUSER", parameters);
        }
    }
}
