// Stand-in for UnityEngine.Object (Unity engine): identity, the destroyed-is-null rule, Instantiate (a copy of the object tree), Destroy at the end of the frame, and lookups among live objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        internal static readonly List<Object> s_PendingDestroy = new List<Object>();

        int m_InstanceID;
        internal string m_Name;
        internal bool m_Destroyed;

        public HideFlags hideFlags { get; set; }

        public string name
        {
            get
            {
                Component c = this as Component;
                if (c != null && c.m_GameObject is not null)
                {
                    return c.m_GameObject.name;
                }
                return m_Name ?? string.Empty;
            }
            set
            {
                Component c = this as Component;
                if (c != null && c.m_GameObject is not null)
                {
                    c.m_GameObject.name = value;
                }
                else
                {
                    m_Name = value;
                }
            }
        }

        public int GetInstanceID()
        {
            // Instance IDs are handed out here on the first call, counting up from 1 in call
            // order, so two objects' IDs follow the order in which they were first asked for. In
            // Unity an object's ID is fixed when the object is made.
            if (m_InstanceID == 0)
            {
                m_InstanceID = ++s_NextId;
            }
            return m_InstanceID;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }

        static bool IsNull(Object o)
        {
            return o is null || o.m_Destroyed;
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x);
            bool yn = IsNull(y);
            if (xn || yn)
            {
                return xn && yn;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        // ---- Destroy ----

        public static void Destroy(Object obj)
        {
            if (!IsNull(obj) && !s_PendingDestroy.Contains(obj))
            {
                s_PendingDestroy.Add(obj);
            }
        }

        public static void DestroyObject(Object obj)
        {
            Destroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            DestroyNow(obj);
            GameObject.Compact();
        }

        internal static void DestroyNow(Object obj)
        {
            if (IsNull(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                go.DestroyTree();
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                c.DestroyComponent();
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        internal static void DestroyPending()
        {
            while (s_PendingDestroy.Count > 0)
            {
                Object[] batch = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object o in batch)
                {
                    DestroyNow(o);
                }
            }
            GameObject.Compact();
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // A component or a child GameObject marks the root of its tree here, so the whole tree
            // survives ClearScene. Unity instead logs a warning that DontDestroyOnLoad only works
            // for root GameObjects.
            GameObject go = target as GameObject ?? (target as Component)?.m_GameObject;
            if (go is not null)
            {
                Transform t = go.m_Transform;
                while (t.m_Parent is not null)
                {
                    t = t.m_Parent;
                }
                t.m_GameObject.m_KeepOnLoad = true;
            }
        }

        // ---- lookups among the components of live, active objects ----

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType(typeof(T)).Cast<T>().FirstOrDefault();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in GameObject.s_All.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component c in go.m_Components)
                {
                    if (type.IsInstanceOfType(c))
                    {
                        found.Add(c);
                    }
                }
            }
            return found.ToArray();
        }

        // ---- Instantiate ----

        public static Object Instantiate(Object original)
        {
            return Clone(original, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Clone(original, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, false, Vector3.zero, Quaternion.identity);
        }

        static Object Clone(Object original, bool placed, Vector3 position, Quaternion rotation)
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.m_GameObject;
            if (source is null)
            {
                // Objects outside any GameObject tree get a shallow MemberwiseClone, so their
                // reference-type fields stay shared with the original. Unity builds the copy
                // through serialization, which gives separate copies of serialized fields.
                Object copy = (Object)original.MemberwiseClone();
                copy.m_InstanceID = 0;
                copy.m_Name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(source, null, map);
            foreach (KeyValuePair<object, object> pair in map.ToArray())
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, (Component)pair.Value, map);
                }
            }
            root.m_Name = source.m_Name + "(Clone)";
            if (placed)
            {
                root.m_Transform.position = position;
                root.m_Transform.rotation = rotation;
            }
            root.m_ActiveSelf = source.m_ActiveSelf;
            GameObject.Activate(root);
            return (Object)map[original];
        }

        // The copy's root stays inactive until every component and field is in place.
        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(src.m_Name, src.m_Transform is RectTransform, parent is null ? false : src.m_ActiveSelf);
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            map[src.m_Transform] = go.m_Transform;
            src.m_Transform.CopyTo(go.m_Transform);
            if (parent is not null)
            {
                go.m_Transform.m_Parent = parent;
                parent.m_Children.Add(go.m_Transform);
            }
            foreach (Component c in src.m_Components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component copy = GameObject.CreateComponent(c.GetType());
                copy.m_GameObject = go;
                if (c is Behaviour b)
                {
                    ((Behaviour)copy).m_Disabled = b.m_Disabled;
                }
                go.m_Components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.m_Transform.m_Children)
            {
                CloneTree(child.m_GameObject, go.m_Transform, map);
            }
            return go;
        }

        // Fields copied as Unity's serialization copies them: in the program's types the public and [SerializeField]
        // fields of serializable types; in the stand-in's own types every field (they hold what Unity keeps natively).
        // References into the copied tree point to the copies; other objects are shared.
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Assembly s_Engine = typeof(Object).Assembly;

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth = 0)
        {
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in CopiedFields(t))
                {
                    f.SetValue(dst, CloneValue(f.GetValue(src), map, depth));
                }
            }
        }

        static FieldInfo[] CopiedFields(Type t)
        {
            FieldInfo[] fields;
            if (!s_Fields.TryGetValue(t, out fields))
            {
                bool engine = t.Assembly == s_Engine;
                fields = t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => engine || ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && Serializable(f.FieldType, 0)))
                    .ToArray();
                s_Fields[t] = fields;
            }
            return fields;
        }

        static bool Serializable(Type t, int level)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (level == 0 && t.IsArray && t.GetArrayRank() == 1)
            {
                return Serializable(t.GetElementType(), 1);
            }
            if (level == 0 && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Serializable(t.GetGenericArguments()[0], 1);
            }
            return DeepCopied(t);
        }

        static bool DeepCopied(Type t)
        {
            if (t.IsAbstract || t.IsInterface || t.IsArray || typeof(Delegate).IsAssignableFrom(t) || typeof(Object).IsAssignableFrom(t))
            {
                return false;
            }
            if (t.Assembly == s_Engine)
            {
                return true;
            }
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        static object CloneValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || v is Delegate || v.GetType().IsValueType)
            {
                return v;
            }
            object mapped;
            if (map.TryGetValue(v, out mapped))
            {
                return mapped;
            }
            if (v is Object)
            {
                return v;
            }
            if (v is Array a && a.Rank == 1)
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    copy.SetValue(CloneValue(a.GetValue(i), map, depth), i);
                }
                return copy;
            }
            Type t = v.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v)
                {
                    copy.Add(CloneValue(item, map, depth));
                }
                return copy;
            }
            if (depth < 10 && DeepCopied(t))
            {
                // The copy is recorded in the map before its fields are filled, so two fields that
                // point at one object also point at one copy. Unity's serialization writes plain
                // serializable classes inline, which turns such a shared object into two separate
                // copies. A null field of a serializable class stays null here, whereas Unity's
                // copy gets a new instance in its place.
                object copy = RuntimeHelpers.GetUninitializedObject(t);
                map[v] = copy;
                for (Type k = t; k != null && k != typeof(object); k = k.BaseType)
                {
                    foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        f.SetValue(copy, CloneValue(f.GetValue(v), map, depth + 1));
                    }
                }
                return copy;
            }
            return v;
        }
    }
}
