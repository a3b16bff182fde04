/*
 * Replaces a wall's whole decoration param and can put the previous one back. Both params are kept
 * in full. Execute and UnExecute find the wall by ID, apply a param, build the mesh, rebuild
 * door/window info, and switch 2D or 3D to match the camera. In JSON each param writes itself into
 * a nested object, and on reading, its tp field chooses which param class to create.
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{
    public class CmdChangeWallDecorate : BaseCommand
    {
        string mID;
        WallDecorateParam mOldParam;
        WallDecorateParam mNewParam;

        public CmdChangeWallDecorate() { }
        /// <summary>
        /// The old param is read from the wall here, so build this command before the wall is
        /// changed.
        /// </summary>
        public CmdChangeWallDecorate(Wall wall, WallDecorateParam param)
        {
            mID = wall.ID;
            mOldParam = wall.GetDecorateParam();
            mNewParam = param;
        }

        /// <summary>
        /// Takes the old param as an argument instead of reading it from the wall, so the wall may
        /// already hold the new param.
        /// </summary>
        public CmdChangeWallDecorate(Wall wall, WallDecorateParam oldParam, WallDecorateParam newParam)
        {
            mID = wall.ID;
            mOldParam = oldParam;
            mNewParam = newParam;
        }

        public static string CmdName = "ChangeWallDecorate";

        public override void Execute()
        {
            Wall w = ObjectManager.Instance.FindObject<Wall>(mID);

            w.SetWallDecorateParam(mNewParam);
            w.Build();
            w.BuildAboutDoorOrWinsInfo();
            w.Switch3D(!Global.mainCamera.orthographic);
        }

        public override void UnExecute()
        {
            Wall w = ObjectManager.Instance.FindObject<Wall>(mID);

            w.SetWallDecorateParam(mOldParam);
            w.Build();
            w.BuildAboutDoorOrWinsInfo();
            w.Switch3D(!Global.mainCamera.orthographic);
        }

        public override string ToJson()
        {
            JsonWriter writer = new JsonWriter();
            writer.WriteObjectStart();
            writer.WritePropertyName("cmd");
            writer.Write(CmdName);
            writer.WritePropertyName("id");
            writer.Write(mID);
            writer.WritePropertyName("oP");
            // The param writes only its own properties, so this method opens and closes the object
            // around them.
            writer.WriteObjectStart();
            mOldParam.SerializeToJson(writer);
            writer.WriteObjectEnd();
            writer.WritePropertyName("nP");
            writer.WriteObjectStart();
            mNewParam.SerializeToJson(writer);
            writer.WriteObjectEnd();
            writer.WriteObjectEnd();
            return writer.ToString();
        }

        public override void FromJson(JsonData jsonData)
        {
            mID = jsonData["id"].ToString();


            // If the oP key is missing, mOldParam is left as it was, which is null on a command
            // made with the empty constructor.
            if (jsonData.ContainsKey("oP"))
            {
                JsonData oData = jsonData["oP"];
                string oT = oData["tp"].ToString();
                // Only the exact tp value "StraightManualWall" gives a straight param. Any other
                // value gives a prefab param.
                if (oT.Equals("StraightManualWall"))
                {
                    mOldParam = new StraightWallDecorateParam();
                }
                else
                {
                    mOldParam = new PrefabWallDecorateParam();
                }
                mOldParam.DeseriallizeFromJson(oData);
            }


            // The new param follows the same rule: a missing nP key leaves it unset, and tp
            // chooses the class.
            if (jsonData.ContainsKey("nP"))
            {
                JsonData nData = jsonData["nP"];
                string nT = nData["tp"].ToString();
                if (nT.Equals("StraightManualWall"))
                {
                    mNewParam = new StraightWallDecorateParam();
                }
                else
                {
                    mNewParam = new PrefabWallDecorateParam();
                }
                mNewParam.DeseriallizeFromJson(nData);
            }
        }
    }
}
