/*
 * Shows an operation message on infoBtn and lets it fade away. showOpInfoPanel sets the text,
 * resets the button image to 190/255 alpha and activates the button, then attaches a fresh
 * InfoPanelFadeOut.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dranonor
{
    public class OpInfoCtl : MonoBehaviour
    {
        public Button infoBtn;
        public Text infoContent;

        void setInfoContent(string str)
        {
            if(infoContent != null)
            {
                infoContent.text = str;
            }
        }

        public void showOpInfoPanel(string str)
        {
            setInfoContent(str);
            if(infoBtn != null)
            {
                Image img = infoBtn.GetComponent<Image>();
                img.color = new Color(img.color.r,img.color.g,img.color.b,190f/255f);
                infoBtn.gameObject.SetActive(true);
            }

            hidenInfoPanel();
        }

        void hidenInfoPanel()
        {
            if(infoBtn != null)
            {
                InfoPanelFadeOut  infoCom = infoBtn.gameObject.GetComponent<InfoPanelFadeOut>();
                if(infoCom != null)
                {
                    // Dropping any running fade first means a new message restarts the fade from
                    // full alpha instead of running two faders on the same image.
                    Destroy(infoCom);
                }
                infoBtn.gameObject.AddComponent<InfoPanelFadeOut>();
            }
        }
    }
}
