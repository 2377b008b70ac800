// Stand-in for Unity's WWW: an HTTP GET run in the background; a coroutine that yields it waits until it is done.
// The game's web services are not here: the setting GAME_WEB (a port) points every web address at the web stand-in on
// this machine (stubs/WebServer), which is told the host asked for; unset, calls fail as on a machine with no network.
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        internal static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        internal const string NoNetwork = "Cannot resolve destination host";

        private readonly Task<byte[]> download;

        public WWW(string url)
        {
            HttpRequestMessage request = StandInRequest(HttpMethod.Get, url);
            download = request != null ? Get(request) : Task.FromException<byte[]>(new HttpRequestException(NoNetwork));
        }

        private static async Task<byte[]> Get(HttpRequestMessage request)
        {
            using (HttpResponseMessage response = await client.SendAsync(request))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsByteArrayAsync();
            }
        }

        // The request for one of the game's addresses, sent to the web stand-in; null when GAME_WEB is unset.
        internal static HttpRequestMessage StandInRequest(HttpMethod method, string url)
        {
            string port = Environment.GetEnvironmentVariable("GAME_WEB");
            if (string.IsNullOrEmpty(port)) return null;
            Uri uri = new Uri(url);
            HttpRequestMessage request = new HttpRequestMessage(method, "http://127.0.0.1:" + port + uri.PathAndQuery);
            request.Headers.Host = uri.Authority;
            return request;
        }

        // The same setting for WebClient (the newsletter): the web stand-in is its proxy; unset, the system's default.
        internal static IWebProxy StandInProxy()
        {
            string port = Environment.GetEnvironmentVariable("GAME_WEB");
            return string.IsNullOrEmpty(port) ? HttpClient.DefaultProxy : new WebProxy("http://127.0.0.1:" + port);
        }

        public bool isDone { get { return download.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }

        public string error
        {
            get
            {
                if (!download.IsCompleted || download.Status == TaskStatus.RanToCompletion) return null;
                return download.IsCanceled ? "Request timeout" : download.Exception.GetBaseException().Message;
            }
        }

        public byte[] bytes { get { return download.Status == TaskStatus.RanToCompletion ? download.Result : new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

        public void LoadImageIntoTexture(Texture2D texture) { texture.LoadImage(bytes); }

    }
}
