/*
 * Shows a full-screen tutorial overlay with tip images placed beside other panels, chosen at load
 * by language suffix and user type. While enabled, it pauses OrbitCamera and disables
 * TooltipPanel, restoring both when disabled. Its close button turns it off.
 */
using System;
using UnityEngine;

namespace Dranonor
{
    public class TutorialsPanel : GUIPanel
    {
        /// <summary>
        /// 指引界面样式
        /// </summary>
        private GUIStyle tipStyle;

        /// <summary>
        /// 关闭按钮样式
        /// </summary>
        private GUIStyle tipCloseStyle;

        /// <summary>
        /// 指引图片
        /// </summary>
        private Texture2D[] tipImages;

        public static TutorialsPanel Instance { get; private set; }

        void Awake()
        {
            Instance = this;

            panelWidth = Screen.width;
            panelHeight = Screen.height;

            tipStyle = new GUIStyle();
            tipCloseStyle = new GUIStyle();

            // An empty suffix selects the default resources, and "_en" selects the English
            // resources.
            string strEX = string.Empty;//后置增加 - _en

            if (Language.language.Equals("en"))
                strEX = "_en";


            // For this user type the close textures have no language suffix.
            if (UserInfo.stype == "udcb")
            {
                tipCloseStyle.normal.background = Resources.Load<Texture2D>("GUI/TutorialsPanel/tip_close_dcb");
                tipCloseStyle.hover.background = Resources.Load<Texture2D>("GUI/TutorialsPanel/tip_close_dcb_on");
            }
            else
            {
                tipCloseStyle.normal.background = Resources.Load<Texture2D>("GUI/TutorialsPanel/tip_close" + strEX);
                tipCloseStyle.hover.background = Resources.Load<Texture2D>("GUI/TutorialsPanel/tip_close_on" + strEX);
            }
            // LoadAll returns every texture in the folder; the draw methods read indexes 0 to 5,
            // so the folder needs at least six.
            tipImages = Resources.LoadAll<Texture2D>("GUI/TutorialsPanel/Tips" + strEX);
        }

        public override bool isPointOver(UnityEngine.Vector2 point)
        {
            // Claiming every point makes the overlay block all input to the panels beneath it.
            return true;
        }

        private void OnEnable()
        {
            OrbitCamera.Instance.Pause = true;
            TooltipPanel.Instance.enabled = false;
        }

        private void OnDisable()
        {
            OrbitCamera.Instance.Pause = false;
            TooltipPanel.Instance.enabled = true;
        }

        public override void DrawGUI()
        {
            // Draws an empty full-screen box behind the tips.
            GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty);
            DrawTipLevelPanel();
            DrawTipUndoRedoPanel();
            DrawTipSwitch3DPanel();
            DrawTipToolBoxPanel();
            DrawTipCatalogPanel1();
            DrawTipCatalogPanel2();

            // The close button is centered horizontally and sits 20 pixels above PromptPanel. With
            // a 1080-pixel screen, a 60-pixel texture and a 40-pixel PromptPanel, its top is at
            // 1080 − 60 − 40 − 20 = 960.
            if (GUI.Button(new Rect(Screen.width / 2 - tipCloseStyle.normal.background.width / 2, Screen.height - tipCloseStyle.normal.background.height - PromptPanel.Instance.PanelRect.height - 20, tipCloseStyle.normal.background.width, tipCloseStyle.normal.background.height), string.Empty, tipCloseStyle))
            {
                // Disabling the component also runs OnDisable, which unpauses the camera again and
                // re-enables tooltips.
                Instance.enabled = false;
                OrbitCamera.Instance.Pause = false;
            }
        }

        public override void CalculateRect()
        {
            panelWidth = Screen.width;
            panelHeight = Screen.height;
            rcPanel = new Rect(0, 0, panelWidth, panelHeight);
        }

        /// <summary>
        /// Each tip is drawn at its texture's own size, anchored to its target panel's current
        /// rect: this one at LevelPanel's top-left, the next just below UndoPanel.
        /// </summary>
        private void DrawTipLevelPanel()
        {
            tipStyle.normal.background = tipImages[0];
            GUI.Box(new Rect(LevelPanel.Instance.PanelRect.x, LevelPanel.Instance.PanelRect.y, tipStyle.normal.background.width, tipStyle.normal.background.height), string.Empty, tipStyle);
        }

        private void DrawTipUndoRedoPanel()
        {
            tipStyle.normal.background = tipImages[1];
            GUI.Box(new Rect(UndoPanel.Instance.PanelRect.x, UndoPanel.Instance.PanelRect.y + UndoPanel.Instance.PanelRect.height, tipStyle.normal.background.width, tipStyle.normal.background.height), string.Empty, tipStyle);
        }

        private void DrawTipSwitch3DPanel()
        {
            tipStyle.normal.background = tipImages[2];
            // Placed to the left of Switch3DPanel, starting at its vertical middle.
            GUI.Box(new Rect(Switch3DPanel.Instance.PanelRect.x - tipStyle.normal.background.width, Switch3DPanel.Instance.PanelRect.y + Switch3DPanel.Instance.PanelRect.height / 2.0f, tipStyle.normal.background.width, tipStyle.normal.background.height), string.Empty, tipStyle);
        }

        private void DrawTipToolBoxPanel()
        {
            tipStyle.normal.background = tipImages[3];
            // Placed to the right of ToolBoxPanel, starting at its vertical middle.
            GUI.Box(new Rect(ToolBoxPanel.Instance.PanelRect.x + ToolBoxPanel.Instance.PanelRect.width, ToolBoxPanel.Instance.PanelRect.y + ToolBoxPanel.Instance.PanelRect.height / 2.0f, tipStyle.normal.background.width, tipStyle.normal.background.height), string.Empty, tipStyle);
        }

        private void DrawTipCatalogPanel1()
        {
            tipStyle.normal.background = tipImages[4];
            // The two CatalogPanel tips use fixed pixel offsets inside the catalog's rect.
            GUI.Box(new Rect(CatalogPanel.Instance.PanelRect.x + 25.0f, CatalogPanel.Instance.PanelRect.y + 240, tipStyle.normal.background.width, tipStyle.normal.background.height), string.Empty, tipStyle);
        }

        private void DrawTipCatalogPanel2()
        {
            tipStyle.normal.background = tipImages[5];
            GUI.Box(new Rect(CatalogPanel.Instance.PanelRect.x + 100.0f, CatalogPanel.Instance.PanelRect.y + 80, tipStyle.normal.background.width, tipStyle.normal.background.height), string.Empty, tipStyle);
        }
    }
}
