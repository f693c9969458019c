// Engine stand-in (not Unity's code): web requests, made for real over HttpClient: a GET without
// post data, else a POST. A coroutine yielding one resumes once it is done.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_client = new HttpClient();

        readonly Task m_task;
        readonly int m_startFrame;
        readonly float m_startTime;
        readonly Stopwatch m_watch = Stopwatch.StartNew();
        string m_text = "", m_error;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            m_startFrame = Time.frameCount;
            m_startTime = Time.realtimeSinceStartup;
            HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null) request.Content = new ByteArrayContent(postData);
            if (headers != null)
                foreach (KeyValuePair<string, string> h in headers)
                    if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        if (request.Content != null) request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(h.Value);
                    }
                    else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
            m_task = Send(request);
        }

        async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = await s_client.SendAsync(request).ConfigureAwait(false))
                {
                    m_text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode) m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                m_error = (e.InnerException ?? e).Message;
            }
        }

        public string url { get; }

        /// <summary>True once the answer has come and a frame has passed since the request.
        /// While it is under way the game's clock does not run ahead of the real one: a request
        /// takes at least as long in game time as it takes in real time.</summary>
        public bool isDone
        {
            get
            {
                if (!m_task.IsCompleted)
                {
                    double ahead = (Time.realtimeSinceStartup - m_startTime) - m_watch.Elapsed.TotalSeconds;
                    if (ahead > 0) m_task.Wait(TimeSpan.FromSeconds(ahead));
                }
                return m_task.IsCompleted && Time.frameCount > m_startFrame;
            }
        }

        public override bool keepWaiting { get { return !isDone; } }

        /// <summary>Null on success; else the HTTP status ("404 Not Found") or why the connection failed.</summary>
        public string error { get { return isDone ? m_error : null; } }

        public string text { get { return isDone ? m_text : ""; } }

        public void Dispose() { }
    }

    /// <summary>Form data sent as multipart/form-data.</summary>
    public class WWWForm
    {
        readonly string m_boundary = "----stand-in-" + Guid.NewGuid().ToString("N");
        readonly List<byte[]> m_parts = new List<byte[]>();

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            string head = "--" + m_boundary + "\r\nContent-Disposition: form-data; name=\"" + fieldName + "\"; filename=\"" + fileName +
                "\"\r\nContent-Type: " + mimeType + "\r\n\r\n";
            m_parts.Add(System.Text.Encoding.UTF8.GetBytes(head));
            m_parts.Add(contents ?? new byte[0]);
            m_parts.Add(System.Text.Encoding.UTF8.GetBytes("\r\n"));
        }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "multipart/form-data; boundary=" + m_boundary } }; }
        }

        public byte[] data
        {
            get
            {
                List<byte> all = new List<byte>();
                foreach (byte[] part in m_parts) all.AddRange(part);
                all.AddRange(System.Text.Encoding.UTF8.GetBytes("--" + m_boundary + "--\r\n"));
                return all.ToArray();
            }
        }
    }
}
