// Stand-in for the AE.Net HTTP plug-in: a real HTTP POST (through the web stand-in's HttpJob), finished on the main thread.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace AE.Net
{
    public class AEForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        internal string body;

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int value) { AddField(fieldName, value.ToString()); }
        public void SetData(string data) { body = data; }

        internal string Encoded()
        {
            if (body != null) return body;
            var sb = new StringBuilder();
            foreach (var f in fields)
            {
                if (sb.Length > 0) sb.Append('&');
                sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
            }
            return sb.ToString();
        }
    }

    public class WebRequest : YieldInstruction, IDisposable
    {
        readonly string url;
        readonly AEForm form;
        HttpJob job;

        public int timeout;
        public bool isDone { get; private set; }
        public bool isError { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public string text { get; private set; }
        public string data { get; private set; }
        public string Encrypt_Text { get; private set; }

        WebRequest(string url, AEForm form)
        {
            this.url = url;
            this.form = form;
        }

        public static WebRequest Post(string url, AEForm form) { return new WebRequest(url, form); }

        protected internal override bool KeepWaiting => !isDone;

        public WebRequest Send()
        {
            data = form.Encoded();
            try { job = HttpJob.Start(url, Encoding.UTF8.GetBytes(data), timeout, Done); }
            catch (Exception e) { Finish(true, e.Message, 0, ""); }
            return this;
        }

        // A timeout comes back as HTTP 408, not as a transport error.
        void Done(HttpJob j)
        {
            if (isDone) return;
            if (j.error == "Request timeout") Finish(false, j.error, 408, "");
            else if (j.error != null) Finish(true, j.error, 0, "");
            else Finish(false, null, j.responseCode, Encoding.UTF8.GetString(j.data ?? new byte[0]));
        }

        void Finish(bool failed, string message, long code, string body)
        {
            isError = failed;
            error = message;
            responseCode = code;
            text = body;
            Encrypt_Text = body;
            isDone = true;
        }

        public void Abort()
        {
            if (isDone) return;
            job?.Abort();
            Finish(true, "Request aborted", 0, "");
        }

        public void Dispose()
        {
            job = null;
        }
    }
}
