// Dranonor: the key/value list widget that JsonToUGUI builds: texts added two a row (key, value), one separator line a row shown when the row is filled.
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace Dranonor
{
    /// <summary>
    /// Item i holds the key of row i/2 when i is even and its value when odd; only list position
    /// ties a text to its row and line, so texts and lines must be added in row order.
    /// </summary>
    public class WidgetPropList : MonoBehaviour
    {
        private readonly List<WidgetText> items = new List<WidgetText>();
        /// <summary>
        /// Each item's text at AddText time, at the same index, for DefaultValues to restore.
        /// </summary>
        private readonly List<string> defaults = new List<string>();
        private readonly List<WidgetImage> lines = new List<WidgetImage>();

        public void AddText(WidgetText text)
        {
            items.Add(text);
            defaults.Add(text.text);
        }

        public void AddImage(WidgetImage image)
        {
            lines.Add(image);
        }

        public List<WidgetText> GetItems()
        {
            return items;
        }

        /// <summary>
        /// This also hides every line, so texts past the end of a later, shorter SetValues keep
        /// these defaults.
        /// </summary>
        public void DefaultValues()
        {
            for (int i = 0; i < items.Count; i++)
            {
                items[i].SetText(defaults[i]);
            }
            foreach (WidgetImage line in lines)
            {
                line.enabled = false;
            }
        }

        // an object gives its key/value pairs in order; an array alternates key, value
        public void SetValues(JsonData jd)
        {
            // Each member becomes text through JsonData.ToString, and a null member becomes an
            // empty string; null or any other JSON type leaves the list empty, which changes
            // nothing.
            List<string> kvs = new List<string>();
            if (jd != null && jd.IsObject)
            {
                foreach (KeyValuePair<string, JsonData> kv in jd.Inst_Object)
                {
                    kvs.Add(kv.Key);
                    kvs.Add(kv.Value == null ? string.Empty : kv.Value.ToString());
                }
            }
            else if (jd != null && jd.IsArray)
            {
                for (int i = 0; i < jd.Count; i++)
                {
                    kvs.Add(jd[i] == null ? string.Empty : jd[i].ToString());
                }
            }
            SetValues(kvs);
        }

        public void SetValues(Dictionary<string, string> dict)
        {
            List<string> kvs = new List<string>();
            // The dictionary's enumeration order decides which pair lands in which row.
            foreach (KeyValuePair<string, string> kv in dict)
            {
                kvs.Add(kv.Key);
                kvs.Add(kv.Value);
            }
            SetValues(kvs);
        }

        public void SetValues(List<string> values)
        {
            int n = Mathf.Min(values.Count, items.Count);
            for (int i = 0; i < n; i++)
            {
                items[i].SetText(values[i]);
                if (i / 2 < lines.Count)
                {
                    lines[i / 2].enabled = true;
                }
            }
        }
    }
}
