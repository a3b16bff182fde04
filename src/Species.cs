/*
 * Represents one catalog entry. It finds its BundleObj on first draw and requests the icon if
 * needed. It draws as a list row or a grid button, and reports presses and clicks to CatalogPanel.
 */
using UnityEngine;

namespace Dranonor
{
	public class Species
	{
		private ClassInfo classInfo;
		private BundleObj bundleObj;

		private bool forcus;

		private bool press;

		private bool canShow = true;

		public Species(ClassInfo clsInfo,int idx)
		{

			clsInfo.SpeciesIndex = idx;
			classInfo = clsInfo;

		}

		public bool Forcus
		{
			get { return forcus; }
			set { forcus = value; }
		}

		public bool Press
		{
			get { return press; }
			set { press = value; }
		}

		/// <summary>
		/// Returns false only when filtered out, and callers then skip its slot. On the first draw
		/// with no icon it requests a download and returns true without drawing, so the slot stays
		/// reserved.
		/// </summary>
		public bool OnDraw(Rect rect, bool list, float titleH)
		{
			if (!canShow)
				return false;

			if (bundleObj == null)
			{
				bundleObj = BundleLibrary.Instance.FindBundleObj(classInfo.id);
				if (bundleObj.icon == null)
				{
					CatalogPanel.Instance.DownloadIcon(bundleObj);
					return true;
				}
			}

			bool pressed = false;
			bool deleted = false;
			bool hasDel = false;

			{
				if (list)
				{
					var gs = CatalogPanel.Instance.guiSkin.customStyles[7];
					if (!hasDel)
					{
						if (GUI.RepeatButton(rect, new GUIContent(" " + classInfo.species, bundleObj.icon, string.Empty),
							gs))
						{
							pressed = true;
						}
					}
					else
					{
						GUI.Label(rect, new GUIContent(" " + classInfo.species, bundleObj.icon, string.Empty),gs);
					}
				}
				else
				{
					string text = classInfo.species;
					if (DragIcon.Instance.showIcon)
					{
						// Grid buttons lose their label when DragIcon.Instance.showIcon is set.
						text = string.Empty;
					}
					if (!hasDel)
					{
						if(GUI.RepeatButton(rect, new GUIContent(bundleObj.icon,text)) && Input.GetMouseButton(0))
						{
							pressed = true;
						}
					}
					else
					{
						GUI.Label(rect,new GUIContent(bundleObj.icon,text),GUI.skin.button);
					}
				}
				if (deleted)
				{
					CatalogPanel.Instance.OnDeleteSpecies(classInfo, bundleObj);
				}
				else if (pressed)
				{
					// OnPressSpecies fires on every frame the button is held. OnClickSpecies fires
					// only at the start of a hold, because press stays true until CatalogPanel
					// clears it on mouse-up.
					CatalogPanel.Instance.OnPressSpecies(classInfo, bundleObj);
					forcus = true;
					if (!press)
					{
						CatalogPanel.Instance.OnClickSpecies(classInfo, bundleObj,this);
						press = true;
					}
				}
			}

			if (forcus)
			{
				CatalogPanel.Instance.DrawForcusMask(rect);
			}


			//TooltipPanel
			TooltipPanel.Instance.ToolTip = GUI.tooltip.ToString();
			
			return true;
		}
		
		/// <summary>
		/// null rules show the species; otherwise any case-insensitive substring match of the
		/// species name shows it, and an empty array hides it.
		/// </summary>
		public bool SetSearchFilter(string[] searchRules)
		{
			if (searchRules != null)
			{
				canShow = false;
				for (var i = 0; i < searchRules.Length; i++)
				{
					if (classInfo.species.ToLower().Contains(searchRules[i].ToLower()))
					{
						canShow = true;
						break;
					}
				}
			}
			else
			{
				canShow = true;
			}
			return canShow;
		}

		public string GetSpeciesID()
		{
			return classInfo.id;
		}

		public string GetSpeciesName()
		{
			return classInfo.species;
		}

		public string GetGenusName()
		{
			return classInfo.genus;
		}

		public string GetFamilyName()
		{
			return classInfo.family;
		}

		public ClassInfo GetClassInfo()
		{
			return classInfo;
		}
	}
}
