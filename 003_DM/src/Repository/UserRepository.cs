/*
 * Fetches users through the GETUSERS operation, sending likeStr as NAME. When no argument is
 * given, an empty string is sent.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.CoreStandard;
using DM.Model;

namespace DM.Repository
{
    public class UserRepository
    {
        public static Task<List<User>> GetUsers(string likeStr = "")
        {
            return WebServiceHelper.Execute<List<User>>("GETUSERS",
                new
                {
                    NAME = likeStr
                });
        }
    }
}
