// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest (Unity can't run here): the request is made synchronously
// with HttpClient inside SendWebRequest, whose operation is therefore done at once. The setting WEB_HOST_MAP
// ("host=http://127.0.0.1:PORT", comma separated) sends that host's requests to the given address; requests to any other
// host (but this machine) fail at once with a network error, there being no network here.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UnityWebRequest
    {
        /// <summary>
        /// Every request times out after 10 s here; UnityWebRequest's own timeout defaults to 0,
        /// meaning none.
        /// </summary>
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        private readonly string _url;
        private readonly string _method;
        private readonly byte[] _body;
        private readonly List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();

        private UnityWebRequest(string url, string method, byte[] body)
        {
            _url = url;
            _method = method;
            _body = body;
        }

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public long responseCode { get; private set; }

        public string error { get; private set; }

        public bool isNetworkError { get; private set; }

        public bool isHttpError => responseCode >= 400;

        public static UnityWebRequest Put(string uri, string bodyData)
        {
            return new UnityWebRequest(uri, "PUT", Encoding.UTF8.GetBytes(bodyData ?? ""));
        }

        public void SetRequestHeader(string name, string value)
        {
            _headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            Send();
            return new UnityWebRequestAsyncOperation { isDone = true };
        }

        private void Send()
        {
            var target = MapUrl(_url);
            if (target == null)
            {
                Fail("Cannot resolve destination host");
                return;
            }
            var message = new HttpRequestMessage(new HttpMethod(_method), target);
            if (_body != null)
                message.Content = new ByteArrayContent(_body);
            foreach (var header in _headers)
            {
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            try
            {
                using (var response = _client.Send(message))
                {
                    responseCode = (long)response.StatusCode;
                    using (var reader = new System.IO.StreamReader(response.Content.ReadAsStream(), Encoding.UTF8))
                        downloadHandler.text = reader.ReadToEnd();
                    if (isHttpError)
                        error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                }
            }
            catch (TaskCanceledException)
            {
                Fail("Request timeout");
            }
            catch (Exception)
            {
                Fail("Cannot connect to destination host");
            }
        }

        private void Fail(string message)
        {
            isNetworkError = true;
            error = message;
        }

        // The URL with its scheme, host and port replaced as WEB_HOST_MAP says for its host; unchanged for this machine;
        // null for any other host (unreachable).
        private static Uri MapUrl(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
                return null;
            var map = Environment.GetEnvironmentVariable("WEB_HOST_MAP") ?? "";
            foreach (var entry in map.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                var eq = entry.IndexOf('=');
                if (eq <= 0 || !string.Equals(entry.Substring(0, eq).Trim(), uri.Host, StringComparison.OrdinalIgnoreCase))
                    continue;
                if (!Uri.TryCreate(entry.Substring(eq + 1).Trim(), UriKind.Absolute, out var to))
                    return null;
                return new UriBuilder(uri) { Scheme = to.Scheme, Host = to.Host, Port = to.Port }.Uri;
            }
            return uri.IsLoopback ? uri : null;
        }
    }
}
