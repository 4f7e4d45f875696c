// Part of the engine stand-in (a stand-in for Unity's UnityEngine assembly).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Real HTTP through one static HttpClient (GET, or POST of bytes as application/octet-stream) and
    /// file:// reads. The request runs on a Task; the engine finishes it at the start of the next frame
    /// (RunFrame waits for it), so isDone turns true at a frame boundary and runs repeat.
    /// Response header names are upper-cased and the status line is under "STATUS", as Unity's WWW gives them.
    /// </summary>
    public class WWW : IDisposable
    {
        private static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler
        {
            UseProxy = false,
            UseCookies = false,
            AllowAutoRedirect = true
        })
        {
            Timeout = TimeSpan.FromSeconds(30)
        };

        private readonly string _url;
        private readonly Task<Result> _task;
        private Result _result;
        private AssetBundle _assetBundle;

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, byte[] postData)
        {
            _url = url;
            _task = Task.Run(() => Fetch(url, postData));
            Engine.RegisterRequest(this);
        }

        public bool isDone
        {
            get { return _result != null; }
        }

        /// <summary>Null on success; else a message ("404 Not Found", "couldn't connect to host", ...).</summary>
        public string error
        {
            get { return _result == null ? null : _result.Error; }
        }

        public byte[] bytes
        {
            get { return _result == null ? new byte[0] : _result.Bytes; }
        }

        public string text
        {
            get
            {
                var data = bytes;
                var s = Encoding.UTF8.GetString(data);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        public Dictionary<string, string> responseHeaders
        {
            get { return _result == null ? new Dictionary<string, string>() : _result.Headers; }
        }

        public float progress
        {
            // The value here is only 0 or 1 with nothing in between, while Unity's WWW reports how
            // far the download has come.
            get { return isDone ? 1f : 0f; }
        }

        public float uploadProgress
        {
            get { return isDone ? 1f : 0f; }
        }

        public int bytesDownloaded
        {
            get { return bytes.Length; }
        }

        /// <summary>The downloaded image as a texture: a blank texture named after the URL's file (the image is not decoded).</summary>
        public Texture2D texture
        {
            get
            {
                var path = _url;
                var q = path.IndexOf('?');
                if (q >= 0) path = path.Substring(0, q);
                var tex = new Texture2D(4, 4);
                tex.name = Path.GetFileNameWithoutExtension(path);
                tex.LoadImage(bytes);
                return tex;
            }
        }

        /// <summary>The downloaded file as an asset bundle (a placeholder: its assets are the placeholder prefabs, found by name).</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (!isDone || !string.IsNullOrEmpty(error)) return null;
                if (ReferenceEquals(_assetBundle, null))
                {
                    var path = _url;
                    var q = path.IndexOf('?');
                    if (q >= 0) path = path.Substring(0, q);
                    _assetBundle = new AssetBundle(Path.GetFileNameWithoutExtension(path));
                }
                return _assetBundle;
            }
        }

        public void Dispose()
        {
            if (!isDone) Engine.ForgetRequest(this);
        }

        /// <summary>Called by the engine at the start of a frame: waits for the request and publishes its result.</summary>
        internal void Complete()
        {
            try
            {
                _task.Wait();
                _result = _task.Result;
            }
            catch (Exception e)
            {
                _result = Result.Failed(e.Message);
            }
        }

        private sealed class Result
        {
            public byte[] Bytes = new byte[0];
            public string Error;
            public Dictionary<string, string> Headers = new Dictionary<string, string>();

            public static Result Failed(string error)
            {
                return new Result { Error = error };
            }
        }

        private static Result Fetch(string url, byte[] postData)
        {
            if (string.IsNullOrEmpty(url)) return Result.Failed("empty URL");
            Uri uri;
            var lower = url.ToLowerInvariant();
            if (lower.StartsWith("file://", StringComparison.Ordinal))
            {
                if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) return Result.Failed("malformed URL: " + url);
                var path = uri.LocalPath;
                if (!File.Exists(path)) return Result.Failed("Couldn't open file " + path);
                try
                {
                    return new Result { Bytes = File.ReadAllBytes(path) };
                }
                catch (Exception e)
                {
                    return Result.Failed("Couldn't read file " + path + ": " + e.Message);
                }
            }
            if (!lower.StartsWith("http://", StringComparison.Ordinal) && !lower.StartsWith("https://", StringComparison.Ordinal))
                return Result.Failed("unsupported URL: " + url);
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) return Result.Failed("malformed URL: " + url);
            try
            {
                using (var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri))
                {
                    if (postData != null)
                    {
                        request.Content = new ByteArrayContent(postData);
                        request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                    }
                    using (var response = Client.SendAsync(request).GetAwaiter().GetResult())
                    {
                        var result = new Result
                        {
                            Bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult()
                        };
                        result.Headers["STATUS"] = "HTTP/" + response.Version.ToString(2) + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                        AddHeaders(result.Headers, response.Headers);
                        AddHeaders(result.Headers, response.Content.Headers);
                        if (!response.IsSuccessStatusCode)
                            result.Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                        return result;
                    }
                }
            }
            catch (HttpRequestException e)
            {
                return Result.Failed(Describe(e));
            }
            catch (TaskCanceledException)
            {
                return Result.Failed("Request timeout");
            }
            catch (Exception e)
            {
                return Result.Failed(e.Message);
            }
        }

        private static void AddHeaders(Dictionary<string, string> into, HttpHeaders headers)
        {
            foreach (var h in headers)
                into[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
        }

        private static string Describe(HttpRequestException e)
        {
            for (Exception inner = e; inner != null; inner = inner.InnerException)
            {
                var socket = inner as SocketException;
                if (socket == null) continue;
                if (socket.SocketErrorCode == SocketError.ConnectionRefused) return "couldn't connect to host";
                if (socket.SocketErrorCode == SocketError.HostNotFound) return "couldn't resolve host name";
            }
            switch (e.HttpRequestError)
            {
                case HttpRequestError.ConnectionError:
                    return "couldn't connect to host";
                case HttpRequestError.NameResolutionError:
                    return "couldn't resolve host name";
                case HttpRequestError.ResponseEnded:
                    return "empty response from server";
                default:
                    return e.Message;
            }
        }
    }
}
