/*
 * Owns the floor picker panel. Awake stores the static Instance, finds the content view under
 * itemMaskView and adds the slide-in, slide-out and drag-recognizer components.
 * setPickerEnable(true) rebuilds one pickerItem per floor of Building.current and then adds
 * SPTouchCtl, which measures the new content; setPickerEnable(false) removes SPTouchCtl. The
 * pickerEnable flag is what the slide components poll each frame to choose their direction.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Dranonor
{
    public class ScroolPicker : MonoBehaviour
    {
        public static ScroolPicker Instance { get; private set; }

        private bool pickerEnable = false;

        private GameObject itemContentView = null;
        private RectTransform itemContentViewRect;

        public GameObject pickerScroolBar;

        public List<pickerItem> piList = new List<pickerItem>();

        private void Awake()
        {
            // Must be set before the components below are added, because their Awake runs at once
            // and reads Instance.
            Instance = this;
            
            GameObject maskView = Instance.gameObject.transform.FindChild("itemMaskView").gameObject;
            itemContentView = maskView.transform.FindChild("itemContentView").gameObject;
            itemContentViewRect = itemContentView.GetComponent<RectTransform>();

            this.gameObject.AddComponent<ScroolPickerFadeIn>();
            this.gameObject.AddComponent<ScroolPickerFadeOut>();
            this.gameObject.AddComponent<DragRecognizer>();
        }

        public void setPickerEnable(bool b)
        {
            pickerEnable = b;
            if (!b)
            {
                // Removing the touch control stops drag scrolling while the panel slides out.
                Destroy(this.gameObject.GetComponent<SPTouchCtl>());
            }
            else
            {   
                // Items are built before SPTouchCtl is added so that its Awake measures the
                // resized content.
                initPickerItem();
                this.gameObject.AddComponent<SPTouchCtl>();
            }
        }

        public bool getPickerEnable()
        {
            return pickerEnable;
        }

        public void setItemContentViewHeight(float height)
        {
            itemContentViewRect.sizeDelta = new Vector2(itemContentViewRect.rect.width, height);
            // Puts the content at its start position, the lower scroll limit SPTouchCtl uses: a
            // height of 600 gives y = -300.
            itemContentViewRect.anchoredPosition = new Vector2(itemContentViewRect.anchoredPosition.x, -height / 2);
        }

        public void initPickerItem()
        {
            piList.Clear();
            GameObject pickerBtnTemplate = Resources.Load<GameObject>("uGUI/Prefabs/Mobile/PickerBtnFloorplan");
            float pbtHeight = pickerBtnTemplate.GetComponent<RectTransform>().rect.height;
            int totalLevel = Building.current.planList.Count;
            // Content height is the number of floors times the prefab's button height: 5 floors of
            // 60 give 300.
            float height = totalLevel * pbtHeight;

            setItemContentViewHeight(height);

            for (int i = 0; i < totalLevel; ++i)
            {
                pickerItem pi = new pickerItem(Building.current.planList[i], itemContentView, i, pickerBtnTemplate);

                piList.Add(pi);
            }
        }

        public void setScroolBarProgressValue(float f)
        {
            if (pickerScroolBar != null)
            {
                pickerScroolBar.gameObject.GetComponent<Scrollbar>().value = f;
            }
        }
    }
}
