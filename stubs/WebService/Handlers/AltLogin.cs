// Stand-in for the app's server (webservice.asmx, which can't be had), not the real one.
// Sign-in other than by password alone: LOGINALTERNATIVE, dispatched by its type (1 SMS and 2 e-mail
// send a temporary password; 3 Google and 4 Facebook sign in by the service's account; type 5, the
// signature, is put over it by Signing.cs), CHECKTEMPPASSALT (the temporary password of an SMS or e-mail
// sign-in), CHECKTEMPPASS (the temporary password of a password sign-in whose user has one as
// well, data.json "tempPasswordBy"). A "sent" password is written to the server's console and kept
// in ServerState.Outbox.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WebService
{
    /// <summary>
    /// A sign-in waiting for its temporary password; Ticket is good for nothing else.
    /// </summary>
    public class PendingSignIn
    {
        public string Ticket { get; set; }
        public string UserId { get; set; }
        public string TempPassword { get; set; }
        public DateTime Expires { get; set; }
        public int WrongAttempts { get; set; }
    }

    /// <summary>
    /// A message the server sent: Channel "sms" or "email", To the phone number or address.
    /// </summary>
    public class SentMessage
    {
        public DateTime Sent { get; set; }
        public string Channel { get; set; }
        public string To { get; set; }
        public string Text { get; set; }
    }

    public partial class ServerState
    {
        public Dictionary<string, PendingSignIn> PendingSignIns { get; } = new Dictionary<string, PendingSignIn>();
        public List<SentMessage> Outbox { get; } = new List<SentMessage>();
    }

    public static class AltSignIn
    {
        private const int MaxWrongAttempts = 3;
        private static readonly TimeSpan TempPasswordLife = TimeSpan.FromMinutes(10);

        /// <summary>
        /// LOGINALTERNATIVE type 1 (id = phone number) or 2 (id = e-mail): sends a temporary password
        /// to the user with that number or address -> {Success, Ticket (pending), TempPasswordMessage}.
        /// </summary>
        public static object SendTempPassword(CallContext c, string channel)
        {
            var id = c.Str("id").Trim();
            var user = channel == "sms"
                ? c.State.Data.Users.FirstOrDefault(u => Digits(u.Phone).Length > 0 && Digits(u.Phone) == Digits(id))
                : c.State.Data.Users.FirstOrDefault(u => string.Equals(u.Email, id, StringComparison.OrdinalIgnoreCase));
            if (user == null)
                return Failed(channel == "sms"
                    ? c.T("Пользователь с номером " + id + " не найден.", "No user has the phone number " + id + ".")
                    : c.T("Пользователь с адресом " + id + " не найден.", "No user has the address " + id + "."));
            var pending = Send(c, user, channel);
            return new Dictionary<string, object>
            {
                { "Success", true },
                { "Ticket", pending.Ticket },
                { "TempPasswordMessage", SentText(c, user, channel) },
            };
        }

        /// <summary>
        /// The reply to a right password of a user who also needs a temporary password: the ticket
        /// only checks it (CHECKTEMPPASS).
        /// </summary>
        public static object RequireTempPassword(CallContext c, User user)
        {
            var channel = user.TempPasswordBy.ToLowerInvariant() == "sms" ? "sms" : "email";
            var pending = Send(c, user, channel);
            return new Dictionary<string, object>
            {
                { "Success", true },
                { "Id", user.Id },
                { "UserName", user.Name },
                { "Ticket", pending.Ticket },
                { "FailReason", "" },
                { "NeedChangePassword", user.NeedChangePassword },
                { "TempPasswordRequired", true },
                { "TempPasswordMessage", SentText(c, user, channel) },
            };
        }

        /// <summary>
        /// The temporary password of the pending sign-in with this ticket: right -> a session
        /// {Success, Ticket, Id, UserName, LOGIN, NeedChangePassword}; wrong -> FailReason (after
        /// three wrong ones, or when it is too old, the password must be asked for again).
        /// </summary>
        public static object CheckTempPassword(CallContext c, string ticket)
        {
            if (string.IsNullOrEmpty(ticket) || !c.State.PendingSignIns.TryGetValue(ticket, out var pending) || pending.Expires < DateTime.Now)
            {
                if (!string.IsNullOrEmpty(ticket))
                    c.State.PendingSignIns.Remove(ticket);
                return Failed(c.T("Временный пароль устарел. Запросите новый.", "The temporary password has expired. Ask for a new one."));
            }
            if (c.Str("tmppass").Trim() != pending.TempPassword)
            {
                if (++pending.WrongAttempts >= MaxWrongAttempts)
                {
                    c.State.PendingSignIns.Remove(ticket);
                    return Failed(c.T("Неверный временный пароль. Попытки исчерпаны, запросите новый.", "Wrong temporary password. No attempts left; ask for a new one."));
                }
                return Failed(c.T("Неверный временный пароль.", "Wrong temporary password."));
            }
            c.State.PendingSignIns.Remove(ticket);
            return SignedIn(c, c.State.FindUserById(pending.UserId));
        }

        /// <summary>
        /// LOGINALTERNATIVE type 3 (Google) or 4 (Facebook): id = {"email", "access_token",
        /// "token_type"} from the service; the account's e-mail names the user.
        /// </summary>
        public static object ByServiceAccount(CallContext c, string service)
        {
            JObject account = null;
            try
            {
                account = JsonConvert.DeserializeObject(c.Str("id")) as JObject;
            }
            catch (JsonException)
            {
            }
            var email = account?.Value<string>("email") ?? "";
            if (string.IsNullOrEmpty(account?.Value<string>("access_token")))
                return Failed(c.T("Нет ключа доступа " + service + ".", "No " + service + " access token."));
            var user = c.State.Data.Users.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
            if (user == null)
                return Failed(c.T("Учётная запись " + service + " " + email + " не связана ни с одним пользователем.",
                    "The " + service + " account " + email + " belongs to no user."));
            return SignedIn(c, user);
        }

        public static object Failed(string reason) => new Dictionary<string, object> { { "Success", false }, { "FailReason", reason } };

        private static object SignedIn(CallContext c, User user)
        {
            var session = c.State.NewSession(user);
            return new Dictionary<string, object>
            {
                { "Success", true },
                { "Ticket", session.Ticket },
                { "Id", user.Id },
                { "UserName", user.Name },
                { "LOGIN", user.Login },
                { "NeedChangePassword", user.NeedChangePassword },
                { "FailReason", "" },
            };
        }

        private static PendingSignIn Send(CallContext c, User user, string channel)
        {
            var pending = new PendingSignIn
            {
                Ticket = Guid.NewGuid().ToString("N"),
                UserId = user.Id,
                TempPassword = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6"),
                Expires = DateTime.Now + TempPasswordLife,
            };
            c.State.PendingSignIns[pending.Ticket] = pending;
            var message = new SentMessage
            {
                Sent = DateTime.Now,
                Channel = channel,
                To = channel == "sms" ? user.Phone : user.Email,
                Text = c.T("Временный пароль для входа: ", "Your temporary sign-in password: ") + pending.TempPassword,
            };
            c.State.Outbox.Add(message);
            Console.WriteLine("[{0} to {1}] {2}", channel, message.To, message.Text);
            return pending;
        }

        private static string SentText(CallContext c, User user, string channel) => channel == "sms"
            ? c.T("Временный пароль отправлен по SMS на номер " + user.Phone + ".", "The temporary password was sent by SMS to " + user.Phone + ".")
            : c.T("Временный пароль отправлен на адрес " + user.Email + ".", "The temporary password was sent to " + user.Email + ".");

        private static string Digits(string text) => new string((text ?? "").Where(char.IsDigit).ToArray());
    }

    public static partial class Methods
    {
        /// <summary>
        /// LOGINALTERNATIVE's handlers by type (Constants.AltLoginTypes of the app).
        /// </summary>
        private static readonly Dictionary<int, MethodHandler> altLogins = new Dictionary<int, MethodHandler>();

        private static void AddAltLogin(int type, MethodHandler handler) => altLogins[type] = handler;

        private static void AddAlternativeSignIn()
        {
            // {id, type} -> the type's reply
            Add("LOGINALTERNATIVE", true, c => altLogins.TryGetValue(c.Int("type"), out var handler)
                ? handler(c)
                : AltSignIn.Failed(c.T("Этот способ входа не поддерживается: ", "This way of signing in is not supported: ") + c.Int("type")));
            AddAltLogin(1, c => AltSignIn.SendTempPassword(c, "sms"));
            AddAltLogin(2, c => AltSignIn.SendTempPassword(c, "email"));
            AddAltLogin(3, c => AltSignIn.ByServiceAccount(c, "Google"));
            AddAltLogin(4, c => AltSignIn.ByServiceAccount(c, "Facebook"));

            // {tmppass, ticket}
            Add("CHECKTEMPPASSALT", true, c => AltSignIn.CheckTempPassword(c, c.Str("ticket")));
            // {tmppass}; the pending ticket comes as the call's ticket
            Add("CHECKTEMPPASS", true, c => AltSignIn.CheckTempPassword(c, c.Ticket));
        }
    }
}
