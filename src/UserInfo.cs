/*
 * Holds scene and user settings in static fields filled from a JSON string. SetParam parses it
 * with LitJson, copies each known key, resets most missing ones to empty or default values and
 * picks the interface language. UpdateParam repeats only the scene and user fields and leaves
 * hostIP, iframe, config and language as they were. In both, newScene ends true when "id" is
 * absent or "action" is "new", and false otherwise.
 */
using System.Collections.Generic;

namespace Dranonor
{
    /// <summary>
    /// 用户信息
    /// </summary>
    public class UserInfo
    {
        //编辑服务器url
        public static string hostIP = string.Empty;
        //用户名
        public static string userName = string.Empty;
        //用户id
        public static string userID = string.Empty;
        //场景id
        public static string sceneID = string.Empty;
        //是否是新建场景
        public static bool newScene = true;
        //场景名称
        public static string sceneName = "新场景";
        //场景标签
        public static string sceneTags = "普通模型";
        //场景描述
        public static string sceneDesc = string.Empty;
        //是否内嵌到页面
        public static string iframe = "false";
        //场景类型 3dwebview，mmd
        public static string stype = "mmd";
        //上层提交的项目配置项
        public static List<string> config = new List<string>();

        /// <summary>
        /// 设置参数
        /// </summary>
        /// <param name="json"></param>
        public static void SetParam(string json)
        {
            UnityEngine.Debug.Log("SetParam_:" + json);

            // newScene starts false on every call and is set true by a missing "id" or by "action"
            // equal to "new", so a present id with action "new" still marks a new scene.
            newScene = false;
            LitJson.JsonData user = LitJson.JsonMapper.ToObject(json);

            //场景id
            if (user.ContainsKey("id"))
            { sceneID = user["id"].ToString(); }
            else
            {
                sceneID = string.Empty;
                newScene = true;
            }

            //场景名称
            if (user.ContainsKey("name"))
            { sceneName = user["name"].ToString(); }
            else
            {
                // A missing name becomes an empty string here, not the field's initial default.
                sceneName = string.Empty;
            }

            //场景标签
            if (user.ContainsKey("tags"))
            { sceneTags = user["tags"].ToString(); }
            else
            {
                sceneTags = string.Empty;
            }

            //场景描述
            if (user.ContainsKey("descr"))
            { sceneDesc = user["descr"].ToString(); }
            else
            {
                sceneDesc = string.Empty;
            }

            //用户id
            if (user.ContainsKey("userid"))
            { userID = user["userid"].ToString(); }
            else
            {
                userID = string.Empty;
            }

            // iframe falls back to "false" when absent, while stype and hostIP below keep their
            // earlier value. config appends rather than replaces, so two calls that each carry
            // "config" leave two entries.
            if (user.ContainsKey("iframe"))
            { iframe = user["iframe"].ToString(); }
            else
            {
                iframe = "false";
            }

            //项目配置项
            if (user.ContainsKey("config"))
            { config.Add(user["config"].ToString()); }

            //场景类型
            if (user.ContainsKey("stype"))
            { stype = user["stype"].ToString(); }

            //编辑服务器地址
            if (user.ContainsKey("hostIP"))
            { hostIP = user["hostIP"].ToString(); }


            //设置平台语言为中文或英文
            if (user.ContainsKey("language") && user["language"].ToString().Equals("en"))
            {
                // Only a language value of exactly "en" selects English; any other value, or no
                // key, selects Chinese.
                Language.init_en();          
            }
            else
            {
                Language.init_cn();
            }

            if (user.ContainsKey("action") && user["action"].ToString().Equals("new"))
            { newScene = true; }

        }
        /// <summary>
        /// 更新平台参数
        /// </summary>
        /// <param name="json"></param>
        public static void UpdateParam(string json)
        {
            UnityEngine.Debug.Log("SetParam_:" + json);

            // As in SetParam, newScene is recomputed from this JSON alone.
            newScene = false;
            LitJson.JsonData user = LitJson.JsonMapper.ToObject(json);

            //场景id
            if (user.ContainsKey("id"))
            { sceneID = user["id"].ToString(); }
            else
            {
                sceneID = string.Empty;
                newScene = true;
            }

            //场景名称
            if (user.ContainsKey("name"))
            { sceneName = user["name"].ToString(); }
            else
            {
                sceneName = string.Empty;
            }

            //场景标签
            if (user.ContainsKey("tags"))
            { sceneTags = user["tags"].ToString(); }
            else
            {
                sceneTags = string.Empty;
            }

            //场景描述
            if (user.ContainsKey("descr"))
            { sceneDesc = user["descr"].ToString(); }
            else
            {
                sceneDesc = string.Empty;
            }

            //场景类型 
            if (user.ContainsKey("stype"))
            { stype = user["stype"].ToString(); }

            //用户id
            if (user.ContainsKey("userid"))
            { userID = user["userid"].ToString(); }
            else
            {
                userID = string.Empty;
            }

            // Checked last, so "action" equal to "new" overrides a present id.
            if (user.ContainsKey("action") && user["action"].ToString().Equals("new"))
            { newScene = true; }

        }
    }
}
