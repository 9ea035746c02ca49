// Stand-in for Unity's download and upload handlers (not the engine): DownloadHandler(Buffer) keeps the bytes of a
// response and gives them back as text; UploadHandler(Raw) holds the bytes of a request body and their content type.
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] received;

        /// <summary>The response body (null until the request is done).</summary>
        public byte[] data { get { return received; } }

        /// <summary>The response body as UTF-8 text ("" until the request is done).</summary>
        public string text { get { return received == null ? "" : Encoding.UTF8.GetString(received); } }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class UploadHandler
    {
        internal byte[] payload;

        public byte[] data { get { return payload; } }

        public string contentType { get; set; } = "application/octet-stream";
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            payload = data;
        }
    }
}
