/*
 * Replaces a wall with a straight manual wall that has default decoration, the same ID and the
 * same corners, and recreates the old wall's doors and windows on it. The constructor records the
 * work as a destroy command, a create command and one door/window create command for each child of
 * the wall's door-or-window root, and Execute runs them in that order. ToJson stores each
 * sub-command as a nested JSON string, and FromJson rebuilds the same three parts from those
 * strings.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
    public class CmdChangeToManualWall : BaseCommand
    {
        BaseCommand mDestroyWallCmd;
        CmdCreateWall mNewWallCmd;

        Wall mWall;

        /// <summary>
        /// Each entry recreates one door or window and names the old wall ID as its host.
        /// </summary>
        List<BaseCommand> mICmdList = new List<BaseCommand>();

        public CmdChangeToManualWall() { }

        public CmdChangeToManualWall(Wall wall)
        {
            //销毁
            mDestroyWallCmd = new CmdDestroyWall(wall);
            //再创建
            StraightWallDecorateParam param = new StraightWallDecorateParam();
            // The new wall reuses the old wall's ID, so the door/window commands that name that ID
            // land on the replacement.
            mNewWallCmd = new CmdCreateWall(wall.ID, wall.StartCorner, wall.EndCorner, wall.ParentObject, param);

            int childCount = wall.doorOrWindowRoot.childCount;
            for (int i = 0; i < childCount; i++)
            {
                DoorOrWindow dow = wall.doorOrWindowRoot.GetChild(i).GetComponent<DoorOrWindow>();
                BaseCommand cmd = new CmdCreateDoorOrWin(dow.ID, dow.BundleID, dow.Position, dow.IsWindow, wall.ID);
                mICmdList.Add(cmd);
            }
        }

        public static string CmdName = "ChangeToManualWall";

        public Wall GetResult()
        {
            return mWall;
        }

        public override void Execute()
        {
            mDestroyWallCmd.Execute();
            mNewWallCmd.Execute();
            // The result is read after creation so the steps below act on the new wall and not on
            // the destroyed one.
            mWall = mNewWallCmd.GetResult();
            for (int i = 0; i < mICmdList.Count; i++)
            {
                mICmdList[i].Execute();
            }
            // Door/window info is rebuilt only once every door and window command has run, so it
            // covers all of them.
            mWall.BuildAboutDoorOrWinsInfo();
            mWall.Switch3D(!Global.mainCamera.orthographic);
        }

        public override void UnExecute()
        {
            // Undo reverses Execute's order: the replacement is removed first and the original
            // wall is restored after it.
            mNewWallCmd.UnExecute();
            mDestroyWallCmd.UnExecute();
        }

        public override string ToJson()
        {
            JsonWriter writer = new JsonWriter();
            writer.WriteObjectStart();
            writer.WritePropertyName("cmd");
            writer.Write(CmdName);
            writer.WritePropertyName("dWCmd");
            writer.Write(mDestroyWallCmd.ToJson());
            writer.WritePropertyName("cWCmd");
            writer.Write(mNewWallCmd.ToJson());
            // The cmds key is written only when the wall had doors or windows. FromJson checks for
            // the key and leaves the list empty when it is missing.
            if (mICmdList.Count > 0)
            {
                writer.WritePropertyName("cmds");
                writer.WriteArrayStart();
                for (int i = 0; i < mICmdList.Count; i++)
                {
                    writer.Write(mICmdList[i].ToJson());
                }
                writer.WriteArrayEnd();
            }

            writer.WriteObjectEnd();

            return writer.ToString();
        }

        public override void FromJson(JsonData jsonData)
        {
            mICmdList.Clear();
            mDestroyWallCmd = new CmdDestroyWall();
            // Each sub-command was written as its own JSON string, so it is parsed again with
            // JsonMapper before the new command reads it.
            mDestroyWallCmd.FromJson(JsonMapper.ToObject(jsonData["dWCmd"].ToString()));
            mNewWallCmd = new CmdCreateWall();
            mNewWallCmd.FromJson(JsonMapper.ToObject(jsonData["cWCmd"].ToString()));
            if (jsonData.ContainsKey("cmds"))
            {
                JsonData cmdsData = jsonData["cmds"];
                for (int i = 0; i < cmdsData.Count; i++)
                {
                    CmdCreateDoorOrWin cmd = new CmdCreateDoorOrWin();
                    cmd.FromJson(JsonMapper.ToObject(cmdsData[i].ToString()));
                    mICmdList.Add(cmd);
                }
            }
        }
    }
}
