/*
 * Shows one shared tooltip. Awake stores the instance in a static property, finds the child
 * "Hints" object and its Text, and hides it. RegisterTip attaches a TooltipTrigger carrying the
 * text to an object. ShowTooltip and HideTooltip toggle the single hints object, and ShowTooltip
 * positions it according to showMode.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dranonor
{
    public class Tooltips : MonoBehaviour
    {
        public enum TipsShowMode
        {
            Fixed,
            Mouse,
            Offset,
        }

        public static Tooltips Instance { get; private set; }

        protected GameObject hints;
        protected Text tipsText;
        /// <summary>
        /// In Offset mode this is added to the position passed to ShowTooltip, placing the tip 20
        /// units lower on y; for example, pos (100,300,0) gives (100,280,0).
        /// </summary>
        private Vector3 offset = new Vector3(0, -20, 0);
        protected TipsShowMode showMode = TipsShowMode.Offset;

        void Awake()
        {
            // The last Tooltips to run Awake overwrites this static reference.
            Instance = this;

            hints = transform.FindChild("Hints").gameObject;
            tipsText = transform.FindChild("Hints/Text").GetComponent<Text>();

            if( hints == null )
            {
                Debug.Log("hints gameObject don't find. ");
            }
            if( tipsText == null )
            {
                Debug.Log("tips text don't find. ");
            }

            // HideTooltip dereferences hints, so this call relies on the lookup above.
            HideTooltip();
        }

        public void RegisterTip( GameObject obj, string tips )
        {
            TooltipTrigger tt = obj.AddComponent<TooltipTrigger>();
            tt.tips = tips;
        }

        public void ShowTooltip( string tips, Vector3 pos )
        {
            tipsText.text = tips;
            hints.SetActive( true );

            // Fixed mode leaves the hints object where it already is; only the text changes.
            if( showMode == TipsShowMode.Mouse )
            {
                // Mouse mode ignores pos and uses the current pointer position in screen pixels.
                hints.transform.position = Input.mousePosition;
            }
            else if( showMode == TipsShowMode.Offset )
            {
                hints.transform.position = pos + offset;
            }
        }

        public void HideTooltip()
        {
            hints.SetActive( false );
        }
    }
}
