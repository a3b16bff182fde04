/*
 * A hand-drawn straight wall: it takes its height from the JSON when given and resolves the front
 * and back materials into left and right texture bundle IDs, skipping the lookup for the RoomWall
 * material. Export adds height, local position, a fixed UV multiple of 1 by 1 and whichever
 * texture IDs were resolved.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{ 
    public class CStraightManualWall : CWall
    {
        private string mLeftBundleID;
        private string mRightBundleID;
        private List<int> mUVMutilple = new List<int>(){1,1};
        
        public CStraightManualWall(string id, JsonData data, CBase parent)
            :base(id,data,parent)
        {
            mCls = "StraightManualWall";
            mName = "StraightManualWall";

            // Without a height key, the inherited default "3" stays and is what Height parses.
            if (data.Inst_Object.ContainsKey("height"))
            {
                mHeight = data["height"].ToString();
            }

            // Front maps to the left texture and back to the right; both keys are read without a
            // presence check.
            string fMaterial = data["frontMaterial"].ToString();
            string bMaterial = data["backMaterial"].ToString();
            //无材质处理
            if (!fMaterial.Equals("RoomWall"))
            {
                mLeftBundleID = BundleLibrary.Instance.GetBundleIDByTitleKey(data["frontMaterial"].ToString());
            }

            if (!bMaterial.Equals("RoomWall"))
            {
                mRightBundleID = BundleLibrary.Instance.GetBundleIDByTitleKey(data["backMaterial"].ToString());
            }
            
        }

        public override void GetConvertData(ref Dictionary<string, System.Collections.IEnumerable> data)
        {
            base.GetConvertData(ref data);

            data.Add("height", mHeight);
            data.Add("showStatus", "true");
            data.Add("localPosition", StringConverter.ToString(mLocalPos));
            
            data.Add("UVMutiple", mUVMutilple);
            // A RoomWall side leaves its ID null, so that side's key is omitted.
            if (!string.IsNullOrEmpty(mLeftBundleID))
            {
                data.Add("leftTexBundleID", mLeftBundleID);
            }
            if (!string.IsNullOrEmpty(mRightBundleID))
            {
                data.Add("rightTexBundleID", mRightBundleID);
            }
        }
    }
}
