// Stand-in for UnityEngine.Events (Unity engine): UnityAction delegates and UnityEvent with runtime listeners, and the
// persistent calls a view sets (the inspector's list: a method of an object, with a fixed argument or the event's own), run first.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    public abstract class UnityEventBase
    {
        protected readonly List<System.Delegate> listeners = new List<System.Delegate>();
        internal int owner;
        internal List<PersistentCall> persistent = new List<PersistentCall>();

        internal sealed class PersistentCall
        {
            public Object target;
            public string method;
            public bool hasArgument;
            public object argument;
        }

        // a component copied by Instantiate gets fresh runtime listeners, as in Unity (the copy has another instance id)
        internal static T Own<T>(ref T field, Object owner) where T : UnityEventBase, new()
        {
            if (field == null || field.owner != owner.GetInstanceID())
            {
                T made = new T();
                made.owner = owner.GetInstanceID();
                if (field != null)
                {
                    made.persistent = field.persistent;
                }
                field = made;
            }
            return field;
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public int GetPersistentEventCount()
        {
            // This stub gives 0 even when persistent calls are set, whereas Unity's
            // GetPersistentEventCount returns the number of persistent listeners.
            return 0;
        }

        protected void Add(System.Delegate d)
        {
            if (d != null)
            {
                listeners.Add(d);
            }
        }

        protected void Remove(System.Delegate d)
        {
            int i = listeners.LastIndexOf(d);
            if (i >= 0)
            {
                listeners.RemoveAt(i);
            }
        }

        protected System.Delegate[] Snapshot(params object[] args)
        {
            foreach (PersistentCall call in persistent.ToArray())
            {
                if (call.target == null)
                {
                    continue;
                }
                System.Reflection.MethodInfo m = call.target.GetType().GetMethod(call.method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public,
                    null, call.hasArgument ? new[] { call.argument != null ? call.argument.GetType() : typeof(object) } : System.Array.ConvertAll(args, a => a != null ? a.GetType() : typeof(object)), null)
                    ?? call.target.GetType().GetMethod(call.method, System.Type.EmptyTypes);
                if (m == null)
                {
                    Debug.LogWarning("UnityEvent: " + call.target.GetType().Name + " has no method " + call.method);
                    continue;
                }
                m.Invoke(call.target, m.GetParameters().Length == 0 ? null : call.hasArgument ? new[] { call.argument } : args);
            }
            return listeners.ToArray();
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }

        public void Invoke()
        {
            foreach (UnityAction a in Snapshot())
            {
                a();
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> a in Snapshot(arg0))
            {
                a(arg0);
            }
        }
    }

    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (UnityAction<T0, T1> a in Snapshot(arg0, arg1))
            {
                a(arg0, arg1);
            }
        }
    }

    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { Remove(call); }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (UnityAction<T0, T1, T2> a in Snapshot(arg0, arg1, arg2))
            {
                a(arg0, arg1, arg2);
            }
        }
    }

    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) { Remove(call); }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3)
        {
            foreach (UnityAction<T0, T1, T2, T3> a in Snapshot(arg0, arg1, arg2, arg3))
            {
                a(arg0, arg1, arg2, arg3);
            }
        }
    }
}
