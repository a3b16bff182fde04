// Stand-in for the program's web back end: a small HTTP server on 127.0.0.1 that serves its data folder (model library,
// bundles, icons, images, scene configs, settings) and answers the REST calls the program makes in {"state":..,"content":..},
// keeping what is posted so a later get returns it. Sign-in is a stand-in: one signed-in user owns every user folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using LitJson;

namespace Dranonor.Server
{
    public class BackEnd : IDisposable
    {
        public readonly int Port;
        public readonly string DataFolder;
        public string UserId = "user01";
        public bool SignedIn = true;
        public string ImageHost = "http://www.texture-host.example";
        // what was posted: scenes by id, the auto-save cache, files by served path, application strings by "<scene>/<name>"
        public readonly Dictionary<string, JsonData> Models = new Dictionary<string, JsonData>();
        public string Cache = string.Empty;
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        public readonly Dictionary<string, string> Strings = new Dictionary<string, string>();
        // monitoring data answers: {type: {objectUserId or "*": value}} (monitor/data.json)
        public JsonData Monitor;
        public readonly List<string> Requests = new List<string>();
        readonly HttpListener listener = new HttpListener();
        int nextId = 1;

        public BackEnd(string dataFolder = null)
        {
            DataFolder = Path.GetFullPath(dataFolder ?? Path.Combine(AppContext.BaseDirectory, "server-data"));
            string monitor = Path.Combine(DataFolder, "monitor", "data.json");
            Monitor = File.Exists(monitor) ? JsonMapper.ToObject(File.ReadAllText(monitor)) : Obj();
            // HttpListener needs a concrete port in its prefix. A port-0 TcpListener lets the
            // system pick a free one, which is read and released before the listener takes it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            listener.Start();
            // A background thread, so a server left undisposed does not keep the process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // GetContext throws once Dispose has stopped the listener, and that ends the
                    // loop.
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
                    // Any failure in a route comes back as a 500 carrying the exception message as
                    // plain text.
                    Reply(context, 500, Encoding.UTF8.GetBytes(e.Message), "text/plain");
                }
            }
        }

        void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
            Dictionary<string, string> form = new Dictionary<string, string>();
            List<KeyValuePair<string, byte[]>> files = new List<KeyValuePair<string, byte[]>>();
            if (request.HasEntityBody)
            {
                ReadForm(request, form, files);
            }
            // Logged after the body is read but before routing, so a request whose route then
            // throws is still listed.
            lock (Requests)
            {
                Requests.Add(request.HttpMethod + " " + request.Url.PathAndQuery);
            }
            // Only a param that starts like a JSON object is parsed. Anything else leaves an empty
            // object, so Text gives "" for every key.
            JsonData param = form.ContainsKey("param") && form["param"].TrimStart().StartsWith("{") ? JsonMapper.ToObject(form["param"]) : Obj();
            // /rest/web/<area>/<verb>/... (some hosts put a context path such as /viewer before it)
            int rest = path.IndexOf("/rest/web/", StringComparison.Ordinal);
            // 10 is the length of "/rest/web/". "/viewer/rest/web/model/get/S1" gives p = [model,
            // get, S1] and route "model/get"; fewer than two segments leave the route empty.
            string[] p = rest < 0 ? new string[0] : path.Substring(rest + 10).Split('/');
            string route = p.Length > 1 ? p[0] + "/" + p[1] : string.Empty;
            lock (Models)
            {
                if (route == "user/current")
                {
                    Json(context, SignedIn, SignedIn ? Obj("id", UserId, "name", UserId) : (JsonData)"请先登录");
                }
                else if (route == "model/save" || route == "model/update")
                {
                    // save/string (new when no id), update/string, update/only/string: param {id?, name, tags, descr, stype, resource...}
                    string id = Text(param, "id");
                    // nextId is shared with image/save, so scene and image ids come from one
                    // counter.
                    id = id.Length > 0 ? id : "scene" + nextId++;
                    // Posted keys are merged over the kept model; keys not posted keep their
                    // earlier values.
                    JsonData model = Models.ContainsKey(id) ? Models[id] : Obj("id", id, "userid", UserId);
                    foreach (KeyValuePair<string, JsonData> kv in param.Inst_Object)
                    {
                        model[kv.Key] = kv.Value;
                    }
                    Models[id] = model;
                    Keep(files, "covers/" + id + "/");
                    JsonData reply = Obj();
                    foreach (string key in new[] { "id", "name", "tags", "descr", "stype", "userid" })
                    {
                        reply[key] = Text(model, key);
                    }
                    Json(context, true, reply);
                }
                else if (route == "model/get" && p.Length > 2 && Models.ContainsKey(p[2]))
                {
                    Json(context, true, Models[p[2]]);
                }
                else if (route == "file/save")
                {
                    // Posting x.png to /rest/web/file/save/a/b keeps files/a/b/x.png and answers
                    // that path. With no file it answers "".
                    Json(context, true, Keep(files, "files/" + string.Join("/", p.Skip(2)) + "/"));
                }
                else if (route == "image/save")
                {
                    // With nextId 3, wood.jpg posted to /rest/web/image/save/CustomTexture is kept
                    // as userimage/user01/CustomTexture/3_wood.jpg, and that relative path is the
                    // url answered.
                    string id = (nextId++).ToString();
                    Json(context, true, Obj("id", id, "url", Keep(files, "userimage/" + UserId + "/" + string.Join("/", p.Skip(2)) + "/" + id + "_")));
                }
                else if (route == "image/delete")
                {
                    string key = "userimage/" + UserId + "/" + string.Join("/", p.Skip(2));
                    // Only posted files can be removed; state is false when the key was not kept.
                    Json(context, Files.Remove(key), string.Empty);
                }
                else if (route == "image/list")
                {
                    // /image/list/<user|current>/<dir>: the user's images as {url} at the image host, from the data folder and posted
                    string dir = "userimage/" + UserId + "/" + (p.Length > 3 ? p[3] : string.Empty) + "/";
                    string folder = Path.Combine(DataFolder, dir);
                    IEnumerable<string> names = Files.Keys.Where(k => k.StartsWith(dir, StringComparison.Ordinal)).Select(k => k.Substring(dir.Length));
                    if (Directory.Exists(folder))
                    {
                        // Names on disk and posted ones are merged, deduplicated and sorted
                        // ordinally, so a posted file with a name already on disk appears once.
                        names = Directory.GetFiles(folder).Select(Path.GetFileName).Concat(names);
                    }
                    JsonData list = new JsonData();
                    list.SetJsonType(JsonType.Array);
                    foreach (string name in names.Distinct().OrderBy(n => n, StringComparer.Ordinal))
                    {
                        list.Add(Obj("url", ImageHost + "/" + dir + name));
                    }
                    Json(context, SignedIn, SignedIn ? list : (JsonData)"请先登录");
                }
                else if (route == "application/string")
                {
                    ApplicationString(context, p, param);
                }
                else if (path.EndsWith("/rest/get/data", StringComparison.Ordinal))
                {
                    // param {ids, sceneid, type}: content holds each id's value of that type (an object of key/values for "信息")
                    JsonData table = Monitor.ContainsKey(Text(param, "type")) ? Monitor[Text(param, "type")] : Obj();
                    JsonData list = new JsonData();
                    list.SetJsonType(JsonType.Array);
                    if (param.ContainsKey("ids") && param["ids"].IsArray)
                    {
                        for (int i = 0; i < param["ids"].Count; i++)
                        {
                            string id = param["ids"][i].ToString();
                            // One entry per requested id, in order: its own value, else the "*"
                            // value, else "".
                            list.Add(table.ContainsKey(id) ? table[id] : table.ContainsKey("*") ? table["*"] : (JsonData)string.Empty);
                        }
                    }
                    Json(context, true, list);
                }
                else if (path == "/cache.jsp")
                {
                    // Only action=save writes, and a save without data clears the cache; every
                    // call answers the current cache.
                    if (request.QueryString["action"] == "save")
                    {
                        Cache = form.ContainsKey("data") ? form["data"] : string.Empty;
                    }
                    Json(context, true, Cache);
                }
                else
                {
                    byte[] body = Find(path.TrimStart('/'));
                    Reply(context, body != null ? 200 : 404, body ?? Encoding.UTF8.GetBytes("Not Found"), "application/octet-stream");
                }
            }
        }

        // save {name, content}: a file to download, answering its address; add {id: scene, name, content}: kept for the scene;
        // get/<scene>/<name> answers it; remove/<scene>/<name> drops it.
        void ApplicationString(HttpListenerContext context, string[] p, JsonData param)
        {
            string verb = p.Length > 2 ? p[2] : string.Empty;
            // get/S1/a/b gives the key "S1/a/b"; with fewer segments the key comes from param id
            // and name.
            string key = p.Length > 4 ? p[3] + "/" + string.Join("/", p.Skip(4)) : Text(param, "id") + "/" + Text(param, "name");
            if (verb == "save")
            {
                Files["download/" + Text(param, "name")] = Encoding.UTF8.GetBytes(Text(param, "content"));
                // The address points at this server, which serves it from Files under download/.
                Json(context, true, "http://127.0.0.1:" + Port + "/download/" + Text(param, "name"));
            }
            else if (verb == "add")
            {
                Strings[key] = Text(param, "content");
                Json(context, true, string.Empty);
            }
            else if (verb == "remove")
            {
                Json(context, Strings.Remove(key), string.Empty);
            }
            else
            {
                // Any other verb, get included, reads the key; a missing key answers state false.
                Json(context, Strings.ContainsKey(key), Strings.ContainsKey(key) ? Strings[key] : "没有数据");
            }
        }

        // Keeps the posted files under prefix + file name; answers the path of the last one.
        string Keep(List<KeyValuePair<string, byte[]>> files, string prefix)
        {
            // No files answers ""; files sharing a name overwrite each other.
            string at = string.Empty;
            foreach (KeyValuePair<string, byte[]> f in files)
            {
                at = prefix + f.Key;
                Files[at] = f.Value;
            }
            return at;
        }

        // A served file: posted, else in the data folder; every user folder is the signed-in user's; a bundle host's
        // sub-folders (AssetBundles<stype>, AssetBundles/Android_U5) share AssetBundles; a missing catalogue icon is icon.png.
        byte[] Find(string rel)
        {
            string[] parts = rel.Split('/');
            // The user segment is replaced whatever it holds, so userimage/user02/x resolves to
            // UserId's x.
            if (parts.Length > 2 && parts[0] == "userimage")
            {
                parts[1] = UserId;
                rel = string.Join("/", parts);
            }
            if (Files.ContainsKey(rel))
            {
                return Files[rel];
            }
            // Tried in order: the path itself, then AssetBundles/<last segment>, then for a png
            // AssetBundles/icon.png. So AssetBundlesmmd/a/b.bundle is also looked up as
            // AssetBundles/b.bundle.
            List<string> tries = new List<string> { rel };
            if (rel.StartsWith("AssetBundles", StringComparison.Ordinal))
            {
                tries.Add("AssetBundles/" + parts[parts.Length - 1]);
                if (rel.EndsWith(".png", StringComparison.Ordinal))
                {
                    tries.Add("AssetBundles/icon.png");
                }
            }
            foreach (string t in tries)
            {
                string file = Path.GetFullPath(Path.Combine(DataFolder, t));
                // A path that resolves outside the data folder is not read.
                if (file.StartsWith(DataFolder, StringComparison.Ordinal) && File.Exists(file))
                {
                    return File.ReadAllBytes(file);
                }
            }
            return null;
        }

        static string Text(JsonData data, string key)
        {
            return data.IsObject && data.ContainsKey(key) && data[key] != null ? data[key].ToString() : string.Empty;
        }

        /// <summary>
        /// Arguments go key, value; an odd count throws on the last key.
        /// </summary>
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
            JsonData reply = Obj();
            reply["state"] = state;
            reply["content"] = content;
            // written with the characters themselves, as the real server does (BaseApp looks for "登录" in the text)
            string text = Regex.Replace(reply.ToJson(), @"\\(u([0-9A-F]{4})|.)", m => m.Groups[2].Success && string.CompareOrdinal(m.Groups[2].Value, "0080") >= 0
                ? ((char)Convert.ToInt32(m.Groups[2].Value, 16)).ToString() : m.Value);
            Reply(context, 200, Encoding.UTF8.GetBytes(text), "application/json; charset=utf-8");
        }

        static void Reply(HttpListenerContext context, int status, byte[] body, string type)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = type;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        // application/x-www-form-urlencoded and multipart/form-data bodies; files by their file name
        static void ReadForm(HttpListenerRequest request, Dictionary<string, string> form, List<KeyValuePair<string, byte[]>> files)
        {
            MemoryStream buffer = new MemoryStream();
            request.InputStream.CopyTo(buffer);
            byte[] body = buffer.ToArray();
            string type = request.ContentType ?? string.Empty;
            int b = type.IndexOf("boundary=", StringComparison.Ordinal);
            if (b < 0)
            {
                // A pair without '=' gets an empty value; a repeated key keeps the last one.
                foreach (string pair in Encoding.UTF8.GetString(body).Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    int eq = pair.IndexOf('=');
                    string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                    form[key] = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
                }
                return;
            }
            // The boundary parameter may be quoted; each part starts with "--" plus it.
            byte[] boundary = Encoding.ASCII.GetBytes("--" + type.Substring(b + 9).Split(';')[0].Trim('"'));
            byte[] headEnd = Encoding.ASCII.GetBytes("\r\n\r\n");
            int pos = IndexOf(body, boundary, 0);
            while (pos >= 0)
            {
                // +2 skips the CRLF after the boundary.
                int start = pos + boundary.Length + 2;
                int next = IndexOf(body, boundary, start);
                int end = next < 0 ? -1 : IndexOf(body, headEnd, start);
                // Stops at the closing boundary, which has no later one, or when the header end
                // lies past the next boundary.
                if (end < 0 || end > next)
                {
                    break;
                }
                string head = Encoding.UTF8.GetString(body, start, end - start);
                // The value runs from after the blank line to 2 bytes before the next boundary,
                // dropping the CRLF that precedes it.
                byte[] value = body.Skip(end + 4).Take(next - 2 - end - 4).ToArray();
                // The file name is checked first because "name=\"" also matches inside
                // "filename=\"".
                string file = Between(head, "filename=\"");
                if (file != null)
                {
                    // Only the file name is kept, without any folders the client sent.
                    files.Add(new KeyValuePair<string, byte[]>(Path.GetFileName(file), value));
                }
                else
                {
                    form[Between(head, "name=\"")] = Encoding.UTF8.GetString(value);
                }
                pos = next;
            }
        }

        static string Between(string text, string from)
        {
            int a = text.IndexOf(from, StringComparison.Ordinal);
            // Text after the marker up to the next quote; null when the marker is absent.
            return a < 0 ? null : text.Substring(a + from.Length, text.IndexOf('"', a + from.Length) - a - from.Length);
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
