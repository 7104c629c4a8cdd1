// Stand-in for Unity's WWW: a GET with the framework's HttpClient in the background (http_proxy honoured); a coroutine yielding it waits until isDone.
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {
    public class WWW : IDisposable {
        volatile bool done;
        byte[] data;
        string failure;

        public string url { get; private set; }

        public WWW(string url) {
            this.url = url;
            Task.Run(() => Download());
        }

        async Task Download() {
            try {
                // The proxy is read from the environment for each download, so a setting made after start-up counts.
                HttpClientHandler handler = new HttpClientHandler();
                string proxy = Environment.GetEnvironmentVariable(url.StartsWith("https:", StringComparison.OrdinalIgnoreCase) ? "https_proxy" : "http_proxy");
                if (!string.IsNullOrEmpty(proxy)) handler.Proxy = new WebProxy(proxy);
                using (HttpClient client = new HttpClient(handler)) {
                    using (HttpResponseMessage response = await client.GetAsync(url)) {
                        data = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            } catch (Exception e) {
                failure = e.Message;
            } finally {
                done = true;
            }
        }

        public bool isDone { get { return done; } }
        public string error { get { return done ? failure : null; } }
        public byte[] bytes { get { return done && data != null ? data : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        public void Dispose() {
        }
    }
}
