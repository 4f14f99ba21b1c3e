// Stand-in for the app's server (webservice.asmx, which can't be had), not the real one.
// Sign-in and users: the Login and ChangePassword web methods, CHECKPASSRECOVERY, GETUSERSINFO.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace WebService
{
    public static class Auth
    {
        /// <summary>
        /// {login, password} -> LoginInfo. A known user with the right password gets a new session
        /// (Ticket); NeedChangePassword tells the app to ask for a new password.
        /// </summary>
        public static object Login(ServerState state, JObject body, string language)
        {
            var c = new CallContext(state, body, language);
            lock (state.Lock)
            {
                var user = state.FindUserByLogin(c.Str("login"));
                if (user == null)
                    return Failed(c.T("Пользователь \"" + c.Str("login") + "\" не найден.", "Unknown user \"" + c.Str("login") + "\"."));
                if (c.Str("password") != user.Password)
                    return Failed(c.T("Неверный пароль.", "Wrong password."));
                if (!string.IsNullOrEmpty(user.TempPasswordBy))
                    return AltSignIn.RequireTempPassword(c, user);
                var session = state.NewSession(user);
                return new Dictionary<string, object>
                {
                    { "Success", true },
                    { "Id", user.Id },
                    { "UserName", user.Name },
                    { "Ticket", session.Ticket },
                    { "FailReason", "" },
                    { "NeedChangePassword", user.NeedChangePassword },
                    { "TempPasswordRequired", false },
                    { "TempPasswordMessage", "" },
                };
            }
        }

        private static object Failed(string reason) => new Dictionary<string, object>
        {
            { "Success", false },
            { "FailReason", reason },
            { "NeedChangePassword", false },
            { "TempPasswordRequired", false },
        };

        /// <summary>
        /// {login, oldpwd, newpwd, ticket} -> {Success, FailReason}. The old password proves the user (a
        /// ticket, when it names a session, must be that user's); the change clears the user's
        /// change-at-next-sign-in flag.
        /// </summary>
        public static object ChangePassword(ServerState state, JObject body, string language)
        {
            var c = new CallContext(state, body, language);
            lock (state.Lock)
            {
                var user = state.FindUserByLogin(c.Str("login"));
                string reason = null;
                if (user == null)
                    reason = c.T("Пользователь \"" + c.Str("login") + "\" не найден.", "Unknown user \"" + c.Str("login") + "\".");
                else if (state.Sessions.TryGetValue(c.Str("ticket"), out var session) && session.UserId != user.Id)
                    reason = c.T("Сеанс принадлежит другому пользователю.", "The session belongs to another user.");
                else if (c.Str("oldpwd") != user.Password)
                    reason = c.T("Старый пароль указан неверно.", "The old password is wrong.");
                else if (c.Str("newpwd").Length == 0)
                    reason = c.T("Новый пароль не может быть пустым.", "The new password must not be empty.");
                else if (c.Str("newpwd") == user.Password)
                    reason = c.T("Новый пароль совпадает со старым.", "The new password is the same as the old one.");
                if (reason != null)
                    return new Dictionary<string, object> { { "Success", false }, { "FailReason", reason } };
                user.Password = c.Str("newpwd");
                user.NeedChangePassword = false;
                return new Dictionary<string, object> { { "Success", true }, { "FailReason", "" } };
            }
        }

        /// <summary>
        /// The contact's fingerprint: changes when its name, e-mail, phone or photo change.
        /// </summary>
        public static string ContactHash(User user)
        {
            var text = string.Join("|", user.Name, user.Email, user.Phone, user.Photo);
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text)));
        }
    }

    public static partial class Methods
    {
        private static void AddAuth()
        {
            // Recovery is a server-wide choice (data.json "passwordRecovery"): SUCCESS says whether it
            // is allowed, MESSAGE what to do (or why not).
            Add("CHECKPASSRECOVERY", true, c =>
            {
                var recovery = c.State.Data.PasswordRecovery ?? new PasswordRecovery();
                var message = !string.IsNullOrEmpty(recovery.Message) ? recovery.Message : recovery.Allowed
                    ? c.T("Обратитесь к администратору для восстановления пароля.", "Ask your administrator to recover the password.")
                    : c.T("Восстановление пароля для работы с сервером запрещено.", "Password recovery is forbidden on this server.");
                return new Dictionary<string, object> { { "SUCCESS", recovery.Allowed }, { "MESSAGE", message } };
            });

            // users [{USERID, HASH}] matched by login (bylogin) or by id; unknown ones are left out.
            // USERID in the reply is the key as sent. Photos are always served from the content
            // folder, so savecontent needs nothing more.
            Add("GETUSERSINFO", false, c =>
            {
                var byLogin = c.Bool("bylogin");
                var contacts = new List<Dictionary<string, object>>();
                foreach (var item in c.Get("users") as JArray ?? new JArray())
                {
                    var key = item.Value<string>("USERID");
                    var user = byLogin ? c.State.FindUserByLogin(key) : c.State.FindUserById(key);
                    if (user == null)
                        continue;
                    contacts.Add(new Dictionary<string, object>
                    {
                        { "USERID", key },
                        { "FIO", user.Name ?? "" },
                        { "EMAIL", user.Email ?? "" },
                        { "PHONE", user.Phone ?? "" },
                        { "PHOTO", user.Photo ?? "" },
                        { "HASH", Auth.ContactHash(user) },
                    });
                }
                return contacts;
            });
        }
    }
}
