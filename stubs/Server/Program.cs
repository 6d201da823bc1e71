// Stand-in for the app's servers: starts the local server on loopback (platform API over HTTPS and HTTP, files and algorithm over HTTP).
using System;
using System.IO;
using System.IO.Pipelines;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Connections;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Server
{
    /// <summary>
    /// Usage: Server [--https-port N] [--http-port M] [--data DIR] [--store DIR] [--hotfix DIR]
    /// Both ports listen on 127.0.0.1 and serve both API prefixes: the app calls /jaltafenar/api over
    /// HTTPS (a self-signed certificate made at start) and /esurfingar/api, /files/... and /algorithm
    /// over plain HTTP (the HTTP port takes TLS too); the device posts phone uploads to /phone/upload.
    /// A port of 0 picks a free one (read it back with StateOf(app)).
    /// </summary>
    public static class Program
    {
        public const int DefaultHttpsPort = 21854;
        public const int DefaultHttpPort = 21855;

        public static int Main(string[] args)
        {
            int httpsPort = DefaultHttpsPort;
            int httpPort = DefaultHttpPort;
            string dataDir = null;
            string storeDir = null;
            string hotfixDir = null;
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--https-port": httpsPort = int.Parse(value); i++; break;
                    case "--http-port": httpPort = int.Parse(value); i++; break;
                    case "--data": dataDir = value; i++; break;
                    case "--store": storeDir = value; i++; break;
                    case "--hotfix": hotfixDir = value; i++; break;
                    default:
                        Console.Error.WriteLine("Usage: Server [--https-port N] [--http-port M] [--data DIR] [--store DIR] [--hotfix DIR]");
                        return 2;
                }
            }
            WebApplication app = Start(httpsPort, httpPort, dataDir, storeDir, hotfixDir);
            ServerState state = StateOf(app);
            Console.WriteLine("[server] https://127.0.0.1:" + state.HttpsPort + " and http://127.0.0.1:" + state.HttpPort
                + " (data " + state.DataDir + ", store " + state.StoreDir + ")");
            app.WaitForShutdown();
            Stop(app);
            return 0;
        }

        public static WebApplication Start(int httpsPort, int httpPort, string dataDir, string storeDir)
        {
            return Start(httpsPort, httpPort, dataDir, storeDir, null);
        }

        /// <summary>Starts a server and returns once it listens. dataDir defaults to the data folder beside
        /// this assembly, storeDir to a new temp folder (removed by Stop), hotfixDir (where
        /// HotFix_Project.dll is) to this assembly's folder.</summary>
        public static WebApplication Start(int httpsPort, int httpPort, string dataDir, string storeDir, string hotfixDir)
        {
            bool ownStore = storeDir == null;
            ServerState state = new ServerState(
                dataDir ?? Path.Combine(AppContext.BaseDirectory, "data"),
                storeDir ?? Path.Combine(Path.GetTempPath(), "server-store-" + Guid.NewGuid().ToString("N")),
                hotfixDir);
            state.OwnsStore = ownStore;
            X509Certificate2 certificate = ServerState.MakeCertificate();

            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions
            {
                Args = new string[0],
                ContentRootPath = AppContext.BaseDirectory,
            });
            builder.Logging.ClearProviders();
            builder.Services.AddSingleton(state);
            builder.Services.Configure<FormOptions>(options =>
            {
                options.ValueLengthLimit = int.MaxValue;
                options.MultipartBodyLengthLimit = long.MaxValue;
            });
            ListenOptions httpListen = null;
            builder.WebHost.ConfigureKestrel(kestrel =>
            {
                kestrel.Limits.MaxRequestBodySize = null;
                kestrel.Listen(IPAddress.Loopback, httpsPort, listen => listen.UseHttps(certificate));
                kestrel.Listen(IPAddress.Loopback, httpPort, listen => TlsToo(httpListen = listen, certificate));
            });

            WebApplication app = builder.Build();
            PlatformApi.Map(app, state);
            app.MapPost("/algorithm/api/loc", context => Algorithm.Locate(context, state));
            app.MapPost("/algorithm", context => Algorithm.Locate(context, state));
            app.MapGet("/files/{**path}", context => ServeFile(context, state));
            app.MapPost("/phone/upload", context => SaveForPhone(context, state));
            app.StartAsync().GetAwaiter().GetResult();

            IServerAddressesFeature addresses = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>();
            state.HttpPort = httpListen.IPEndPoint.Port;
            foreach (Uri uri in addresses.Addresses.Select(a => new Uri(a)))
            {
                if (uri.Port != state.HttpPort) state.HttpsPort = uri.Port;
            }
            return app;
        }

        /// <summary>
        /// The HTTP port takes TLS too: the mobile editor logs in over plain HTTP, then shares photos
        /// with "https://" on the same address. A connection that opens with a TLS handshake (0x16)
        /// goes through the HTTPS middleware, any other straight to HTTP.
        /// </summary>
        static void TlsToo(ListenOptions listen, X509Certificate2 certificate)
        {
            ConnectionDelegate plain = null;
            listen.Use(next => async connection =>
            {
                ReadResult read = await connection.Transport.Input.ReadAsync();
                bool tls = !read.Buffer.IsEmpty && read.Buffer.FirstSpan[0] == 0x16;
                connection.Transport.Input.AdvanceTo(read.Buffer.Start);
                await (tls ? next : plain)(connection);
            });
            listen.UseHttps(certificate);
            listen.Use(next => plain = next);
        }

        public static ServerState StateOf(WebApplication app)
        {
            return app.Services.GetRequiredService<ServerState>();
        }

        public static void Stop(WebApplication app)
        {
            ServerState state = StateOf(app);
            app.StopAsync().GetAwaiter().GetResult();
            // Before Dispose: disposing the host lets a SIGTERM'd process end at once.
            if (state.OwnsStore && Directory.Exists(state.StoreDir))
            {
                try
                {
                    Directory.Delete(state.StoreDir, true);
                }
                catch (IOException)
                {
                }
            }
            ((IDisposable)app).Dispose();
        }

        static async Task ServeFile(HttpContext context, ServerState state)
        {
            string path = (string)context.Request.RouteValues["path"];
            byte[] bytes = state.Files.Read(path, out string contentType);
            Console.WriteLine("[server] GET /files/" + path + " -> " + (bytes == null ? "404" : "200"));
            if (bytes == null)
            {
                context.Response.StatusCode = 404;
                return;
            }
            context.Response.ContentType = contentType;
            context.Response.ContentLength = bytes.Length;
            await context.Response.Body.WriteAsync(bytes, 0, bytes.Length);
        }

        /// <summary>The device's sendImageToServer: stores the part "file" under uploads/phones/{phone}/.</summary>
        static async Task SaveForPhone(HttpContext context, ServerState state)
        {
            IFormCollection form = context.Request.HasFormContentType ? await context.Request.ReadFormAsync() : null;
            IFormFile file = form?.Files["file"];
            string phone = form?["phone"].ToString();
            bool ok = file != null && file.Length > 0 && !string.IsNullOrEmpty(phone);
            if (ok)
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    await file.CopyToAsync(stream);
                    state.Files.SaveUpload("phones/" + ServerState.Safe(phone), file.FileName, stream.ToArray());
                }
            }
            Console.WriteLine("[server] POST /phone/upload " + phone + " -> " + (ok ? "200" : "400"));
            context.Response.StatusCode = ok ? 200 : 400;
        }
    }
}
