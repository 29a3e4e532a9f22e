// Stand-in for the Unity engine's yield instructions and web requests: WaitForSeconds, WaitForEndOfFrame, AsyncOperation, WWW, WWWForm.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace UnityEngine
{
    public class YieldInstruction
    {
        internal virtual bool Waiting => false;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal readonly int startFrame = EngineHost.frame;
        public bool isDone { get; internal set; }
        internal override bool Waiting => !isDone;
    }

    /// <summary>file:// reads a file; other addresses go to the stand-in server registered for their host.</summary>
    public class WWW : YieldInstruction
    {
        public string url { get; }
        public bool isDone { get; private set; }
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        internal override bool Waiting => !isDone;

        public WWW(string url)
        {
            this.url = url;
            EngineHost.Later(() =>
            {
                try
                {
                    var uri = new Uri(url);
                    if (uri.IsFile) bytes = File.ReadAllBytes(uri.LocalPath);
                    else bytes = (EngineHost.WebServer(uri.Host) ?? throw new IOException("Cannot resolve destination host"))(url)
                        ?? throw new IOException("404 Not Found");
                }
                catch (Exception e) { error = e.Message; }
                isDone = true;
            });
        }

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(8, 8) { name = url };
                t.LoadImage(bytes);
                return t;
            }
        }

        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
    }

    public class WWWForm
    {
        public readonly Dictionary<string, object> fields = new Dictionary<string, object>();
        public void AddField(string fieldName, string value) => fields[fieldName] = value;
        /// <summary>
        /// The fileName and mimeType are dropped, whereas Unity's form sends them with the data in
        /// a multipart body.
        /// </summary>
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) => fields[fieldName] = contents;
    }
}
