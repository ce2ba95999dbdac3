// Stand-in plumbing behind UnityWebRequest and WWW: real HTTP through one HttpClient, finished on the game thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    internal sealed class HttpJob
    {
        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        static readonly List<HttpJob> running = new List<HttpJob>();
        internal static int Running => running.FindAll(j => !j.task.IsCompleted).Count;
        readonly CancellationTokenSource cts = new CancellationTokenSource();
        Task<(long, byte[])> task;
        Action<HttpJob> finished;
        bool aborted;
        int frame;
        public bool isDone;
        public long responseCode;
        public byte[] data;
        public string error;

        // form: an urlencoded body to POST, or null for GET. timeout in seconds, 0 = none.
        public static HttpJob Start(string url, byte[] form, int timeout, Action<HttpJob> finished)
        {
            var job = new HttpJob { finished = finished, frame = EngineLoop.Frame };
            if (timeout > 0) job.cts.CancelAfter(TimeSpan.FromSeconds(timeout));
            job.task = Fetch(url, form, job.cts.Token);
            running.Add(job);
            EngineLoop.Ticked -= Pump;
            EngineLoop.Ticked += Pump;
            return job;
        }

        static async Task<(long, byte[])> Fetch(string url, byte[] form, CancellationToken ct)
        {
            if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                return (0, await File.ReadAllBytesAsync(url.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url, ct).ConfigureAwait(false));
            if (!ThisMachine(new Uri(url).Host)) throw new HttpRequestException("No route to " + new Uri(url).Host + ": only this machine answers here");
            using var req = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (form != null)
            {
                req.Content = new ByteArrayContent(form);
                req.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            }
            using var resp = await client.SendAsync(req, ct).ConfigureAwait(false);
            return ((long)resp.StatusCode, await resp.Content.ReadAsByteArrayAsync(ct).ConfigureAwait(false));
        }

        // There is no outside network here: the game server stand-in and the WiFi room are on this machine.
        static bool ThisMachine(string host)
        {
            if (host == "localhost") return true;
            if (!IPAddress.TryParse(host, out IPAddress ip)) return false;
            return IPAddress.IsLoopback(ip) || NetworkInterface.GetAllNetworkInterfaces()
                .SelectMany(n => n.GetIPProperties().UnicastAddresses).Any(a => a.Address.Equals(ip));
        }

        static void Pump()
        {
            for (int i = 0; i < running.Count; i++)
            {
                var job = running[i];
                // A reply is taken in a later frame than its request, however fast it came, so runs repeat.
                if (!job.task.IsCompleted || job.frame == EngineLoop.Frame) continue;
                running.RemoveAt(i--);
                job.Complete();
            }
        }

        void Complete()
        {
            if (task.IsCompletedSuccessfully) (responseCode, data) = task.Result;
            else if (aborted) error = "Request aborted";
            else if (task.IsCanceled) error = "Request timeout";
            else error = task.Exception.GetBaseException().Message;
            isDone = true;
            cts.Dispose();
            finished?.Invoke(this);
        }

        // A reset world drops the requests still on their way: their answers have nobody to go to.
        internal static void Clear()
        {
            foreach (HttpJob job in running) job.cts.Cancel();
            running.Clear();
        }

        public void Abort()
        {
            if (isDone || aborted) return;
            aborted = true;
            cts.Cancel();
        }
    }
}
