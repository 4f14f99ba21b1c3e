/*
 * Holds a login result: a success flag, the user's id and name, a ticket, failure text, flags for
 * a required password change or temporary password, and an optional PasswordCredential.
 */
using Common.CoreStandard.WebService;

namespace Common.CoreStandard
{
    public class LoginInfo
    {
        public bool Success { get; set; }

        public string Id { get; set; }

        public string UserName { get; set; }

        public string Ticket { get; set; }

        public string FailReason { get; set; }

        public bool NeedChangePassword { get; set; }

        public bool TempPasswordRequired { get; set; }

        public string TempPasswordMessage { get; set; }

        public PasswordCredential MemoryPassword { get; set; }
    }
}
