/*
 * Shows the tips text at this object's position after the pointer has stayed over it for waitTime
 * seconds, and hides the tooltip when the pointer leaves. The showTips flag is checked after the
 * wait, so leaving before the delay ends cancels the display.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Dranonor
{
    public class TooltipTrigger : MonoBehaviour ,IPointerEnterHandler, IPointerExitHandler
    {
        public string tips;
        public float waitTime;
        protected bool showTips = false;

        public void OnPointerEnter(PointerEventData eventData)
        {
            showTips = true;
            // Each pointer entry starts a new wait. If the pointer leaves and re-enters, the
            // earlier wait still runs and sees the flag set again, so the tooltip can appear
            // sooner than waitTime after the latest entry.
            StartCoroutine(ShowTips(waitTime));
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            showTips = false;
            HideTips();
        }

        IEnumerator ShowTips(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
            if (showTips)
            {
                ShowTips();
            }
        }

        void ShowTips()
        {
            Tooltips.Instance.ShowTooltip(tips, transform.position);
        }

        void HideTips()
        {
            Tooltips.Instance.HideTooltip();
        }
    }
}
