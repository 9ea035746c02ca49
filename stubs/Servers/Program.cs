// Stand-in for the game's web services (not the real services), on 127.0.0.1:
//   POST /xapi/statements  record store: keeps the xAPI statements posted (one JSON object or an array); GET lists them
//   POST /board/cards      board service: keeps the cards posted (url-encoded form or JSON); GET lists them
//   GET  /version.txt      the latest version number, given with --version
// Each prints what it got. Usage: Servers [--port 8090] [--version 1]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

namespace Servers
{
    public static class Program
    {
        static readonly List<JsonNode> statements = new List<JsonNode>();
        static readonly List<JsonNode> cards = new List<JsonNode>();
        static string version = "1";

        public static void Main(string[] args)
        {
            int port = 8090;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--version") version = args[i + 1];
            }
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Servers: listening on http://127.0.0.1:" + port + "/ (version " + version + ")");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        static void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            string path = request.Url.AbsolutePath.TrimEnd('/');
            int status = 200;
            string answer;
            try
            {
                lock (statements)
                {
                    answer = Route(request.HttpMethod, path, request.ContentType ?? "", body, ref status);
                }
            }
            catch (Exception e)
            {
                status = 400;
                answer = e.Message;
            }
            Console.WriteLine("Servers: " + request.HttpMethod + " " + path + " -> " + status + (request.HttpMethod == "POST" ? ": " + body : ""));
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.StatusCode = status;
            context.Response.ContentType = path == "/version.txt" ? "text/plain" : "application/json";
            try
            {
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (HttpListenerException)
            {
                // the client went away (a game that quit right after sending): what it sent is kept all the same
            }
        }

        static string Route(string method, string path, string contentType, string body, ref int status)
        {
            if (path == "/version.txt" && method == "GET")
            {
                return version;
            }
            // An xAPI record store requires an X-Experience-API-Version header and authentication
            // and rejects a posted id it already holds with other content. This stub checks none
            // of these and adds every statement it gets.
            if (path == "/xapi/statements" && method == "POST")
            {
                JsonNode posted = JsonNode.Parse(body);
                JsonNode[] got = posted is JsonArray array ? array.Select(n => n.DeepClone()).ToArray() : new[] { posted };
                foreach (JsonNode statement in got)
                {
                    statement["id"] ??= Guid.NewGuid().ToString();
                    statements.Add(statement);
                }
                return new JsonArray(got.Select(s => (JsonNode)s["id"].GetValue<string>()).ToArray()).ToJsonString();
            }
            if (path == "/board/cards" && method == "POST")
            {
                JsonNode card = contentType.StartsWith("application/json") ? JsonNode.Parse(body) : FormToJson(body);
                card["id"] ??= Guid.NewGuid().ToString();
                cards.Add(card);
                return card.ToJsonString();
            }
            // This gives a bare JSON array of every statement. An xAPI record store instead
            // answers with a StatementResult object that holds a statements array and a more link,
            // and it filters and pages by query parameters.
            if (path == "/xapi/statements" && method == "GET")
            {
                return new JsonArray(statements.Select(s => s.DeepClone()).ToArray()).ToJsonString();
            }
            if (path == "/board/cards" && method == "GET")
            {
                return new JsonArray(cards.Select(c => c.DeepClone()).ToArray()).ToJsonString();
            }
            status = 404;
            return "\"not found\"";
        }

        static JsonNode FormToJson(string body)
        {
            var card = new JsonObject();
            var fields = HttpUtility.ParseQueryString(body);
            foreach (string key in fields.AllKeys.Where(k => k != null))
            {
                card[key] = fields[key];
            }
            return card;
        }
    }
}
