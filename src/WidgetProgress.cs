// Dranonor: the progress-bar widget that JsonToUGUI builds: a bar whose width is its value (0..100) percent of its original size.
using UnityEngine;
using UnityEngine.UI;

namespace Dranonor
{
    public class WidgetProgress : Image
    {
        /// <summary>
        /// Must be set through SetOriginalSize before SetValue, or the bar gets zero size.
        /// </summary>
        private Vector2 originalSize;
        private int value;

        public int ExternalValue
        {
            get { return value; }
            set { SetValue(value); }
        }

        public Color ExternalColor
        {
            get { return color; }
            set { SetColor(value); }
        }

        public void SetOriginalSize(Vector2 size)
        {
            originalSize = size;
        }

        public void SetValue(int percent)
        {
            value = Mathf.Clamp(percent, 0, 100);
            // Width scales and height stays: 200×20 at 35 gives 70×20. 150 clamps to 100, giving
            // 200×20.
            rectTransform.sizeDelta = new Vector2(originalSize.x * value / 100f, originalSize.y);
        }

        public void SetColor(Color c)
        {
            color = c;
        }
    }
}
