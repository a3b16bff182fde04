// RoomMaker pipeline node converted to the scene's legacy "pipeLines" entry (read by PipeLine.LoadJson).
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
    /// <summary>
    /// Reads only the node's pathPoints list; unlike the leak-water line, it takes no points or
    /// lengths from children.
    /// </summary>
    public class CPipeLine : CBase
    {
        List<Vector3> mPathPoints = new List<Vector3>();
        public CPipeLine(string id, JsonData data, CBase parent)
            :base(id,data,parent)
        {
            mCls = "PipeLine";
            mName = "PipeLine";
            // Each entry is parsed from its string form into a point; a node without pathPoints
            // keeps an empty path, which ShouldConvert rejects.
            if (mData.ContainsKey("pathPoints"))
            {
                JsonData positions = mData["pathPoints"];
                for (int i = 0; i < positions.Count; i++)
                {
                    mPathPoints.Add(StringConverter.ParseVector3(positions[i].ToString()));
                }
            }
        }

        /// <summary>
        /// 少于两个路径点的管线无法放样，不转换
        /// </summary>
        public bool ShouldConvert
        {
            get { return mPathPoints.Count > 1; }
        }

        /// <summary>
        /// Unlike the leak-water line, a sectionType from the source is kept, with Circle only as
        /// the default; position and radius default to the origin and 0.2.
        /// </summary>
        public override void GetConvertData(ref Dictionary<string, System.Collections.IEnumerable> data)
        {
            base.GetConvertData(ref data);
            data.Add("pos", mData.ContainsKey("pos") ? mData["pos"].ToString() : "0 0 0");
            data.Add("sectionType", mData.ContainsKey("sectionType") ? mData["sectionType"].ToString() : LoftSection.SectionType.Circle.ToString());
            data.Add("sectionRadius", mData.ContainsKey("sectionRadius") ? mData["sectionRadius"].ToString() : "0.2");
            // The point list itself is added, not a copy.
            data.Add("pathPoints", mPathPoints);
            // Colour and body scale are passed on as text only when the node has them.
            if (mData.ContainsKey("color"))
            {
                data.Add("color", mData["color"].ToString());
            }
            if (mData.ContainsKey("bodyScale"))
            {
                data.Add("bodyScale", mData["bodyScale"].ToString());
            }
        }
    }
}
