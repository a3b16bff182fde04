/*
 * Describes one camera animation: a name, a storage key in dir, and a list of ViewPointKey frames.
 * An animation loaded from JSON starts with needLoad set and reports its stored count and time
 * until its keys arrive. A new one gets a fresh GUID as dir and a name from ViewPointAnimPanel.
 * ToJson writes only this summary, not the keys.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
    public class ViewPointAnim
    {
        public string dir;
        public string animName;
        /// <summary>
        /// While true, GetAnimTime and GetAnimKeyCount return the stored fields instead of deriving
        /// them from keys; ViewPointAnimPanel clears it once the keys are parsed.
        /// </summary>
        public bool needLoad = false;
        public bool needLoadImgs = false;
        public float animTime;
        public int keyCount;

        public List<ViewPointKey> keys = new List<ViewPointKey>();

        public ViewPointAnim()
        {
            animName = ViewPointAnimPanel.Instance.GetAnimName();
            dir = Guid.NewGuid().ToString();
        }

        public ViewPointAnim( JsonData jd )
        {
            animName = jd["name"].ToString();
            dir = jd["dir"].ToString();
            // int.Parse and float.Parse throw FormatException on non-numeric text.
            keyCount = int.Parse( jd["count"].ToString() );
            animTime = float.Parse( jd["time"].ToString() );
            needLoad = true;
            needLoadImgs = true;
        }

        public JsonData ToJson()
        {
            JsonData jd = new JsonData();
            jd["dir"] = dir;
            jd["name"] = animName;
            jd["type"] = string.Empty;
            jd["count"] = GetAnimKeyCount();
            // Cast to double because LitJson's JsonData has no float conversion.
            jd["time"] = (double)GetAnimTime();
            return jd;
        }

        public float GetAnimTime()
        {
            if( needLoad )
            {
                return animTime;
            }
            else
            {
                // The total length is each key's hold time plus its transition time; keys (keep 0,
                // trans 1) and (keep 2, trans 1.5) give 4.5.
                float sum = 0;
                for( int i = 0; i < keys.Count; i++ )
                {
                    sum += keys[i].keepTime + keys[i].transTime;
                }
                return sum;
            }
        }

        public int GetAnimKeyCount()
        {
            if(needLoad)
            {
                return keyCount;
            }
            else
            {
                return keys.Count;
            }
        }

    }
}
