/*
 * Looks up command sets stored by CmdRegCmdSet under "CmdSetBuffer/<path>/<target>" and runs each
 * through CommandManager.RunJson. Targets are resolved the same way as at registration, so both
 * commands need the same path and identifiers. Before running a resolved placement's set, the
 * placement is put in slot 0 of the "lastRunCmdSetObj" list in RunBuffer. The commands it runs can
 * then fetch it with CmdGetLastRunCmdSetObj.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace Dranonor
{
    class CmdRunCmdSet : ObjectCommand
    {
        public CmdRunCmdSet()
        {
        }
        public static string CmdName = "RunCmdSet";
        string path;
        public override void Execute()
        {
            List<BaseObject> objects = FindObjects();

            // Normalized as at registration, so "open" and "open/" reach the same key. The path
            // must be non-empty.
            if (path.Substring(path.Length - 1) != "/" && path.Substring(path.Length - 1) != "\\")
                path = path + "/";


            // This fallback runs the set without updating "lastRunCmdSetObj".
            if (objects.Count == 0)
            {
                //没有ID的情况就直接用Code去保存
                //无Code的情况直接退出
                string target;
                if (!string.IsNullOrEmpty(sceneObjectId))
                    target = sceneObjectId;
                else
                    target = userObjectId;

                if (string.IsNullOrEmpty(target))
                    return;

                JsonData cmds = (JsonData)Util.GetPropertyByPath(ObjectManager.Instance, "CmdSetBuffer/" + path + target);

                // Nothing is registered under this key, so nothing runs.
                if (cmds == null)
                    return;

                CommandManager.Instance.RunJson(cmds, true);
                return;
            }

            for (int i = 0; i < objects.Count; i++)
            {
                // Each resolved object must be a Placement. Its user ID, when set, overrides its
                // ID as the key.
                Placement placement = (Placement)objects[i];
                string target = placement.ID;
                if (!string.IsNullOrEmpty(placement.UserID))
                    target = placement.UserID;
                JsonData cmds = (JsonData)Util.GetPropertyByPath(ObjectManager.Instance, "CmdSetBuffer/" + path + target);

                // A placement without a stored set is skipped and the loop continues with the
                // rest.
                if (cmds == null)
                    continue;
                // The list is created once and afterwards only slot 0 changes, so it holds the
                // latest placement only.
                if (!ObjectManager.Instance.RunBuffer.ContainsKey("lastRunCmdSetObj"))
                    ObjectManager.Instance.RunBuffer["lastRunCmdSetObj"] = new List<BaseObject> { null };
                (ObjectManager.Instance.RunBuffer["lastRunCmdSetObj"] as List<BaseObject>)[0] = placement;

                CommandManager.Instance.RunJson(cmds, true);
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
        }
    }
}
