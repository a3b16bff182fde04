// Stand-in for Unity's IMGUI event loop (Unity engine internals): runs the OnGUI passes of a frame and records the drawn controls for the host.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    // A control drawn in the last Repaint pass: kind, screen rect (GUI coordinates, y down), texts and its owner's type name.
    public sealed class DrawnControl
    {
        public string Kind;
        public Rect Rect;
        public string Text;
        public string Tooltip;
        public string Image;
        public string Value;
        public string Owner;
        public int Depth;
        public bool Enabled;

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} [{1:0.#},{2:0.#} {3:0.#}x{4:0.#}] \"{5}\"{6}{7}{8}{9} ({10})",
                Kind, Rect.x, Rect.y, Rect.width, Rect.height, Text,
                string.IsNullOrEmpty(Tooltip) ? "" : " tip=\"" + Tooltip + "\"",
                Image == null ? "" : " img=" + Image,
                Value == null ? "" : " " + Value,
                Enabled ? "" : " disabled", Owner);
        }
    }

    public static partial class Host
    {
        public static readonly List<DrawnControl> DrawnControls = new List<DrawnControl>();
    }

    internal static class GUIHost
    {
        private static readonly List<Event> s_Queue = new List<Event>();
        private static readonly Dictionary<MonoBehaviour, int> s_Depths = new Dictionary<MonoBehaviour, int>();
        private static readonly Dictionary<MonoBehaviour, int> s_Slots = new Dictionary<MonoBehaviour, int>();
        private static GUISkin s_DefaultSkin;
        private static int s_Slot;
        private static int s_SlotCount;
        private static int s_NextId;

        internal static readonly Dictionary<int, string> ControlNames = new Dictionary<int, string>();
        internal static string NextControlName;
        internal static bool InPass;
        internal static MonoBehaviour Current;

        internal static GUISkin DefaultSkin
        {
            get { return s_DefaultSkin ?? (s_DefaultSkin = new GUISkin { name = "DefaultSkin" }); }
        }

        internal static void QueueEvent(Event e)
        {
            s_Queue.Add(e);
        }

        // Ids are unique per behaviour and repeat from pass to pass as long as the behaviour draws the same controls.
        internal static int NextControlId()
        {
            int id = (s_Slot + 1) * 100000 + ++s_NextId;
            if (NextControlName != null)
            {
                ControlNames[id] = NextControlName;
                NextControlName = null;
            }
            else
            {
                ControlNames.Remove(id);
            }
            return id;
        }

        // The queued input events, then Layout and Repaint. Input goes front to back (lower GUI.depth first, as set in the
        // last pass), Repaint back to front.
        internal static void RunOnGUI(List<MonoBehaviour> behaviours)
        {
            List<MonoBehaviour> order = behaviours.OrderBy(b => { int d; return s_Depths.TryGetValue(b, out d) ? d : 0; }).ToList();
            Event[] events = s_Queue.ToArray();
            s_Queue.Clear();
            foreach (Event e in events)
            {
                if (e.isKey)
                {
                    e.mousePosition = MouseNow();
                }
                Dispatch(order, e);
                if (e.rawType == EventType.MouseDown && e.type != EventType.Used)
                {
                    GUIUtility.keyboardControl = 0;
                }
                if (e.rawType == EventType.MouseUp)
                {
                    GUIUtility.hotControl = 0;
                }
            }
            // This stub runs a single Layout pass, after all queued input events and just before
            // Repaint. Unity instead sends a Layout event ahead of each other event.
            Dispatch(order, new Event { type = EventType.Layout, mousePosition = MouseNow() });
            Host.DrawnControls.Clear();
            order.Reverse();
            Dispatch(order, new Event { type = EventType.Repaint, mousePosition = MouseNow() });
            foreach (MonoBehaviour gone in s_Depths.Keys.Where(b => b == null).ToList())
            {
                s_Depths.Remove(gone);
                s_Slots.Remove(gone);
            }
        }

        private static Vector2 MouseNow()
        {
            Vector3 m = Input.mousePosition;
            return new Vector2(m.x, Screen.height - m.y);
        }

        private static void Dispatch(List<MonoBehaviour> order, Event e)
        {
            Event.current = e;
            InPass = true;
            try
            {
                foreach (MonoBehaviour mb in order)
                {
                    if (mb == null || !mb.enabled || !mb.gameObject.activeInHierarchy)
                    {
                        continue;
                    }
                    if (!s_Slots.TryGetValue(mb, out s_Slot))
                    {
                        s_Slot = s_Slots[mb] = s_SlotCount++;
                    }
                    Current = mb;
                    s_NextId = 0;
                    NextControlName = null;
                    GUI.Reset();
                    try
                    {
                        mb.CallOnGUI();
                    }
                    catch (Exception ex)
                    {
                        Debug.LogException(ex);
                    }
                    s_Depths[mb] = GUI.depth;
                }
            }
            finally
            {
                Current = null;
                InPass = false;
                Event.current = null;
                GUI.Reset();
            }
        }
    }
}
