// Stand-in for UnityEngine.GameObject (Unity engine): components, tag, layer, activation with Unity's Awake/OnEnable/OnDisable order, Find, CreatePrimitive and SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        // every live GameObject, active or not, in creation order
        internal static readonly List<GameObject> s_All = new List<GameObject>();

        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_KeepOnLoad;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            Init(name, false);
        }

        public GameObject(string name, params Type[] components)
        {
            Init(name, components != null && components.Contains(typeof(RectTransform)));
            foreach (Type t in components ?? Type.EmptyTypes)
            {
                if (!typeof(Transform).IsAssignableFrom(t))
                {
                    AddComponent(t);
                }
            }
        }

        internal GameObject(string name, bool rect, bool active)
        {
            m_ActiveSelf = active;
            Init(name, rect);
        }

        void Init(string name, bool rect)
        {
            m_Name = name;
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            s_All.Add(this);
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag
        {
            get { return m_Tag; }
            // Any string is accepted as a tag here, whereas Unity throws a UnityException for a
            // tag that is not defined in its tag list.
            set { m_Tag = value ?? "Untagged"; }
        }

        public int layer { get; set; }

        public bool CompareTag(string tag)
        {
            // A tag that is not defined just compares unequal here, whereas Unity also logs an
            // error for it.
            return m_Tag == tag;
        }

        // ---- activation ----

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t is not null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf)
                    {
                        return false;
                    }
                }
                return !m_Destroyed;
            }
        }

        public void SetActive(bool value)
        {
            // An object already marked destroyed is ignored silently here, whereas Unity throws
            // MissingReferenceException when a destroyed GameObject is used.
            if (m_ActiveSelf == value || m_Destroyed)
            {
                return;
            }
            bool before = activeInHierarchy;
            m_ActiveSelf = value;
            if (activeInHierarchy != before)
            {
                if (value)
                {
                    Activate(this);
                }
                else
                {
                    Deactivate(this);
                }
            }
        }

        // Awake then OnEnable of each behaviour, object by object, parents first, on the part of the tree now active.
        internal static void Activate(GameObject go)
        {
            if (go.m_Destroyed || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_Destroyed && go.activeInHierarchy)
                {
                    mb.Wake();
                }
            }
            foreach (Transform t in go.m_Transform.m_Children.ToArray())
            {
                Activate(t.m_GameObject);
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    mb.Sleep();
                }
            }
            foreach (Transform t in go.m_Transform.m_Children.ToArray())
            {
                if (t.m_GameObject.m_ActiveSelf)
                {
                    Deactivate(t.m_GameObject);
                }
            }
        }

        // ---- destruction ----

        internal void DestroyTree()
        {
            if (m_Destroyed)
            {
                return;
            }
            if (activeInHierarchy)
            {
                Deactivate(this);
            }
            DestroyContents();
            if (m_Transform.m_Parent is not null)
            {
                m_Transform.m_Parent.m_Children.Remove(m_Transform);
            }
        }

        void DestroyContents()
        {
            foreach (Component c in m_Components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    mb.Die();
                }
            }
            foreach (Transform t in m_Transform.m_Children.ToArray())
            {
                t.m_GameObject.DestroyContents();
            }
            foreach (Component c in m_Components)
            {
                c.m_Destroyed = true;
            }
            m_Destroyed = true;
        }

        internal static void Compact()
        {
            s_All.RemoveAll(g => g.m_Destroyed);
            MonoBehaviour.s_Live.RemoveAll(m => m.m_Destroyed);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
            {
                return null;
            }
            if (componentType == typeof(RectTransform))
            {
                return m_Transform is RectTransform ? null : ReplaceTransform();
            }
            // Only RequireComponent is honoured here: DisallowMultipleComponent isn't checked,
            // whereas Unity refuses to add a second component of such a type.
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type r in rc.m_Types)
                {
                    if (r != null && typeof(Component).IsAssignableFrom(r) && GetComponent(r) == null)
                    {
                        AddComponent(r);
                    }
                }
            }
            Component c = CreateComponent(componentType);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour mb && activeInHierarchy)
            {
                mb.Wake();
            }
            return c;
        }

        // Through the parameterless constructor where there is one (field initializers run), else uninitialized.
        internal static Component CreateComponent(Type type)
        {
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                throw new ArgumentException("Can't add component '" + type.Name + "': it is abstract or not a Component.");
            }
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor == null)
            {
                return (Component)RuntimeHelpers.GetUninitializedObject(type);
            }
            try
            {
                return (Component)ctor.Invoke(null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
                throw;
            }
        }

        RectTransform ReplaceTransform()
        {
            Transform old = m_Transform;
            RectTransform rt = new RectTransform();
            rt.m_GameObject = this;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.m_Parent = old.m_Parent;
            rt.m_Children.AddRange(old.m_Children);
            foreach (Transform child in rt.m_Children)
            {
                child.m_Parent = rt;
            }
            if (old.m_Parent is not null)
            {
                List<Transform> siblings = old.m_Parent.m_Children;
                siblings[siblings.IndexOf(old)] = rt;
            }
            m_Components[0] = rt;
            m_Transform = rt;
            rt.localPosition = old.m_LocalPosition;
            old.m_Destroyed = true;
            return rt;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            return m_Components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            found.AddRange(go.m_Components.OfType<T>());
            foreach (Transform t in go.m_Transform.m_Children)
            {
                Collect(t.m_GameObject, includeInactive, found);
            }
        }

        // ---- messages ----

        public void SendMessage(string methodName)
        {
            Deliver(new[] { this }, methodName, null, false, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            Deliver(new[] { this }, methodName, value, true, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            Deliver(new[] { this }, methodName, null, false, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            Deliver(new[] { this }, methodName, value, true, options);
        }

        public void BroadcastMessage(string methodName)
        {
            BroadcastMessage(methodName, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            List<GameObject> tree = new List<GameObject>();
            CollectTree(this, tree);
            Deliver(tree, methodName, null, false, options);
        }

        static void CollectTree(GameObject go, List<GameObject> found)
        {
            found.Add(go);
            foreach (Transform t in go.m_Transform.m_Children)
            {
                CollectTree(t.m_GameObject, found);
            }
        }

        // Every MonoBehaviour of the active objects given gets the call, enabled or not, as in Unity.
        static void Deliver(IEnumerable<GameObject> targets, string methodName, object value, bool hasValue, SendMessageOptions options)
        {
            bool received = false;
            foreach (GameObject go in targets.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb.m_Destroyed)
                    {
                        received |= Messages.Send(mb, methodName, value, hasValue);
                    }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        // ---- finding ----

        // By name among active objects (creation order); "a/b" walks below an active object named "a" ("/a/b": a root).
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            bool rootOnly = name.StartsWith("/");
            string[] parts = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return null;
            }
            string rest = string.Join("/", parts.Skip(1));
            foreach (GameObject go in s_All)
            {
                if (go.m_Destroyed || go.m_Name != parts[0] || !go.activeInHierarchy || (rootOnly && go.m_Transform.m_Parent is not null))
                {
                    continue;
                }
                if (parts.Length == 1)
                {
                    return go;
                }
                Transform t = go.m_Transform.Find(rest);
                if (t != null && t.m_GameObject.activeInHierarchy)
                {
                    return t.m_GameObject;
                }
            }
            return null;
        }

        // Only the cube is asked for by the program: a 1x1x1 mesh of 24 vertices, a renderer with the default material, a box collider.
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            if (type != PrimitiveType.Cube)
            {
                throw new NotSupportedException("CreatePrimitive(" + type + ") is not in this stand-in: the program only creates cubes.");
            }
            GameObject go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = CubeMesh();
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            go.AddComponent<BoxCollider>();
            return go;
        }

        static Mesh CubeMesh()
        {
            Vector3[] normals6 = { Vector3.right, Vector3.left, Vector3.up, Vector3.down, Vector3.forward, Vector3.back };
            Vector3[] vertices = new Vector3[24];
            Vector3[] normals = new Vector3[24];
            Vector2[] uv = new Vector2[24];
            int[] triangles = new int[36];
            for (int f = 0; f < 6; f++)
            {
                Vector3 n = normals6[f];
                Vector3 u = Mathf.Abs(n.y) > 0.5f ? Vector3.right : Vector3.up;
                Vector3 v = Vector3.Cross(u, n);
                // clockwise seen from outside: Cross(v, u) == n
                Vector3[] corners = { n - u - v, n - u + v, n + u + v, n + u - v };
                for (int k = 0; k < 4; k++)
                {
                    vertices[f * 4 + k] = corners[k] * 0.5f;
                    normals[f * 4 + k] = n;
                }
                uv[f * 4] = new Vector2(0f, 0f);
                uv[f * 4 + 1] = new Vector2(0f, 1f);
                uv[f * 4 + 2] = new Vector2(1f, 1f);
                uv[f * 4 + 3] = new Vector2(1f, 0f);
                int[] quad = { 0, 1, 2, 0, 2, 3 };
                for (int k = 0; k < 6; k++)
                {
                    triangles[f * 6 + k] = f * 4 + quad[k];
                }
            }
            Mesh mesh = new Mesh();
            mesh.name = "Cube";
            mesh.vertices = vertices;
            mesh.normals = normals;
            mesh.uv = uv;
            mesh.triangles = triangles;
            mesh.RecalculateBounds();
            return mesh;
        }
    }
}
