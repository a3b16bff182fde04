/*
 * Holds a 3D text label whose position, rotation, color, text and optional suspend value are kept
 * as strings from the JSON. The font size is rescaled once in the constructor. Export writes these
 * back, adding suspend only when it was present and non-empty.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
    public class CText3D : CBase
    {
        string mPosStr;
        string mRotStr;
        string mColorStr;
        int mFontSize;
        string mText;
        string mSuspendStr = null;
        public CText3D(string id, JsonData data, CBase parent)
            :base(id,data,parent)
        {
            mCls = "Text3D";
            mName = "Text3D";
            mPosStr = data["pos"].ToString();
            mRotStr = data["rot"].ToString();

            mText = data["text"].ToString();
            if (data.Inst_Object.ContainsKey("suspend"))
            {
                mSuspendStr = data["suspend"].ToString();
            }
            int size = int.Parse(data["fontSize"].ToString());
            // Integer math with the multiply done first: a fontSize of 60 yields exactly
            // DEFAULTFONTSIZE, and 30 yields half of it, rounded down.
            mFontSize = Text3D.DEFAULTFONTSIZE * size / 60;
            // Any result above 110 is replaced by 50 rather than capped at 110.
            if (mFontSize > 110)
            {
                mFontSize = 50;
            }

            mColorStr = data["color"].ToString();
        }

        public override void GetConvertData(ref System.Collections.Generic.Dictionary<string, System.Collections.IEnumerable> data)
        {
            base.GetConvertData(ref data);
            data.Add("pos", mPosStr);
            data.Add("rot", mRotStr);
            data.Add("fontSize", mFontSize.ToString());
            data.Add("color", mColorStr);
            data.Add("text", mText);
            if (!string.IsNullOrEmpty(mSuspendStr))
            {
                data.Add("suspend", mSuspendStr);
            }
            
        }

    }
}
