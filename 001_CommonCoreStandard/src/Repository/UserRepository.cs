/*
 * Looks up parameters for a login from the web service and caches each result in a static
 * dictionary for the life of the process.
 */
using Common.CoreStandard.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Common.CoreStandard.Repository
{
    public static class UserRepository
    {
        private static readonly Dictionary<string, UserParameters> _cache = new Dictionary<string, UserParameters>();

        public static async Task<UserParameters> GetUserParameters(string login)
        {
            // Two overlapping first calls for the same login both query the service, and the later
            // result overwrites the earlier one.
            if (_cache.TryGetValue(login, out var res)) return res;

            res = await WebServiceHelper.Execute<UserParameters>(
                "MP.USERPARAM", new { login = login });
            _cache[login] = res;
            return res;
        }
    }
}
