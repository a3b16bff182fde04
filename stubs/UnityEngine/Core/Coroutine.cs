// Stand-in for UnityEngine.Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame and WaitForFixedUpdate (Unity engine), with the scheduler the frame loop runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Phase
        {
            Update,
            FixedUpdate,
            EndOfFrame
        }

        static readonly List<Coroutine> s_Running = new List<Coroutine>();
        static int s_Pass;

        internal MonoBehaviour m_Owner;
        internal string m_Method;
        internal bool m_Done;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        object m_Wait;
        float m_WakeTime;
        int m_YieldFrame;
        int m_YieldPass;

        Coroutine()
        {
        }

        // Runs to the first yield at once, as Unity does.
        internal static Coroutine Begin(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (owner.m_Destroyed || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { m_Owner = owner, m_Method = method };
            c.m_Stack.Push(routine);
            s_Running.Add(c);
            c.Step();
            return c;
        }

        internal static void StopWhere(Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (match(c))
                {
                    c.m_Done = true;
                }
            }
            s_Running.RemoveAll(c => c.m_Done);
        }

        void Step()
        {
            while (!m_Done)
            {
                IEnumerator top = m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish();
                    return;
                }
                if (m_Done)
                {
                    return;
                }
                if (!more)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0)
                    {
                        Finish();
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    m_Stack.Push(nested);
                    continue;
                }
                if (y is Coroutine other && other.m_Done)
                {
                    continue;
                }
                m_Wait = y;
                m_YieldFrame = Time.frameCount;
                m_YieldPass = s_Pass;
                if (y is WaitForSeconds w)
                {
                    m_WakeTime = Time.time + w.m_Seconds;
                }
                return;
            }
        }

        // A finished coroutine resumes at once those that yielded it.
        void Finish()
        {
            m_Done = true;
            s_Running.Remove(this);
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (!c.m_Done && c.m_Wait == this)
                {
                    c.m_Wait = null;
                    c.Step();
                }
            }
        }

        internal static void Resume(Phase phase)
        {
            int pass = ++s_Pass;
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (!c.m_Done && c.m_YieldPass < pass && c.Ready(phase))
                {
                    c.Step();
                }
            }
        }

        bool Ready(Phase phase)
        {
            if (m_Wait is WaitForEndOfFrame)
            {
                return phase == Phase.EndOfFrame;
            }
            if (m_Wait is WaitForFixedUpdate)
            {
                return phase == Phase.FixedUpdate;
            }
            if (phase != Phase.Update)
            {
                return false;
            }
            if (m_Wait is Coroutine other)
            {
                return other.m_Done;
            }
            if (m_YieldFrame >= Time.frameCount)
            {
                return false;
            }
            if (m_Wait is WaitForSeconds)
            {
                return Time.time >= m_WakeTime;
            }
            return m_Wait == null || IsDone(m_Wait);
        }

        // A yielded WWW, AsyncOperation or the like waits for its isDone (keepWaiting for custom instructions).
        static readonly Dictionary<Type, Func<object, bool>> s_DoneTests = new Dictionary<Type, Func<object, bool>>();

        static bool IsDone(object y)
        {
            Func<object, bool> test;
            if (!s_DoneTests.TryGetValue(y.GetType(), out test))
            {
                PropertyInfo done = y.GetType().GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
                PropertyInfo keep = y.GetType().GetProperty("keepWaiting", BindingFlags.Instance | BindingFlags.Public);
                if (done != null && done.PropertyType == typeof(bool))
                {
                    test = o => (bool)done.GetValue(o);
                }
                else if (keep != null && keep.PropertyType == typeof(bool))
                {
                    test = o => !(bool)keep.GetValue(o);
                }
                else
                {
                    test = o => true;
                }
                s_DoneTests[y.GetType()] = test;
            }
            return test(y);
        }
    }
}
