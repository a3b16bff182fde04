// RoomMaker leak-water line node converted to the scene's legacy "leakWaterLines" entry (read by LeakWaterLine.LoadJson).
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
    /// <summary>
    /// Collects the line's path and the alarm length of each segment between consecutive points,
    /// then writes them out with a circular section for the scene's loader.
    /// </summary>
    public class CLeakWaterLine : CBase
    {
        List<Vector3> mPathPoints = new List<Vector3>();
        List<string> mAlarmLengths = new List<string>();
        public CLeakWaterLine(string id, JsonData data, CBase parent)
            :base(id,data,parent)
        {
            mCls = "LeakWaterLine";
            mName = "LeakWaterLine";
            // Points come from the node's own pathPoints list when it has one, and child positions
            // are then ignored.
            if (mData.ContainsKey("pathPoints"))
            {
                JsonData positions = mData["pathPoints"];
                for (int i = 0; i < positions.Count; i++)
                {
                    mPathPoints.Add(StringConverter.ParseVector3(positions[i].ToString()));
                }
            }
            // 子节点为路径上的点(pos)，可带该段的报警长度
            List<JsonData> children = new List<JsonData>();
            // Children may arrive as a JSON array or as an object whose values are the children.
            if (mData.ContainsKey("children") && mData["children"].IsArray)
            {
                for (int i = 0; i < mData["children"].Count; i++)
                {
                    children.Add(mData["children"][i]);
                }
            }
            else if (mData.ContainsKey("children") && mData["children"].IsObject)
            {
                children.AddRange(mData["children"].Inst_Object.Values);
            }
            for (int i = 0; i < children.Count; i++)
            {
                JsonData child = children[i];
                if (child.IsObject && child.ContainsKey("pos") && !mData.ContainsKey("pathPoints"))
                {
                    mPathPoints.Add(StringConverter.ParseVector3(child["pos"].ToString()));
                }
                // The first child starts the line, so only later children carry a length, one per
                // segment: three children give two lengths.
                if (i > 0 && child.IsObject && child.ContainsKey("alarmLen"))
                {
                    mAlarmLengths.Add(child["alarmLen"].ToString());
                }
            }
            // A node-level list, under alarmLen or else alarmLength, replaces every length read
            // from the children.
            string alarmKey = mData.ContainsKey("alarmLen") ? "alarmLen" : "alarmLength";
            if (mData.ContainsKey(alarmKey))
            {
                mAlarmLengths.Clear();
                for (int i = 0; i < mData[alarmKey].Count; i++)
                {
                    mAlarmLengths.Add(mData[alarmKey][i].ToString());
                }
            }
        }

        public override void GetConvertData(ref Dictionary<string, System.Collections.IEnumerable> data)
        {
            base.GetConvertData(ref data);
            // A missing position defaults to the origin and a missing radius to 0.2; the section
            // type is always written as Circle.
            data.Add("pos", mData.ContainsKey("pos") ? mData["pos"].ToString() : "0 0 0");
            data.Add("sectionType", LoftSection.SectionType.Circle.ToString());
            data.Add("sectionRadius", mData.ContainsKey("sectionRadius") ? mData["sectionRadius"].ToString() : "0.2");
            data.Add("pathPoints", mPathPoints);
            if (mData.ContainsKey("color"))
            {
                data.Add("color", mData["color"].ToString());
            }
            if (mData.ContainsKey("bodyScale"))
            {
                data.Add("bodyScale", mData["bodyScale"].ToString());
            }
            // Lengths are written only when there is exactly one per segment: four points need
            // three lengths, and any other count leaves the key out.
            if (mAlarmLengths.Count == mPathPoints.Count - 1 && mAlarmLengths.Count > 0)
            {
                data.Add("alarmLen", mAlarmLengths);
            }
        }
    }
}
