/*
 * Keeps the interface language and, for English, a Chinese-to-English table read from a resource;
 * get returns the translation or the key itself.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor
{
    // The interface language: the texts in the code are Chinese ("cn"); "en" reads the English table
    // Resources/Language/en.txt, one "chinese=english" a line.
    public static class Language
    {
        private static string current = "cn";
        private static Dictionary<string, string> table = new Dictionary<string, string>();

        public static string language
        {
            get { return current; }
        }

        public static void init_cn()
        {
            current = "cn";
            table.Clear();
        }

        public static void init_en()
        {
            current = "en";
            table.Clear();
            // When the resource is missing the table stays empty, so get returns every key
            // unchanged.
            TextAsset asset = Resources.Load<TextAsset>("Language/en");
            if (asset == null)
            {
                Debug.LogWarning("Language: Language/en not found");
                return;
            }
            foreach (string line in asset.text.Split('\n'))
            {
                // Each line splits at its first '=', so the English side may contain '='; lines
                // without one or starting with it are skipped, Trim drops a trailing \r, and a
                // repeated key keeps its last line.
                int eq = line.IndexOf('=');
                if (eq > 0)
                {
                    table[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            }
        }

        public static string get(string key)
        {
            string value;
            // In Chinese mode, or for a null or unknown key, the key comes back as given.
            if (key != null && current != "cn" && table.TryGetValue(key, out value))
            {
                return value;
            }
            return key;
        }
    }
}
