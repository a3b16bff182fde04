/*
 * Draws a catalog panel docked to the right edge of the screen: a search box, a column of family
 * tabs and the selected family's genera and species. AddObject places each ClassInfo into the
 * Family with a matching name, or creates a new Family together with a UIFamilyHead tab. After
 * either path it reapplies the current icon size and search filter so the new entry matches what
 * is already shown. Icons download in coroutines, with at most five running at a time; further
 * requests wait in waitQueue until NextDownLoad starts them. Species and Genus reach the panel
 * through the static Instance to report clicks, presses, deletions and folding, and the panel
 * forwards these through its events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor
{
	public class CatalogPanel : GUIPanel
	{
		/// <summary>
		/// Icon sizes at or below this value switch every genus to list rows instead of grid cells
		/// (see SetIconSize).
		/// </summary>
		const float MIN_ICONSIZE = 30;
		const float MAX_ICONSIZE = 135;

		public delegate void SelectFamilyEevntHandler(int familyIdx, string familyName);
		public delegate void SpeciesEevntHandler(ClassInfo clrInfo, BundleObj obj);

		public event SelectFamilyEevntHandler SelectFamily;
		public event SpeciesEevntHandler ClickSpecies;
		public event SpeciesEevntHandler PressSpecies;
		public event SpeciesEevntHandler DeleteSpecies;


		/// <summary>
		/// Assigned in Awake, so it points at whichever CatalogPanel ran Awake last.
		/// </summary>
		public static CatalogPanel Instance { get; private set; }

		/// <summary>
		/// Prefix for the icon and tab-image URLs built in _DownloadIcon and _DownloadHeadIcon, so
		/// it must be set before those coroutines start.
		/// </summary>
		public string HostUrl { get; set; }

		/// <summary>
		/// Number of _DownloadIcon coroutines running now; DownloadIcon and NextDownLoad keep it at
		/// five or fewer.
		/// </summary>
		private int loadCount = 0;
		/// <summary>
		/// BundleObjs waiting for a free download slot, served first in, first out.
		/// </summary>
		private List<BundleObj> waitQueue = new List<BundleObj>();

		private List<Family> familyList = new List<Family>();
		/// <summary>
		/// Species currently held down. DrawGUI clears it on mouse-up, and OnClickSpecies replaces
		/// it.
		/// </summary>
		private Species pressSpecies;

		public GUISkin guiSkin;
		public Texture2D delCustomBtn;
		public Rect panelRect = new Rect(0, 0, 292, 600);
		public float border = 8;
		public int xCount = 1;
		
		public bool foldOther = true;
		public float iconSize = MIN_ICONSIZE;

		/// <summary>
		/// Placeholder shown in an empty, unfocused search box; SetSearchFilter treats it as no
		/// search.
		/// </summary>
		private string searchInput = Language.get("请输入搜索内容");
		/// <summary>
		/// Text currently in the search box, which may be the placeholder itself.
		/// </summary>
		private string searchText = string.Empty;

		private GUIStyle shadowT = new GUIStyle();
		private GUIStyle shadowR = new GUIStyle();


		/// <summary>
		/// Index of the visible family, used in both familyList and familyUIList.
		/// </summary>
		private int curTable = 0;
	
		/// <summary>
		/// 0 means list mode and 1 means icon mode; the value is saved under "UserSizeSetting".
		/// </summary>
		public int sizeSel = 0;
		/// <summary>
		/// One tab head per Family, added in the same call and the same order, so index i in both
		/// lists refers to the same family.
		/// </summary>
		private List<UIFamilyHead> familyUIList = new List<UIFamilyHead>();

		#region Unity
		void Awake()
		{
			Instance = this;

			// Starts at full screen height; CalculateRect recomputes the rect later.
			panelRect.height = Screen.height;
			panelHeight = (int)panelRect.height;
			panelWidth = (int)panelRect.width;

			guiSkin = Resources.Load<GUISkin>("GUI/CatalogTable/GUISkin");
			delCustomBtn = Resources.Load<Texture2D>("GUI/PrintScreen/Cancel");

			shadowT.normal.background = Resources.Load<Texture2D>("GUI/CatalogTable/Style/shadow_top");
			shadowR.normal.background = Resources.Load<Texture2D>("GUI/CatalogTable/Style/shadow_right");
		}

		// Use this for initialization
		void Start()
		{
			// A saved choice wins; otherwise icon mode is the default. Example: with no key,
			// sizeSel becomes 1, iconSize becomes 64 (above 30), and every genus draws a grid. Any
			// other saved value leaves iconSize unchanged.
			if (PlayerPrefs.HasKey("UserSizeSetting"))
			{
				sizeSel = PlayerPrefs.GetInt("UserSizeSetting", sizeSel);
			}
			else
			{
				sizeSel = 1;
			}

			switch (sizeSel)
			{
				case 0:
					iconSize = MIN_ICONSIZE;
					break;
				case 1:
					iconSize = 64;
					break;
			}
			SetIconSize();
		}
		#endregion





		#region Public
		public bool AddObject(string family, string genus, string species, string id, bool newFamily)
		{
			return AddObject(new ClassInfo(family, genus, species, id), newFamily);
		}

		/// <summary>
		/// offset becomes speciesOffset, which Genus.Add uses to insert counted back from the end.
		/// Example: offset -1 with three species inserts at index 2.
		/// </summary>
		public bool AddObject(string family, string genus, string species, string id, int offset, bool newFamily)
		{
			var v = new ClassInfo(family, genus, species, id);
			v.speciesOffset = offset;
			return AddObject(v, newFamily);
		}

		/// <summary>
		/// With newFamily false, the first family whose name matches takes the entry, and the
		/// Family's result is returned (false for a duplicate id). With newFamily true, or when no
		/// family matches, a new tab and Family are created even if a family of that name already
		/// exists, and true is returned.
		/// </summary>
		public bool AddObject(ClassInfo clsInfo, bool newFamily)
		{
			if (!newFamily)
			{
				for (var i = 0; i < familyList.Count; i++)
				{
					if (familyList[i].GetFamilyName() == clsInfo.family)
					{
						var v = familyList[i].Add(clsInfo,i);
						SetIconSize();
						SetSearchFilter(searchText);
						return v;
					}
				}
			}
				
			// The tab head is created in the same step as the Family so both lists grow together.
			CreateNewFamilyHead(clsInfo.family);
			// Count before the add is the new family's index, which is stored into FamilyIndex.
			familyList.Add(new Family(clsInfo.family,clsInfo,familyList.Count));
			SetIconSize();
			SetSearchFilter(searchText);
			return true;
		}

		public void RemoveObject(string family, string genus)
		{
			RemoveObject(family, genus, string.Empty, string.Empty);
		}

		public void RemoveObject(string family, string genus, string species)
		{
			RemoveObject(family, genus, species, string.Empty);
		}

		/// <summary>
		/// Every family with the matching name is asked to remove the entry. Genus.Remove clears
		/// the whole genus when species is empty and otherwise matches by species name, so id is
		/// not used for matching.
		/// </summary>
		public void RemoveObject(string family, string genus, string species, string id)
		{
			var cur = new ClassInfo(family, genus, species, id);
			for (var i = 0; i < familyList.Count; ++i)
			{
				if (familyList[i].GetFamilyName() == cur.family)
				{
					familyList[i].Remove(cur);
				}
			}
		}

		/// <summary>
		/// curTable is not reset here; DrawGUI and DrawItemList return early while no families
		/// exist.
		/// </summary>
		public void Clear()
		{
			familyList.Clear();
			familyUIList.Clear();
		}

		/// <summary>
		/// An out-of-range idx returns false and leaves curTable unchanged. Otherwise the selection
		/// is stored and SelectFamily is raised.
		/// </summary>
		public bool ActiveTable(int idx)
		{
			if (idx < 0 || idx >= familyList.Count)
				return false; 

			curTable = idx;
			if (SelectFamily != null)
			{
				SelectFamily(curTable, familyList[curTable].GetFamilyName());
			}

			return true;
		}
		#endregion





		#region Data
		/// <summary>
		/// Custom objects are guarded by the ready and request flags, so each one is fetched at
		/// most once. Other types have no such guard here.
		/// </summary>
		public void DownloadIcon(BundleObj obj)
		{
			if (obj.type == BundleType.Custom)
			{
				if (obj.ready || obj.request)
				{
					return;
				}

				obj.request = true;
			}

			// Starts at most five coroutines at once; the sixth request and later ones wait in the
			// queue.
			if (loadCount < 5)
			{
				StartCoroutine(_DownloadIcon(obj));
				loadCount++;
			}
			else
			{
				waitQueue.Add(obj);
			}
		}

		/// <summary>
		/// For non-custom objects the URL is HostUrl/id.png?v=version, for example "H/a1.png?v=3".
		/// On error it retries without the query string. For custom objects id is the full URL, and
		/// the retry falls back to the HostUrl form.
		/// </summary>
		private IEnumerator _DownloadIcon(BundleObj obj)
		{
			string iconType = "png";
			string url = HostUrl + "/" + obj.id + "." + iconType + "?v=" + obj.version;
			if (obj.type == BundleType.Custom)
			{
				url = obj.id;
			}
			WWW www = new WWW(url);
			yield return www;
			if (!string.IsNullOrEmpty(www.error))
			{
				url = HostUrl + "/" + obj.id + "." + iconType;
				www = new WWW(url);
				yield return www;
			}
			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogError("ClassTable: _DownloadIcon " + obj.id + ":" + www.error);
			}
			else
			{
				Texture2D sizeTex = www.texture;
				Texture2D tex = new Texture2D(sizeTex.width, sizeTex.height, TextureFormat.ARGB32, false);
				Destroy(sizeTex);
				www.LoadImageIntoTexture(tex);

				obj.icon = tex;

				if (obj.type == BundleType.Custom)
				{
					obj.texture = tex;
					obj.ready = true;
					// The text after the last dot picks the shader: "png" gets Transparent/Diffuse
					// and anything else gets Diffuse. An id with no dot gives LastIndexOf -1, so
					// the whole id is compared.
					string suffix = obj.id.Substring(obj.id.LastIndexOf(".") + 1);
					string shaderName = suffix == "png" ? "Transparent/Diffuse" : "Diffuse";

					obj.material = new Material(Shader.Find(shaderName));
					obj.material.mainTexture = obj.texture;
					obj.OnTextureChange(BundleState.Complete, www.progress, string.Empty);
				}
				www.Dispose();
			}
			// Decremented on both success and failure so the slot is always freed before the queue
			// is drained.
			loadCount--;

			NextDownLoad(obj);
		}

		private void NextDownLoad(BundleObj obj)
		{
			// Fills every free slot from the front of the queue and stops when the queue is empty.
			while (loadCount < 5)
			{
				if (waitQueue.Count > 0)
				{
					StartCoroutine(_DownloadIcon(waitQueue[0]));
					waitQueue.RemoveAt(0);
					loadCount++;
				}
				else
				{
					break;
				}
			}
		}

		#endregion

		#region GUI
		/// <summary>
		/// Anchors the panel to the right edge, below MainPanel's height when MainPanel exists.
		/// rcPanel is the rect that DrawGUI reads.
		/// </summary>
		public override void CalculateRect()
		{
			float minY = 0.0f;
			if(MainPanel.Instance)
				minY = MainPanel.Instance.PanelRect.height;

			panelRect = new Rect(Screen.width - panelRect.width, minY, panelRect.width, Screen.height - minY);
			panelHeight = (int)panelRect.height;
			panelWidth = (int)panelRect.width;
			rcPanel = panelRect;
		}

		public override void DrawGUI()
		{
			if (familyList.Count <= 0)
				return;

			GUI.skin = guiSkin;


			GUI.Box(new Rect(0, 0, rcPanel.width, rcPanel.height), "");

			if(familyList.Count == 0){ return; }
			
			// Inset by border on the left, top and bottom, but not on the right.
			Rect dockRect = new Rect(border, border,
			                         rcPanel.width - border, rcPanel.height - border * 2);
			float height = 0;

			//Shadow
			GUI.Box(new Rect(0, 0, rcPanel.width, 4),string.Empty,shadowT);
			// The right shadow sits over the 53-pixel tab column.
			GUI.Box(new Rect(border + dockRect.width - 53, 0, 53, rcPanel.height),
			        string.Empty,shadowR);

			//text input
			float searchHeight = 47;
			int padding = 25;
			// Narrower than the dock by 75 pixels, which leaves room for the tab column on the
			// right.
			Rect searchRect = new Rect(dockRect.x, dockRect.y + height - 4,
			                           dockRect.width - padding * 3, searchHeight);
			DrawSearchBox(searchRect);
			height += searchHeight;

			//tabels column
			float tbWidth = 53;
			float btHeight = 56;
			// The tab column grows by 56 pixels for each family.
			Rect tabHeadRect = new Rect(dockRect.x + dockRect.width - tbWidth,
			                            dockRect.y,
			                            tbWidth,
			                            btHeight * familyList.Count);
			DrawTableHead(tabHeadRect);

			

			//tabels class
			height = searchHeight ;
			// A background box is drawn first, then the active family's list in the same rect.
			Rect tableRect = new Rect(dockRect.x, dockRect.y + height,
			                          dockRect.width - tbWidth - border, dockRect.height - height);
			GUI.Box(tableRect,string.Empty);
			tableRect = new Rect(dockRect.x, dockRect.y + height,
			                     dockRect.width - border - tbWidth, dockRect.height - height);
			DrawItemList(tableRect);


			//pressing mouse
			if (pressSpecies != null && Input.GetMouseButtonUp(0))
			{
				// Releasing the mouse clears the held species, so the next press raises
				// OnClickSpecies again.
				pressSpecies.Press = false;
				pressSpecies = null;
			}
		}

		/// <summary>
		/// At 30 or below, genera switch to 22-pixel list rows; above that, each grid cell is
		/// iconSize square.
		/// </summary>
		private void SetIconSize()
		{
			bool showIcon = true;
			if (iconSize <= MIN_ICONSIZE)
			{
				showIcon = false;
			}
			
			for (var i = 0; i < familyList.Count; i++)
			{
				familyList[i].SetIconSize(iconSize, showIcon);
			}
		}

		/// <summary>
		/// The placeholder counts as an empty search. The text is split on space, comma and
		/// semicolon, and empty pieces are dropped. Example: "oak, pine" becomes ["oak","pine"],
		/// and an empty string gives an empty array, which shows everything.
		/// </summary>
		public void SetSearchFilter(string searchText)
		{
			if (searchText == searchInput)
			{
				searchText = string.Empty;
			}
			string[] searchRules = searchText.Split(new string[] { " ", ",", ";" }, System.StringSplitOptions.RemoveEmptyEntries);
			for (var i = 0; i < familyList.Count; i++)
			{
				familyList[i].SetSearchFilter(searchRules);
			}
		}

		/// <summary>
		/// ClickSpecies fires first. Then the previously held species is released and the new one
		/// is stored until mouse-up.
		/// </summary>
		public void OnClickSpecies(ClassInfo clrInfo, BundleObj obj,Species press)
		{
			if (ClickSpecies != null)
			{
				ClickSpecies(clrInfo, obj);
			}

			if (pressSpecies != null)
			{
				pressSpecies.Press = false;
			}

			pressSpecies = press;
		}

		public void OnPressSpecies(ClassInfo clrInfo, BundleObj obj)
		{
			if (PressSpecies != null)
			{
				PressSpecies(clrInfo, obj);
			}
		}

		/// <summary>
		/// The event fires before removal, so handlers still see the entry. Only the first family
		/// with a matching name is searched.
		/// </summary>
		public void OnDeleteSpecies(ClassInfo clrInfo, BundleObj obj)
		{
			if (DeleteSpecies != null)
			{
				DeleteSpecies(clrInfo, obj);
			}

			for (var i = 0; i < familyList.Count; i++)
			{
				if (familyList[i].GetFamilyName() == clrInfo.family)
				{
					familyList[i].Remove(clrInfo);
					break;
				}
			}
		}
		#endregion

		#region
		private void CreateNewFamilyHead(string title)
		{
			UIFamilyHead head = new UIFamilyHead(title);
			familyUIList.Add(head);

            // The style is filled in asynchronously, so the tab can draw without images until the
            // downloads finish.
            StartCoroutine(_DownloadHeadIcon(title, head.headStyle));
		}

		/// <summary>
		/// Loads three images for the tab: _a sets normal and onActive, _b sets hover, and _c sets
		/// active and onNormal. A failed image is logged, its states stay unset, and the remaining
		/// images are still tried.
		/// </summary>
		IEnumerator _DownloadHeadIcon(string title,GUIStyle style){

			string iconType = "png";
			string[] url= new string[3] {HostUrl + "/ClsIcon_" + title + "_a." + iconType,
				HostUrl + "/ClsIcon_" + title + "_b." + iconType,
					HostUrl + "/ClsIcon_" + title + "_c." + iconType
			};
			int i = 0;

			while (i <3)
			{
				WWW www = new WWW(url[i]);
				yield return www;
				if (!string.IsNullOrEmpty(www.error))
				{
					Debug.Log("head icon url : " + url[i]);
					Debug.LogError("ClassTable: _DownloadHeadIcon :" + www.error);
				}
				else
				{
					Texture2D icon = www.texture;

					{
						switch (i)
						{
							case 0:
							{
								
								style.normal.background = icon;
								
								style.onActive.background = icon;
								
								break;
							}
							case 1:
							{
								style.hover.background = icon;
								break;
							}
							case 2:
							{
								
								style.active.background = icon;
								
								style.onNormal.background = icon;
								break;
							}
						}
					}

					www.Dispose();
				}
				++i;
			}
		}
		#endregion
		
		private void DrawTableHead(Rect rect)
		{
			string[] headDrop = new string[familyUIList.Count];
			string[] headTips = new string[familyUIList.Count];
			GUIStyle[] styles = new GUIStyle[familyUIList.Count];
			for(int i=0;i<familyUIList.Count;++i){
				styles[i] = familyUIList[i].headStyle;
			}
			// Labels and tooltips are empty arrays. A new selection raises SelectFamily, using -1
			// and an empty name when the index is past the end of familyList.
			int newSel = GUIX.SelectionGrid(rect, curTable, headDrop, styles, headTips, xCount, 0);
			if (newSel != curTable)
			{
				curTable = newSel;
				if (SelectFamily != null)
				{
					if (familyList.Count <= curTable)
					{
						SelectFamily(-1, string.Empty);
					}
					else
					{
						SelectFamily(curTable, familyList[curTable].GetFamilyName());
					}
				}
			}
			if (TooltipPanel.Instance)
			{
				TooltipPanel.Instance.ToolTip = GUI.tooltip.ToString();
			}
		}

		/// <summary>
		/// Shows the placeholder while the box is empty and unfocused, and hides it on focus. The
		/// cursor color is set to gray for the text field and restored afterwards. Input is limited
		/// to 30 characters with line breaks removed. The filter is reapplied only when the text
		/// changes.
		/// </summary>
		private void DrawSearchBox(Rect rect)
		{
			Color bc = GUI.skin.settings.cursorColor;
			GUI.skin.settings.cursorColor = Color.gray;

			//bkg
			GUI.Box(rect, "",guiSkin.customStyles[0]);

			//search icon
			if (searchText.Equals(searchInput))
			{
				guiSkin.customStyles[2].normal.textColor = new Color(0.4f, 0.4f, 0.4f);
			}
			else
			{
				guiSkin.customStyles[2].normal.textColor = new Color(0.2f, 0.2f, 0.2f);
			}
			float iconSize = 20;
			GUI.Box(new Rect(rect.x, rect.y + (rect.height - iconSize) / 2, iconSize, iconSize), "",guiSkin.customStyles[1]);

			//search input
			GUI.SetNextControlName("SearchText");
			string tmpTxt = GUI.TextField(new Rect(rect.x + 25, rect.y+10,
			                                       rect.width - 25 - 35, 25), searchText, 30,guiSkin.customStyles[2]);
			// The placeholder swap happens only during the Repaint event.
			if (Event.current.type == UnityEngine.EventType.Repaint)
			{
				if (GUI.GetNameOfFocusedControl() == "SearchText")
				{
					if (tmpTxt == searchInput)
					{
						tmpTxt = string.Empty;
					}
				}
				else
				{
					if (tmpTxt == string.Empty)
					{
						tmpTxt = searchInput;
					}
				}
			}
			GUI.skin.settings.cursorColor = bc;


			//remove line breaks
			tmpTxt = tmpTxt.Replace("\n", "").Replace("\r","");

			//clear text
			if (!tmpTxt.Equals(string.Empty) && !tmpTxt.Equals(searchInput))
			{
				// The clear button appears only when the box holds real text, not the placeholder.
				if (GUI.Button(new Rect(rect.x + rect.width-15, rect.y + 20,
				                        11, 11), "",guiSkin.customStyles[3]))
				{
					tmpTxt = string.Empty;
				}
			}

			//start search
			if (tmpTxt != searchText)
			{
				searchText = tmpTxt;

				if (searchText.Equals(searchInput))
				{
					SetSearchFilter(string.Empty);
				}
				else
				{
					SetSearchFilter(searchText);
				}
			}

		}

		private void DrawItemList(Rect rect)
		{
			//fix index exception
			if (curTable >= familyList.Count)
				return;

			familyList[curTable].OnDraw(rect);
		}

		/// <summary>
		/// Toggles between list and icon mode. Icon mode here sets iconSize to 90, and the choice
		/// is saved to PlayerPrefs.
		/// </summary>
		private void DrawShowType(Rect rect)
		{
			string[] drop = new string[2];
			string[] tips = new string[2] { Language.get("列表显示"), Language.get("图标显示") };
			GUIStyle[] gs = new GUIStyle[2] { guiSkin.customStyles[4], guiSkin.customStyles[5] };

			int newSel = GUIX.SelectionGrid(rect, sizeSel, drop, gs, tips, 2, 3);
			
			if (newSel != sizeSel)
			{
				sizeSel = newSel;
				switch (sizeSel)
				{
					case 0: 
						iconSize = MIN_ICONSIZE;
						break; 
					case 1: 
						iconSize = 90;
						break;
				}
				SetIconSize();

				PlayerPrefs.SetInt("UserSizeSetting", sizeSel);
			}

			if (TooltipPanel.Instance)
			{
				TooltipPanel.Instance.ToolTip = GUI.tooltip.ToString();
			}
		}
	
		/// <summary>
		/// Folds every genus in the visible family except the one named mask. Genus.OnDraw calls
		/// this when a genus opens.
		/// </summary>
		public void FoldAll(string mask)
		{
			familyList[curTable].FlodAll(mask);
		}

		/// <summary>
		/// Draws the background texture of custom style 8 over the focused species.
		/// </summary>
		public void DrawForcusMask(Rect rect)
		{
			GUI.DrawTexture(rect, guiSkin.customStyles[8].normal.background);
		}

	}


}
