/*
 * Builds a property-list panel with buttons from the placemark template named "默认模版4". Start
 * begins the CreatePanel coroutine and then hides the panel. Deactivating the object stops its
 * coroutines, so OnEnable restarts the same enumerator, which resumes an unfinished build (for
 * example one waiting on an image download) when the panel is shown. CreatePanel sizes the root
 * and background, orders the "showMapping" entries by sortOrder, creates one prop-list widget and
 * any number of buttons, and wires each button to send a JSON command. The SetValues and
 * DefaultValues overloads forward to the prop-list widget and do nothing until it exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dranonor
{
    public class PropListPanel : MonoBehaviour
    {
        public RectTransform Root;
        public Image bg;
        public Text title;
        public Sprite spriteDefault;
        public Sprite spriteClick;

        private WidgetPropList widgetPropList;
        private WidgetPropList wPropList;

        public Color clickedColor= new Color(86 / 255f, 170 / 255f, 95 / 255f, 1);
        public Color unclickedColor = new Color(106 / 255f, 214 / 255f, 118 / 255f, 1);

        List<WidgetText> TextDictList=new List<WidgetText>();
        List<WidgetButton> WidgetButtonList = new List<WidgetButton>();
        /// <summary>
        /// Stored as a Vector3 whose z stays 0; only x and y are written, in SetPresetPos.
        /// </summary>
        Vector3 presetPos = Vector2.zero;
        private IEnumerator createPanelRoutine;

        public static PropListPanel Instance { get; private set; }

        void Awake()
        {
            Instance = this;
        }

        void OnEnable()
        {
            if (createPanelRoutine != null)
            {
                StartCoroutine(createPanelRoutine);
            }
        }

        // Use this for initialization
        void Start()
        {
            createPanelRoutine = CreatePanel();
            StartCoroutine(createPanelRoutine);
            Show(false);
            spriteDefault = Resources.Load<Sprite>("uGUI/PropListPanel/不按下");
            spriteClick = Resources.Load<Sprite>("uGUI/PropListPanel/按下");
        }
        

        public void Show(bool bol)
        {
            gameObject.SetActive(bol);
        }

        public void SetTitle(string t)
        {
            title.text = t;
        }

        public void SetPresetPos(Vector3 pos)
        {
            presetPos.x = pos.x;
            // The y sign is flipped: an input of (120, 40) gives an anchored position of (120,
            // -40).
            presetPos.y = -pos.y;
            Root.anchoredPosition = presetPos;
        }

        public List<WidgetButton> GetButtons()
        {
            return WidgetButtonList;
        }

        /// <summary>
        /// Buttons are kept in creation order. Indices at or beyond count are hidden and the rest
        /// are shown, so 0 hides all of them and a count larger than the list shows all of them.
        /// </summary>
        public void SetButtonCount(int count)
        {
            for (int i = 0; i < WidgetButtonList.Count;i++)
            {
                if(i>=count)
                {
                    WidgetButtonList[i].gameObject.SetActive(false);
                }
                else
                {
                    WidgetButtonList[i].gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// buttonIdx must be a valid index into the button list, otherwise the indexer throws.
        /// Object here is UnityEngine.Object, so the null check also treats a destroyed button as
        /// null.
        /// </summary>
        public void SetProperty(int buttonIdx,string property, LitJson.JsonData value)
        {
            Object obj = WidgetButtonList[buttonIdx];
            if (obj != null)
            {
                object obj2 = Util.GetValueByJsonData(value);
                Util.SetPropertyByPath(obj, property, obj2);
            }
        }
        
		public void SetValues(LitJson.JsonData jd)
		{
			if (wPropList != null)
			{
				wPropList.SetValues(jd);			
			}
		}

		public void SetValues(Dictionary<string, string> dict)
		{
			if (wPropList != null)
			{
				wPropList.SetValues(dict);			
			}
		}

		public void SetValues(List<string> values)
		{
			if (wPropList != null)
			{
				wPropList.SetValues(values);			
			}
		}

		public void DefaultValues()
		{
			if (wPropList != null)
			{
				wPropList.DefaultValues();			
			}
		}

		/// <summary>
		/// Bubble-sorts the mapping entries in ascending sortOrder. An entry with no sortOrder, or
		/// one that does not parse, counts as 0. Entries are swapped only when one is strictly
		/// greater, so ties keep their original order. For example, a(2), b(no key), c(1) becomes
		/// b, c, a.
		/// </summary>
		List<KeyValuePair<string, LitJson.JsonData>> SortJsonData(LitJson.JsonData obj)
		{

			List<KeyValuePair<string, LitJson.JsonData>> mappingList = new List<KeyValuePair<string, LitJson.JsonData>>();
			foreach (KeyValuePair<string, LitJson.JsonData> mapping in obj.Inst_Object)
			{
				mappingList.Add(mapping);
			}

			for (int i = 0; i < mappingList.Count; i++)
			{
				for (int j = 0; j < mappingList.Count - 1 - i; j++)
				{
					IDictionary<string, LitJson.JsonData> framentIDic1 = mappingList[j].Value.Inst_Object;
					int sortOrder1 = 0;
					if (framentIDic1.ContainsKey("sortOrder"))
					{
						int.TryParse(framentIDic1["sortOrder"].ToString(), out sortOrder1);				
					}

					IDictionary<string, LitJson.JsonData> framentIDic2 = mappingList[j + 1].Value.Inst_Object;
					int sortOrder2 = 0;
					if (framentIDic2.ContainsKey("sortOrder"))
					{
						int.TryParse(framentIDic2["sortOrder"].ToString(), out sortOrder2);				
					}

					if (sortOrder1 > sortOrder2)
					{
						KeyValuePair<string, LitJson.JsonData> tempKV = mappingList[j];
						mappingList[j] = mappingList[j + 1];
						mappingList[j + 1] = tempKV;
					}
				}
			}
			return mappingList;
		}
        /// <summary>
        /// 创建panel
        /// </summary>
        /// <returns></returns>
        IEnumerator CreatePanel()
        {
			// A missing template ends the coroutine at once, which leaves the panel without
			// widgets.
			LitJson.JsonData templateJson = PlacemarkManager.Instance.PlacemarkTemplate["默认模版4"];
            if (templateJson == null)
            {
                yield break;
            }

            // A missing size defaults to 100. A size that is present but not numeric makes
            // float.Parse throw, which ends the coroutine.
            float bgWidth = templateJson.ContainsKey("bgWidth") ? float.Parse(templateJson["bgWidth"].ToString()) : 100;
            float bgHeight = templateJson.ContainsKey("bgHeight") ? float.Parse(templateJson["bgHeight"].ToString()) : 100;

            Vector2 size = new Vector2(bgWidth, bgHeight);
            Root.sizeDelta =size;
            bg.rectTransform.sizeDelta = size;
            if (templateJson.ContainsKey("showMapping"))
            {
				List<KeyValuePair<string, LitJson.JsonData>> mappingList = SortJsonData(templateJson["showMapping"]);

				for(int i=0;i<mappingList.Count;i++)
				{
					KeyValuePair<string, LitJson.JsonData> mapping = mappingList[i];
					string key = mapping.Key.ToString();
					LitJson.JsonData values = mapping.Value;

					string elementType = values["type"].ToString();

					// If several entries have type "PropList", the field keeps the last one
					// created.
					if (elementType.Equals("PropList"))
					{
						wPropList = JsonToUGUI.CreatePropList(key, values, Root.transform);
					}


					if (elementType.Equals("button"))
					{
						List<Sprite> sprites = new List<Sprite>();
						if (values.ContainsKey("images"))
						{
							LitJson.JsonData images = values["images"];
							for (int btnIdx = 0; btnIdx < images.Count;btnIdx++)
							{
								Sprite sprite = null;
								string imgUrl = images[btnIdx].ToString();
								// An entry of the form "url@address" is downloaded, and the
								// coroutine yields once per frame until the download is done. An
								// entry with any other prefix before "@" produces no sprite.
								// Entries without "@" are loaded from Resources. Images that yield
								// no sprite are skipped.
								if (imgUrl.IndexOf("@") != -1)
								{
									string[] stringSplit = imgUrl.Split(new char[] { '@' });
									if (stringSplit[0].ToLower() == "url")
									{
										WWW www = new WWW(stringSplit[1]);
										while (!www.isDone)
										{
											yield return null;
										}
										Texture2D tex = www.texture;
										sprite = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
									}
								}
								else
								{
									sprite = Resources.Load<Sprite>(imgUrl);
								}
								if (sprite != null)
								{
									sprites.Add(sprite);
								}
							}
						}
						// When no image produced a sprite, null is passed instead of an empty
						// list.
						WidgetButton wButton = JsonToUGUI.CreateButton(key, sprites.Count == 0 ? null : sprites, values, Root.transform);
						WidgetButtonList.Add(wButton);
						// The listener captures the button's name, not the button itself. When
						// clicked, it searches the list and sends one command for every button
						// with that name. ExternalText is placed into the JSON string unescaped,
						// so it must contain no quotes or backslashes for the command to parse.
						System.Func<string, UnityEngine.Events.UnityAction> func = (buttonName) =>
						{
							return () =>
							{
								for (int i2 = 0; i2 < WidgetButtonList.Count; ++i2)
								{
									if (WidgetButtonList[i2].name == buttonName)
									{
										CommandManager.Instance.RunJson("{\"cmd\":\"ChangePropListPanelItems\",\"items\":[\"" + WidgetButtonList[i2].ExternalText + "\"],\"state\":\"clicked\"}");
									}
								}
							};
						};
						wButton.onClick.AddListener(func(wButton.name));
					}
				}           
            }
        }
    }
}
