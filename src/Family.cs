/*
 * Holds one family's genera. Adds and removals are routed to the genus with the matching name, and
 * a new genus is created when none matches. Drawing, icon size and search filter are forwarded to
 * every genus.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor
{
	class Family
	{
		private string family;
		private List<Genus> genusList;
		public bool show;

		public Family(string family)
		{
			this.family = family;
			genusList = new List<Genus>();
			show = false;
		}

		/// <summary>
		/// The family starts shown. It gets a first genus at index 0 only when clsInfo's family
		/// matches.
		/// </summary>
		public Family(string family, ClassInfo clsInfo,int idx)
		{
			this.family = family;
			genusList = new List<Genus>();

			if (clsInfo.family == family)
			{
				clsInfo.FamilyIndex = idx;
				Genus genus = new Genus(clsInfo.family,clsInfo.genus, clsInfo, 0);
				genusList.Add(genus);
			}
			show = true;
		}

		/// <summary>
		/// idx is this family's position in CatalogPanel, stored in FamilyIndex. Returns false for
		/// another family's entry or when Genus.Add refuses it.
		/// </summary>
		public bool Add(ClassInfo clsInfo, int idx)
		{
			if (clsInfo.family != family)
			{
				return false;
			}

			clsInfo.FamilyIndex = idx;
			for (var i = 0; i < genusList.Count; i++)
			{
				if (genusList[i].GetGenusName() == clsInfo.genus)
				{
					return genusList[i].Add(clsInfo,i);
				}
			}

			Genus genus = new Genus(clsInfo.family, clsInfo.genus, clsInfo, genusList.Count);
			genusList.Add(genus);
			return true;
		}

		/// <summary>
		/// Returns true when no genus has a matching name.
		/// </summary>
		public bool Remove(ClassInfo clsInfo)
		{
			if (clsInfo.family != family)
			{
				return false;
			}

			for (var i = 0; i < genusList.Count; i++)
			{
				if (genusList[i].GetGenusName() == clsInfo.genus)
				{	
					return genusList[i].Remove(clsInfo);
				}
			}
			return true;
		}

		public void OnDraw(Rect rect)
		{
			for (var i = 0; i < genusList.Count; i++)
			{
				// Each genus draws below the previous one, because Genus.OnDraw returns the rect
				// moved down by its own height.
				rect = genusList[i].OnDraw(rect, i, genusList.Count);
			}
		}

		public void FlodAll(string mask)
		{
			for (var i = 0; i < genusList.Count; i++)
			{
				if (genusList[i].GetGenusName() == mask)
				{
					continue;
				}
				genusList[i].Fold();
			}
		}

		public float GetSize()
		{
			float size = 0.0f;
			for(int i= 0;i< genusList.Count;++i)
			{
				size += genusList[i].GetSize();
			}
			return size;
		}

		public void SetIconSize(float iconSize,bool grid)
		{
			for (var i = 0; i < genusList.Count; i++)
			{
				genusList[i].SetIconSize(iconSize, grid);
			}
		}

		public void SetSearchFilter(string[] searchRules)
		{
			for (var i = 0; i < genusList.Count; i++)
			{
				genusList[i].SetSearchFilter(searchRules);
			}
		}

		public string GetFamilyName()
		{
			return family;
		}

	}
}
