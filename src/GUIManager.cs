// The IMGUI panel registry (a scene object on "Singleton"): panel rects, screen-size changes and "is the mouse over the GUI".
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Dranonor
{
    public class GUIManager : MonoBehaviour
    {
        public static GUIManager Instance { get; private set; }

        public event Action OnScreenChanged;

        // the panel that the last isMouseOverAny found under the mouse (null over uGUI or nothing)
        public GUIPanel CurOverPanel { get; private set; }

        private List<GUIPanel> panels = new List<GUIPanel>();
        private int screenWidth;
        private int screenHeight;

        void Awake()
        {
            Instance = this;
            screenWidth = Screen.width;
            screenHeight = Screen.height;
        }

        void Update()
        {
            // The size is polled every frame. Panels are recalculated before OnScreenChanged
            // fires, so listeners already see the new rects.
            if (Screen.width != screenWidth || Screen.height != screenHeight)
            {
                screenWidth = Screen.width;
                screenHeight = Screen.height;
                RedrawAll();
                if (OnScreenChanged != null)
                {
                    OnScreenChanged();
                }
            }
        }

        // Takes in every GUIPanel under this object (the app's "Panels" root, the catalogue) and lays them out.
        public void RegisterPanelSelf()
        {
            foreach (GUIPanel panel in GetComponentsInChildren<GUIPanel>(true))
            {
                if (!panels.Contains(panel))
                {
                    panels.Add(panel);
                }
            }
            RedrawAll();
        }

        public void AddPanel(GUIPanel panel)
        {
            // Null and already registered panels are ignored; only the new panel's rect is
            // calculated.
            if (panel != null && !panels.Contains(panel))
            {
                panels.Add(panel);
                panel.CalculateRect();
            }
        }

        public void RedrawAll()
        {
            // Unity's == treats destroyed panels as null, so they are dropped here rather than
            // asked for a rect.
            panels.RemoveAll(p => p == null);
            for (int i = 0; i < panels.Count; i++)
            {
                panels[i].CalculateRect();
            }
        }

        // True when the mouse is over a shown panel (the topmost, lowest depth, becomes CurOverPanel) or over a uGUI object.
        public bool isMouseOverAny()
        {
            // Input.mousePosition has its origin at the bottom left and IMGUI rects at the top
            // left, hence the flipped y.
            Vector2 point = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
            GUIPanel over = null;
            for (int i = 0; i < panels.Count; i++)
            {
                GUIPanel panel = panels[i];
                if (panel == null || !panel.isActiveAndEnabled)
                {
                    continue;
                }
                // ForcePointOver counts regardless of position. With equal Depth the panel
                // registered first is kept.
                if ((panel.ForcePointOver || panel.isPointOver(point)) && (over == null || panel.Depth < over.Depth))
                {
                    over = panel;
                }
            }
            CurOverPanel = over;
            if (over != null)
            {
                return true;
            }
            // uGUI is checked only when no panel is hit, so CurOverPanel stays null in that case.
            return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
        }
    }
}
