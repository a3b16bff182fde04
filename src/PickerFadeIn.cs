/*
 * While the picker is enabled, slides ScroolPicker's rect left at 6000 units per second each
 * frame, clamps x at -580 and keeps y at 0. Awake reads ScroolPicker.Instance, which is already
 * set when ScroolPicker adds this component from its own Awake.
 */
using UnityEngine;

namespace Dranonor
{
public class ScroolPickerFadeIn : MonoBehaviour {

    private RectTransform pickerRect;

	// Use this for initialization
	void Awake () {
        pickerRect = ScroolPicker.Instance.gameObject.GetComponent<RectTransform>();
	}
	
	// Update is called once per frame
	void Update () {
        if (ScroolPicker.Instance.getPickerEnable() && pickerRect != null)
        {
            float curPos = pickerRect.anchoredPosition.x;
            pickerRect.anchoredPosition = new Vector2(curPos - Time.deltaTime * 6000, 0);
            float newPos = pickerRect.anchoredPosition.x;
            if (newPos < -580)
            {
                pickerRect.anchoredPosition = new Vector2(-580, 0);
            }
        }


    }
}
}
