// Stand-in for the Unity engine (UnityEngine.Networking): UnityWebRequest and WWWForm handing on to HttpClient, polled by the frame loop.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest request;
        public override bool isDone => request.Poll();
    }

    public class UnityWebRequest
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient client = new HttpClient();
        readonly Func<HttpRequestMessage> makeRequest;
        Task<(int code, string body, string error)> task;

        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();

        UnityWebRequest(Func<HttpRequestMessage> make) { makeRequest = make; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(() => new HttpRequestMessage(HttpMethod.Get, uri));
        public static UnityWebRequest Post(string uri, WWWForm form) =>
            new UnityWebRequest(() => new HttpRequestMessage(HttpMethod.Post, uri) { Content = new FormUrlEncodedContent(form.fields) });

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call here returns a new operation over the same request, whereas Unity
            // throws when a request that was already sent is sent again.
            task ??= Task.Run(async () =>
            {
                try
                {
                    using var resp = await client.SendAsync(makeRequest());
                    return ((int)resp.StatusCode, await resp.Content.ReadAsStringAsync(), resp.IsSuccessStatusCode ? null : $"HTTP/1.1 {(int)resp.StatusCode} {resp.ReasonPhrase}");
                }
                catch (Exception e) { return (0, (string)null, e.InnerException?.Message ?? e.Message); }
            });
            return new UnityWebRequestAsyncOperation { request = this };
        }

        internal bool Poll()
        {
            // Frames run on simulated time with no sleeping, so a frame waits (a few seconds at most)
            // for the answer rather than running ahead of the server.
            if (task != null && !task.IsCompleted) task.Wait(TimeSpan.FromSeconds(10));
            if (task == null || !task.IsCompleted) return false;
            // The result and error are filled in only when isDone is read. In Unity they are set
            // as the request finishes, so here result stays InProgress until someone polls.
            if (result == Result.InProgress)
            {
                var (code, body, err) = task.Result;
                error = err; downloadHandler.text = body ?? "";
                result = code == 0 ? Result.ConnectionError : err == null ? Result.Success : Result.ProtocolError;
            }
            return true;
        }

    }
}
