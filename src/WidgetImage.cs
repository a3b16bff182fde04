// Dranonor: the image widget that JsonToUGUI builds (placemark images, prop-list lines, layer icons).
using UnityEngine;
using UnityEngine.UI;

namespace Dranonor
{
    public class WidgetImage : Image
    {
        /// <summary>
        /// Exposes color under the External name used by by-name property setters.
        /// </summary>
        public Color ExternalColor
        {
            get { return color; }
            set { color = value; }
        }
    }
}
