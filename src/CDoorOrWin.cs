/*
 * Wraps one door or window entry of a wall's JSON. The constructor resolves its prefab key to a
 * bundle ID once, and export writes the position, that bundle ID and an optional window flag.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
    public class CDoorOrWin : CBase
    {
        string mBundleID;
        float mSuspend = 0;
        public CDoorOrWin(string id, JsonData data, CBase parent)
            :base(id,data,parent)
        {
            mCls = "DoorOrWindow";

            // Suspend stays at 0 when the key is absent, which keeps the window flag off at
            // export.
            if (data.Inst_Object.ContainsKey("suspend"))
            {
                mSuspend = float.Parse(data["suspend"].ToString());
            }

            mBundleID = BundleLibrary.Instance.GetBundleIDByTitleKey(data["prefab"].ToString());
        }
        
        public override void GetConvertData(ref Dictionary<string, System.Collections.IEnumerable> data)
        {
            base.GetConvertData(ref data);
            data.Add("pos", mData["pos"].ToString());
            // Only a positive suspend marks the entry as a window; a value of 0 or below writes no
            // isWindow key at all.
            if (mSuspend > 0)
            {
                data.Add("isWindow", "true");
            }
            data.Add("bundleId", mBundleID);
                        
        }
    }
}
