// Stands in for UnityEngine.Networking.UnityWebRequest, DownloadHandler and DownloadHandlerTexture (real HTTP).
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        readonly string url;
        readonly byte[] form;
        HttpJob job;
        AsyncOperation operation;

        UnityWebRequest(string url, byte[] form, DownloadHandler handler)
        {
            this.url = url;
            this.form = form;
            downloadHandler = handler;
        }

        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public string error => job?.error;
        public bool isError => job?.error != null;
        public long responseCode => job == null ? 0 : job.responseCode;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, null, new DownloadHandler());
        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, formData.data, new DownloadHandler());
        public static UnityWebRequest GetTexture(string uri) => GetTexture(uri, false);
        /// <summary>
        /// nonReadable is ignored here; in Unity, true makes the texture's pixel data unreadable
        /// from scripts.
        /// </summary>
        public static UnityWebRequest GetTexture(string uri, bool nonReadable) => new UnityWebRequest(uri, null, new DownloadHandlerTexture());

        // Finishes on a later frame; yielding it in a coroutine waits for the answer.
        public AsyncOperation Send()
        {
            // A repeated Send returns the first operation here; Unity throws
            // InvalidOperationException instead.
            if (operation != null) return operation;
            operation = new AsyncOperation();
            job = HttpJob.Start(url, form, timeout, j =>
            {
                if (j.error == null) downloadHandler?.Receive(j.data);
                operation.isDone = true;
            });
            return operation;
        }

        public void Abort() => job?.Abort();
        public void Dispose() => Abort();
    }

    public class DownloadHandler
    {
        internal DownloadHandler() { }
        public byte[] data { get; private set; }
        public string text => data == null ? "" : Encoding.UTF8.GetString(data);
        internal virtual void Receive(byte[] bytes) => data = bytes;
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D texture;

        internal override void Receive(byte[] bytes)
        {
            base.Receive(bytes);
            var tex = new Texture2D();
            texture = tex.LoadImage(bytes) ? tex : null;
        }

        public static Texture2D GetContent(UnityWebRequest www) => ((DownloadHandlerTexture)www.downloadHandler).texture;
    }
}
