/*
 * Holds one placed prefab, resolving its prefab key to a bundle ID in the constructor. Export
 * writes position, rotation and bundle ID, plus an optional scale under "scl" and an optional
 * color derived from param06.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
    public class CPlacement : CBase
    {
        private string mBundleID;
        public CPlacement(string id, JsonData data, CBase parent)
            :base(id,data,parent)
        {
            mCls = "Placement";
            mBundleID = BundleLibrary.Instance.GetBundleIDByTitleKey(data["prefab"].ToString());
        }

        public override void GetConvertData(ref Dictionary<string, System.Collections.IEnumerable> data)
        {
            base.GetConvertData(ref data);

            data.Add("pos", mData["pos"].ToString());
            data.Add("rot", mData["rot"].ToString());
            data.Add("bundleId", mBundleID);
            if (mData.ContainsKey("scale"))
            {
                data.Add("scl", mData["scale"].ToString());
            }

            if (mData.Inst_Object.ContainsKey("param06"))
            {
                // param06 is capped at 10 but not raised from below, so 14 becomes 10 and 7 stays
                // 7; int.Parse sits outside the try and throws on a non-integer value.
                int num = int.Parse(mData["param06"].ToString());
                num = num > 10 ? 10 : num;
                // A failed color lookup is logged and the color key is simply omitted.
                try
                {
                    Color color = ColorConvertor.GetColor(num);
                    data.Add("color", StringConverter.ToString(color, "G"));

                }catch(System.Exception e)
                {
                    Debug.LogError(e.Message);
                }
                
            }

        }
    }
}
