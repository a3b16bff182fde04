/*
 * Lowers the alpha of the attached Image by 0.5 per second each frame, and at zero or below
 * deactivates the object and removes itself. Starting from the 190/255 alpha that OpInfoCtl sets,
 * the fade takes about 1.5 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dranonor
{
    public class InfoPanelFadeOut : MonoBehaviour
    {
        private Image btnImg;

        // Use this for initialization
        void Start()
        {
            btnImg = this.GetComponent<Image>();
        }

        // Update is called once per frame
        void Update()
        {
            btnImg.color = new Color(btnImg.color.r, btnImg.color.g, btnImg.color.b, btnImg.color.a - Time.deltaTime * 0.5f);
            if(btnImg.color.a <= 0)
            {
                this.gameObject.SetActive(false);
                Destroy(this);  
            }
        }
    }
}
