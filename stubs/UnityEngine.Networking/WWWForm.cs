// Stand-in for Unity's WWWForm (not the engine): form fields sent as a url-encoded body
// (application/x-www-form-urlencoded), for UnityWebRequest.Post.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly StringBuilder body = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (body.Length > 0)
            {
                body.Append('&');
            }
            body.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        /// <summary>The request headers the form needs (its Content-Type).</summary>
        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }

        /// <summary>The url-encoded body.</summary>
        public byte[] data { get { return Encoding.UTF8.GetBytes(body.ToString()); } }
    }
}
