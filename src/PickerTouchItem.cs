/*
 * Scrolls the floor picker's content vertically with drag gestures and keeps the scrollbar in
 * step. Awake measures the itemContentView and itemMaskView heights under ScroolPicker and derives
 * the scroll limits. It then either hides the scrollbar when the content fits or sizes the handle
 * to the visible fraction, and subscribes to the DragRecognizer that ScroolPicker adds.
 * ScroolPicker adds this component after initPickerItem has sized the content, so the heights
 * match the current floor list. A drag moves the content only when the first touch is over the
 * content view and the content is taller than the mask.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace Dranonor
{
    [RequireComponent(typeof(DragGesture))]
    public class SPTouchCtl : MonoBehaviour
    {
        private GameObject itemContentView = null;
        private RectTransform itemContentViewRect;
        private RectTransform itemMaskViewRect;

        private float itemContentViewHeight; //滚动范围
        private float itemMaskViewHeight; //遮挡层高度
        private float maxOffset; // 最大滚动范围

        private float pickerContentOffset; //滚动条中content偏移量

        void Awake()
        {
            GameObject maskViewObj = ScroolPicker.Instance.gameObject.transform.FindChild("itemMaskView").gameObject;
            itemMaskViewRect = maskViewObj.GetComponent<RectTransform>();
            itemMaskViewHeight = itemMaskViewRect.rect.height;
            itemContentView = maskViewObj.transform.FindChild("itemContentView").gameObject;
            itemContentViewRect = itemContentView.GetComponent<RectTransform>();
            itemContentViewHeight = itemContentViewRect.rect.height;
            // The content's y runs from -H/2, the start position set by setItemContentViewHeight,
            // to -H/2 + (H - M). With H = 600 and M = 400, that is from -300 to -100.
            maxOffset = -(itemContentViewHeight / 2) + (itemContentViewHeight - itemMaskViewHeight);
            if(itemContentViewHeight < itemMaskViewHeight)
            {
                // When the content is not taller than the mask, pickerContentOffset stays 0, but
                // isTouchEnable then blocks scrolling, so the offset is never divided by.
                ScroolPicker.Instance.pickerScroolBar.gameObject.SetActive(false);
            }
            else
            {
                // The handle shows the visible fraction: 400 / 600 gives about 0.67.
                ScroolPicker.Instance.pickerScroolBar.gameObject.GetComponent<Scrollbar>().size = itemMaskViewHeight / itemContentViewHeight;
                pickerContentOffset = itemContentViewHeight - itemMaskViewHeight;
            }

            var dragRecognizer = GetComponent<DragRecognizer>();
            // Unsubscribed in OnDestroy, because ScroolPicker destroys and re-adds this component
            // each time the picker closes and opens while the recognizer stays on the object.
            dragRecognizer.OnGesture += DRGHandler;

        }

        void OnDestroy()
        {
            var dragRecognizer = GetComponent<DragRecognizer>();
            if (dragRecognizer != null)
            {
                dragRecognizer.OnGesture -= DRGHandler;
            }
        }

        public bool isTouchOnPickerUI()
        {
            bool ret = false;
            PointerEventData pointerData = new PointerEventData(EventSystem.current); //初始化点击UI系统
            // Only the first touch is tested, so at least one touch must be active.
            pointerData.position = Input.GetTouch(0).position;
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointerData, results);//对点击的点进行射线检测，将结果放到List中
            if (results.Count > 0) //若List有值
            {
                for (int i = 0; i < results.Count; ++i)
                {
                    // Hits are compared with the content view by object name, not by reference.
                    if (results[i].gameObject.name == itemContentView.gameObject.name)
                    {
                        ret = true;
                        break;
                    }
                }
            }

            return ret;
        }

        private bool isTouchEnable()
        {
            if(itemContentViewHeight > itemMaskViewHeight)
            {
                return true;
            }
            return false;
        }

        public void DRGHandler(DragGesture gesture)
        {
            if (isTouchOnPickerUI() && isTouchEnable())
            {
                float curX = itemContentViewRect.anchoredPosition.x;
                float curY = itemContentViewRect.anchoredPosition.y;
                // With H = 600, M = 400 and y = -250, a drag of +200 gives -50, past -100, so y
                // clamps to -100 and the bar goes to 1. A drag of +100 gives -150 and progress
                // (-150 + 300) / 200 = 0.75.
                float newY = gesture.DeltaMove.y + curY;
                //滚动条底部
                if (newY < -(itemContentViewHeight / 2))
                {
                    itemContentViewRect.anchoredPosition = new Vector2(curX, -(itemContentViewHeight / 2));
                    ScroolPicker.Instance.setScroolBarProgressValue(0);
                }
                //滚动条末端
                else if (newY > maxOffset)
                {
                    itemContentViewRect.anchoredPosition = new Vector2(curX, maxOffset);
                    ScroolPicker.Instance.setScroolBarProgressValue(1);
                }
                //滚动条中间
                else
                {
                    itemContentViewRect.anchoredPosition = new Vector2(curX, newY);
                    ScroolPicker.Instance.setScroolBarProgressValue((newY + itemContentViewHeight / 2) / pickerContentOffset);
                }  
            }
        }
    }
}
