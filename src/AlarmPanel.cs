/*
 * Shows an alarm label that follows a placement on screen: each frame it projects a point above
 * the placement into screen space, and its button sends the stored title to the host page as an
 * alarm query.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Dranonor
{
    public class AlarmPanel : MonoBehaviour
    {
        public Canvas AlarmPanelCanvas;
        public Text[] Texts;
        public Image logo;
        public Vector3 ParentSize;
        public Placement parentPlacement;
        public RectTransform Root;

        private string UserId = string.Empty;

        /// <summary>
        /// Returns true when the pointer is over any UI object known to the current EventSystem,
        /// not only this panel.
        /// </summary>
        public bool IsMouseOverAny()
        {
            if (EventSystem.current.IsPointerOverGameObject())
            {
                return true;
            }
            return false;
        }

        public void SetTitle(string title)
        {
            // The title doubles as the id that MoreClick sends.
            UserId = title;
            Texts[0].text = title;
        }


        public void SetInfo(string text)
        {
            Texts[1].text = text;
        }

        void Update()
        {
            if (gameObject.activeSelf)
            {
                Vector3 screenPos = parentPlacement.transform.position;
                screenPos.y += ParentSize.y + 1.73f;
                Vector3 currPos = Camera.main.WorldToScreenPoint(screenPos);
                transform.position = currPos;
            }
        }

        public void MoreClick()
        {
            Selector.Instance.delayUpdateTime = 0.5f;
            Application.ExternalCall("uModel.externalInterface", "数据点", UserInfo.sceneID, "告警", UserId);
        }
    }
}
