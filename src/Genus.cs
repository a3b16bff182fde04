/*
 * Draws one genus as a foldable header over its species, shown either in a grid or in list rows
 * inside a scroll view. SetSearchFilter sets canShow and showElemCount, and the layouts use these
 * to size the scroll content. CatalogPanel.AddObject reapplies the filter after every add, which
 * keeps these values current. Opening a genus asks the panel to fold the family's other genera.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor
{
	class Genus
	{
		enum ShowMode
		{
			List,
			Grid
		}
		string family;
		string genus;
		List<Species> speciesList;


		/// <summary>
		/// Genera start folded, except the one created at index 0.
		/// </summary>
		bool fold = true;
		private Species forcusSpecies;

		float height;

		/// <summary>
		/// headSize is the header height; elemSize is the grid cell size or list row height.
		/// </summary>
		float headSize = 30.0f;

		float elemSize = 50;

		float border = 1.0f;
		/// <summary>
		/// Vertical gap below each grid cell; ShowGrid overwrites it with the horizontal spacing on
		/// every draw.
		/// </summary>
		float titleH = 22;

		ShowMode showMode;

		private bool canShow = true;
		private int showElemCount;

		#region 
		private Vector2 scrollPos = Vector2.zero;
		#endregion
		public Genus(string family,string genus)
		{
			this.family = family;
			this.genus = genus;
			speciesList = new List<Species>();
		}

		public Genus(string family, string genus, ClassInfo clsInfo, int idx)
		{
			this.family = family;
			this.genus = genus;

			speciesList = new List<Species>();

			if (clsInfo.family == family && clsInfo.genus == genus)
			{
				clsInfo.GenusyIndex = idx;
				Species species = new Species(clsInfo,0);
				speciesList.Add(species);
			}
			if (idx == 0)
			{
				fold = false;
			}
		}


		/// <summary>
		/// A duplicate id is rejected. An offset of 0 appends the species. Otherwise it is inserted
		/// at Count + offset and every species is renumbered. Example: Count 4 and offset -2 insert
		/// at 2. The resulting index must lie within 0..Count, or List.Insert throws.
		/// </summary>
		public bool Add(ClassInfo clsInfo, int idx)
		{
			if (clsInfo.family != family || clsInfo.genus != genus)
			{
				return false;
			}
			for (var i = 0; i < speciesList.Count; i++)
			{
				if (speciesList[i].GetSpeciesID() == clsInfo.id)
				{
					return false;
				}
			}
			if (clsInfo.speciesOffset == 0)
			{
				clsInfo.GenusyIndex = idx;
				speciesList.Add(new Species(clsInfo,speciesList.Count));
			}
			else
			{
				clsInfo.GenusyIndex = idx;
				int newIdx = speciesList.Count + clsInfo.speciesOffset;
				speciesList.Insert(newIdx, new Species(clsInfo, newIdx));
				for (var i = 0; i < speciesList.Count; i++)
				{
					ClassInfo v = speciesList[i].GetClassInfo();
					v.SpeciesIndex = i;
				}
			}

			return true;
		}

		/// <summary>
		/// An empty species name clears the genus. Otherwise every species with that name is
		/// removed and the rest are renumbered from 0.
		/// </summary>
		public bool Remove(ClassInfo clsInfo)
		{
			if (clsInfo.family != family || clsInfo.genus != genus)
			{
				return false;
			}

			if (string.IsNullOrEmpty(clsInfo.species))
			{
				speciesList.Clear();
				return true;
			}

			for (var i = speciesList.Count - 1; i >= 0; i--)
			{
				if (speciesList[i].GetSpeciesName() == clsInfo.species)
				{
					speciesList.RemoveAt(i);
				}
			}

			for (var i = 0; i < speciesList.Count; i++)
			{
				ClassInfo v = speciesList[i].GetClassInfo();
				v.SpeciesIndex = i;
			}

			return true;
		}

		public float HeadSize
		{
			get { return headSize; }
			set { headSize = value; }
		}

		public float Border
		{
			get { return border; }
			set { border = value; }
		}

		//Gird Size
		public void SetIconSize(float iconSize,bool grid)
		{
			if (!grid)
			{
				elemSize = 22;
			}
			else
			{
				elemSize = iconSize;
			}
			showMode = grid ? ShowMode.Grid : ShowMode.List;
		}
		
		/// <summary>
		/// A hidden genus draws nothing and returns rect unchanged; otherwise rect is moved down by
		/// the header and the open content.
		/// </summary>
		public Rect OnDraw(Rect rect, int idx,int count)
		{
			height = 0;

			Rect outRect = rect;

			if (canShow)
			{
				Rect headRect = new Rect(rect.x , rect.y, rect.width, headSize);

				bool show = GUI.Toggle(headRect, !fold, genus);
				if (show == fold)
				{
					fold = !fold;
					if (!fold)
					{
						CatalogPanel.Instance.FoldAll(genus);
					}
				}

				outRect.y += headSize;
				height += headSize;
				
				if (!fold)
				{
					// The space available for the content is the panel height minus one header for
					// each genus in the family.
					float tHeight = rect.height - count*headSize;
					int border = 4;
					Rect showRect = new Rect(rect.x + border, rect.y + headSize, rect.width - border*2, tHeight);

					if (showMode == ShowMode.Grid)
					{
						tHeight = ShowGrid(showRect);
					}
					else
					{
						tHeight = ShowList(showRect);
					}

					
					outRect.y += tHeight;
					height += tHeight;
				}
			}
			return outRect;
		}

		private float ShowGrid(Rect rect)
		{
			int offSetY = 5;
			// "row" is the number of cells across and "column" the number of lines. Example: width
			// 200, border 1, elemSize 64 gives row = floor(199/65) = 3, and 7 visible species give
			// column 3.
			int row = Mathf.FloorToInt((rect.width - border) / (elemSize + border));
			int column = Mathf.CeilToInt((float)showElemCount/ (float)row);
			
			float height = column * (elemSize + titleH) + border + offSetY;

			Rect showRect = rect;
			int scrollBar = 8;
			float showWidth = showRect.width;
			float cacheH = height;
			// Content taller than the area is clipped to the area's height, and 8 pixels of width
			// are given up for the scrollbar.
			if (height > rect.height)
			{
				height = rect.height;
				showWidth -= scrollBar;
			}

			Rect rect2 = new Rect(0, 0, showWidth, cacheH);
			scrollPos = GUI.BeginScrollView(showRect, scrollPos, rect2);

			// Spreads the leftover width evenly across row+1 gaps. Example: showWidth 200 with 3
			// cells of 64 gives (200-192)/4 = 2.
			float tempBorder = (showWidth - elemSize * row) / (row + 1);

			int x = (int) (0 + tempBorder);
			int y = (int) (0 + border) + offSetY;
			int curRow = 0;
			int curCnt = 0;
			titleH = tempBorder;
			for (var i = 0; i < speciesList.Count; i++)
			{
				Rect speRect = new Rect(x + (elemSize + tempBorder)*curRow, y + (elemSize + titleH)*curCnt, elemSize, elemSize);

				var drawRet = speciesList[i].OnDraw(speRect, false, titleH);
				// Filtered-out species return false and take no cell, so visible ones pack
				// together.
				if (drawRet)
				{
					if (++curRow >= row)
					{
						curCnt++;
						curRow = 0;
					}

					// Keeps focus on one species: the newly focused species clears the previous
					// one.
					if (speciesList[i].Forcus)
					{
						if(forcusSpecies != null)
							forcusSpecies.Forcus = false;
						forcusSpecies = speciesList[i];
						forcusSpecies.Forcus = true;
					}
				}
			}

			GUI.EndScrollView();

			return height;
		}

		private float ShowList(Rect rect)
		{
			// One row of elemSize height for each visible species.
			float height = elemSize * showElemCount;

			Rect showRect = rect;
			int scrollBar = 8;

			float showWidth = showRect.width;
			float cacheH = height;

			if (height > rect.height)
			{
				height = rect.height;
				showWidth -= scrollBar;
			}

			Rect rect2 = new Rect(0, 0, showWidth, cacheH);
			scrollPos = GUI.BeginScrollView(showRect, scrollPos, rect2);

			int curCnt = 0;
			for (var i = 0; i < speciesList.Count; i++)
			{
				Rect speRect = new Rect(0, 0 + elemSize*curCnt, showWidth, elemSize);

				var drawRet = speciesList[i].OnDraw(speRect, true, 0);
				if (drawRet)
				{
					curCnt++;
					if (speciesList[i].Forcus)
					{
						if(forcusSpecies != null)
							forcusSpecies.Forcus = false;
						forcusSpecies = speciesList[i];
						forcusSpecies.Forcus = true;
					}
				}
			}

			GUI.EndScrollView();

			return height;
		}

		public float GetSize()
		{
			return height;
		}

		public void Fold()
		{
			fold = true;
		}

		public void UnFold()
		{
			fold = false;
		}

		/// <summary>
		/// With no rules, everything shows. If any rule is a case-insensitive substring of the
		/// genus name, all species show. Otherwise only matching species count, and the genus shows
		/// if at least one of them matches.
		/// </summary>
		public void SetSearchFilter(string[] searchRules)
		{
			if (searchRules.Length == 0)
			{
				canShow = true;
			}
			else
			{
				canShow = false;
				for (var i = 0; i < searchRules.Length; i++)
				{
					if (genus.ToLower().Contains(searchRules[i].ToLower()))
					{
						canShow = true;
						break;
					}
				}
			}

			if (!canShow)
			{
				showElemCount = 0;
				for (var i = 0; i < speciesList.Count; i++)
				{
					if (speciesList[i].SetSearchFilter(searchRules))
					{
						canShow = true;
						showElemCount++;
					}
				}
			}
			else
			{
				showElemCount = speciesList.Count;
				for (var i = 0; i < speciesList.Count; i++)
				{
					speciesList[i].SetSearchFilter(null);
				}
			}
		}

		public string GetFamilyName()
		{
			return family;
		}

		public string GetGenusName()
		{
			return genus;
		}

		public List<Species> GetSpeciesList()
		{
			return speciesList;
		}

		public List<ClassInfo> GetSpeciesClassInfo()
		{
			var retList = new List<ClassInfo>();
			for (var i = 0; i < speciesList.Count; i++)
			{
				retList.Add(speciesList[i].GetClassInfo());
			}
			return retList;
		}

	}
}
