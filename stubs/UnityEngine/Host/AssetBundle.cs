// Stand-in for UnityEngine.AssetBundle and AssetBundleCreateRequest (Unity engine): a bundle's bytes are a JSON view; models are art, so its assets are blank placeholders with the named parts the code looks up.
// Bundle bytes (UTF-8 JSON):
//   {"mainAsset":"mat,Wood,9a0f\ntex,wood,1b2c\n",
//    "textures":["wood"],
//    "materials":[{"name":"Wood","shader":"Diffuse","textures":{"_MainTex":"wood"}}],
//    "objects":[{"name":"Chair","tag":"Respawn","primitive":"Cube","components":[{"type":"MeshRenderer","fields":{"sharedMaterials":["Wood"]}}]}]}
// mainAsset becomes a TextAsset; textures 2x2 Texture2D placeholders; objects prefab views (Resources.cs) whose strings name the
// bundle's textures/materials first.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public sealed class AssetBundle : Object
    {
        private readonly List<Object> m_Assets = new List<Object>();

        public Object mainAsset { get; private set; }

        public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
        {
            // The bundle is built before this returns and the request is already done; Unity loads
            // it over later frames.
            return new AssetBundleCreateRequest { assetBundle = FromBytes(binary) };
        }

        internal static AssetBundle FromBytes(byte[] bytes)
        {
            JsonElement root;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF')))
                {
                    root = doc.RootElement.Clone();
                }
            }
            catch (JsonException)
            {
                Debug.LogError("The AssetBundle can't be loaded because it is not a valid bundle view.");
                return null;
            }
            AssetBundle bundle = new AssetBundle { name = "AssetBundle" };
            JsonElement e;
            if (root.TryGetProperty("mainAsset", out e))
            {
                bundle.mainAsset = new TextAsset("mainAsset", Encoding.UTF8.GetBytes(e.GetString()));
                bundle.m_Assets.Add(bundle.mainAsset);
            }
            if (root.TryGetProperty("textures", out e))
            {
                foreach (JsonElement t in e.EnumerateArray())
                {
                    bundle.m_Assets.Add(AssetView.Placeholder(typeof(Texture2D), t.GetString()));
                }
            }
            if (root.TryGetProperty("materials", out e))
            {
                foreach (JsonElement m in e.EnumerateArray())
                {
                    Material mat = new Material(Shader.Find(AssetView.Str(m, "shader") ?? "Standard")) { name = AssetView.Str(m, "name") };
                    JsonElement texs;
                    if (m.TryGetProperty("textures", out texs))
                    {
                        foreach (JsonProperty p in texs.EnumerateObject())
                        {
                            mat.SetTexture(p.Name, (Texture)bundle.Find(p.Value.GetString(), typeof(Texture)));
                        }
                    }
                    bundle.m_Assets.Add(mat);
                }
            }
            if (root.TryGetProperty("objects", out e))
            {
                foreach (JsonElement view in e.EnumerateArray())
                {
                    bundle.m_Assets.Add(AssetView.Build(view, bundle.Find));
                }
            }
            return bundle;
        }

        private Object Find(string assetName, Type type)
        {
            return m_Assets.FirstOrDefault(a => a.name == assetName && type.IsInstanceOfType(a));
        }

        public Object[] LoadAllAssets()
        {
            return m_Assets.ToArray();
        }

        // true: the loaded assets go too (prefabs made from it die); false: only the bundle goes.
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in m_Assets)
                {
                    if (asset != null)
                    {
                        DestroyImmediate(asset);
                    }
                }
            }
            m_Assets.Clear();
        }
    }
}
