// Stands in for UnityEngine.WWW and WWWForm (real HTTP; file paths read from disk).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly HttpJob job;

        public WWW(string url) { job = HttpJob.Start(url, null, 0, null); }

        public override bool keepWaiting => !job.isDone;
        public bool isDone => job.isDone;
        public string error => job.error ?? (job.responseCode >= 400 ? job.responseCode + " " + (HttpStatusCode)job.responseCode : null);
        public byte[] bytes => job.data ?? Array.Empty<byte>();
        public string text => Encoding.UTF8.GetString(bytes);
        public void Dispose() => job.Abort();
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));

        // application/x-www-form-urlencoded body.
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value))));
    }
}
