/*
 * Holds one route, built from a pipe line entry whose material is Arrow. Path points are parsed
 * into Vector3s at construction, while the remaining fields are copied from the JSON as strings
 * only at export.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
    public class CRoute : CBase
    {
        List<Vector3> mPathPoints = new List<Vector3>();
        /// <summary>
        /// Fixed list written as prefabsList for every route.
        /// </summary>
        private List<int> mPrefabList = new List<int>(){2,3};
        public CRoute(string id, JsonData data, CBase parent)
            :base(id,data,parent)
        {
            mCls = "Route";
            mName = "Route";
            JsonData positions = mData["pathPoints"];
            for (int i = 0; i < positions.Count; i++)
            {
                Vector3 pos = StringConverter.ParseVector3(positions[i].ToString());
                mPathPoints.Add(pos);
            }
        }

        public override void GetConvertData(ref System.Collections.Generic.Dictionary<string, System.Collections.IEnumerable> data)
        {
            base.GetConvertData(ref data);
            // Each of these keys is read without a ContainsKey check, so all must be present in
            // the route's JSON.
            data.Add("pos", mData["pos"].ToString());
            data.Add("prefabsList", mPrefabList);
            data.Add("sectionType", mData["sectionType"].ToString());
            data.Add("sectionRadius", mData["sectionRadius"].ToString());
            data.Add("pathPoints", mPathPoints);
            data.Add("color", mData["color"].ToString());
            data.Add("alwaysShowAnchor", mData["alwaysShowAnchor"].ToString());
            data.Add("bodyScale", mData["bodyScale"].ToString());

        }
    }
}
