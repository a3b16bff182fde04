/*
 * Builds a wall from JSON that stores a bundle ID looked up from the "prefab" title, then adds
 * that ID to the base conversion entries.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
    public class CPrefabWall : CWall
    {
        string mBundleID;
        public CPrefabWall(string id, JsonData data, CBase parent)
            :base(id,data,parent)
        {
            mName = "PrefabWall";
            mCls = "PrefabWall";
             mBundleID= BundleLibrary.Instance.GetBundleIDByTitleKey(data["prefab"].ToString());
        }

        public override void GetConvertData(ref Dictionary<string, System.Collections.IEnumerable> data)
        {
            // Dictionary.Add throws if the base already added any key below.
            base.GetConvertData(ref data);
            data.Add("showStatus", "true");
            data.Add("localPosition", StringConverter.ToString(mLocalPos));
            data.Add("prefabBundleID", mBundleID.ToString());
        }
    }
}
