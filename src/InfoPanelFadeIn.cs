/*
 * Raises the alpha of the attached Image by ten per second each frame until it reaches 190/255,
 * clamps it there and removes itself. Adding the component to a transparent image therefore fades
 * it in over about 0.075 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dranonor
{
    public class InfoPanelFadeIn : MonoBehaviour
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
            btnImg.color = new Color(btnImg.color.r, btnImg.color.g, btnImg.color.b, btnImg.color.a + Time.deltaTime * 10);
            if(btnImg.color.a >= 190f / 255f)
            {
                btnImg.color = new Color(btnImg.color.r , btnImg.color.g, btnImg.color.b, 190f / 255f);
                Destroy(this);
            }
        }
    }
}
