/*
 * Sends alternative-login, temporary-password, password-recovery, sign-data and mobile ID requests
 * to the web service through WebServiceHelper.Execute. Each method returns Execute's task without
 * awaiting it, so any failure shows up only where the caller awaits. The first two calls build an
 * ExecuteParameters with IsAnonymous = true, and the others use Execute's defaults.
 */
using Common.CoreStandard.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Common.CoreStandard.Repository
{
    public static class AltLoginRepository
    {
        public static Task<Dictionary<string,object>> LoginAlternative(string id, int authType)
        {
            return WebServiceHelper.Execute<Dictionary<string, object>>("LOGINALTERNATIVE ", new { id = id,type = authType }, 
                new ExecuteParameters() { IsAnonymous = true });
        }

        public static Task<Dictionary<string, object>> CheckTempPasswordAlt(string pass,string ticket)
        {
            return WebServiceHelper.Execute<Dictionary<string, object>>("CHECKTEMPPASSALT", new { tmppass = pass, ticket = ticket }, 
                new ExecuteParameters() { IsAnonymous = true });
        }

        public static Task<Dictionary<string,object>> CheckTempPassword(string pass)
        {
            return WebServiceHelper.Execute<Dictionary<string, object>>("CHECKTEMPPASS", new { tmppass = pass });
        }

        public static Task<Dictionary<string,object>> CheckPasswordRecovery()
        {
            return WebServiceHelper.Execute<Dictionary<string, object>>("CHECKPASSRECOVERY", new {  });
        }

        public static Task<Dictionary<string, object>> GetAuthDataForSign()
        {
            return WebServiceHelper.Execute<Dictionary<string, object>>("GETAUTHGUID", new { });
        }

        /// <summary>
        /// The MobileModel is passed as the whole payload, unlike the other calls, which wrap their
        /// arguments in an anonymous object.
        /// </summary>
        public static Task<MobileIDResult> MobileIDSign(MobileModel mobileModel)
        {
            return WebServiceHelper.Execute<MobileIDResult>("MOBILEID", mobileModel);
        }
    }
}
