// Dranonor: the key/value info panel (prefab UGUI/Prefabs/InfoPanel) filled by ShowKeyValuePanel and WebExecute.DataInfo: a head line and the values below it.
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Dranonor
{
    public class DataInfoPanel : MonoBehaviour
    {
        public GameObject Root;
        public Text Head;
        public Text Content;

        public static DataInfoPanel Instance { get; private set; }

        void Awake()
        {
            Instance = this;
            // Starts hidden. Root must be assigned before Awake runs.
            Show(false);
        }

        public void Show(bool b)
        {
            Root.SetActive(b);
        }

        public void SetParam(string head, string text)
        {
            Head.text = head;
            Content.text = text;
        }

        // keyValues alternates key, value
        public void SetParam(string head, List<string> keyValues)
        {
            StringBuilder sb = new StringBuilder();
            // Reads pairs. A trailing key without a value is dropped: ["a","1","b"] gives "a: 1".
            // An empty list gives empty content.
            for (int i = 0; i + 1 < keyValues.Count; i += 2)
            {
                sb.Append(keyValues[i]).Append(": ").Append(keyValues[i + 1]).Append('\n');
            }
            // Only the final newline is trimmed, so the text never ends with a blank line.
            SetParam(head, sb.ToString().TrimEnd('\n'));
        }
    }
}
