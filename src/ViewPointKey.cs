/*
 * Extends ViewPoint with a description, a hold time and a transition time, which ViewPointAnim
 * sums into the animation length. A new key runs the base constructor first, so it is named and
 * captured before the defaults here are set. ToJson writes the base fields plus desc, keep and
 * time.
 */
using UnityEngine;
using UnityEngine.Rendering;
using LitJson;

namespace Dranonor
{
    public class ViewPointKey : ViewPoint
    {
        public string desc;
        public float keepTime;
        public float transTime;

        public ViewPointKey()
        {
            desc = "我是一只小鸭子吆，咿呀咿呀吆！";
            keepTime = 0;
            transTime = 1;
        }

        public ViewPointKey( JsonData jd ) : base( jd )
        {
            desc = jd["desc"].ToString();
            keepTime = float.Parse( jd["keep"].ToString() );//保持一定时间的停靠
            transTime = float.Parse( jd["time"].ToString() );//动画转场时间
        }

        public override void Snapshot()
        {
            base.Snapshot();
        }

        /// <summary>
        /// ViewPoint.ToJson is not virtual, so this method hides it; a call through a ViewPoint
        /// reference writes only name, img and data.
        /// </summary>
        public JsonData ToJson()
        {
            JsonData jd = new JsonData();
            jd["name"] = viewName;
            jd["data"] = imgJsonData;
            jd["img"] = imgURL;
            jd["desc"] = desc;
            jd["keep"] = (double)keepTime;
            jd["time"] = (double)transTime;

            return jd;
        }
    }
}
