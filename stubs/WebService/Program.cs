// Stand-in for the app's server (webservice.asmx, which can't be had), not the real one: a small
// ASP.NET Core server that answers the app's calls as README.md tells ("The server stand-in", Routes), from data kept
// in memory and seeded from data.json.
//
// Start:   dotnet run --project stubs/WebService -- --urls http://127.0.0.1:5080 [--data other.json]
//          The app's connection URL is then http://127.0.0.1:5080/ws/webservice.asmx (any prefix works).
// In-process (tests):
//          using var server = StubServer.Start("path/to/data.json");   // port 0 = a free loopback port
//          server.ServiceUrl  -> "http://127.0.0.1:<port>/ws/webservice.asmx"
//          server.State       -> the ServerState (users, sessions, documents, crash reports, ...)
//          server.Stop()      (Dispose does the same)
//          StubServer.Create(args) gives the configured WebApplication without starting it.
// Routes (any path prefix, names case-insensitive):
//          POST .../webservice.asmx/Execute         {method, parameters, ticket} -> the method's result
//          POST .../webservice.asmx/Login           {login, password} -> LoginInfo
//          POST .../webservice.asmx/ChangePassword  {login, oldpwd, newpwd, ticket} -> {Success, FailReason}
//          POST .../addfile.ashx                    multipart part "uploadedfile" -> stored name (text)
//          GET  .../getfile.ashx?file=NAME[&folder=content] -> the file
//          POST .../gps.ashx                        {propid, o: [[lat, lon], ...]} -> true (GPS.LOGINDEVICE gives the URL)
// A second port that wants a client certificate (see ClientCertificates.cs):
//          --tls-url https://127.0.0.1:5096 --tls-cert server.pem --client-ca ca.pem
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WebService
{
    public static class StubServer
    {
        public const string DefaultUrls = "http://127.0.0.1:5080";

        public static void Main(string[] args)
        {
            var app = Create(args);
            app.Logger.LogInformation("Data: {0}; the app's connection URL: <listening address>/ws/webservice.asmx", app.Services.GetRequiredService<ServerState>().DataFile);
            app.Run();
        }

        /// <summary>
        /// Builds the server: --urls (default http://127.0.0.1:5080) and --data (default data.json beside
        /// the program) are read from args.
        /// </summary>
        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Information);
            builder.Logging.AddFilter("Microsoft", LogLevel.Warning);
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
                builder.WebHost.UseUrls(DefaultUrls);
            var dataFile = builder.Configuration["data"];
            if (string.IsNullOrEmpty(dataFile))
                dataFile = Path.Combine(AppContext.BaseDirectory, "data.json");
            builder.Services.AddSingleton(new ServerState(dataFile));
            if (!string.IsNullOrEmpty(builder.Configuration["tls-url"]))
                ClientCertificates.Listen(builder);

            var app = builder.Build();
            var state = app.Services.GetRequiredService<ServerState>();
            app.Map("/{**path}", (HttpContext http) => Dispatch(http, state, app.Logger));
            app.Lifetime.ApplicationStopped.Register(state.DeleteUploads);
            return app;
        }

        /// <summary>
        /// Starts the server on 127.0.0.1 at the port (0: a free one) with the data file, and returns
        /// once it listens.
        /// </summary>
        public static RunningServer Start(string dataFile, int port = 0)
        {
            var app = Create(new[] { "--urls", "http://127.0.0.1:" + port, "--data", dataFile });
            app.StartAsync().GetAwaiter().GetResult();
            var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return new RunningServer(app, address.TrimEnd('/'));
        }

        private static async Task Dispatch(HttpContext http, ServerState state, ILogger log)
        {
            var path = http.Request.Path.Value ?? "";
            var method = http.Request.Method;
            // As in ASP.NET, the first .asmx of the path is the service and all after it the web
            // method's name: ".../webservice.asmx/ws/webservice.asmx/Execute" names none.
            var service = path.IndexOf(".asmx/", StringComparison.OrdinalIgnoreCase);
            if (service >= 0 && path.IndexOf('/', service + ".asmx/".Length) >= 0)
                await Fail(http, 500, "Unknown web method name: " + path.Substring(service + ".asmx/".Length));
            else if (HttpMethods.IsPost(method) && EndsWith(path, "/webservice.asmx/Execute"))
                await Execute(http, state, log);
            else if (HttpMethods.IsPost(method) && EndsWith(path, "/webservice.asmx/Login"))
                await Reply(http, Auth.Login(state, await ReadBody(http), Language(http)));
            else if (HttpMethods.IsPost(method) && EndsWith(path, "/webservice.asmx/ChangePassword"))
                await Reply(http, Auth.ChangePassword(state, await ReadBody(http), Language(http)));
            else if (HttpMethods.IsPost(method) && EndsWith(path, "/addfile.ashx"))
                await AddFile(http, state);
            else if (HttpMethods.IsGet(method) && EndsWith(path, "/getfile.ashx"))
                await GetFile(http, state);
            else if (HttpMethods.IsPost(method) && EndsWith(path, "/gps.ashx"))
                await Reply(http, Library.PostPositions(state, await ReadBody(http)));
            else
                await Fail(http, 404, "Not found: " + method + " " + path);
        }

        private static async Task Execute(HttpContext http, ServerState state, ILogger log)
        {
            var body = await ReadBody(http);
            var name = (body?.Value<string>("method") ?? "").Trim().ToUpperInvariant();
            try
            {
                var context = new CallContext(state, body?["parameters"] as JObject, Language(http))
                {
                    ServiceUrl = http.Request.Scheme + "://" + http.Request.Host + http.Request.PathBase + http.Request.Path.Value.Substring(0, http.Request.Path.Value.Length - "/Execute".Length),
                };
                object result;
                lock (state.Lock)
                {
                    result = Methods.Call(name, body?.Value<string>("ticket"), context);
                }
                log.LogInformation("{0} -> ok", name);
                await Reply(http, result);
            }
            catch (ServerError e)
            {
                log.LogInformation("{0} -> {1}", name, e.Message);
                await Fail(http, 500, e.Message);
            }
        }

        private static async Task AddFile(HttpContext http, ServerState state)
        {
            var file = http.Request.HasFormContentType ? (await http.Request.ReadFormAsync()).Files["uploadedfile"] : null;
            if (file == null)
            {
                await Fail(http, 500, "No part \"uploadedfile\" in the request.");
                return;
            }
            string name;
            using (var stream = file.OpenReadStream())
            {
                lock (state.Lock)
                {
                    name = state.StoreUpload(file.FileName, stream);
                }
            }
            http.Response.ContentType = "text/plain; charset=utf-8";
            await http.Response.WriteAsync(name);
        }

        private static async Task GetFile(HttpContext http, ServerState state)
        {
            var path = state.FindFile(http.Request.Query["file"]);
            if (path == null)
            {
                await Fail(http, 404, "No such file: " + http.Request.Query["file"]);
                return;
            }
            if (!new FileExtensionContentTypeProvider().TryGetContentType(path, out var contentType))
                contentType = "application/octet-stream";
            await Results.File(path, contentType).ExecuteAsync(http);
        }

        private static readonly JsonSerializerSettings replySettings = new JsonSerializerSettings
        {
            DateFormatString = "yyyy-MM-ddTHH:mm:ss",
        };

        /// <summary>
        /// Scalars go as bare text (true, 123, name.pdf), everything else as JSON.
        /// </summary>
        private static Task Reply(HttpContext http, object result)
        {
            string text;
            if (result is string s)
            {
                http.Response.ContentType = "text/plain; charset=utf-8";
                text = s;
            }
            else
            {
                http.Response.ContentType = "application/json; charset=utf-8";
                text = JsonConvert.SerializeObject(result, replySettings);
            }
            return http.Response.WriteAsync(text);
        }

        private static Task Fail(HttpContext http, int status, string message)
        {
            http.Response.StatusCode = status;
            http.Response.ContentType = "text/plain; charset=utf-8";
            return http.Response.WriteAsync(message);
        }

        private static async Task<JObject> ReadBody(HttpContext http)
        {
            using (var reader = new StreamReader(http.Request.Body))
            {
                var text = await reader.ReadToEndAsync();
                try
                {
                    return JsonConvert.DeserializeObject(text, new JsonSerializerSettings { DateParseHandling = DateParseHandling.DateTime }) as JObject;
                }
                catch (JsonException)
                {
                    return null;
                }
            }
        }

        private static string Language(HttpContext http)
        {
            var header = http.Request.Headers.AcceptLanguage.ToString();
            return header.Length >= 2 ? header.Substring(0, 2).ToLowerInvariant() : "";
        }

        private static bool EndsWith(string path, string end) => path.EndsWith(end, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// A server started by StubServer.Start.
    /// </summary>
    public sealed class RunningServer : IDisposable
    {
        private readonly WebApplication _app;
        private bool _stopped;

        internal RunningServer(WebApplication app, string baseUrl)
        {
            _app = app;
            BaseUrl = baseUrl;
        }

        /// <summary>e.g. http://127.0.0.1:40123</summary>
        public string BaseUrl { get; }

        /// <summary>The URL to give the app: BaseUrl + /ws/webservice.asmx</summary>
        public string ServiceUrl => BaseUrl + "/ws/webservice.asmx";

        public ServerState State => _app.Services.GetRequiredService<ServerState>();

        public void Stop()
        {
            if (_stopped)
                return;
            _stopped = true;
            _app.StopAsync().GetAwaiter().GetResult();
            ((IAsyncDisposable)_app).DisposeAsync().AsTask().GetAwaiter().GetResult();
        }

        public void Dispose() => Stop();
    }
}
