// Stand-in for the program's web back end: a small HTTP server on 127.0.0.1 that serves its data folder (model library,
// bundles, icons, scene configs) and answers the REST calls the program makes, keeping what is posted. Sign-in is a
// stand-in: one signed-in user.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LitJson;

namespace Dranonor.Server
{
    public class BackEnd : IDisposable
    {
        public readonly int Port;
        public readonly string DataFolder;
        public string UserId = "user01";
        // what was posted: scenes by id, the auto-save cache, files and images by path, application strings by scene/name
        public readonly Dictionary<string, JsonData> Models = new Dictionary<string, JsonData>();
        public string Cache = string.Empty;
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        public readonly Dictionary<string, string> Strings = new Dictionary<string, string>();
        public readonly List<string> Requests = new List<string>();
        readonly HttpListener listener = new HttpListener();
        int nextId = 1;

        public BackEnd(string dataFolder = null)
        {
            DataFolder = dataFolder ?? Path.Combine(AppContext.BaseDirectory, "server-data");
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    Reply(context, 500, Encoding.UTF8.GetBytes(e.Message), "text/plain");
                }
            }
        }

        void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
            Dictionary<string, string> form = new Dictionary<string, string>();
            Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
            if (request.HasEntityBody)
            {
                ReadForm(request, form, files);
            }
            lock (Requests)
            {
                Requests.Add(request.HttpMethod + " " + request.Url.PathAndQuery);
            }
            string[] parts = path.Trim('/').Split('/');
            lock (Models)
            {
                if (path.StartsWith("/rest/web/user/current"))
                {
                    Json(context, true, Obj("id", UserId, "name", UserId));
                }
                else if (path.StartsWith("/rest/web/model/save/string") || path.StartsWith("/rest/web/model/update/"))
                {
                    JsonData param = JsonMapper.ToObject(form["param"]);
                    string id = param.ContainsKey("id") ? param["id"].ToString() : "scene" + nextId++;
                    JsonData model = Obj("id", id);
                    foreach (KeyValuePair<string, JsonData> kv in param.Inst_Object)
                    {
                        if (kv.Key != "id")
                        {
                            model[kv.Key] = kv.Value;
                        }
                    }
                    Models[id] = model;
                    if (files.ContainsKey("file"))
                    {
                        Files["covers/" + id + ".jpg"] = files["file"];
                    }
                    Json(context, true, Obj("id", id, "name", Text(model, "name"), "tags", Text(model, "tags"), "descr", Text(model, "descr")));
                }
                else if (path.StartsWith("/cache.jsp"))
                {
                    if (request.QueryString["action"] == "save")
                    {
                        Cache = form.ContainsKey("data") ? form["data"] : string.Empty;
                    }
                    Json(context, true, Cache);
                }
                else if (path.StartsWith("/rest/web/file/save/") || path.StartsWith("/rest/web/image/save/"))
                {
                    string dir = string.Join("/", parts.Skip(4));
                    foreach (KeyValuePair<string, byte[]> kv in files)
                    {
                        Files[dir + "/" + kv.Key] = kv.Value;
                    }
                    Json(context, true, "/" + dir);
                }
                else if (path.StartsWith("/rest/web/image/delete/"))
                {
                    string dir = string.Join("/", parts.Skip(4));
                    foreach (string key in Files.Keys.Where(k => k.StartsWith(dir)).ToList())
                    {
                        Files.Remove(key);
                    }
                    Json(context, true, string.Empty);
                }
                else if (path.StartsWith("/rest/web/image/list/"))
                {
                    JsonData list = new JsonData();
                    list.SetJsonType(JsonType.Array);
                    string folder = Path.Combine(DataFolder, "images", parts[4], parts.Length > 5 ? parts[5] : string.Empty);
                    if (Directory.Exists(folder))
                    {
                        foreach (string file in Directory.GetFiles(folder).OrderBy(f => f))
                        {
                            list.Add(Obj("url", "http://127.0.0.1:" + Port + "/images/" + parts[4] + "/" + parts[5] + "/" + Path.GetFileName(file)));
                        }
                    }
                    Json(context, true, list);
                }
                else if (path.StartsWith("/rest/web/application/string/"))
                {
                    ApplicationString(context, parts, form);
                }
                else if (path.EndsWith("/rest/get/data"))
                {
                    JsonData param = JsonMapper.ToObject(form.ContainsKey("param") ? form["param"] : "{}");
                    string file = Path.Combine(DataFolder, "monitor", Text(param, "type") + ".json");
                    Json(context, true, File.Exists(file) ? JsonMapper.ToObject(File.ReadAllText(file)) : new JsonData(string.Empty));
                }
                else
                {
                    string file = Path.GetFullPath(Path.Combine(DataFolder, path.TrimStart('/')));
                    if (file.StartsWith(Path.GetFullPath(DataFolder)) && File.Exists(file))
                    {
                        Reply(context, 200, File.ReadAllBytes(file), "application/octet-stream");
                    }
                    else
                    {
                        Reply(context, 404, Encoding.UTF8.GetBytes("Not Found"), "text/plain");
                    }
                }
            }
        }

        // save (param {name, content}) answers the download address; add (param {id?, name, content}) keeps it for the scene;
        // get/<scene>/<name> answers it, get/<scene>/ the list; remove/<scene>/ (param {name}) drops it.
        void ApplicationString(HttpListenerContext context, string[] parts, Dictionary<string, string> form)
        {
            string verb = parts[4];
            JsonData param = form.ContainsKey("param") ? JsonMapper.ToObject(form["param"]) : new JsonData();
            if (verb == "save")
            {
                string name = Text(param, "name");
                Strings["files/" + name] = Text(param, "content");
                Json(context, true, "http://127.0.0.1:" + Port + "/rest/web/application/string/get/files/" + name);
            }
            else if (verb == "add")
            {
                Strings[Text(param, "id") + "/" + Text(param, "name")] = Text(param, "content");
                Json(context, true, string.Empty);
            }
            else if (verb == "remove")
            {
                Strings.Remove(parts[5] + "/" + Text(param, "name"));
                Json(context, true, string.Empty);
            }
            else
            {
                string key = parts[5] + "/" + (parts.Length > 6 ? parts[6] : string.Empty);
                if (key.EndsWith("/"))
                {
                    JsonData list = new JsonData();
                    list.SetJsonType(JsonType.Array);
                    foreach (string k in Strings.Keys.Where(k => k.StartsWith(key)))
                    {
                        list.Add(k.Substring(key.Length));
                    }
                    Json(context, true, list);
                }
                else
                {
                    Json(context, Strings.ContainsKey(key), Strings.ContainsKey(key) ? Strings[key] : string.Empty);
                }
            }
        }

        static string Text(JsonData data, string key)
        {
            return data.IsObject && data.ContainsKey(key) && data[key] != null ? data[key].ToString() : string.Empty;
        }

        static JsonData Obj(params string[] pairs)
        {
            JsonData data = new JsonData();
            data.SetJsonType(JsonType.Object);
            for (int i = 0; i < pairs.Length; i += 2)
            {
                data[pairs[i]] = pairs[i + 1];
            }
            return data;
        }

        static void Json(HttpListenerContext context, bool state, JsonData content)
        {
            JsonData reply = new JsonData();
            reply["state"] = state;
            reply["content"] = content;
            Reply(context, 200, Encoding.UTF8.GetBytes(reply.ToJson()), "application/json; charset=utf-8");
        }

        static void Reply(HttpListenerContext context, int status, byte[] body, string type)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = type;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        // application/x-www-form-urlencoded and multipart/form-data bodies
        static void ReadForm(HttpListenerRequest request, Dictionary<string, string> form, Dictionary<string, byte[]> files)
        {
            MemoryStream buffer = new MemoryStream();
            request.InputStream.CopyTo(buffer);
            byte[] body = buffer.ToArray();
            string type = request.ContentType ?? string.Empty;
            int b = type.IndexOf("boundary=");
            if (b < 0)
            {
                foreach (string pair in Encoding.UTF8.GetString(body).Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    int eq = pair.IndexOf('=');
                    string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                    form[key] = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
                }
                return;
            }
            byte[] boundary = Encoding.ASCII.GetBytes("--" + type.Substring(b + 9).Trim('"'));
            int pos = IndexOf(body, boundary, 0);
            while (pos >= 0)
            {
                int start = pos + boundary.Length + 2;
                int next = IndexOf(body, boundary, start);
                if (next < 0)
                {
                    break;
                }
                int headEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                string head = Encoding.UTF8.GetString(body, start, headEnd - start);
                byte[] value = body.Skip(headEnd + 4).Take(next - 2 - headEnd - 4).ToArray();
                string name = Between(head, "name=\"", "\"");
                if (head.Contains("filename="))
                {
                    files[name] = value;
                }
                else
                {
                    form[name] = Encoding.UTF8.GetString(value);
                }
                pos = next;
            }
        }

        static string Between(string text, string from, string to)
        {
            int a = text.IndexOf(from) + from.Length;
            return text.Substring(a, text.IndexOf(to, a) - a);
        }

        static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                {
                    j++;
                }
                if (j == pattern.Length)
                {
                    return i;
                }
            }
            return -1;
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
