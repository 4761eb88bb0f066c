// Stand-in for the Unity engine's WWW: a real HTTP POST of the form, done in the background;
// isDone, text and error as the engine reports them.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        /// <summary>
        /// This stub gives up on a request after 30 seconds and reports it as an error, unlike
        /// Unity's WWW, which sets no timeout of its own.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task<(string text, string error)> request;

        public string url { get; private set; }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            request = Post(url, form);
        }

        static async Task<(string, string)> Post(string url, WWWForm form)
        {
            try
            {
                using (var content = new FormUrlEncodedContent(form.fields))
                using (HttpResponseMessage response = await client.PostAsync(url, content).ConfigureAwait(false))
                {
                    string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode) return (body, (int)response.StatusCode + " " + response.ReasonPhrase);
                    return (body, null);
                }
            }
            catch (Exception e)
            {
                return ("", e.InnerException != null ? e.InnerException.Message : e.Message);
            }
        }

        public bool isDone { get { return request.IsCompleted; } }
        public string text { get { return isDone ? request.Result.text : ""; } }
        public string error { get { return isDone ? request.Result.error : null; } }
    }
}
