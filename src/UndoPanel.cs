/*
 * Shows undo and redo buttons and handles Ctrl+Z and Ctrl+Y, passing every request to
 * CommandManager. Each button's textures switch each GUI pass depending on whether CommandManager
 * can undo or redo.
 */
using UnityEngine;

namespace Dranonor
{
    public class UndoPanel : GUIPanel
    {
        /// <summary>
        /// Indexes 0 to 2 hold the undo textures, 3 to 5 the redo textures.
        /// </summary>
        Texture2D[] images = new Texture2D[6];
        GUIStyle curButtonStyle = new GUIStyle();

        public static UndoPanel Instance { get; private set; }

        void Awake()
        {
            Instance = this;

            panelWidth = 128;
            panelHeight = 38;

            images[0] = Resources.Load<Texture2D>("GUI/UndoRedoPanel/UndoA_01");
            images[1] = Resources.Load<Texture2D>("GUI/UndoRedoPanel/UndoA_Down_01");
            images[2] = Resources.Load<Texture2D>("GUI/UndoRedoPanel/UndoA_Hover_01");
            images[3] = Resources.Load<Texture2D>("GUI/UndoRedoPanel/RedoA_01");
            images[4] = Resources.Load<Texture2D>("GUI/UndoRedoPanel/RedoA_Down_01");
            images[5] = Resources.Load<Texture2D>("GUI/UndoRedoPanel/RedoA_Hover_01");
        }

        public override void CalculateRect()
        {
            // The free width is the screen minus CatalogPanel when it exists. If EffectPanel
            // exists and is enabled, the panel sits 50 pixels to its right; otherwise it is
            // centered in the free width. Example: width 1920, catalog 300 gives 1620 / 2 − 64 =
            // 746. y is 5 pixels below MainPanel.
            int x = (CatalogPanel.Instance) ? Screen.width - CatalogPanel.Instance.PanelWidth : Screen.width;
            rcPanel = new Rect((EffectPanel.Instance && EffectPanel.Instance.enabled) ? EffectPanel.Instance.PanelRect.x + EffectPanel.Instance.PanelRect.width + 50 : x / 2 - PanelWidth / 2, MainPanel.Instance.PanelHeight + 5, panelWidth, panelHeight);
        }

        public override void DrawGUI()
        {
            int x = 0, y = 0;

            // undo
            if (!CommandManager.Instance.CanUndo())
            {
                curButtonStyle.normal.background = images[0];
                curButtonStyle.hover.background = images[0];
                curButtonStyle.active.background = images[0];
            }
            else
            {
                curButtonStyle.normal.background = images[1];
                curButtonStyle.active.background = images[2];
                curButtonStyle.hover.background = images[2];
            }

            if (GUI.Button(new Rect(x, y, images[0].width, images[0].height),
              new GUIContent(string.Empty, Language.get("撤销操作")), curButtonStyle))
                Undo();

            // redo
            x += images[0].width;

            if (!CommandManager.Instance.CanRedo())
            {
                curButtonStyle.normal.background = images[3];
                curButtonStyle.hover.background = images[3];
                curButtonStyle.active.background = images[3];
            }
            else
            {
                curButtonStyle.normal.background = images[4];
                curButtonStyle.active.background = images[5];
                curButtonStyle.hover.background = images[5];
            }

            if (GUI.Button(new Rect(x, y, images[3].width, images[3].height),
              new GUIContent(string.Empty, Language.get("恢复操作")), curButtonStyle))
                Redo();

            // GUI.tooltip holds the tooltip of the GUIContent under the mouse from the buttons
            // above, and is handed to TooltipPanel.
            TooltipPanel.Instance.ToolTip = GUI.tooltip.ToString();

            Event e = Event.current;
            // The shortcuts are read inside DrawGUI, so they work only while this panel is being
            // drawn.
            if (e.type == UnityEngine.EventType.KeyDown)
            {
                if (e.control)
                {
                    if (e.keyCode == KeyCode.Z)
                        Undo();
                    else if (e.keyCode == KeyCode.Y)
                        Redo();
                }
            }
        }

        public void Undo()
        {
            CommandManager.Instance.Undo();
        }

        public void Redo()
        {
            CommandManager.Instance.Redo();
        }
    }
}
