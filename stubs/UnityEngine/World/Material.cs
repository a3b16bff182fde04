// Stand-in for UnityEngine.Material and Shader (Unity engine): named shader and the property values set on a material.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> sShaders = new Dictionary<string, Shader>();

        internal Shader(string shaderName)
        {
            name = shaderName;
        }

        /// <summary>
        /// In this stub any non-null name yields a cached Shader, unlike Unity, which returns null
        /// for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            Shader s;
            if (!sShaders.TryGetValue(name, out s) || s == null)
            {
                s = new Shader(name);
                sShaders[name] = s;
            }
            return s;
        }

        /// <summary>
        /// In this stub the queue is fixed: 3000 if the name contains "Transparent", else 2000.
        /// Unity takes it from the shader itself.
        /// </summary>
        public int renderQueue { get { return name != null && name.Contains("Transparent") ? 3000 : 2000; } }
    }

    public class Material : Object
    {
        internal object mOwner;
        object mSelf;
        Shader mShader;
        int mRenderQueue = -1;
        Dictionary<string, object> mValues = new Dictionary<string, object>();
        HashSet<string> mKeywords = new HashSet<string>();

        public Material(Shader shader)
        {
            mShader = shader;
            name = "";
            SetColor("_Color", Color.white);
        }

        public Material(Material source)
        {
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public void CopyPropertiesFromMaterial(Material source)
        {
            mShader = source.mShader;
            mRenderQueue = source.mRenderQueue;
            mValues = new Dictionary<string, object>(source.mValues);
            mKeywords = new HashSet<string>(source.mKeywords);
            mSelf = this;
        }

        // A copy made by Instantiate (MemberwiseClone) gets its own property store before its first change.
        void Detach()
        {
            if (!ReferenceEquals(mSelf, this))
            {
                mValues = new Dictionary<string, object>(mValues);
                mKeywords = new HashSet<string>(mKeywords);
                mSelf = this;
                mOwner = null;
            }
        }

        Dictionary<string, object> Values
        {
            get
            {
                Detach();
                return mValues;
            }
        }

        T Get<T>(string key, T fallback)
        {
            object v;
            return mValues.TryGetValue(key, out v) && v is T ? (T)v : fallback;
        }

        public Shader shader { get { return mShader; } set { mShader = value; } }

        public int renderQueue
        {
            get { return mRenderQueue >= 0 ? mRenderQueue : mShader != null ? mShader.renderQueue : 2000; }
            set { mRenderQueue = value; }
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

        public void SetColor(string name, Color value) { Values["c" + name] = value; }
        public Color GetColor(string name) { return Get("c" + name, new Color(0f, 0f, 0f, 0f)); }
        public void SetFloat(string name, float value) { Values["f" + name] = value; }
        public float GetFloat(string name) { return Get("f" + name, 0f); }
        public void SetInt(string name, int value) { SetFloat(name, value); }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public void SetTexture(string name, Texture value) { Values["t" + name] = value; }
        public Texture GetTexture(string name) { return Get<Texture>("t" + name, null); }
        public void SetTextureScale(string name, Vector2 value) { Values["s" + name] = value; }
        public Vector2 GetTextureScale(string name) { return Get("s" + name, Vector2.one); }
        public void SetTextureOffset(string name, Vector2 value) { Values["o" + name] = value; }
        public Vector2 GetTextureOffset(string name) { return Get("o" + name, Vector2.zero); }
        public void SetMatrix(string name, Matrix4x4 value) { Values["m" + name] = value; }

        /// <summary>
        /// In this stub _Color and _MainTex are always reported present, and other names only once
        /// a color, float or texture has been set. Unity checks the shader's declared properties.
        /// </summary>
        public bool HasProperty(string name)
        {
            return name == "_Color" || name == "_MainTex" || mValues.ContainsKey("c" + name) || mValues.ContainsKey("f" + name) || mValues.ContainsKey("t" + name);
        }

        public void EnableKeyword(string keyword)
        {
            Detach();
            mKeywords.Add(keyword);
        }

        public void DisableKeyword(string keyword)
        {
            Detach();
            mKeywords.Remove(keyword);
        }

        /// <summary>
        /// SetPass always returns true in this stub without activating a pass, unlike Unity, which
        /// sets up the shader pass for drawing.
        /// </summary>
        public bool SetPass(int pass) { return true; }
    }
}
