// Stand-in for UnityEngine.Resources and TextAsset (Unity engine): assets from Host.ResourcesPath: text files, prefab JSON views, blank art placeholders.
// Prefab view <path>.prefab.json (also each of an asset bundle's "objects"), one object tree:
//   {"name":"Door","active":true,"tag":"Respawn","layer":0,"primitive":"Cube",
//    "components":[{"type":"MeshRenderer","fields":{"sharedMaterials":["Wood"]}},
//                  {"type":"Dranonor.DoorCtrl","fields":{"leaf":{"ref":"Leaf"},"label":{"ref":"Leaf/Label","type":"TextMesh"},"size":[1,2,0.1]}}],
//    "children":[{"name":"Leaf","components":[]}]}
// Art: a blank placeholder, 2x2 unless a PNG file at its path gives its size (GUI/LevelPanel/*.png: blank, sized for its layout).
// "primitive" (optional) makes the object with GameObject.CreatePrimitive. A component entry sets the object's component of
// that type if it has one, else adds it; types are found by full or simple name in all loaded assemblies. Field or property
// values: numbers, bools, strings, enums by name or number; vectors/quaternions/colors/rects as arrays of numbers; arrays and
// lists as arrays; a nested object for a serializable class; {"ref":"path"[,"type":T]} links the object (or its component)
// at that path from the view's root ("" = root); an event (onClick, onValueChanged...) given an array of persistent calls
// [{"target":{"ref":"","type":"BuildMenu"},"method":"OnCopy"[,"argument":value]}] calls them when it fires; a string in an asset-typed field (Texture2D, Material, GameObject...) is
// that asset by name (the bundle's own first, then Resources.Load). A loaded prefab lives, as in Unity, outside the scene:
// under the inactive "[Assets]" root kept across loads, so it never wakes or updates; Instantiate copies it to the scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        internal TextAsset(string assetName, byte[] data)
        {
            name = assetName;
            m_Bytes = data;
        }

        public byte[] bytes
        {
            get { return m_Bytes; }
        }

        public string text
        {
            get { return new UTF8Encoding(false).GetString(m_Bytes).TrimStart('\uFEFF'); }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public static class Resources
    {
        private static readonly string[] s_TextExts = { ".txt", ".json", ".bytes", ".xml", ".csv" };
        private static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            // With neither a prefab view nor a text file at the path, this still returns a blank
            // Texture2D named after the path, so it is never null; Unity returns null for a path
            // with no asset.
            return Cached("|" + path, () => FindFile(path, ".prefab.json") != null ? Load(path, typeof(GameObject))
                : FindText(path) != null ? Load(path, typeof(TextAsset)) : Load(path, typeof(Texture2D)));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type type)
        {
            if (type == typeof(Object))
            {
                return Load(path);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = (GameObject)Load(path, typeof(GameObject));
                return prefab != null ? prefab.GetComponent(type) : null;
            }
            return Cached(type.FullName + "|" + path, () =>
            {
                if (type == typeof(GameObject))
                {
                    string file = FindFile(path, ".prefab.json");
                    return file == null ? null : AssetView.Build(ReadJson(file), null);
                }
                if (type == typeof(TextAsset))
                {
                    string file = FindText(path);
                    return file == null ? null : new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
                }
                // Texture, sprite and material placeholders are made whether or not a file is at
                // the path; Unity returns null when no asset is there.
                return AssetView.Placeholder(type, Path.GetFileName(path), FindFile(path, ".png"));
            });
        }

        // Every matching file under the folder; art: one placeholder for each art file there (any other extension).
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Host.ResourcesPath, path);
            if (!Directory.Exists(dir))
            {
                return new T[0];
            }
            List<T> all = new List<T>();
            foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                string rel = Path.GetRelativePath(Host.ResourcesPath, file).Replace('\\', '/');
                bool prefab = rel.EndsWith(".prefab.json", StringComparison.Ordinal);
                bool text = !prefab && s_TextExts.Contains(Path.GetExtension(rel));
                if (rel.EndsWith(".meta", StringComparison.Ordinal) || prefab != (typeof(T) == typeof(GameObject))
                    || text != (typeof(T) == typeof(TextAsset)))
                {
                    continue;
                }
                string asset = prefab ? rel.Substring(0, rel.Length - ".prefab.json".Length) : rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
                T loaded = Load(asset, typeof(T)) as T;
                if (loaded != null)
                {
                    all.Add(loaded);
                }
            }
            return all.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Frees nothing and is done at once; Unity unloads assets that are no longer
            // referenced.
            return new AsyncOperation();
        }

        // A new run of the program loads its assets afresh.
        internal static void Forget()
        {
            s_Cache.Clear();
            AssetView.Forget();
        }

        private static Object Cached(string key, Func<Object> load)
        {
            Object o;
            if (!s_Cache.TryGetValue(key, out o) || o == null)
            {
                o = load();
                if (o != null)
                {
                    s_Cache[key] = o;
                }
            }
            return o;
        }

        private static string FindText(string path)
        {
            return FindFile(path, s_TextExts);
        }

        private static string FindFile(string path, params string[] exts)
        {
            foreach (string ext in exts)
            {
                string file = Path.Combine(Host.ResourcesPath, path + ext);
                if (File.Exists(file))
                {
                    return file;
                }
            }
            return null;
        }

        internal static JsonElement ReadJson(string file)
        {
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
            {
                return doc.RootElement.Clone();
            }
        }
    }

    // Builds GameObject trees from JSON views (see the top of this file) and blank art placeholders.
    internal static class AssetView
    {
        private static GameObject s_Holder;
        private static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        private sealed class Context
        {
            public GameObject Root;
            public Func<string, Type, Object> Assets;
            public readonly List<KeyValuePair<Component, JsonElement>> Fields = new List<KeyValuePair<Component, JsonElement>>();
        }

        internal static void Forget()
        {
            if (s_Holder != null)
            {
                Object.DestroyImmediate(s_Holder);
            }
            s_Holder = null;
        }

        private static Transform Holder
        {
            get
            {
                if (s_Holder == null)
                {
                    s_Holder = new GameObject("[Assets]");
                    s_Holder.SetActive(false);
                    Object.DontDestroyOnLoad(s_Holder);
                }
                return s_Holder.transform;
            }
        }

        // assets: named assets the view's strings refer to before Resources (a bundle's own), or null.
        internal static GameObject Build(JsonElement view, Func<string, Type, Object> assets)
        {
            Context ctx = new Context { Assets = assets };
            // The root is parented under the inactive [Assets] holder, so its transform.parent is
            // that holder, not null as for a Unity prefab asset.
            ctx.Root = Create(view, Holder, ctx);
            foreach (KeyValuePair<Component, JsonElement> entry in ctx.Fields)
            {
                foreach (JsonProperty field in entry.Value.EnumerateObject())
                {
                    SetMember(entry.Key, field.Name, field.Value, ctx);
                }
            }
            return ctx.Root;
        }

        private static GameObject Create(JsonElement view, Transform parent, Context ctx)
        {
            string primitive = Str(view, "primitive");
            GameObject go = primitive != null
                ? GameObject.CreatePrimitive((PrimitiveType)Enum.Parse(typeof(PrimitiveType), primitive, true))
                : parent is RectTransform || IsUI(view) ? new GameObject(null, typeof(RectTransform)) : new GameObject();
            go.name = Str(view, "name") ?? "GameObject";
            go.SetActive(false);
            go.transform.SetParent(parent, false);
            JsonElement e;
            if (view.TryGetProperty("tag", out e))
            {
                go.tag = e.GetString();
            }
            if (view.TryGetProperty("layer", out e))
            {
                go.layer = e.GetInt32();
            }
            if (view.TryGetProperty("components", out e))
            {
                foreach (JsonElement c in e.EnumerateArray())
                {
                    Type type = FindType(Str(c, "type"));
                    if (type == null)
                    {
                        Debug.LogWarning("Prefab view " + go.name + ": no component type " + Str(c, "type"));
                        continue;
                    }
                    Component comp = go.GetComponent(type) ?? go.AddComponent(type);
                    JsonElement fields;
                    if (c.TryGetProperty("fields", out fields))
                    {
                        ctx.Fields.Add(new KeyValuePair<Component, JsonElement>(comp, fields));
                    }
                }
            }
            if (view.TryGetProperty("children", out e))
            {
                foreach (JsonElement child in e.EnumerateArray())
                {
                    Create(child, go.transform, ctx);
                }
            }
            go.SetActive(!view.TryGetProperty("active", out e) || e.GetBoolean());
            return go;
        }

        // A UI object (RectTransform) is one that holds, or has below it, a uGUI component.
        private static bool IsUI(JsonElement view)
        {
            JsonElement e;
            if (view.TryGetProperty("components", out e) && e.EnumerateArray().Any(c =>
            {
                Type t = FindType(Str(c, "type"));
                return t != null && (t.Namespace == "UnityEngine.UI" || t.Namespace == "UnityEngine.EventSystems" || typeof(Canvas).IsAssignableFrom(t)
                    || (t.BaseType != null && t.BaseType.Namespace == "UnityEngine.UI"));
            }))
            {
                return true;
            }
            return view.TryGetProperty("children", out e) && e.EnumerateArray().Any(IsUI);
        }

        internal static string Str(JsonElement obj, string key)
        {
            JsonElement e;
            return obj.ValueKind == JsonValueKind.Object && obj.TryGetProperty(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : null;
        }

        private static void SetMember(object target, string name, JsonElement value, Context ctx)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, flags);
                if (f != null)
                {
                    f.SetValue(target, Convert(value, f.FieldType, ctx));
                    return;
                }
                PropertyInfo p = t.GetProperties(flags).FirstOrDefault(x => x.Name == name && x.CanWrite && x.GetIndexParameters().Length == 0);
                if (p != null && typeof(Events.UnityEventBase).IsAssignableFrom(p.PropertyType) && value.ValueKind == JsonValueKind.Array)
                {
                    Events.UnityEventBase ev = (Events.UnityEventBase)p.GetValue(target);
                    foreach (JsonElement call in value.EnumerateArray())
                    {
                        JsonElement arg;
                        bool hasArg = call.TryGetProperty("argument", out arg);
                        ev.persistent.Add(new Events.UnityEventBase.PersistentCall
                        {
                            target = (Object)Convert(call.GetProperty("target"), typeof(Object), ctx), method = Str(call, "method"),
                            hasArgument = hasArg, argument = hasArg ? Convert(arg, typeof(object), ctx) : null
                        });
                    }
                    return;
                }
                if (p != null)
                {
                    p.SetValue(target, Convert(value, p.PropertyType, ctx));
                    return;
                }
            }
            Debug.LogWarning("Prefab view: " + target.GetType().Name + " has no member " + name);
        }

        private static object Convert(JsonElement v, Type type, Context ctx)
        {
            switch (v.ValueKind)
            {
                case JsonValueKind.Null:
                    return null;
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return v.GetBoolean();
                case JsonValueKind.Number:
                    return type.IsEnum ? Enum.ToObject(type, v.GetInt64())
                        : System.Convert.ChangeType(v.GetDouble(), type == typeof(object) ? typeof(double) : type, CultureInfo.InvariantCulture);
                case JsonValueKind.String:
                    string s = v.GetString();
                    if (type.IsEnum)
                    {
                        return Enum.Parse(type, s, true);
                    }
                    if (typeof(Object).IsAssignableFrom(type))
                    {
                        return (ctx.Assets != null ? ctx.Assets(s, type) : null) ?? Resources.Load(s, type);
                    }
                    return type == typeof(char) ? (object)s[0] : System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
                case JsonValueKind.Array:
                    JsonElement[] items = v.EnumerateArray().ToArray();
                    if (type == typeof(Color32))
                    {
                        return new Color32(Byte(items, 0), Byte(items, 1), Byte(items, 2), items.Length > 3 ? Byte(items, 3) : (byte)255);
                    }
                    if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Vector4) || type == typeof(Quaternion)
                        || type == typeof(Color) || type == typeof(Rect))
                    {
                        return Activator.CreateInstance(type, items.Select(i => (object)i.GetSingle()).ToArray());
                    }
                    if (type.IsArray)
                    {
                        Array a = Array.CreateInstance(type.GetElementType(), items.Length);
                        for (int i = 0; i < items.Length; i++)
                        {
                            a.SetValue(Convert(items[i], type.GetElementType(), ctx), i);
                        }
                        return a;
                    }
                    IList list = (IList)Activator.CreateInstance(type);
                    Type element = type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object);
                    foreach (JsonElement i in items)
                    {
                        list.Add(Convert(i, element, ctx));
                    }
                    return list;
                default:
                    string path = Str(v, "ref");
                    if (path != null)
                    {
                        Transform at = path.Length == 0 ? ctx.Root.transform : ctx.Root.transform.Find(path);
                        if (at == null)
                        {
                            Debug.LogWarning("Prefab view " + ctx.Root.name + ": no object at " + path);
                            return null;
                        }
                        string named = Str(v, "type");
                        Type want = named != null ? FindType(named) : type;
                        return want == typeof(GameObject) ? (object)at.gameObject : at.GetComponent(want);
                    }
                    object made = Activator.CreateInstance(type, true);
                    foreach (JsonProperty field in v.EnumerateObject())
                    {
                        SetMember(made, field.Name, field.Value, ctx);
                    }
                    return made;
            }
        }

        private static byte Byte(JsonElement[] items, int i)
        {
            return (byte)items[i].GetInt32();
        }

        internal static Type FindType(string name)
        {
            Type found = null;
            if (name == null || s_Types.TryGetValue(name, out found))
            {
                return found;
            }
            List<Type> all = new List<Type>();
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                try
                {
                    all.AddRange(asm.GetTypes());
                }
                catch (ReflectionTypeLoadException ex)
                {
                    all.AddRange(ex.Types.Where(t => t != null));
                }
            }
            found = all.FirstOrDefault(t => t.FullName == name)
                ?? all.Where(t => t.Name == name).OrderBy(t => typeof(Component).IsAssignableFrom(t) ? 0 : 1).FirstOrDefault();
            if (found != null)
            {
                s_Types[name] = found;
            }
            return found;
        }

        // Blank art of the asked type (never null for art): a 2x2 texture (or the size in the art file's PNG header), a sprite over one, a Standard material...
        internal static Object Placeholder(Type type, string name, string file = null)
        {
            Object o;
            byte[] png = file != null ? File.ReadAllBytes(file) : new byte[0];
            bool sized = png.Length >= 24 && png[1] == 'P' && png[2] == 'N' && png[3] == 'G';
            int w = sized ? (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19] : 2;
            int h = sized ? (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23] : 2;
            if (type == typeof(Texture2D) || type == typeof(Texture))
            {
                o = new Texture2D(w, h);
            }
            else if (type == typeof(Sprite))
            {
                Texture2D tex = new Texture2D(w, h);
                tex.name = name;
                o = Sprite.Create(tex, new Rect(0f, 0f, w, h), new Vector2(0.5f, 0.5f));
            }
            else if (type == typeof(Material))
            {
                o = new Material(Shader.Find("Standard"));
            }
            else if (type == typeof(Shader))
            {
                return Shader.Find(name);
            }
            else
            {
                o = (Object)Activator.CreateInstance(type, true);
            }
            o.name = name;
            return o;
        }
    }
}
