/*
 * Exports a group of placements. The constructor wraps each listed placement as a child, and
 * Export writes every child as its own entry in data before adding the group's entry with class
 * "组".
 */
using UnityEngine;
using LitJson;

namespace Dranonor.Export
{
	/// <summary>
	/// 组装物体
	/// </summary>
	public class PlacementGroup : BaseGroup
	{
		protected Vector3 offset;
		
		public PlacementGroup(BaseObject obj, BaseClass parent) : base(obj, parent)
		{
            Dranonor.PlacementGroup uiPlacementGroup = obj as Dranonor.PlacementGroup;
            for (int i = 0; i < uiPlacementGroup.placementList.Count; ++i)
			{
                AddChild(new Placement(uiPlacementGroup.placementList[i], this));
			}
			clsId = "组";
			offset = Position - parent.Position;
			offset.z = -offset.z;
		}

		// 遍历孩子
		public void ExportChildren(ref JsonData data)
		{
			for (int i = 0; i < mChildrenList.Count; ++i)
			{
				BaseClass chidren = mChildrenList [i];
				chidren.Export (ref data);
			}
		}

		// 导出
		public override void Export(ref JsonData data)
		{
			JsonData itemData = new JsonData();
			// base.Export fills a separate object, so only the children go straight into data.
			base.Export (ref itemData);

			// 添加孩子
			ExportChildren (ref data);

            // 扩展信息
			itemData[ExportDataKeys.SHAPECLASS] = "组";
			data[ID] = itemData;
		}
	}
}
