/*
 * Base behaviour for menus. It keeps a show flag, caches the RectTransform during Awake and moves
 * the menu by anchored position. A menu matches an object when its menuTag equals a tag string. By
 * default the menu is placed at the centre of the current selection.
 */
using UnityEngine;
using System.Collections;

namespace Dranonor
{
    using System.Collections;

    public class BaseMenu : MonoBehaviour
    {
        protected RectTransform rectTrans;
        protected bool show = false;

        public string menuTag = string.Empty;

        /// <summary>
        /// Only records the flag; overrides call this first and return the same value.
        /// </summary>
        public virtual bool Show(bool show, GameObject obj)
        {
            this.show = show;
            return show;
        }

        public bool IsShow()
        {
            return show;
        }

        public void SetPos(Vector2 showPos)
        {
            if (rectTrans != null)
            {
                rectTrans.anchoredPosition = showPos;
            }
        }

        void Awake()
        {
            Init();
        }

        /// <summary>
        /// Called from Awake, so overrides must call base.Init, or rectTrans stays null and SetPos
        /// does nothing.
        /// </summary>
        protected virtual void Init()
        {
            rectTrans = GetComponent<RectTransform>();
        }

        public virtual Vector3 GetWorldPos()
        {
            return Selector.Instance.CalculateSelectedCenter();
        }

        public virtual bool CheckType(string tag)
        {
            return menuTag == tag;
        }

        public virtual bool CheckType(BaseObject bo)
        {
            return menuTag == bo.TagString;
        }

        public virtual bool IsMouseOver()
        {
            Debug.Log(rectTrans.rect);
            return true;
        }

        /// <summary>
        /// Waits for the end of the current frame, then deactivates the panel.
        /// </summary>
        protected IEnumerator ClosePanelOnEndFrame(GameObject panel)
        {
            yield return new WaitForEndOfFrame();
            panel.SetActive(false);
        }
    }
}
