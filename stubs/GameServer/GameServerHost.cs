// Stand-in for the game's server (not rebuilt): the ASP.NET Core app, started as a program or inside a test.
using System.Text.Json;
using System.Threading.Tasks;
using MessagePack;
using MessagePack.Resolvers;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServer
{
    public static class GameServerHost
    {
        /// <summary>Starts the server on url (e.g. http://127.0.0.1:5080) and returns once it listens; StopAsync/DisposeAsync end it.</summary>
        public static WebApplication Start(string url)
        {
            var app = Build(new[] { "--urls", url });
            app.Start();
            return app;
        }

        /// <summary>dotnet run --project stubs/GameServer -- --urls http://127.0.0.1:5080</summary>
        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning).AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);
            var app = builder.Build();
            app.Use(async (c, next) =>
            {
                var message = GameServerState.Maintenance;
                if (message == null)
                    await next();
                else
                    await Reply.Json(new { error = "maintenance", message }, 503).ExecuteAsync(c);
            });
            Routes.Map(app);
            return app;
        }
    }

    /// <summary>A body in the encoding the client's parser reads, with its status.</summary>
    public class Reply : IResult
    {
        // maps keyed by member names, as the client's MsgPack stand-in (contractless) reads them
        static readonly MessagePackSerializerOptions Contractless = MessagePackSerializerOptions.Standard.WithResolver(ContractlessStandardResolver.Instance);
        readonly byte[] body;
        readonly string type;
        readonly int status;

        public Reply(byte[] body, string type, int status)
        {
            this.body = body;
            this.type = type;
            this.status = status;
        }

        public static Reply MessagePack(object o, int status) { return new Reply(MessagePackSerializer.Serialize(o.GetType(), o, Contractless), "application/x-msgpack", status); }

        public static Reply Json(object o, int status) { return new Reply(JsonSerializer.SerializeToUtf8Bytes(o, o.GetType()), "application/json", status); }

        public Task ExecuteAsync(HttpContext c)
        {
            c.Response.StatusCode = status;
            c.Response.ContentType = type;
            return c.Response.Body.WriteAsync(body, 0, body.Length);
        }
    }
}
