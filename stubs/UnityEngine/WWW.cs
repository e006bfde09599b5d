// Stand-in for UnityEngine's WWW (the engine is not on this machine): fetches for real in the background — http(s)
// URLs over System.Net.Http (a GET, or a POST of a WWWForm), file:// URLs and plain paths from the disk — and sets
// isDone when the answer or the error is in. A coroutine that yields a WWW resumes once isDone is true. Asset
// bundles are not read here, so assetBundle is always null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        private static readonly HttpClient s_Client = new HttpClient();
        private static readonly List<Task> s_Pending = new List<Task>();

        private readonly string m_Url;
        private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        private volatile bool m_IsDone;
        private byte[] m_Bytes = new byte[0];
        private string m_Error;
        private Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();

        public WWW(string url)
        {
            m_Url = url;
            Start(null, null);
        }

        public WWW(string url, WWWForm form)
        {
            m_Url = url;
            Start(form.data, form.headers);
        }

        public string url { get { return m_Url; } }
        public bool isDone { get { return m_IsDone; } }
        public float progress { get { return m_IsDone ? 1f : 0f; } }
        public string error { get { return m_IsDone ? m_Error : null; } }
        public byte[] bytes { get { return m_IsDone ? m_Bytes : new byte[0]; } }
        public Dictionary<string, string> responseHeaders { get { return m_IsDone ? m_ResponseHeaders : new Dictionary<string, string>(); } }
        public AssetBundle assetBundle { get { return null; } }

        public string text
        {
            get
            {
                if (!m_IsDone) return "";
                string s = Encoding.UTF8.GetString(m_Bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        // The clip is ready to play once this download has ended without error (nothing is decoded).
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
        {
            AudioClip clip = new AudioClip();
            clip.m_Source = this;
            return clip;
        }

        public void Dispose()
        {
            m_Cancel.Cancel();
        }

        private void Start(byte[] postData, Dictionary<string, string> headers)
        {
            CancellationToken token = m_Cancel.Token;
            Task fetch = Task.Run(async () =>
            {
                try
                {
                    Uri uri;
                    bool isHttp = Uri.TryCreate(m_Url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
                    if (isHttp) await Fetch(uri, postData, headers, token);
                    else ReadFile(uri);
                }
                catch (Exception e)
                {
                    m_Error = token.IsCancellationRequested ? "aborted" : e.Message;
                }
                m_IsDone = true;
            });
            lock (s_Pending) s_Pending.Add(fetch);
        }

        // The clock is simulated and frames run as fast as they can: the host waits here, at the start of a
        // frame, for the requests started so far, so that an answer is in by the next frame as on a device.
        internal static void WaitForPending(int maxMilliseconds)
        {
            Task[] pending;
            lock (s_Pending)
            {
                pending = s_Pending.ToArray();
                s_Pending.Clear();
            }
            if (pending.Length > 0) Task.WaitAll(pending, maxMilliseconds);
        }

        private async Task Fetch(Uri uri, byte[] postData, Dictionary<string, string> headers, CancellationToken token)
        {
            HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
            request.Headers.ConnectionClose = true;
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                foreach (KeyValuePair<string, string> h in headers) request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            using (HttpResponseMessage response = await s_Client.SendAsync(request, token))
            {
                m_Bytes = await response.Content.ReadAsByteArrayAsync();
                Dictionary<string, string> rh = new Dictionary<string, string>();
                rh["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers) rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers) rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                m_ResponseHeaders = rh;
                if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
        }

        private void ReadFile(Uri uri)
        {
            string path = uri != null && uri.IsFile ? uri.LocalPath : m_Url;
            if (!File.Exists(path))
            {
                m_Error = "Couldn't open file " + path;
                return;
            }
            m_Bytes = File.ReadAllBytes(path);
        }
    }
}
