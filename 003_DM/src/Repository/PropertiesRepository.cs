/*
 * Fetches the service's property map by calling SM.GETPROPERTIES with no parameter object and
 * returns the unawaited task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Common.CoreStandard;

namespace DM.Repository
{
    public class PropertiesRepository
    {
        public static Task<Dictionary<string, object>> GetProperties()
        {
            return WebServiceHelper.Execute<Dictionary<string, object>>("SM.GETPROPERTIES");
        }
    }
}
