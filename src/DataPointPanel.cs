/*
 * Shows a data-point label above a placement, with an icon, a title and info text; Update keeps
 * its Root over the placement, and MoreClick sends the stored type and id to the host page. The id
 * comes from whichever of SetTitle or SetID ran last.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Dranonor
{
    public class DataPointPanel : MonoBehaviour
    {
        public Canvas DataPointPanelCanvas;
        public Text[] Texts;
        public Image[] ImagePanels;
        public Sprite[] Sprites;
        public Button[] Buttons;
        public Vector3 ParentSize;
        public Placement parentPlacement;
        public RectTransform Root;
        public Image logo;

        private string UserId = string.Empty;
        private string UserType = string.Empty;

        public bool IsMouseOverAny()
        {
            if (EventSystem.current.IsPointerOverGameObject())
            {
                return true;
            }
            return false;
        }

        public void SetIcon(string icon)
        {
            int iconIndex = int.Parse(icon);
            // Indices past the end of MonitorIconSprites fall back to sprite 0, and a non-numeric
            // string makes int.Parse throw.
            if (iconIndex >= DefaultResources.MonitorIconSprites.Length)
            {
                iconIndex = 0;
            }
            logo.sprite = DefaultResources.MonitorIconSprites[iconIndex];
        }


        public void SetType(string t)
        {
            UserType = t;
        }

        public void SetTitle(string title)
        {
            UserId = title;
            Texts[0].text = title;
        }

        public void SetID(string uid,string text)
        {
            // Unlike SetTitle, this keeps the shown title and stores a separate id for MoreClick.
            UserId = uid;
            SetInfo(text);
        }


        public void SetInfo(string text)
        {
            Texts[1].text = text;
        }

        public void MoreClick()
        {
            Selector.Instance.delayUpdateTime = 0.5f;
            Application.ExternalCall("uModel.externalInterface", "数据点", UserInfo.sceneID, UserType, UserId);
        }

        void Update()
        {
            if (gameObject.activeSelf)
            {
                Vector3 screenPos = parentPlacement.transform.position;
                // Lifts the anchor by the parent height plus 1.73 world units, e.g. a height of 2
                // puts it 3.73 above the placement's origin.
                screenPos.y += ParentSize.y +1.73f;
                Vector3 currPos = Camera.main.WorldToScreenPoint(screenPos);
                Root.transform.position = currPos;
            }
        }
    }
}
