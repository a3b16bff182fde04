// Stand-in for UnityEngine.WWW and WWWForm (Unity engine): real HTTP in the background through HttpClient, every host sent to loopback by Host.HostMap; file:// read from disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        private static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler
        {
            AllowAutoRedirect = false, UseProxy = false, UseCookies = false
        });

        private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        private readonly int m_Frame;
        private volatile bool m_Done;
        private byte[] m_Bytes;
        private string m_Error;
        private Texture2D m_Texture;
        private AssetBundle m_Bundle;

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            m_Frame = Time.frameCount;
            System.Threading.Interlocked.Increment(ref Host.RequestsInFlight);
            Task.Run(() => Fetch(url, postData, headers));
        }

        public string url { get; private set; }

        // Done at the earliest in the frame after the one that made it, as the frame loop polls it.
        public bool isDone
        {
            get { return m_Done && Time.frameCount > m_Frame; }
        }

        public float progress
        {
            // Only 0 or 1 here, while Unity reports a fraction as the download goes on.
            get { return isDone ? 1f : 0f; }
        }

        public string error
        {
            get { return isDone ? m_Error : null; }
        }

        public byte[] bytes
        {
            get { return isDone && m_Bytes != null ? m_Bytes : new byte[0]; }
        }

        public string text
        {
            get { return new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF'); }
        }

        public Texture2D texture
        {
            get
            {
                if (m_Texture == null)
                {
                    m_Texture = new Texture2D(2, 2);
                    LoadImageIntoTexture(m_Texture);
                }
                return m_Texture;
            }
        }

        public AssetBundle assetBundle
        {
            get { return m_Bundle ?? (m_Bundle = AssetBundle.FromBytes(bytes)); }
        }

        public void LoadImageIntoTexture(Texture2D tex)
        {
            tex.LoadImage(bytes);
        }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            // The version is ignored and nothing is cached, so each call downloads again. Unity
            // instead keeps the bundle in its cache under the url and version.
            return new WWW(url);
        }

        public void Dispose()
        {
            m_Cancel.Cancel();
        }

        private async Task Fetch(string address, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (address.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                {
                    string path = Uri.UnescapeDataString(address.Substring(5).Split('?')[0]);
                    while (path.StartsWith("//", StringComparison.Ordinal))
                    {
                        path = path.Substring(1);
                    }
                    if (File.Exists(path))
                    {
                        m_Bytes = File.ReadAllBytes(path);
                    }
                    else
                    {
                        m_Error = "Couldn't open file " + path;
                    }
                    return;
                }
                for (int redirects = 0; ; redirects++)
                {
                    Uri target = Route(address);
                    using (HttpRequestMessage req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, target))
                    {
                        if (postData != null)
                        {
                            req.Content = new ByteArrayContent(postData);
                            req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                        }
                        if (headers != null)
                        {
                            foreach (KeyValuePair<string, string> h in headers)
                            {
                                if (h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase) && req.Content != null)
                                {
                                    req.Content.Headers.Remove(h.Key);
                                    req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                                }
                                else
                                {
                                    req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                                }
                            }
                        }
                        using (HttpResponseMessage resp = await s_Client.SendAsync(req, m_Cancel.Token))
                        {
                            int code = (int)resp.StatusCode;
                            if (code >= 300 && code < 400 && resp.Headers.Location != null && redirects < 5)
                            {
                                address = new Uri(new Uri(address), resp.Headers.Location).ToString();
                                postData = null;
                                continue;
                            }
                            m_Bytes = await resp.Content.ReadAsByteArrayAsync(m_Cancel.Token);
                            if (code >= 400)
                            {
                                m_Error = code + " " + resp.ReasonPhrase;
                            }
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_Error = ex is OperationCanceledException ? "Aborted" : ex.Message;
            }
            finally
            {
                m_Done = true;
                System.Threading.Interlocked.Decrement(ref Host.RequestsInFlight);
            }
        }

        // The host map sends each named host to loopback; a host that is neither mapped nor loopback is refused.
        private static Uri Route(string address)
        {
            Uri uri = new Uri(address);
            string mapped;
            UriBuilder b = new UriBuilder(uri);
            if (!Host.HostMap.TryGetValue(uri.Authority, out mapped) && !Host.HostMap.TryGetValue(uri.Host, out mapped))
            {
                mapped = uri.Authority;
            }
            else
            {
                b.Scheme = Uri.UriSchemeHttp; // the server stand-in on this machine answers a named https host in plain HTTP
            }
            int colon = mapped.LastIndexOf(':');
            b.Host = colon > 0 && !mapped.EndsWith("]", StringComparison.Ordinal) ? mapped.Substring(0, colon) : mapped;
            if (colon > 0 && !mapped.EndsWith("]", StringComparison.Ordinal))
            {
                b.Port = int.Parse(mapped.Substring(colon + 1));
            }
            IPAddress ip;
            string host = b.Host.Trim('[', ']');
            // A host that is neither mapped nor loopback throws here. Fetch catches this, so the
            // message becomes the WWW's error, whereas Unity would connect to that host.
            if (!host.Equals("localhost", StringComparison.OrdinalIgnoreCase) && !(IPAddress.TryParse(host, out ip) && IPAddress.IsLoopback(ip)))
            {
                throw new InvalidOperationException("Cannot resolve destination host " + uri.Host + " (not in Host.HostMap; nothing leaves this machine)");
            }
            return b.Uri;
        }
    }

    public sealed class WWWForm
    {
        private struct Field
        {
            public string Name;
            public byte[] Data;
            public string FileName;
            public string MimeType;
        }

        private readonly List<Field> m_Fields = new List<Field>();
        private readonly string m_Boundary = "uwf" + Guid.NewGuid().ToString("N");
        private bool m_HasFiles;

        public void AddField(string fieldName, string value)
        {
            m_Fields.Add(new Field { Name = fieldName, Data = Encoding.UTF8.GetBytes(value ?? string.Empty) });
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_HasFiles = true;
            m_Fields.Add(new Field
            {
                Name = fieldName, Data = contents, FileName = fileName ?? fieldName + ".dat",
                MimeType = mimeType ?? "application/octet-stream"
            });
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> h = new Dictionary<string, string>();
                h["Content-Type"] = m_HasFiles ? "multipart/form-data; boundary=\"" + m_Boundary + "\"" : "application/x-www-form-urlencoded";
                return h;
            }
        }

        public byte[] data
        {
            get
            {
                MemoryStream ms = new MemoryStream();
                if (!m_HasFiles)
                {
                    for (int i = 0; i < m_Fields.Count; i++)
                    {
                        Write(ms, (i > 0 ? "&" : "") + WebUtility.UrlEncode(m_Fields[i].Name) + "="
                            + WebUtility.UrlEncode(Encoding.UTF8.GetString(m_Fields[i].Data)));
                    }
                    return ms.ToArray();
                }
                foreach (Field f in m_Fields)
                {
                    Write(ms, "--" + m_Boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Name + "\"");
                    Write(ms, f.FileName != null
                        ? "; filename=\"" + f.FileName + "\"\r\nContent-Type: " + f.MimeType + "\r\n\r\n"
                        : "\r\nContent-Type: text/plain; charset=\"utf-8\"\r\n\r\n");
                    ms.Write(f.Data, 0, f.Data.Length);
                    Write(ms, "\r\n");
                }
                Write(ms, "--" + m_Boundary + "--\r\n");
                return ms.ToArray();
            }
        }

        private static void Write(MemoryStream ms, string s)
        {
            byte[] b = Encoding.UTF8.GetBytes(s);
            ms.Write(b, 0, b.Length);
        }
    }
}
