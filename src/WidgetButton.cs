// Dranonor: the button widget that JsonToUGUI builds: its title is the child "text" of an image button, or its own Text for a text button.
using UnityEngine;
using UnityEngine.UI;

namespace Dranonor
{
    public class WidgetButton : Button
    {
        private Image externalImage;
        private string title = string.Empty;

        public Image ExternalImage
        {
            get { return externalImage; }
            set
            {
                externalImage = value;
                // The image also becomes the target graphic, so button state tints apply to it.
                targetGraphic = value;
            }
        }

        public string ExternalText
        {
            get { return title; }
            set { SetText(value); }
        }

        protected override void Awake()
        {
            base.Awake();
            if (targetGraphic == null)
            {
                targetGraphic = GetComponent<Graphic>();
            }
        }

        public void SetText(string value)
        {
            // Null is stored as empty. ExternalText returns this stored title even when no label
            // shows it.
            title = value ?? string.Empty;
            Text label = GetComponent<Text>();
            // The button's own Text comes first, then a child named "text".
            if (label == null)
            {
                Transform child = transform.Find("text");
                label = child != null ? child.GetComponent<Text>() : null;
            }
            if (label != null)
            {
                label.text = title;
            }
        }
    }
}
