/*
 * Turns a straight manual wall into a prefab wall with the given bundle, keeping the wall ID and
 * both corners, and recreates the old wall's doors and windows on it. The work is held as
 * sub-commands: one destroy for the old wall, one create with prefab decoration, and one
 * door/window create for each child of the old wall's door-or-window root. Execute runs them in
 * that order and then rebuilds the prefab wall. UnExecute removes the new wall and restores the
 * old one. The bundle ID is also written to JSON beside the nested sub-command strings.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
    public class CmdChangeToPrefabWall : BaseCommand
    {
        BaseCommand mDestroyWallCmd;
        CmdCreateWall mNewWallCmd;
        string mBundlID;
        PrefabWall mPrefabWall;

        List<BaseCommand> mICmdList = new List<BaseCommand>();

        public CmdChangeToPrefabWall() { }

        public CmdChangeToPrefabWall(StraightManualWall wall, string bundleID)
        {
            //销毁
            mDestroyWallCmd = new CmdDestroyWall(wall);
            //再创建
            PrefabWallDecorateParam param = new PrefabWallDecorateParam();
            // The bundle travels to the create command inside a prefab-type param, and Execute
            // later casts the created wall to PrefabWall.
            param.PrefabBundleID = bundleID;
            mNewWallCmd = new CmdCreateWall(wall.ID, wall.StartCorner, wall.EndCorner, wall.ParentObject, param);
            mBundlID = bundleID;

            int childCount = wall.doorOrWindowRoot.childCount;
            for (int i = 0; i < childCount; i++)
            {
                DoorOrWindow dow = wall.doorOrWindowRoot.GetChild(i).GetComponent<DoorOrWindow>();
                // Each door or window names the old wall ID, which the replacement wall takes
                // over.
                BaseCommand cmd = new CmdCreateDoorOrWin(dow.ID, dow.BundleID, dow.Position, dow.IsWindow,wall.ID);
                mICmdList.Add(cmd);
            }
        }

        public static string CmdName = "ChangeToPrefabWall";

        public PrefabWall GetResult()
        {
            return mPrefabWall;
        }

        public override void Execute()
        {
            mDestroyWallCmd.Execute();
            mNewWallCmd.Execute();
            // If the created wall is not a PrefabWall, the cast gives null. The create param must
            // therefore be a prefab param.
            mPrefabWall = mNewWallCmd.GetResult() as PrefabWall;
            // The prefab wall is built before any door or window command runs, and its door/window
            // info is rebuilt only after all of them are placed.
            mPrefabWall.Build();
            for (int i = 0; i < mICmdList.Count; i++)
            {
                mICmdList[i].Execute();
            }
            mPrefabWall.BuildAboutDoorOrWinsInfo();
            mPrefabWall.Switch3D(!Global.mainCamera.orthographic);
        }

        public override void UnExecute()
        {
            // Undo reverses Execute: the new wall goes first, then the original straight wall is
            // restored.
            mNewWallCmd.UnExecute();
            mDestroyWallCmd.UnExecute();
        }

        public override string ToJson()
        {
            JsonWriter writer = new JsonWriter();
            writer.WriteObjectStart();
            writer.WritePropertyName("cmd");
            writer.Write(CmdName);
            writer.WritePropertyName("bID");
            writer.Write(mBundlID);
            writer.WritePropertyName("dWCmd");
            writer.Write(mDestroyWallCmd.ToJson());
            writer.WritePropertyName("cWCmd");
            writer.Write(mNewWallCmd.ToJson());
            // The cmds array is left out when there are no doors or windows, and FromJson only
            // reads it if the key is present.
            if(mICmdList.Count > 0)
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
            // bID only fills this field. The create command gets its own decoration back from its
            // nested cWCmd string.
            mBundlID = jsonData["bID"].ToString();
            mDestroyWallCmd = new CmdDestroyWall();
            mDestroyWallCmd.FromJson(JsonMapper.ToObject(jsonData["dWCmd"].ToString()));
            mNewWallCmd = new CmdCreateWall();
            mNewWallCmd.FromJson(JsonMapper.ToObject(jsonData["cWCmd"].ToString()));

            if (jsonData.ContainsKey("cmds"))
            {
                JsonData cmdsData = jsonData["cmds"];
                for (int i = 0; i < cmdsData.Count; i++)
                {
                    CmdCreateDoorOrWin cmd = new CmdCreateDoorOrWin();
                    // Each array entry is a JSON string, so it is parsed again before the
                    // door/window command reads it.
                    cmd.FromJson(JsonMapper.ToObject(cmdsData[i].ToString()));
                    mICmdList.Add(cmd);
                }
            }
        }
    }
}
