// The editing cursor (a scene object): an icon of the state's CursorType drawn at a world point while a state edits.
using UnityEngine;

namespace Dranonor
{
    public class PuttingCursor : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so the instance that woke last is the one that CheckReturnSelectState
        /// hides.
        /// </summary>
        public static PuttingCursor Instance { get; private set; }

        private const float IconSize = 32f;
        private bool shown;
        private CursorType type;
        private Vector3 worldPos;
        private Texture2D icon;

        void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Changes visibility only; the icon and position from the last three-argument call are
        /// kept.
        /// </summary>
        public void Show(bool show)
        {
            shown = show;
        }

        public void Show(bool show, CursorType cursorType, Vector3 pos)
        {
            shown = show;
            worldPos = pos;
            // The texture is loaded from Resources only on first use or when the cursor type
            // changes, not on every call.
            if (icon == null || cursorType != type)
            {
                icon = Resources.Load<Texture2D>("Cursors/" + cursorType.ToString().ToLower());
            }
            type = cursorType;
        }

        void OnGUI()
        {
            Camera cam = Global.mainCamera != null ? Global.mainCamera : Camera.main;
            if (!shown || cam == null)
            {
                return;
            }
            Vector3 sp = cam.WorldToScreenPoint(worldPos);
            // A point behind the camera has z at or below zero and no usable screen position, so
            // nothing is drawn.
            if (sp.z <= 0f)
            {
                return;
            }
            GUI.depth = GUIPanel.TopDepth;
            // GUI y runs down from the top while screen y runs up; the flip places the icon's
            // bottom-left corner on the point.
            GUI.DrawTexture(new Rect(sp.x, Screen.height - sp.y - IconSize, IconSize, IconSize), icon);
        }
    }
}
