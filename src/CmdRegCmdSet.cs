/*
 * Stores a JSON list of commands in ObjectManager under "CmdSetBuffer/<path>/<target>", where
 * CmdRunCmdSet later looks it up with the same path and target. A resolved placement is keyed by
 * its user ID, or by its ID when the user ID is empty. With no resolved objects, the scene object
 * id is used, or failing that the user object id.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace Dranonor
{
    class CmdRegCmdSet : ObjectCommand
    {
        public CmdRegCmdSet()
        {
        }
        public static string CmdName = "RegCmdSet";
        JsonData cmds;
        string path;
        public override void Execute()
        {
            // Adds a trailing "/" unless the path already ends in "/" or "\". For example, "click"
            // and target "12" give "CmdSetBuffer/click/12". The path must be non-empty for
            // Substring to succeed.
            if (path.Substring(path.Length - 1) != "/" && path.Substring(path.Length - 1) != "\\")
                path = path + "/";

            List<BaseObject> objects = FindObjects();
            if(objects.Count==0)
            {
                //没有ID的情况就直接用Code去保存
                //无Code的情况直接退出
                string target;
                if (!string.IsNullOrEmpty(sceneObjectId))
                    target = sceneObjectId;
                else
                    target = userObjectId;

                // With no object and no id at all, nothing is stored.
                if (string.IsNullOrEmpty(target))
                    return;

                Util.SetPropertyByPath(ObjectManager.Instance, "CmdSetBuffer/" + path + target, cmds);
                return;
            }


            for (int i = 0; i < objects.Count; i++)
            {
                // Each resolved object must be a Placement for this cast.
                Placement placement = (Placement)objects[i];
                string target = placement.ID;
                if (!string.IsNullOrEmpty(placement.UserID))
                    target = placement.UserID;

                Util.SetPropertyByPath(ObjectManager.Instance, "CmdSetBuffer/" + path + target, cmds);
            }
        }

        public override void UnExecute()
        {

        }

        public override string ToJson()
        {
            return string.Empty;
        }

        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);
            path = (string)jsonData["path"];
            cmds = jsonData["cmds"];
        }
    }
}
