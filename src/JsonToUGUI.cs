/*
 * Builds uGUI objects (text, image, progress bar, button and a two-column property list) from
 * LitJson configuration objects and attaches them under a given parent transform. Each creator
 * reads optional keys with built-in defaults, parses "drawPos" and "drawSize" as two-number
 * arrays, and negates y because config y grows downward while every object is anchored and pivoted
 * at its parent's top-left corner. The only shared state is the lazily created Arial font, which
 * all generated text uses. CreatePropList reuses CreateText for every cell, every CreateButton
 * overload ends in the five-argument version, and button clicks run the configured "cmds" and
 * record the host object in ObjectManager's RunBuffer.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace Dranonor
{
    /// <summary>
    /// used for json to ugui
    /// </summary>
    public class JsonToUGUI
    {
        /// <summary>
        /// the default font, arial
        /// </summary>
        private static Font ArialFont;

        /// <summary>
        /// the default font, to get it from within the arialfont
        /// </summary>
        private static Font DefaultFont
        {
            // Creates the font on first access and caches it in the static field, so every text
            // built here shares one font instance.
            get
            {
                if (ArialFont == null)
                {
                    // The 12 is only the font's creation size; UpdateText and the button caption
                    // set their own fontSize on each Text.
                    ArialFont = Font.CreateDynamicFontFromOSFont("Arial", 12);
                }
                return ArialFont;
            }
        }

        /// <summary>
        /// create text 
        /// </summary>
        /// <param name="name"></param>
        /// <param name="jsonData"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static WidgetText CreateText(string name, JsonData jsonData, Transform parent)
        {
            // The "writer" alignment keys only move the object's position; text alignment inside
            // the box comes from different keys read in UpdateText.
            string horizontalWriterAlignment = "LEFT";
            if (jsonData.ContainsKey("horizontalWriterAlignment"))
            {
                horizontalWriterAlignment = jsonData["horizontalWriterAlignment"].ToString();
            }
            string verticalWriterAlignment = "TOP";
            if (jsonData.ContainsKey("verticalWriterAlignment"))
            {
                verticalWriterAlignment = jsonData["verticalWriterAlignment"].ToString();
            }

            // This 35x35 default only feeds the position offset below; if "drawSize" is absent,
            // UpdateText later sizes the rect with its own 100x25 default.
            Vector2 drawSize = new Vector2(35, 35);
            if (jsonData.ContainsKey("drawSize"))
            {
                JsonData drawSizeJD = jsonData["drawSize"];
                // "drawSize" must be an array of at least two entries; each entry is turned into a
                // string and parsed with float.Parse, so numbers and numeric strings both work,
                // and parsing follows the current culture.
                drawSize = new Vector2(float.Parse(drawSizeJD[0].ToString()),
                    float.Parse(drawSizeJD[1].ToString()));
            }
            // default position
            Vector2 localPos = Vector2.zero;
            // Without "drawPos" the text starts at the parent's top-left corner.
            if (jsonData.ContainsKey("drawPos"))
            {
                JsonData drawPosJD = jsonData["drawPos"];
                localPos = new Vector2(float.Parse(drawPosJD[0].ToString()), float.Parse(drawPosJD[1].ToString()));
            }
            // update the position
            if (horizontalWriterAlignment.Equals("LEFT") && verticalWriterAlignment.Equals("TOP"))
            {
                // do nothing
            }
            else if (horizontalWriterAlignment.Equals("LEFT") && verticalWriterAlignment.Equals("CENTER"))
            {
                // Writer alignments shift the anchor point by half or all of drawSize; for example
                // CENTER/CENTER with drawPos (10,20) and drawSize (35,35) gives (27.5,37.5), which
                // becomes (27.5,-37.5) after the y flip. Any pair that matches none of these
                // branches, such as lowercase values, is treated like LEFT/TOP.
                localPos = new Vector2(localPos.x, drawSize.y / 2 + localPos.y);
            }
            else if (horizontalWriterAlignment.Equals("LEFT") && verticalWriterAlignment.Equals("BOTTOM"))
            {
                localPos = new Vector2(localPos.x, localPos.y + drawSize.y);
            }
            else if (horizontalWriterAlignment.Equals("CENTER") && verticalWriterAlignment.Equals("TOP"))
            {
                localPos = new Vector2(drawSize.x / 2 + localPos.x, localPos.y);
            }
            else if (horizontalWriterAlignment.Equals("CENTER") && verticalWriterAlignment.Equals("CENTER"))
            {
                localPos = new Vector2(drawSize.x / 2 + localPos.x, drawSize.y / 2 + localPos.y);
            }
            else if (horizontalWriterAlignment.Equals("CENTER") && verticalWriterAlignment.Equals("BOTTOM"))
            {
                localPos = new Vector2(drawSize.x / 2 + localPos.x, localPos.y + drawSize.y);
            }
            else if (horizontalWriterAlignment.Equals("RIGHT") && verticalWriterAlignment.Equals("TOP"))
            {
                localPos = new Vector2(localPos.x + drawSize.x, localPos.y);
            }
            else if (horizontalWriterAlignment.Equals("RIGHT") && verticalWriterAlignment.Equals("CENTER"))
            {
                localPos = new Vector2(localPos.x + drawSize.x, drawSize.y / 2 + localPos.y);
            }
            else if (horizontalWriterAlignment.Equals("RIGHT") && verticalWriterAlignment.Equals("BOTTOM"))
            {
                localPos = new Vector2(localPos.x + drawSize.x, localPos.y + drawSize.y);
            }
            // Config y points down while Unity's local y points up, so y is negated after every
            // offset has been added.
            localPos = new Vector2(localPos.x, -localPos.y);

            // new object
            GameObject textObject = new GameObject(name);
            // SetParent keeps world position and scale, so localPosition and localScale are
            // assigned after it to place the object in the parent's space at scale 1.
            textObject.transform.SetParent(parent);
            textObject.transform.localPosition = localPos;
            textObject.transform.localScale = Vector3.one;
            // WidgetText is passed to UpdateText as a Text, so adding it gives the object a
            // RectTransform, which UpdateText configures.
            WidgetText text = textObject.AddComponent<WidgetText>();

            // original value
            if (jsonData.ContainsKey("originalValue"))
            {
                // When both "originalValue" and "text" are present, "text" wins because it is set
                // last.
                text.SetText(jsonData["originalValue"].ToString());
            }

            // the real text
            if (jsonData.ContainsKey("text"))
            {
                text.SetText(jsonData["text"].ToString());
            }

            // Applies font, colour, alignment, overflow and the RectTransform size and anchors;
            // this must run after the position is set, because it changes the pivot and anchors
            // that localPosition is measured against.
            UpdateText(text, jsonData);
            return text;
        }

        /// <summary>
        /// to update text
        /// </summary>
        /// <param name="text"></param>
        /// <param name="jsonData"></param>
        public static void UpdateText(Text text, JsonData jsonData)
        {
            // Defaults apply only when a key is missing; an unparseable "fontSize" gives 0,
            // because TryParse sets its out argument to 0 on failure.
            int fontSize = 16;
            if (jsonData.ContainsKey("fontSize"))
            {
                int.TryParse(jsonData["fontSize"].ToString(), out fontSize);
            }
            string fontStyle = "Normal";
            if (jsonData.ContainsKey("fontStyle"))
            {
                fontStyle = jsonData["fontStyle"].ToString();
            }
            // Read but not used by anything below in this method.
            string fontShadow = "false";
            if (jsonData.ContainsKey("fontShadow"))
            {
                fontShadow = jsonData["fontShadow"].ToString();
            }
            string verAlign = "TOP";
            if (jsonData.ContainsKey("verticalTextAlignment"))
            {
                verAlign = jsonData["verticalTextAlignment"].ToString();
            }
            string horAlign = "LEFT";
            // The key is spelled "horizontTextAlignment", and configs must use that spelling for
            // horizontal text alignment to take effect.
            if (jsonData.ContainsKey("horizontTextAlignment"))
            {
                horAlign = jsonData["horizontTextAlignment"].ToString();
            }

            bool horOverflow = false;
            if (jsonData.ContainsKey("horizontalOverflow"))
            {
                // bool.Parse accepts true/false in any letter case, which covers both LitJson
                // booleans and strings; any other value throws.
                horOverflow = bool.Parse(jsonData["horizontalOverflow"].ToString());
            }
            // Vertical overflow defaults to on, while horizontal defaults to wrapping.
            bool verOverflow = true;
            if (jsonData.ContainsKey("verticalOverflow"))
            {
                verOverflow = bool.Parse(jsonData["verticalOverflow"].ToString());
            }
            Vector2 drawSize = new Vector2(100, 25);
            if (jsonData.ContainsKey("drawSize"))
            {
                JsonData drawSizeJD = jsonData["drawSize"];
                drawSize = new Vector2(float.Parse(drawSizeJD[0].ToString()), float.Parse(drawSizeJD[1].ToString()));
            }

            // color
            Color color = Color.white;
            if (jsonData.ContainsKey("fontColor"))
            {
                JsonData colorData = jsonData["fontColor"];
                // Four entries give RGBA; any other count reads the first three as RGB with alpha
                // 1, so fewer than three entries fails.
                if (colorData.Count == 4)
                {
                    color = new Color(float.Parse(colorData[0].ToString()),
                        float.Parse(colorData[1].ToString()),
                        float.Parse(colorData[2].ToString()),
                        float.Parse(colorData[3].ToString())
                        );
                }
                else
                {
                    color = new Color(float.Parse(colorData[0].ToString()),
                    float.Parse(colorData[1].ToString()),
                    float.Parse(colorData[2].ToString())
                    );
                }

            }

            RectTransform rt = text.rectTransform;
            // Pivot and both anchors sit at the top-left, so localPosition places the box's
            // top-left corner and sizeDelta is exactly its width and height.
            rt.pivot = new Vector2(0, 1);
            rt.anchorMin = new Vector2(0, 1);
            rt.anchorMax = new Vector2(0, 1);
            rt.sizeDelta = drawSize;
            text.font = DefaultFont;
            text.color = color;
            text.fontSize = fontSize;
            // An unrecognised style name leaves the component's current fontStyle unchanged.
            if (fontStyle.Equals("Normal"))
            {
                text.fontStyle = FontStyle.Normal;
            }
            else if (fontStyle.Equals("Bold"))
            {
                text.fontStyle = FontStyle.Bold;
            }
            else if (fontStyle.Equals("Italic"))
            {
                text.fontStyle = FontStyle.Italic;
            }
            else if (fontStyle.Equals("BoldAndItalic"))
            {
                text.fontStyle = FontStyle.BoldAndItalic;
            }

            // The horizontal and vertical names are combined into one TextAnchor; an unmatched
            // pair leaves the alignment unchanged.
            if (horAlign.Equals("LEFT") && verAlign.Equals("TOP"))
            {
                text.alignment = TextAnchor.UpperLeft;
            }
            else if (horAlign.Equals("LEFT") && verAlign.Equals("CENTER"))
            {
                text.alignment = TextAnchor.MiddleLeft;
            }
            else if (horAlign.Equals("LEFT") && verAlign.Equals("BOTTOM"))
            {
                text.alignment = TextAnchor.LowerLeft;
            }
            else if (horAlign.Equals("CENTER") && verAlign.Equals("TOP"))
            {
                text.alignment = TextAnchor.UpperCenter;
            }
            else if (horAlign.Equals("CENTER") && verAlign.Equals("CENTER"))
            {
                text.alignment = TextAnchor.MiddleCenter;
            }
            else if (horAlign.Equals("CENTER") && verAlign.Equals("BOTTOM"))
            {
                text.alignment = TextAnchor.LowerCenter;
            }
            else if (horAlign.Equals("RIGHT") && verAlign.Equals("TOP"))
            {
                text.alignment = TextAnchor.UpperRight;
            }
            else if (horAlign.Equals("RIGHT") && verAlign.Equals("CENTER"))
            {
                text.alignment = TextAnchor.MiddleRight;
            }
            else if (horAlign.Equals("RIGHT") && verAlign.Equals("BOTTOM"))
            {
                text.alignment = TextAnchor.LowerRight;
            }

            // false keeps text inside the box width by wrapping lines.
            if (horOverflow)
            {
                text.horizontalOverflow = HorizontalWrapMode.Overflow;
            }
            else
            {
                text.horizontalOverflow = HorizontalWrapMode.Wrap;
            }

            // false cuts off lines that do not fit the box height.
            if (verOverflow)
            {
                text.verticalOverflow = VerticalWrapMode.Overflow;
            }
            else
            {
                text.verticalOverflow = VerticalWrapMode.Truncate;
            }

        }

        /// <summary>
        /// to create a image
        /// </summary>
        /// <param name="name"></param>
        /// <param name="sprite"></param>
        /// <param name="jsonData"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static WidgetImage CreateImage(string name, Sprite sprite, JsonData jsonData, Transform parent)
        {
            Vector2 localPos = Vector2.zero;
            if (jsonData.ContainsKey("drawPos"))
            {
                JsonData drawPosJD = jsonData["drawPos"];
                localPos = new Vector2(float.Parse(drawPosJD[0].ToString()), float.Parse(drawPosJD[1].ToString()));
            }
            // Same y flip as CreateText, but images have no alignment offset, so drawPos is always
            // the top-left corner.
            localPos = new Vector2(localPos.x, -localPos.y);

            // Images default to 32x32 when no "drawSize" is given.
            Vector2 drawSize = new Vector2(32, 32);
            if (jsonData.ContainsKey("drawSize"))
            {
                JsonData drawSizeJD = jsonData["drawSize"];
                drawSize = new Vector2(float.Parse(drawSizeJD[0].ToString()),
                    float.Parse(drawSizeJD[1].ToString()));
            }

            GameObject imageObject = new GameObject(name);
            imageObject.transform.SetParent(parent);
            imageObject.transform.localPosition = localPos;
            imageObject.transform.localScale = Vector3.one;
            WidgetImage image = imageObject.AddComponent<WidgetImage>();
            // A null sprite leaves the Image without any sprite override; overrideSprite, when
            // set, is displayed in place of the Image's regular sprite.
            if (sprite != null)
            {
                image.overrideSprite = sprite;
            }
            // Anchoring both corners and the pivot at the top-left matches the text widgets, so
            // drawPos and drawSize mean the same thing for every widget type.
            RectTransform rt = image.GetComponent<RectTransform>();
            rt.sizeDelta = drawSize;
            rt.anchorMin = new Vector2(0, 1);
            rt.anchorMax = new Vector2(0, 1);
            rt.pivot = new Vector2(0, 1);
            return image;
        }

        /// <summary>
        /// to create a progress
        /// </summary>
        /// <param name="name"></param>
        /// <param name="jsonData"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static WidgetProgress CreateProgress(string name, JsonData jsonData, Transform parent)
        {

            // default position
            Vector2 localPos = Vector2.zero;
            if (jsonData.ContainsKey("drawPos"))
            {
                JsonData drawPosJD = jsonData["drawPos"];
                localPos = new Vector2(
                float.Parse(drawPosJD[0].ToString()),
                float.Parse(drawPosJD[1].ToString()));
            }
            localPos = new Vector2(localPos.x, -localPos.y);

            Vector2 drawSize = new Vector2(32, 32);
            if (jsonData.ContainsKey("drawSize"))
            {
                JsonData drawSizeJD = jsonData["drawSize"];
                drawSize = new Vector2(float.Parse(drawSizeJD[0].ToString()),
                float.Parse(drawSizeJD[1].ToString()));
            }
            Color color = Color.white;
            // Progress bars read "color" rather than "fontColor"; three entries get an explicit
            // alpha of 1.
            if (jsonData.ContainsKey("color"))
            {
                JsonData colorJD = jsonData["color"];
                if (colorJD.Count == 4)
                {
                    color = new Color(float.Parse(colorJD[0].ToString()),
                    float.Parse(colorJD[1].ToString()),
                    float.Parse(colorJD[2].ToString()),
                    float.Parse(colorJD[3].ToString()));
                }
                else
                {
                    color = new Color(float.Parse(colorJD[0].ToString()),
                    float.Parse(colorJD[1].ToString()),
                    float.Parse(colorJD[2].ToString()),
                    1);
                }
            }

            // new object
            GameObject progressObject = new GameObject(name);
            progressObject.transform.SetParent(parent);
            progressObject.transform.localPosition = localPos;
            progressObject.transform.localScale = Vector3.one;
            // Added after the object has been placed; the widget then receives its colour and size
            // below.
            WidgetProgress progress = progressObject.AddComponent<WidgetProgress>();

            progress.color = color;

            // drawSize is given to the widget itself as well as to the RectTransform on the
            // following lines.
            progress.SetOriginalSize(drawSize);
            RectTransform rt = progress.GetComponent<RectTransform>();
            rt.sizeDelta = drawSize;
            rt.anchorMin = new Vector2(0, 1);
            rt.anchorMax = new Vector2(0, 1);
            rt.pivot = new Vector2(0, 1);
            // original value
            if (jsonData.ContainsKey("originalValue"))
            {
                // The value is parsed as an integer; a decimal or non-numeric value becomes 0
                // because TryParse fails. SetValue runs only when the key exists.
                int value = 0;
                int.TryParse(jsonData["originalValue"].ToString(), out value);
                progress.SetValue(value);
            }
            return progress;
        }

        /// <summary>
        /// 创建一个按钮
        /// </summary>
        /// <param name="name">物体名称</param>
        /// <param name="jsonData">控件的配置信息</param>
        /// <param name="parent">目标的父节点</param>
        /// <returns></returns>
        public static WidgetButton CreateButton(string name, JsonData jsonData, Transform parent)
        {
            // Convenience overload: no sprites, so colour-tint transitions, and no host object.
            return CreateButton(name, null, jsonData, parent, null);
        }

        /// <summary>
        /// 创建一个按钮
        /// </summary>
        /// <param name="name"></param>
        /// <param name="sprites"></param>
        /// <param name="jsonData"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static WidgetButton CreateButton(string name, List<Sprite> sprites, JsonData jsonData, Transform parent)
        {
            // Sprite-swap overload with no host object.
            return CreateButton(name, sprites, jsonData, parent, null);
        }

        /// <summary>
        /// 创建一个按钮
        /// </summary>
        /// <param name="name"></param>
        /// <param name="jsonData"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static WidgetButton CreateButton(string name, JsonData jsonData, Transform parent, Placement hostObj)
        {
            // Colour-tint overload whose clicks record the given host object.
            return CreateButton(name, null, jsonData, parent, hostObj);
        }

        /// <summary>
        /// 创建一个按钮
        /// </summary>
        /// <param name="name"></param>
        /// <param name="sprites"></param>
        /// <param name="jsonData"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static WidgetButton CreateButton(string name, List<Sprite> sprites, JsonData jsonData, Transform parent, Placement hostObj)
        {
            // 按钮标题
            string title = "更多";
            // The title is passed to button.SetText at the end for both button types.
            if (jsonData.ContainsKey("title"))
            {
                title = jsonData["title"].ToString();
            }

            // 缺省的位置
            Vector2 localPos = Vector2.zero;
            if (jsonData.ContainsKey("drawPos"))
            {
                JsonData drawPosJD = jsonData["drawPos"];
                localPos = new Vector2(float.Parse(drawPosJD[0].ToString()), float.Parse(drawPosJD[1].ToString()));
            }
            localPos = new Vector2(localPos.x, -localPos.y);

            // 缺省大小
            Vector2 drawSize = new Vector2(35, 35);
            if (jsonData.ContainsKey("drawSize"))
            {
                JsonData drawSizeJD = jsonData["drawSize"];
                drawSize = new Vector2(float.Parse(drawSizeJD[0].ToString()), float.Parse(drawSizeJD[1].ToString()));
            }

            // 文字大小
            int fontSize = 14;
            if (jsonData.ContainsKey("fontSize"))
            {
                int.TryParse(jsonData["fontSize"].ToString(), out fontSize);
            }

            // 颜色
            Color color = Color.white;
            // Like fontSize, this colour applies only to the caption child of image-type buttons.
            if (jsonData.ContainsKey("fontColor"))
            {
                JsonData colorJD = jsonData["fontColor"];
                if (colorJD.Count == 4)
                {
                    color = new Color(float.Parse(colorJD[0].ToString()), float.Parse(colorJD[1].ToString()), float.Parse(colorJD[2].ToString()), float.Parse(colorJD[3].ToString()));
                }
                else
                {
                    color = new Color(float.Parse(colorJD[0].ToString()), float.Parse(colorJD[1].ToString()), float.Parse(colorJD[2].ToString()));
                }
            }

            // 按钮类型，有image和text两种类型
            string buttonType = "image";
            // Any value other than exactly "text" produces an image button.
            if (jsonData.ContainsKey("buttonType"))
            {
                buttonType = jsonData["buttonType"].ToString();
            }



            // 新建物体
            GameObject buttonObject = new GameObject(name);

            buttonObject.transform.SetParent(parent);
            buttonObject.transform.localPosition = localPos;
            buttonObject.transform.localScale = Vector3.one;

            Image imageComponent = null;
            Text textComponent = null;
            // Exactly one of imageComponent and textComponent ends up non-null, and this choice
            // decides whether the caption child is created further down.
            if (buttonType != "text")
            {
                imageComponent = buttonObject.AddComponent<Image>();
            }
            else
            {
                textComponent = buttonObject.AddComponent<Text>();
                textComponent.font = DefaultFont;
            }
            // WidgetButton is added after the Image or Text, so that graphic is already on the
            // object.
            WidgetButton button = buttonObject.AddComponent<WidgetButton>();

            RectTransform rt = button.GetComponent<RectTransform>();
            rt.pivot = new Vector2(0, 1);
            rt.anchorMin = new Vector2(0, 1);
            rt.anchorMax = new Vector2(0, 1);
            rt.sizeDelta = drawSize;

            // 关闭导航
            Navigation buttonNav = new Navigation();
            // Turns off keyboard and gamepad navigation between buttons, so they respond only to
            // pointer clicks.
            buttonNav.mode = Navigation.Mode.None;
            button.navigation = buttonNav;
            if (buttonType != "text")
            {
                // Only image buttons get ExternalImage; text buttons leave it unset.
                button.ExternalImage = imageComponent;
            }

            // 设置变换的方式
            if (sprites == null)
            {
                // A new ColorBlock leaves every colour not given in the config at transparent
                // black and fadeDuration at 0, so tints switch instantly. colorMultiplier is set
                // to 1 because Unity multiplies each tint by it, and 0 would turn every tint
                // black.
                button.transition = Selectable.Transition.ColorTint;
                ColorBlock cb = new ColorBlock();
                cb.colorMultiplier = 1;

                if (jsonData.ContainsKey("normalColor"))
                {
                    JsonData nc = jsonData["normalColor"];
                    if (nc.Count == 4)
                    {
                        cb.normalColor = new Color(float.Parse(nc[0].ToString()), float.Parse(nc[1].ToString()), float.Parse(nc[2].ToString()), float.Parse(nc[3].ToString()));
                    }
                    else
                    {
                        // Three-entry colours get alpha 1; the same four-or-three rule is used for
                        // the highlighted and pressed colours below.
                        cb.normalColor = new Color(float.Parse(nc[0].ToString()), float.Parse(nc[1].ToString()), float.Parse(nc[2].ToString()), 1);
                    }
                }
                if (jsonData.ContainsKey("highlightedColor"))
                {
                    JsonData hc = jsonData["highlightedColor"];
                    if (hc.Count == 4)
                    {
                        cb.highlightedColor = new Color(float.Parse(hc[0].ToString()), float.Parse(hc[1].ToString()), float.Parse(hc[2].ToString()), float.Parse(hc[3].ToString()));
                    }
                    else
                    {
                        cb.highlightedColor = new Color(float.Parse(hc[0].ToString()), float.Parse(hc[1].ToString()), float.Parse(hc[2].ToString()), 1);
                    }
                }
                if (jsonData.ContainsKey("pressedColor"))
                {
                    JsonData pc = jsonData["pressedColor"];
                    if (pc.Count == 4)
                    {
                        cb.pressedColor = new Color(float.Parse(pc[0].ToString()), float.Parse(pc[1].ToString()), float.Parse(pc[2].ToString()), float.Parse(pc[3].ToString()));
                    }
                    else
                    {
                        cb.pressedColor = new Color(float.Parse(pc[0].ToString()), float.Parse(pc[1].ToString()), float.Parse(pc[2].ToString()), 1);
                    }
                }
                button.colors = cb;
            }
            else
            {
                // With sprites, sprites[0] is the normal image, so the list must hold at least one
                // sprite for image buttons; text buttons ignore it.
                button.transition = Selectable.Transition.SpriteSwap;
                if (imageComponent != null)
                    imageComponent.sprite = sprites[0];
                SpriteState ss = new SpriteState();
                int pos = 0;
                // Sprites after the first map in order to highlighted, pressed and disabled, and
                // any beyond the fourth are ignored. For example, a two-sprite list sets only
                // highlightedSprite.
                for (int i = 1; i < sprites.Count; i++)
                {
                    if (pos == 0)
                        ss.highlightedSprite = sprites[i];
                    else if (pos == 1)
                        ss.pressedSprite = sprites[i];
                    else if (pos == 2)
                        ss.disabledSprite = sprites[i];
                    pos++;
                }
                button.spriteState = ss;
            }

            // 设置点击事件
            System.Func<JsonData, string, UnityEngine.Events.UnityAction> ga = delegate (JsonData jd, string ikey)
            {
                return delegate
                {
                    // 响应点击
                    JsonData cmdJsonData = null;
                    if (jd.ContainsKey("cmds"))
                    {
                        cmdJsonData = jd["cmds"];
                    }
                    if (cmdJsonData != null)
                    {
                        // Runs the whole "cmds" value through the command manager; buttons without
                        // "cmds" skip this and only update the run buffer.
                        CommandManager.Instance.RunJson(cmdJsonData);
                    }

                    // Update map for buttons belonging to specific placement object.
                    if (!ObjectManager.Instance.RunBuffer.ContainsKey("lastClickedButtonPlacemarkHost"))
                    {
                        // Makes sure the shared buffer holds a one-element list, so slot 0 can
                        // always be written below.
                        ObjectManager.Instance.RunBuffer["lastClickedButtonPlacemarkHost"] = new List<BaseObject>() { null };
                    }
                    if (hostObj != null)
                    {
                        // Stores the host's UserID under the button's name and places the host in
                        // slot 0 for other code to read.
                        ObjectManager.Instance.RunBuffer[ikey] = hostObj.UserID;
                        ((List<BaseObject>)ObjectManager.Instance.RunBuffer["lastClickedButtonPlacemarkHost"])[0] = hostObj;
                    }
                    else
                    {
                        ((List<BaseObject>)ObjectManager.Instance.RunBuffer["lastClickedButtonPlacemarkHost"])[0] = null;
                    }
                };
            };
            // The handler is added after the transition setup; every overload ends here, so every
            // button gets one.
            button.onClick.AddListener(ga(jsonData, name));

            if (buttonType != "text")
            {
                // 为ui创建文本控件
                GameObject buttonTextObject = new GameObject("text");
                buttonTextObject.transform.SetParent(buttonObject.transform);
                buttonTextObject.transform.localPosition = Vector3.zero;
                buttonTextObject.transform.localScale = Vector3.one;
                Text buttonText = buttonTextObject.AddComponent<Text>();
                buttonText.font = DefaultFont;
                buttonText.fontSize = fontSize;
                buttonText.alignment = TextAnchor.MiddleCenter;
                buttonText.color = color;
                RectTransform buttonTextRect = buttonText.GetComponent<RectTransform>();
                // Anchors at (0,0) and (1,1) with zero offsets stretch the caption over the whole
                // button, so centred text sits in the middle of drawSize.
                buttonTextRect.anchorMin = new Vector2(0, 0);
                buttonTextRect.anchorMax = new Vector2(1, 1);
                buttonTextRect.offsetMax = Vector2.zero;
                buttonTextRect.offsetMin = Vector2.zero;



            }
            // Runs for both button types after all child objects exist, so the title can reach the
            // caption in either variant.
            button.SetText(title);
            return button;
        }

        /// <summary>
        /// to create a property list
        /// </summary>
        /// <param name="name"></param>
        /// <param name="jsonData"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static WidgetPropList CreatePropList(string name, JsonData jsonData, Transform parent)
        {

            // 缺省的位置
            Vector2 localPos = Vector2.zero;
            if (jsonData.ContainsKey("drawPos"))
            {
                JsonData drawPosJD = jsonData["drawPos"];
                localPos = new Vector2(float.Parse(drawPosJD[0].ToString()),
                        float.Parse(drawPosJD[1].ToString()));
            }
            localPos = new Vector2(localPos.x, -localPos.y);

            // sizeDelta
            Vector2 sizeDelta = new Vector2(200, 50);
            if (jsonData.ContainsKey("drawSize"))
            {
                JsonData drawSizeJD = jsonData["drawSize"];
                sizeDelta = new Vector2(float.Parse(drawSizeJD[0].ToString()),
                        float.Parse(drawSizeJD[1].ToString()));
            }

            // 文字大小
            int fontSize = 14;
            if (jsonData.ContainsKey("fontSize"))
            {
                int.TryParse(jsonData["fontSize"].ToString(), out fontSize);
            }


            //key position
            int keyRowPos = -1;
            if (jsonData.ContainsKey("keyRowPos"))
            {
                int.TryParse(jsonData["keyRowPos"].ToString(), out keyRowPos);
            }

            //key length
            int keyRowLength = -1;
            if (jsonData.ContainsKey("keyRowLength"))
            {
                int.TryParse(jsonData["keyRowLength"].ToString(), out keyRowLength);
            }

            //value position
            int valueRowPos = -1;
            if (jsonData.ContainsKey("valueRowPos"))
            {
                int.TryParse(jsonData["valueRowPos"].ToString(), out valueRowPos);
            }

            //value row
            int valueRowLength = -1;
            if (jsonData.ContainsKey("valueRowLength"))
            {
                int.TryParse(jsonData["valueRowLength"].ToString(), out valueRowLength);
            }


            // 新建物体
            GameObject propListObject = new GameObject("PropList_" + name);
            propListObject.transform.SetParent(parent);
            propListObject.transform.localPosition = localPos;
            propListObject.transform.localScale = Vector3.one;
            // A fresh GameObject only has a plain Transform, so the RectTransform is added
            // explicitly before the anchors are set.
            RectTransform rt = propListObject.AddComponent<RectTransform>();

            WidgetPropList propList = propListObject.AddComponent<WidgetPropList>();

            rt.pivot = new Vector2(0, 1);
            rt.anchorMin = new Vector2(0, 1);
            rt.anchorMax = new Vector2(0, 1);
            rt.sizeDelta = sizeDelta;

            // 按行增加
            Vector2 itemSizeDelta = new Vector2(sizeDelta.x / 2, fontSize * 2);
            // Each cell is half the list width wide and twice the font size tall, and the row
            // count is the list height divided by that cell height, rounded. With 200x50 and
            // fontSize 14, cells are 100x28 and rows = round(1.79) = 2.
            int rowCount = Mathf.RoundToInt(sizeDelta.y / itemSizeDelta.y);
            float posY = 0;
            for (int row = 0; row < rowCount; row++)
            {
                for (int i = 0; i < 2; i++)
                {
                    // Every cell is a full CreateText built from the list's own jsonData, so keys
                    // such as "text", colour and alignment apply to each cell before its position
                    // and size are replaced below.
                    WidgetText item = CreateText(name + "-" + row + "-" + i, jsonData, propListObject.transform);
                    Vector3 pos = Vector3.zero;
                    // By default the key column starts at x 0 and the value column at half the
                    // list width.
                    pos.x = i * itemSizeDelta.x;
                    pos.y = -posY;

                    if (i == 0)
                    {
                        //replace pos
                        if (keyRowPos != -1)
                        {
                            pos.x = keyRowPos;
                        }
                        //replace length
                        if (keyRowLength != -1)
                        {
                            // itemSizeDelta is shared by all cells, so a width set here carries
                            // over to the value cell and to later rows unless valueRowLength
                            // replaces it. For example, keyRowLength 80 without valueRowLength
                            // makes value cells 80 wide too.
                            itemSizeDelta.x = keyRowLength;
                        }
                    }
                    else
                    {
                        //replace pos
                        if (valueRowPos != -1)
                        {
                            pos.x = valueRowPos;
                        }
                        //replace length
                        if (valueRowLength != -1)
                        {
                            itemSizeDelta.x = valueRowLength;
                        }
                    }

                    // Overwrites the position and size CreateText set, which discards any
                    // writer-alignment offset from the config.
                    item.transform.localPosition = pos;
                    item.rectTransform.sizeDelta = itemSizeDelta;
                    propList.AddText(item);
                }

                // add line
                if (WidgetManager.Instance && WidgetManager.Instance.DefaultSpriteLine)
                {
                    GameObject lineObject = new GameObject("PropListLine-" + row);
                    lineObject.transform.SetParent(propListObject.transform);
                    // The line sits at the bottom edge of the current row, which is posY plus the
                    // row height, shown as a negative y.
                    lineObject.transform.localPosition = new Vector3(0f, -(posY + itemSizeDelta.y));
                    lineObject.transform.localScale = Vector3.one;
                    WidgetImage lineImage = lineObject.AddComponent<WidgetImage>();
                    lineImage.sprite = WidgetManager.Instance.DefaultSpriteLine;
                    RectTransform rectTransform = lineImage.GetComponent<RectTransform>();
                    // The line spans the full list width and is 1 unit tall, whatever the column
                    // widths are.
                    rectTransform.sizeDelta = new Vector2(sizeDelta.x, 1);
                    rectTransform.anchorMin = new Vector2(0, 1);
                    rectTransform.anchorMax = new Vector2(0, 1);
                    rectTransform.pivot = new Vector2(0, 1);
                    // The line is created disabled and registered with the list in that hidden
                    // state.
                    lineImage.enabled = false;
                    propList.AddImage(lineImage);
                }

                // Row height never changes inside the loop, so rows are evenly spaced.
                posY += itemSizeDelta.y;
            }
            return propList;
        }
    }
}
