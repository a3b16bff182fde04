/*
 * Maps small integer indices to fixed translucent colours for a palette. The table is static and
 * filled lazily: the first GetColor call on an empty table runs Init, and later calls read the
 * cached entries. Each entry keeps a title and an image index alongside its Color.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Dranonor
{
    /// <summary>
    /// One palette entry; imgIdx equals its dictionary key for every entry except white.
    /// </summary>
    class ColorObj
    {
        public int imgIdx;
        public string title;
        public Color color;
    }
    class ColorConvertor
    {
        public ColorConvertor() { }
        /// <summary>
        /// Shared by all callers. The keys are 0 to 10 plus -1, and any other index makes the
        /// dictionary indexer in GetColor throw KeyNotFoundException.
        /// </summary>
        private static Dictionary<int, ColorObj> ColorObjs = new Dictionary<int, ColorObj>();
        public static Color GetColor(int index)
        {
            // Count is zero only before the first Init, so the table is built once. Init uses Add,
            // so running it on a filled table would throw on a duplicate key.
            if (ColorObjs.Count == 0)
            {
                Init();
            }
            return ColorObjs[index].color;
        }
        private static void Init()
        {
            ColorObj red = new ColorObj();
            red.title = "红色";
            red.imgIdx = 0;
            // RGB bytes are divided by 256 and alpha by 255. Red comes out near 0.926, 0.109 and
            // 0.141, with alpha 60/255, about 0.235, which every entry uses.
            red.color = new Color(237 / 256.0f, 28 / 256.0f, 36 / 256.0f, 60 / 255.0f);
            ColorObjs.Add(0, red);

            ColorObj orange = new ColorObj();
            orange.title = "橙色";
            orange.imgIdx = 1;
            orange.color = new Color(255 / 256.0f, 127 / 256.0f, 39 / 256.0f, 60 / 255.0f);
            ColorObjs.Add(1, orange);

            ColorObj yellow = new ColorObj();
            yellow.title = "黄色";
            yellow.imgIdx = 2;
            yellow.color = new Color(255 / 256.0f, 242 / 256.0f, 0 / 256.0f, 60 / 255.0f);
            ColorObjs.Add(2, yellow);

            ColorObj green = new ColorObj();
            green.title = "绿色";
            green.imgIdx = 3;
            green.color = new Color(34 / 256.0f, 177 / 256.0f, 76 / 256.0f, 60 / 255.0f);
            ColorObjs.Add(3, green);

            ColorObj cyan = new ColorObj();
            cyan.title = "青绿";
            cyan.imgIdx = 4;
            cyan.color = new Color(0 / 256.0f, 162 / 256.0f, 232 / 256.0f, 60 / 255.0f);
            ColorObjs.Add(4, cyan);

            ColorObj blue = new ColorObj();
            blue.title = "靛青";
            blue.imgIdx = 5;
            blue.color = new Color(63 / 256.0f, 72 / 256.0f, 204 / 256.0f, 60 / 255.0f);
            ColorObjs.Add(5, blue);

            ColorObj purple = new ColorObj();
            purple.title = "紫色";
            purple.imgIdx = 6;
            purple.color = new Color(163 / 256.0f, 73 / 256.0f, 164 / 256.0f, 60 / 255.0f);
            ColorObjs.Add(6, purple);

            ColorObj black = new ColorObj();
            black.title = "黑色";
            black.imgIdx = 7;
            black.color = new Color(0 / 256.0f, 0 / 256.0f, 0 / 256.0f, 60 / 255.0f);
            ColorObjs.Add(7, black);

            ColorObj darkGray = new ColorObj();
            darkGray.title = "深灰";
            darkGray.imgIdx = 8;
            darkGray.color = new Color(80 / 256.0f, 80 / 256.0f, 80 / 256.0f, 60 / 255.0f);
            ColorObjs.Add(8, darkGray);

            ColorObj gray = new ColorObj();
            gray.title = "亮灰";
            gray.imgIdx = 9;
            gray.color = new Color(180 / 256.0f, 180 / 256.0f, 180 / 256.0f, 60 / 255.0f);
            ColorObjs.Add(9, gray);

            ColorObj darkYellow = new ColorObj();
            darkYellow.title = "暗黄";
            darkYellow.imgIdx = 10;
            darkYellow.color = new Color(180 / 256.0f, 180 / 256.0f, 0 / 256.0f, 60 / 255.0f);
            ColorObjs.Add(10, darkYellow);

            ColorObj white = new ColorObj();
            white.title = "白";
            white.imgIdx = 11;
            white.color = Color.white;
            // Color is a struct, but color is a field of ColorObj, so setting .a changes the
            // stored value directly; white ends with the same alpha as the others.
            white.color.a = 60 / 255.0f;
            // White is stored under key -1 although its imgIdx is 11, so GetColor(-1) returns it
            // and GetColor(11) finds no entry.
            ColorObjs.Add(-1, white);
        }
    }
}
