// Stand-in for the Unity engine (UnityEngine): WWW, reading file:// URLs at once and http(s):// ones in the background.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly Task<byte[]> task;
        private byte[] data;
        private string fault;

        public WWW(string url)
        {
            this.url = url;
            if (url.StartsWith("file://"))
            {
                string p = Uri.UnescapeDataString(url.Substring(7));
                if (File.Exists(p)) data = File.ReadAllBytes(p);
                else fault = "Cannot connect to destination host";
            }
            else
            {
                task = client.GetByteArrayAsync(url);
            }
        }
        public string url { get; private set; }
        public bool isDone => task == null || task.IsCompleted;
        public override bool keepWaiting => !isDone;
        private void Finish()
        {
            if (task != null && task.IsCompleted && data == null && fault == null)
            {
                if (task.IsCompletedSuccessfully) data = task.Result;
                else fault = task.Exception?.GetBaseException().Message ?? "Request aborted";
            }
        }
        public string error { get { Finish(); return fault; } }
        public byte[] bytes { get { Finish(); return data ?? new byte[0]; } }
        public string text => Encoding.UTF8.GetString(bytes);
        /// <summary>Drops the response held by the request.</summary>
        public void Dispose() { data = null; }
    }
}
