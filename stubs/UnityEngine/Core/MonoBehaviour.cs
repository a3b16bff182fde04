// Stand-in for UnityEngine.MonoBehaviour (Unity engine): the script lifecycle (Awake, OnEnable, Start, OnDisable, OnDestroy), coroutines, Invoke/InvokeRepeating and message calls by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // scripts whose Awake ran and that are not destroyed, in Awake order: the frame loop walks these
        internal static readonly List<MonoBehaviour> s_Live = new List<MonoBehaviour>();

        internal bool m_Awoken;
        internal bool m_EnabledCalled;
        internal bool m_Started;

        internal void Wake()
        {
            if (!m_Awoken)
            {
                m_Awoken = true;
                s_Live.Add(this);
                Messages.Send(this, "Awake");
            }
            if (!m_Disabled && !m_EnabledCalled && !m_Destroyed && m_GameObject.activeInHierarchy)
            {
                m_EnabledCalled = true;
                Messages.Send(this, "OnEnable");
            }
        }

        // the object left the active hierarchy: OnDisable, and its coroutines end
        internal void Sleep()
        {
            if (m_EnabledCalled)
            {
                m_EnabledCalled = false;
                Messages.Send(this, "OnDisable");
            }
            StopAllCoroutines();
        }

        internal void EnabledChanged()
        {
            if (!m_Awoken || m_Destroyed || !m_GameObject.activeInHierarchy)
            {
                return;
            }
            if (!m_Disabled && !m_EnabledCalled)
            {
                m_EnabledCalled = true;
                Messages.Send(this, "OnEnable");
            }
            else if (m_Disabled && m_EnabledCalled)
            {
                m_EnabledCalled = false;
                Messages.Send(this, "OnDisable");
            }
        }

        internal void Die()
        {
            if (m_Destroyed)
            {
                return;
            }
            Sleep();
            Invocation.Cancel(this);
            if (m_Awoken)
            {
                Messages.Send(this, "OnDestroy");
            }
            m_Destroyed = true;
        }

        // Start once, before the first Update/LateUpdate/FixedUpdate/OnGUI of an active, enabled script.
        internal void EnsureStarted()
        {
            if (!m_Started && m_Awoken && !m_Destroyed && isActiveAndEnabled)
            {
                m_Started = true;
                Messages.Send(this, "Start");
            }
        }

        internal void CallOnGUI()
        {
            Messages.Entry e = Messages.Find(GetType(), "OnGUI", false);
            if (e == null)
            {
                return;
            }
            try
            {
                e.Method.Invoke(this, null);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }

        // ---- coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutine.Begin(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            Messages.Entry e = Messages.Find(GetType(), methodName, value != null);
            if (e == null || !typeof(IEnumerator).IsAssignableFrom(e.Method.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator routine;
            try
            {
                routine = (IEnumerator)e.Method.Invoke(this, e.Params == 1 ? new[] { value } : null);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
            return Coroutine.Begin(this, routine, methodName);
        }

        public void StopCoroutine(string methodName)
        {
            Coroutine.StopWhere(c => c.m_Owner == this && c.m_Method == methodName);
        }

        public void StopAllCoroutines()
        {
            Coroutine.StopWhere(c => c.m_Owner == this);
        }

        // ---- Invoke ----

        public void Invoke(string methodName, float time)
        {
            Invocation.Add(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Invocation.Add(this, methodName, time, repeatRate);
        }
    }

    // Timed Invoke/InvokeRepeating calls, run by the frame loop after the coroutines.
    internal sealed class Invocation
    {
        static readonly List<Invocation> s_All = new List<Invocation>();

        MonoBehaviour m_Target;
        string m_Method;
        float m_Due;
        float m_Rate;

        internal static void Add(MonoBehaviour target, string method, float time, float rate)
        {
            s_All.Add(new Invocation { m_Target = target, m_Method = method, m_Due = Time.time + time, m_Rate = rate });
        }

        internal static void Cancel(MonoBehaviour target)
        {
            s_All.RemoveAll(i => i.m_Target == target);
        }

        internal static void RunDue()
        {
            foreach (Invocation i in s_All.ToArray())
            {
                if (!s_All.Contains(i) || Time.time < i.m_Due)
                {
                    continue;
                }
                // Only a positive rate repeats: in this stub InvokeRepeating with a rate of zero
                // or less makes one call, while Unity throws for such a rate.
                if (i.m_Rate > 0f)
                {
                    i.m_Due += i.m_Rate;
                }
                else
                {
                    s_All.Remove(i);
                }
                if (!i.m_Target.m_Destroyed && !Messages.Send(i.m_Target, i.m_Method))
                {
                    Debug.LogError("Trying to Invoke method: " + i.m_Target.GetType().Name + "." + i.m_Method + " couldn't be called.");
                }
            }
        }
    }

    // Unity's messages: methods of any visibility found by name up the script's class chain, cached per type.
    internal static class Messages
    {
        internal sealed class Entry
        {
            internal MethodInfo Method;
            internal int Params;
        }

        static readonly Dictionary<(Type, string, bool), Entry> s_Cache = new Dictionary<(Type, string, bool), Entry>();

        internal static Entry Find(Type type, string name, bool withValue)
        {
            Entry found;
            if (s_Cache.TryGetValue((type, name, withValue), out found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int n = m.Name == name && !m.IsGenericMethodDefinition ? m.GetParameters().Length : 2;
                    if (n <= 1 && (found == null || (n == 1) == withValue))
                    {
                        found = new Entry { Method = m, Params = n };
                    }
                }
            }
            s_Cache[(type, name, withValue)] = found;
            return found;
        }

        internal static bool Has(MonoBehaviour mb, string name)
        {
            return Find(mb.GetType(), name, false) != null;
        }

        internal static bool Send(MonoBehaviour mb, string name)
        {
            return Send(mb, name, null, false);
        }

        // Calls the message; what it throws is logged and the caller goes on, as in Unity.
        internal static bool Send(MonoBehaviour mb, string name, object value, bool hasValue)
        {
            Entry e = Find(mb.GetType(), name, hasValue);
            if (e == null)
            {
                return false;
            }
            try
            {
                object result = e.Method.Invoke(mb, e.Params == 1 ? new[] { value } : null);
                if (result is IEnumerator routine && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex);
            }
            return true;
        }
    }
}
