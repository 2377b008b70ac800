// Stand-in for Unity's WWW: an HTTP GET run in the background; a coroutine that yields it waits until it is done.
// The game's web services are not here, so only this machine is reached: any other host fails as on a machine
// with no network.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        private readonly Task<byte[]> download;

        public WWW(string url)
        {
            Uri uri = new Uri(url);
            download = uri.IsLoopback ? client.GetByteArrayAsync(uri) : Task.FromException<byte[]>(new HttpRequestException("Cannot resolve destination host"));
        }

        public bool isDone { get { return download.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }

        public string error
        {
            get
            {
                if (!download.IsCompleted || !download.IsFaulted) return null;
                Exception e = download.Exception.GetBaseException();
                return e.Message;
            }
        }

        public byte[] bytes { get { return isDone && !download.IsFaulted ? download.Result : new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

        public void LoadImageIntoTexture(Texture2D texture) { texture.LoadImage(bytes); }

    }
}
