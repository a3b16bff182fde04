/*
 * Exports a loft path whose points each carry a running length taken from the source line's alarm
 * length map. It writes no section or material, unlike the base loft.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace Dranonor.Export
{
	/// <summary>
	/// 漏水曲线
	/// </summary>
	public class LeakWaterLine : Loft
	{
        private Dranonor.LeakWaterLine uLeakWaterLine;

        public LeakWaterLine(BaseObject obj, BaseClass parent) : base(obj, parent)
		{
            uLeakWaterLine = obj as Dranonor.LeakWaterLine;
            clsId = "漏水线";
		}

		public override void Export(ref JsonData data)
		{
			// 参数定义
			JsonData itemData = new JsonData();
			JsonData manualData = new JsonData();
			JsonData pointListData = new JsonData();
			float length = 0.0f;

            // loft组件上的点信息
            List<LoftPoint> pipePoints = uLeakWaterLine.PipePoints;

            // 启用漏水线第N点的点长度
            for (int i = 0; i < points.Count; ++i)
			{
                // The first point starts at 0 and each later point adds the length mapped to the
                // pipe point at the same index, e.g. entries 2 and 3 give 0, 2, 5. PipePoints must
                // be at least as long as the path, and the map must hold each of those points.
                if(i!=0)
                {
                    length += uLeakWaterLine.AlarmLengthMap[pipePoints[i]];
                }
                Vector3 point = points[i];
				JsonData pointList = new JsonData();
				pointList.Add(point.x);
				pointList.Add(point.y);
				pointList.Add(-point.z);
				pointList.Add(length);
				pointListData.Add(pointList);

			}
			manualData["pointList"] = pointListData;

			itemData[ExportDataKeys.ID] = id;
            itemData[ExportDataKeys.NAME] = name;
            itemData[ExportDataKeys.SHAPECLASS] = clsId;
            itemData[ExportDataKeys.BELONGTO] = parent.ID;
			itemData["_EXTEND_"] = manualData;
			data[ID] = itemData;
		}
	}
}
