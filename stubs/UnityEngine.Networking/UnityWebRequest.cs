// Stand-in for Unity's UnityWebRequest (not the engine): real HTTP through .NET's HttpClient, run in the background;
// the AsyncOperation that Send returns is done once the answer is in, which the coroutine runner notices on a later
// frame. As in Unity, a request is sent once only, and isError tells of a system error (no connection, bad URL), not
// of an HTTP error code, which shows in responseCode.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        internal static int inFlight;

        readonly List<KeyValuePair<string, string>> requestHeaders = new List<KeyValuePair<string, string>>();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        AsyncOperation operation;
        int finished;

        public UnityWebRequest()
        {
            method = "GET";
        }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }

        /// <summary>The HTTP status code of the answer (0 until it is in, or when none came).</summary>
        public long responseCode { get; private set; }

        /// <summary>What went wrong: a system error, or the status line of an HTTP error answer; null otherwise.</summary>
        public string error { get; private set; }

        /// <summary>True after a system error (no connection, bad URL); HTTP error codes do not count.</summary>
        public bool isError { get; private set; }

        public bool isDone { get { return operation != null && operation.isDone; } }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        /// <summary>A POST of the form's url-encoded fields.</summary>
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var request = new UnityWebRequest(uri, "POST")
            {
                uploadHandler = new UploadHandlerRaw(formData.data),
                downloadHandler = new DownloadHandlerBuffer()
            };
            foreach (KeyValuePair<string, string> header in formData.headers)
            {
                request.SetRequestHeader(header.Key, header.Value);
            }
            return request;
        }

        public void SetRequestHeader(string name, string value)
        {
            if (operation != null)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; its request headers cannot be changed");
            }
            requestHeaders.Add(new KeyValuePair<string, string>(name, value));
        }

        /// <summary>Starts the request; the operation is done when the answer (or the error) is in.</summary>
        public AsyncOperation Send()
        {
            if (operation != null)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; a request can be sent only once");
            }
            operation = new AsyncOperation();
            Interlocked.Increment(ref inFlight);
            HttpRequestMessage message;
            try
            {
                message = BuildMessage();
            }
            catch (Exception e)
            {
                Finish(0, null, e.Message, true);
                return operation;
            }
            Task.Run(() => Run(message));
            return operation;
        }

        /// <summary>Halts a request in progress: it is done at once, with the system error "User Aborted".</summary>
        public void Abort()
        {
            if (operation != null)
            {
                cancel.Cancel();
                Finish(0, null, "User Aborted", true);
            }
        }

        /// <summary>Releases the request; the stand-in holds no native handles, so it only ends one in progress.</summary>
        public void Dispose()
        {
            Abort();
        }

        HttpRequestMessage BuildMessage()
        {
            var message = new HttpRequestMessage(new HttpMethod(method), new Uri(url, UriKind.Absolute));
            if (uploadHandler != null)
            {
                message.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
                message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(uploadHandler.contentType);
            }
            foreach (KeyValuePair<string, string> header in requestHeaders)
            {
                if (message.Content != null && header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value);
                }
                else if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value))
                {
                    message.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            return message;
        }

        async Task Run(HttpRequestMessage message)
        {
            try
            {
                using (HttpResponseMessage response = await client.SendAsync(message, cancel.Token))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                    int code = (int)response.StatusCode;
                    string httpError = code >= 400 ? "HTTP/1.1 " + code + " " + response.ReasonPhrase : null;
                    Finish(code, body, httpError, false);
                }
            }
            catch (Exception e)
            {
                Finish(0, null, e.Message, true);
            }
            finally
            {
                message.Dispose();
            }
        }

        void Finish(long code, byte[] body, string errorText, bool systemError)
        {
            if (Interlocked.Exchange(ref finished, 1) == 1)
            {
                return;
            }
            responseCode = code;
            error = errorText;
            isError = systemError;
            if (downloadHandler != null)
            {
                downloadHandler.received = body ?? new byte[0];
            }
            Volatile.Write(ref operation.Done, true);
            Interlocked.Decrement(ref inFlight);
        }
    }
}
