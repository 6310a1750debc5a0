// Stand-in for Unity's web requests (UnityEngine.Networking) over real HTTP, and for scene loading
// (UnityEngine.SceneManagement). A request is sent when its operation is yielded; the coroutine
// resumes on the next frame.
using System;
using System.Net.Http;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly string url;
        public long responseCode;
        public string error;
        public bool isNetworkError;
        public DownloadHandler downloadHandler = new DownloadHandler();

        UnityWebRequest(string url) => this.url = url;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);
        public static string EscapeURL(string s) => Uri.EscapeDataString(s);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            try
            {
                using HttpResponseMessage response = http.Send(new HttpRequestMessage(HttpMethod.Get, url));
                responseCode = (long)response.StatusCode;
                downloadHandler.data = response.Content.ReadAsByteArrayAsync().Result;
                if (!response.IsSuccessStatusCode) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
            }
            catch (Exception e) when (e is HttpRequestException || e is System.Threading.Tasks.TaskCanceledException)
            {
                isNetworkError = true;
                error = "Cannot connect to destination host";
            }
            return new UnityWebRequestAsyncOperation();
        }

        /// <summary>Releases the downloaded data; the request is not used after this.</summary>
        public void Dispose() => downloadHandler = null;
    }

    public class DownloadHandler
    {
        internal byte[] data = new byte[0];
        public string text => Encoding.UTF8.GetString(data);
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => UnityWebRequest.Get(uri);
    }

    public static class DownloadHandlerTexture
    {
        /// <summary>A texture sized from the PNG header (width and height at bytes 16 and 20, big-endian).</summary>
        public static Texture2D GetContent(UnityWebRequest www)
        {
            byte[] d = www.downloadHandler.data;
            int At(int i) => d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3];
            return new Texture2D { width = At(16), height = At(20), name = "texture" };
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
    }
}
