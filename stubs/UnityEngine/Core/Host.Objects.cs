// Stand-in for the Unity player loop (Unity engine internals): Host.Frame runs one frame in Unity's order, Host.ClearScene empties the scene, Host.Log carries Debug output to the host.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static partial class Host
    {
        // (level, text): level is "Log", "Warning", "Error" or "Exception"
        public static event Action<string, string> Log;

        internal static void Emit(string level, string text)
        {
            Action<string, string> sink = Log;
            if (sink != null)
            {
                sink(level, text);
            }
            else
            {
                Console.WriteLine(level == "Log" ? text : level + ": " + text);
            }
        }

        // the root GameObjects in creation order (inactive ones too), for the host to print the tree
        public static GameObject[] Roots
        {
            get { return GameObject.s_All.Where(g => !g.m_Destroyed && g.m_Transform.m_Parent is null).ToArray(); }
        }

        public static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            Input.NewFrame();
            RunStarts();
            while (Time.NextFixedStep())
            {
                Time.s_InFixedStep = true;
                try
                {
                    Run("FixedUpdate");
                    Coroutine.Resume(Coroutine.Phase.FixedUpdate);
                }
                finally
                {
                    Time.s_InFixedStep = false;
                }
            }
            if (EventSystems.EventSystem.current != null)
            {
                EventSystems.EventSystem.current.Process();
            }
            Run("Update");
            Coroutine.Resume(Coroutine.Phase.Update);
            Invocation.RunDue();
            RunStarts();
            Run("LateUpdate");
            GUIHost.RunOnGUI(Ready("OnGUI"));
            Coroutine.Resume(Coroutine.Phase.EndOfFrame);
            Object.DestroyPending();
            Application.EndOfFrame();
        }

        // Destroys at once every root GameObject not kept by DontDestroyOnLoad.
        public static void ClearScene()
        {
            foreach (GameObject go in Roots)
            {
                if (!go.m_KeepOnLoad)
                {
                    Object.DestroyNow(go);
                }
            }
            Object.s_PendingDestroy.RemoveAll(o => o.m_Destroyed);
            GameObject.Compact();
            Time.LevelLoaded();
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in MonoBehaviour.s_Live.ToArray())
            {
                mb.EnsureStarted();
            }
        }

        // active, enabled scripts that declare the message, each started first
        static List<MonoBehaviour> Ready(string message)
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (MonoBehaviour mb in MonoBehaviour.s_Live.ToArray())
            {
                if (!mb.m_Destroyed && mb.isActiveAndEnabled && Messages.Has(mb, message))
                {
                    mb.EnsureStarted();
                    if (!mb.m_Destroyed && mb.isActiveAndEnabled)
                    {
                        list.Add(mb);
                    }
                }
            }
            return list;
        }

        static void Run(string message)
        {
            foreach (MonoBehaviour mb in Ready(message))
            {
                if (!mb.m_Destroyed && mb.isActiveAndEnabled)
                {
                    Messages.Send(mb, message);
                }
            }
        }
    }
}
