// Dranonor: the text widget that JsonToUGUI builds; "External*" members are what SetWidgetProperty/SetPlacemarkProperty set by name.
using UnityEngine;
using UnityEngine.UI;

namespace Dranonor
{
    public class WidgetText : Text
    {
        public string ExternalText
        {
            get { return text; }
            // The setter goes through SetText, so setting by name and calling SetText behave
            // alike.
            set { SetText(value); }
        }

        public Color ExternalColor
        {
            get { return color; }
            set { color = value; }
        }

        public void SetText(string value)
        {
            text = value;
        }
    }
}
