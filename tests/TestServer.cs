using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// A small HTTP server on 127.0.0.1 for the tests (record store, board service, version file): it keeps the path and
/// body of each request and answers with a set text.
/// </summary>
public sealed class TestServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    readonly List<KeyValuePair<string, string>> received = new List<KeyValuePair<string, string>>();

    public readonly string url;
    public string answer = "";
    /// <summary>How many of the next requests are kept and left unanswered, as by a server that does not respond.</summary>
    public int held;

    public TestServer()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        listener.Prefixes.Add(url);
        listener.Start();
        Task.Run(Serve);
    }

    async Task Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync(); } catch { return; }
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            lock (received) received.Add(new KeyValuePair<string, string>(context.Request.Url.AbsolutePath, body));
            if (held > 0)
            {
                held--;
                continue;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }

    /// <summary>The bodies received on a path (all of them when the path is null).</summary>
    public string[] Bodies(string path = null)
    {
        lock (received) return received.Where(r => path == null || r.Key == path).Select(r => r.Value).ToArray();
    }

    /// <summary>Whether an xAPI statement with this verb has arrived.</summary>
    public bool Got(string verb)
    {
        return Bodies().Any(b => b.Contains("\"en-US\":\"" + verb + "\""));
    }

    /// <summary>Ships a GameConfig with these settings (the xAPI record store URL, the feedback form).</summary>
    public static void UseConfig(string xAPIEndpoint, bool feedbackEnabled = false)
    {
        var config = ScriptableObject.CreateInstance<GameConfig>();
        GameScenes.SetField(config, "xAPIEndpoint", xAPIEndpoint);
        GameScenes.SetField(config, "feedbackEnabled", feedbackEnabled);
        UnityHost.AddAsset(Constants.GAME_CONFIG_PATH, config);
    }

    /// <summary>Runs frames, with a short sleep for the background HTTP, until the condition holds (a few seconds at most).</summary>
    public static bool Pump(Func<bool> condition)
    {
        for (int i = 0; i < 2000 && !condition(); i++)
        {
            UnityHost.Frame();
            Thread.Sleep(2);
        }
        return condition();
    }

    public void Dispose()
    {
        listener.Close();
    }
}
