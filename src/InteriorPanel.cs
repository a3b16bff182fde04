/*
 * Draws one image button, placed just below Switch3DPanel, whose job depends on
 * BaseApp.Instance.IsEditing. In editing mode it switches the world plan and every building except
 * Building.current between shown and hidden. Otherwise it asks the registered BuildingState to
 * expand or fold its plans. Each mode keeps its own toggle flag, and Reset clears both flags and
 * folds the plans. Awake must run before OnDraw, because it fills the six-texture table that the
 * button styles index into.
 */
using UnityEngine;

namespace Dranonor
{
    public class InteriorPanel : GUIPanel
    {

        /// <summary>
        /// Singleton set in Awake; LevelPanel enables, disables and resets the panel through it.
        /// </summary>
        public static InteriorPanel Instance { get; private set; }


        private GUIStyle btnStyle;
        /// <summary>
        /// Indices 0 to 2 hold the editing-mode button (normal, pressed, hover) and indices 3 to 5
        /// the viewing-mode button in the same order.
        /// </summary>
        private Texture2D[] images;
        /// <summary>
        /// Editing-mode toggle: true while the outdoor plan and the other buildings are shown.
        /// </summary>
        private bool bShow;

        /// <summary>
        /// Viewing-mode toggle, read from outside through IsShowPrevPlan; true while plans are
        /// expanded.
        /// </summary>
        private bool fShow;

        void Awake()
        {
            InteriorPanel.Instance = this;

            btnStyle = new GUIStyle();
            images = new Texture2D[6];
            int idx = 0;
            images[idx++] = Resources.Load<Texture2D>("GUI/InteriorPanel/Building");
            images[idx++] = Resources.Load<Texture2D>("GUI/InteriorPanel/Building_Down");
            images[idx++] = Resources.Load<Texture2D>("GUI/InteriorPanel/Building_Hover");
            images[idx++] = Resources.Load<Texture2D>("GUI/InteriorPanel/Floor");
            images[idx++] = Resources.Load<Texture2D>("GUI/InteriorPanel/Floor_Down");
            images[idx++] = Resources.Load<Texture2D>("GUI/InteriorPanel/Floor_Hover");

            panelWidth = 36;
            panelHeight = 40;
        }

        public override void CalculateRect()
        {
            // Horizontal position is Switch3DPanel's centre minus 5 pixels, so that panel's
            // Instance must already exist. Example: x 100 and width 40 give 100 + 20 - 5 = 115.
            rcPanel = new Rect(
                Switch3DPanel.Instance.PanelRect.x + Switch3DPanel.Instance.PanelWidth / 2 - 5,
                Switch3DPanel.Instance.PanelRect.y + Switch3DPanel.Instance.PanelHeight,
                this.panelWidth,
                this.panelHeight);
        }

        public bool IsShowPrevPlan
        {
            get { return fShow; }
        }

        /// <summary>
        /// Clears both flags but does not restore the show mode or building visibility; it only
        /// folds plans, and only when a BuildingState is registered.
        /// </summary>
        public void Reset()
        {
            bShow = false;
            fShow = false;
            BuildingState buildingState = (BuildingState)StateManager.Instance.GetState("BuildingState");
            if (null != buildingState)
            {
                buildingState.FoldingPlans();
            }
        }

        public override void OnDraw()
        {
            if (BaseApp.Instance.IsEditing)
            {
                // While bShow is on, the normal background uses the hover texture, so the button
                // looks latched.
                btnStyle.normal.background = bShow ? images[2] : images[0];
                btnStyle.hover.background = bShow ? images[2] : images[2];
                btnStyle.active.background = images[1];

                // The button takes its size from the current normal texture and is drawn at the
                // panel origin.
                Rect r = new Rect(0, 0, btnStyle.normal.background.width, btnStyle.normal.background.height);
                if (GUI.Button(r, new GUIContent(string.Empty, bShow ? Language.get("显示室外") : Language.get("隐藏室外")), btnStyle))
                {
                    // The flag flips first, so the show mode and the building loop below apply the
                    // new state.
                    bShow = !bShow;

                    if (bShow)
                    {
                        World.current.plan.SetShowMode(FloorPlan.ShowMode.Full);
                    }
                    else
                    {
                        World.current.plan.SetShowMode(FloorPlan.ShowMode.Hide);
                    }

                    for (int i = 0; i < World.current.buildingList.Count; i++)
                    {
                        Building bd = World.current.buildingList[i];
                        // The building being worked in keeps its visibility; only the others
                        // follow bShow.
                        if (bd == Building.current)
                            continue;
                        bd.Show(bShow);
                    }
                }
            }
            else
            {
                // Same latching pattern as the editing branch, using the floor textures at indices
                // 3 to 5.
                btnStyle.normal.background = fShow ? images[5] : images[3];
                btnStyle.hover.background = fShow ? images[5] : images[5];
                btnStyle.active.background = images[4];

                Rect r = new Rect(0, 0, btnStyle.normal.background.width, btnStyle.normal.background.height);
                if (GUI.Button(r, new GUIContent(string.Empty, fShow ? "楼层展开" : "恢复" ), btnStyle))
                {
                    // The flag flips even when no BuildingState is found below.
                    fShow = !fShow;
                    BuildingState buildingState = (BuildingState)StateManager.Instance.GetState("BuildingState");
                    if (null != buildingState)
                    {
                        if (fShow)
                        {
                            buildingState.ExpandPlans();
                        }
                        else
                        {
                            buildingState.FoldingPlans();
                        }
                    }
                }
            }

            // Passes this frame's tooltip from the button to the shared TooltipPanel.
            TooltipPanel.Instance.ToolTip = GUI.tooltip.ToString();
        }
    }

}
