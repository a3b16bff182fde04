/*
 * Builds a layer-toggle panel at runtime from a JSON description. Build stores the JSON and starts
 * a coroutine that instantiates the panel prefab, sizes and pivots its Root, draws a header strip
 * and a body background, then lays out one column per group with an optional icon, a label and a
 * toggle for each named item. Toggles are registered by item name so that ChangeItem can set them
 * later. Each toggle runs its item's check or uncheck commands through CommandManager. The JSON
 * pos pair gives the position, read as screen fractions or pixels; Update reapplies it when the
 * screen size changes, and the finished panel is parented under the scene object named uGUI.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dranonor
{
    using UnityEngine.UI;
    using LitJson;
    using System.Collections;

    public class LayerPanel : MonoBehaviour
    {
        //创建uGUI的json数据index root
        public JsonData jsonDataRoot;

        /// <summary>
        /// Set in Awake, so the most recently awakened LayerPanel is the one returned.
        /// </summary>
        public static LayerPanel Instance { get; private set; }
        //创建的panel
        private GameObject layerPanelObject = null;
        //uGUI的Canvas组件
        private Canvas layerObject = null;
        //创建的panel
        private GameObject layerRoot = null;
        //panel的RectTransform
        private RectTransform layerRRT = null;
        //panel的大小
        private Vector3 layerSize = new Vector3(200, 300);
        //panel的坐标
        private Vector3 panelPos = Vector3.zero;
        //panel的初始化坐标
        private Vector3 initPos = Vector3.zero;

        //记录屏幕大小
        private Vector2 laseScreen = Vector2.zero;
        /// <summary>
        /// Holds the size sampled in the previous Update; laseScreen holds the size last applied.
        /// </summary>
        private Vector2 nowScreen = Vector2.zero;

        //对坐标是否反位计算
        private bool turnWhenNegative = false;

        /// <summary>
        /// Item toggles keyed by item name, filled during IECreateLayer and read by ChangeItem.
        /// </summary>
        private Dictionary<string, Toggle> toggleDic = new Dictionary<string, Toggle>();

        void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// The comparison runs before nowScreen is refreshed, so a resize is applied one frame
        /// after it is sampled. The first frame sees zero against zero; the next sees the real size
        /// against zero and calls SetPos.
        /// </summary>
        void Update()
        {
            if (nowScreen != laseScreen)
            {
                this.SetPos();
                laseScreen = nowScreen;
            }
            nowScreen.x = Screen.width;
            nowScreen.y = Screen.height;
        }

        /// <summary>
        /// ShowPanel and ActiveSelf need the panel built by IECreateLayer first.
        /// </summary>
        public void ShowPanel(bool bl)
        {
            layerPanelObject.SetActive(bl);
        }

        public bool ActiveSelf()
        {
            return layerPanelObject.activeSelf;
        }

        /// <summary>
        /// Unknown keys are ignored. Setting isOn on a Toggle raises onValueChanged when the value
        /// changes, so this runs the item's check or uncheck commands.
        /// </summary>
        public void ChangeItem(string key, bool state)
        {
            if (toggleDic.ContainsKey(key))
            {
                toggleDic[key].isOn = state;
            }
        }

        /// <summary>
        /// Does nothing until Build has supplied JSON. While layerRRT is unset, this only computes
        /// panelPos.
        /// </summary>
        void SetPos()
        {
            if (jsonDataRoot == null)
            {
                return;
            }
            var varwidth = Screen.width;
            var varheight = Screen.height;

            //绝对位置
            //panel的x坐标
            float widthAbs = 0;
            //panel的y坐标
            float heightAbs = 0;

            //如果小于1 就是百分比
            if (initPos.x <= 1)
            {
                // With initPos.x = 0.25 and a 1920-wide screen, widthAbs is 480. A value of 300 is
                // used as 300 pixels.
                widthAbs = varwidth * initPos.x;
            }
            else
            {
                widthAbs = initPos.x;
            }
            if (initPos.y <= 1)
            {
                heightAbs = varheight * initPos.y;
            }
            else
            {
                heightAbs = initPos.y;
            }

            // Negative coordinates are measured back from the right or bottom edge. An initPos.x
            // of -200 on a 1920-wide screen gives 1720. This replaces the fraction computed above.
            if (turnWhenNegative)
            {
                if (initPos.x < 0)
                {
                    widthAbs = varwidth + initPos.x;
                }

                if (initPos.y < 0)
                {
                    heightAbs = varheight + initPos.y;
                }
            }

            panelPos.x = widthAbs;
            // y is negated because the Root is anchored at the top-left, where moving down is
            // negative.
            panelPos.y = -heightAbs;

            if (layerRRT)
            {
                layerRRT.anchoredPosition = panelPos;
            }
        }

        /// <summary>
        /// Besides the panel and the toggle map, this removes the LayerPanel component from the
        /// scene object named uGUI.
        /// </summary>
        public void DestroyLayerPanel()
        {
            if (layerPanelObject)
            {
                Destroy(layerPanelObject);
            }

            // 清空toggleDic
            toggleDic.Clear();

            // 清空挂在uGUI物体上的面板组件
            GameObject uGUI = GameObject.Find("uGUI");
            LayerPanel layer = uGUI.GetComponent<LayerPanel>();
            Destroy(layer);
        }

        /// <summary>
        /// The layout is built in a coroutine because an icon may have to be downloaded first.
        /// </summary>
        public void Build(JsonData json)
        {
            jsonDataRoot = json;
            StartCoroutine(IECreateLayer());
        }

        /// <summary>
        /// Width and height default to 100 when absent.
        /// </summary>
        IEnumerator IECreateLayer()
        {
            //panel的名称
            var panelName = jsonDataRoot["name"].ToString();
            //panel的说明
            var des = jsonDataRoot["des"].ToString();
            //panel的宽度
            var bgWidth = jsonDataRoot.ContainsKey("bgWidth") ? float.Parse(jsonDataRoot["bgWidth"].ToString()) : 100;
            //panel的高度
            var bgHeight = jsonDataRoot.ContainsKey("bgHeight") ? float.Parse(jsonDataRoot["bgHeight"].ToString()) : 100;

            //panel的初始化位置
            if (jsonDataRoot.ContainsKey("pos"))
            {
                var drawPosArray = jsonDataRoot["pos"];
                initPos = new Vector2(float.Parse(drawPosArray[0].ToString()), float.Parse(drawPosArray[1].ToString()));
            }

            //对反坐标是否反转
            if (jsonDataRoot.ContainsKey("turnWhenNegative"))
            {
                // If parsing fails, TryParse sets turnWhenNegative to false.
                bool.TryParse(jsonDataRoot["turnWhenNegative"].ToString(), out turnWhenNegative);
            }

            // 设置pivot点
            Vector2 pivot = new Vector2(0, 1f);
            // The pivot starts at the top-left, (0, 1). Each pivotLayout entry only changes its
            // axis when it is one of the listed upper-case words.
            if (jsonDataRoot.ContainsKey("pivotLayout"))
            {
                var pivotLayoutArray = jsonDataRoot["pivotLayout"];
                var horizont = pivotLayoutArray[0].ToString();
                var vertical = pivotLayoutArray[1].ToString();
                if (horizont == "LEFT")
                {
                    pivot.x = 0;
                }
                else if (horizont == "CENTER")
                {
                    pivot.x = .5f;
                }
                else if (horizont == "RIGHT")
                {
                    pivot.x = 1f;
                }

                if (vertical == "TOP")
                {
                    pivot.y = 1f;
                }
                else if (vertical == "CENTER")
                {
                    pivot.y = .5f;
                }
                else if (vertical == "BOTTOM")
                {
                    pivot.y = 0f;
                }
            }

            // 加载资源
            var togglePrefab = Resources.Load<GameObject>(@"uGUI/Prefabs/LayerPanelToggle");
            // 创建Panel
            var bors = Resources.Load<GameObject>(@"uGUI/Prefabs/LayerPanel");
            // Instantiates the LayerPanel prefab and expects it to have a child named Root and a
            // Canvas.
            layerPanelObject = GameObject.Instantiate(bors);
            layerPanelObject.name = panelName;
            layerRoot = layerPanelObject.transform.FindChild("Root").gameObject;
            layerRoot.transform.localScale = Vector3.one;
            SetPos();

            // 初始化
            layerObject = layerPanelObject.GetComponent<Canvas>();
            layerObject.pixelPerfect = true;

            // Root is anchored to the top-left corner of its parent, which matches the negative y
            // set by SetPos.
            layerRRT = layerRoot.GetComponent<RectTransform>();
            layerRRT.anchorMin = new Vector2(0, 1);
            layerRRT.anchorMax = new Vector2(0, 1);
            layerRRT.pivot = pivot;

            // 放置背景
            this.layerSize = new Vector2(bgWidth, bgHeight);
            layerRRT.sizeDelta = layerSize;

            //创建背景图片
            GameObject backgroundPlane1 = new GameObject("背景1");
            backgroundPlane1.transform.SetParent(layerRoot.transform);
            backgroundPlane1.transform.localPosition = Vector3.zero;
            backgroundPlane1.transform.localScale = Vector3.one;

            WidgetImage image1 = backgroundPlane1.AddComponent<WidgetImage>();
            image1.color = new Color(0.415f, 0.839f, 0.462f);
            RectTransform imgrt1 = image1.GetComponent<RectTransform>();
            imgrt1.anchorMin = new Vector2(0, 1);
            imgrt1.anchorMax = new Vector2(0, 1);
            imgrt1.pivot = new Vector2(0, 1);
            imgrt1.sizeDelta = new Vector2(bgWidth, 45);

            // The second background starts 45 down and fills the rest. With bgHeight 300, it is
            // 255 high.
            GameObject backgroundPlane2 = new GameObject("背景2");
            backgroundPlane2.transform.SetParent(layerRoot.transform);
            backgroundPlane2.transform.localPosition = new Vector3(0, -45, 0);
            backgroundPlane2.transform.localScale = Vector3.one;

            WidgetImage image2 = backgroundPlane2.AddComponent<WidgetImage>();
            RectTransform imgrt2 = image2.GetComponent<RectTransform>();
            imgrt2.anchorMin = new Vector2(0, 1);
            imgrt2.anchorMax = new Vector2(0, 1);
            imgrt2.pivot = new Vector2(0, 1);
            imgrt2.sizeDelta = new Vector2(bgWidth, bgHeight - 45);
            image2.color = Color.white;

            // 放置layer的groups
            if (jsonDataRoot.ContainsKey("groups"))
            {
                var groups = jsonDataRoot["groups"];
                // Columns share the panel width equally. A width of 300 with 3 groups gives 100
                // per column.
                var groupWidth = layerSize.x / groups.Count;

                for (int i = 0; i < groups.Count; i++)
                {
                    int itemY = 50;
                    var group = groups[i].Inst_Object;

                    // 绘制图标
                    if (group.ContainsKey("icon"))
                    {
                        Sprite sprite = null;
                        Color imageColor = Color.black;
                        string imgType = string.Empty;
                        var imgUrl = group["icon"].ToString();

                        // Icons take one of three forms. "url@..." is downloaded, and the
                        // coroutine waits for it. "color@r,g,b" or "color@r,g,b,a" makes an empty
                        // sprite tinted with that colour, with alpha 1 when only three parts are
                        // given. Anything without "@" is loaded from Resources. Any other prefix
                        // before "@" leaves sprite null, so no icon is drawn.
                        if (imgUrl.IndexOf("@") != -1)
                        {
                            var stringSplit = imgUrl.Split('@');
                            if (stringSplit[0].ToLower() == "url")
                            {
                                WWW www = new WWW(stringSplit[1]);
                                yield return www;
                                Texture2D tex = www.texture;
                                // The sprite covers the whole downloaded texture, with a centred
                                // pivot.
                                sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                            }
                            else if (stringSplit[0].ToLower() == "color")
                            {
                                sprite = new Sprite();
                                imgType = "color";
                                sprite = new Sprite();
                                var colos = stringSplit[1].Split(',');
                                if (colos.Length == 4)
                                {
                                    imageColor = new Color(float.Parse(colos[0].ToString()), float.Parse(colos[1].ToString()), float.Parse(colos[2].ToString()), float.Parse(colos[3].ToString()));
                                }
                                else
                                {
                                    imageColor = new Color(float.Parse(colos[0].ToString()), float.Parse(colos[1].ToString()), float.Parse(colos[2].ToString()), 1);
                                }
                            }
                        }
                        else
                        {
                            sprite = Resources.Load<Sprite>(group["icon"].ToString());
                        }

                        if (sprite != null)
                        {
                            //创建图标
                            GameObject iconPlane = new GameObject(panelName);
                            iconPlane.transform.SetParent(layerRoot.transform);
                            // Each icon sits 10 units into its column and 7 down from the top, and
                            // is sized 32 by 32.
                            iconPlane.transform.localPosition = new Vector3(i * groupWidth + 10, -7, 0f);
                            iconPlane.transform.localScale = Vector3.one;

                            WidgetImage image = iconPlane.AddComponent<WidgetImage>();
                            image.overrideSprite = sprite;
                            RectTransform imgrt = image.GetComponent<RectTransform>();
                            imgrt.anchorMin = new Vector2(0, 1);
                            imgrt.anchorMax = new Vector2(0, 1);
                            imgrt.pivot = new Vector2(0, 1);
                            imgrt.sizeDelta = new Vector2(32, 32);

                            // Colour icons apply the parsed colour through ExternalColor on the
                            // WidgetImage.
                            if (imgType == "color")
                            {
                                image.ExternalColor = imageColor;
                            }
                        }
                    }

                    // 获取标签的字体颜色
                    Color fontColor = Color.black;
                    if (group.ContainsKey("fontColor"))
                    {
                        var fcolor = group["fontColor"];
                        if (fcolor.Count == 4)
                        {
                            fontColor = new Color(float.Parse(fcolor[0].ToString()), float.Parse(fcolor[1].ToString()), float.Parse(fcolor[2].ToString()), float.Parse(fcolor[3].ToString()));
                        }
                        else
                        {
                            fontColor = new Color(float.Parse(fcolor[0].ToString()), float.Parse(fcolor[1].ToString()), float.Parse(fcolor[2].ToString()));
                        }
                    }

                    // 绘制标签
                    if (group.ContainsKey("name"))
                    {
                        var title = group["name"].ToString();
                        // The label starts 32 units further right than the icon, clearing the
                        // icon's width. It is styled from the group's textConfig entry.
                        WidgetText text = JsonToUGUI.CreateText(title, group["textConfig"], layerRoot.transform);
                        text.transform.localPosition = new Vector3(i * groupWidth + 10 + 32, -5, 0f);
                        text.text = title;
                    }

                    // 绘制每个group里的list
                    if (group.ContainsKey("items"))
                    {
                        var items = group["items"];

                        // Only items that have a name get a toggle; other items are skipped.
                        for (int idx = 0; idx < items.Count; idx++)
                        {
                            var item = items[idx];

                            // 获取list每行的字体颜色
                            Color listFontColor = Color.black;
                            if (item.ContainsKey("fontColor"))
                            {
                                var fcolor = item["fontColor"];
                                if (fcolor.Count == 4)
                                {
                                    listFontColor = new Color(float.Parse(fcolor[0].ToString()), float.Parse(fcolor[1].ToString()), float.Parse(fcolor[2].ToString()), float.Parse(fcolor[3].ToString()));
                                }
                                else
                                {
                                    listFontColor = new Color(float.Parse(fcolor[0].ToString()), float.Parse(fcolor[1].ToString()), float.Parse(fcolor[2].ToString()));
                                }
                            }

                            // 绘制list选项
                            if (item.ContainsKey("name"))
                            {
                                var itemName = item["name"].ToString();
                                var toggle = (GameObject)Instantiate(togglePrefab);
                                toggle.transform.SetParent(layerRoot.transform);
                                var wt = toggle.GetComponent<Toggle>();
                                var trt = wt.GetComponent<RectTransform>();
                                trt.pivot = new Vector2(0, 1);
                                trt.anchorMin = new Vector2(0, 1);
                                trt.anchorMax = new Vector2(0, 1);
                                // Each toggle is 20 high and 10 narrower than its column.
                                trt.sizeDelta = new Vector2(groupWidth - 10, 20);
                                if (item.ContainsKey("initCmds"))
                                {
                                    var initCmds = item["initCmds"];
                                    if (initCmds != null)
                                    {
                                        // An item's initCmds run immediately while the panel is
                                        // built, before any toggle change.
                                        CommandManager.Instance.RunJson(initCmds);
                                    }
                                }
                                // The factory binds the current item and toggle into each
                                // listener. The listener reads the toggle's isOn, not its bool
                                // argument, to choose between checkCmds and unCheckCmds.
                                System.Func<JsonData, Toggle, UnityEngine.Events.UnityAction<bool>> makeListener = (jd, widgetToggle) => (bool a) =>
                                {
                                    if (widgetToggle.isOn)
                                    {
                                        if (jd.ContainsKey("checkCmds"))
                                        {
                                            var cmds = jd["checkCmds"];
                                            if (cmds != null)
                                            {
                                                CommandManager.Instance.RunJson(cmds);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (jd.ContainsKey("unCheckCmds"))
                                        {
                                            var cmds = jd["unCheckCmds"];
                                            if (cmds != null)
                                            {
                                                CommandManager.Instance.RunJson(cmds);
                                            }
                                        }
                                    }
                                };
                                wt.onValueChanged.AddListener(makeListener(item, wt));
                                // Rows start just below the 45-high header and step 25 apart: item
                                // 0 is at -45 and item 1 at -70.
                                var val = -(idx * 25 + 45);
                                trt.anchoredPosition = new Vector2(i * groupWidth + 10, val);
                                toggle.transform.localScale = Vector3.one;

                                //绘制list字体
                                Text text = toggle.transform.FindChild("Label").GetComponent<Text>();
                                // The prefab's Label child is styled from the item's textConfig,
                                // then moved 25 units to the right.
                                JsonToUGUI.UpdateText(text, item["textConfig"]);
                                var v2 = text.rectTransform.anchoredPosition;
                                v2.x = 25;
                                text.rectTransform.localPosition = v2;

                                text.text = itemName;

                                // Dictionary.Add throws on a duplicate key, so item names must be
                                // unique across all groups.
                                toggleDic.Add(itemName, wt);
                            }
                        }
                    }

                    itemY += 25;
                }
            }

            // The panel is moved under the scene object named uGUI only after all groups are laid
            // out.
            GameObject uGUI = GameObject.Find("uGUI");
            layerPanelObject.transform.SetParent(uGUI.transform);
            yield return null;
        }
    }
}
