// Stand-in for the app's server (webservice.asmx, which can't be had), not the real one.
// The named methods of Execute: name (trimmed, upper-cased) -> handler. Each Handlers/*.cs file adds
// the methods of one area in its Add* method, listed in the static constructor below.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace WebService
{
    /// <summary>
    /// A failed call: HTTP 500 with Message as plain text.
    /// </summary>
    public class ServerError : Exception
    {
        public ServerError(string message) : base(message) { }
    }

    public delegate object MethodHandler(CallContext call);

    public static partial class Methods
    {
        private static readonly Dictionary<string, (bool Anonymous, MethodHandler Handler)> all =
            new Dictionary<string, (bool, MethodHandler)>();

        static Methods()
        {
            AddSystem();
            AddAuth();
            AddDocuments();
            AddTasks();
            // before AddSigning, which adds LOGINALTERNATIVE type 5 over this one's types
            AddAlternativeSignIn();
            AddSigning();
            AddLibrary();
        }

        /// <summary>
        /// An anonymous method runs without a session; any other needs a valid ticket.
        /// </summary>
        private static void Add(string name, bool anonymous, MethodHandler handler) => all[name] = (anonymous, handler);

        public static object Call(string name, string ticket, CallContext call)
        {
            if (!all.TryGetValue(name, out var method))
                throw new ServerError(call.T("Веб-расчёт не найден: ", "Web calculation not found: ") + name);
            Session session = null;
            if (!string.IsNullOrEmpty(ticket))
                call.State.Sessions.TryGetValue(ticket, out session);
            if (session == null && !method.Anonymous)
                throw new ServerError("not signed in (unknown ticket)"); // the app looks for "not signed in" in an HTTP 500 reply (WebServiceHelper)
            call.Ticket = ticket;
            call.Session = session;
            call.User = session == null ? null : call.State.FindUserById(session.ActAsUserId ?? session.UserId);
            return method.Handler(call);
        }
    }

    /// <summary>
    /// One call: the state, the sent parameters, the caller's session and language.
    /// </summary>
    public class CallContext
    {
        public CallContext(ServerState state, JObject parameters, string language)
        {
            State = state;
            Parameters = parameters ?? new JObject();
            Language = language ?? "";
        }

        public ServerState State { get; }
        public JObject Parameters { get; }
        public string Language { get; }
        /// <summary>The ticket the call came with (also one that names no session).</summary>
        public string Ticket { get; set; }
        /// <summary>The service address the call came to (…/webservice.asmx).</summary>
        public string ServiceUrl { get; set; }
        public Session Session { get; set; }
        /// <summary>The signed-in user, or the one whose rights the session uses; null in an anonymous call without a ticket.</summary>
        public User User { get; set; }

        /// <summary>The text in the caller's language: English for "en", else Russian.</summary>
        public string T(string ru, string en) => Language == "en" ? en : ru;

        public JToken Get(string key) => Parameters.GetValue(key, StringComparison.OrdinalIgnoreCase);

        public string Str(string key, string otherwise = "")
        {
            var token = Get(key);
            return token == null || token.Type == JTokenType.Null ? otherwise : token.Type == JTokenType.Date
                ? token.Value<DateTime>().ToString("s", CultureInfo.InvariantCulture) : token.ToString();
        }

        public int Int(string key, int otherwise = 0)
        {
            var token = Get(key);
            if (token == null || token.Type == JTokenType.Null)
                return otherwise;
            return int.TryParse(token.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : otherwise;
        }

        public bool Bool(string key, bool otherwise = false)
        {
            var token = Get(key);
            if (token == null || token.Type == JTokenType.Null)
                return otherwise;
            return bool.TryParse(token.ToString(), out var value) ? value : token.ToString() == "1";
        }

        /// <summary>ISO or /Date(ms)/ (both parsed by Json.NET on reading); null when absent.</summary>
        public DateTime? Date(string key)
        {
            var token = Get(key);
            if (token == null || token.Type == JTokenType.Null)
                return null;
            if (token.Type == JTokenType.Date)
                return ToLocal(token.Value<DateTime>());
            return DateTime.TryParse(token.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out var value) ? ToLocal(value) : (DateTime?)null;
        }

        private static DateTime ToLocal(DateTime value) => value.Kind == DateTimeKind.Utc ? value.ToLocalTime() : value;
    }
}
