/*
 * Swaps the prefab bundle that one prefab wall uses and keeps both the old and new bundle IDs, so
 * the change can be undone or replayed from JSON. Execute and UnExecute each find the wall by ID,
 * set a bundle, rebuild door/window info and the mesh, and then match 2D or 3D display to the
 * camera.
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{
    public class CmdChangePrefabWallType : BaseCommand
    {
        string mID;
        string mOldBundleID;
        string mNewBundleID;

        public CmdChangePrefabWallType() { }

        public CmdChangePrefabWallType(PrefabWall wall, string bundleID)
        {
            mID = wall.ID;
            mNewBundleID = bundleID;
            // The old bundle is read from the wall when the command is built, so build the command
            // before the wall changes.
            mOldBundleID = wall.BundleID;
        }

        public static string CmdName = "ChangePrefabWallType";

        public override void Execute()
        {
            PrefabWall w = ObjectManager.Instance.FindObject<PrefabWall>(mID);
            w.BundleID = mNewBundleID;
            w.BuildAboutDoorOrWinsInfo();
            w.Build();
            // A perspective camera gives 3D display and an orthographic one gives 2D, so the wall
            // matches the current view after the rebuild.
            w.Switch3D(!Global.mainCamera.orthographic);
        }

        public override void UnExecute()
        {
            PrefabWall w = ObjectManager.Instance.FindObject<PrefabWall>(mID);
            w.BundleID = mOldBundleID;
            w.BuildAboutDoorOrWinsInfo();
            w.Build();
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
            writer.WritePropertyName("oBID");
            writer.Write(mOldBundleID);
            writer.WritePropertyName("nBID");
            writer.Write(mNewBundleID);
            writer.WriteObjectEnd();
            return writer.ToString();
        }

        public override void FromJson(JsonData jsonData)
        {
            mID = jsonData["id"].ToString();
            mOldBundleID = jsonData["oBID"].ToString();
            mNewBundleID = jsonData["nBID"].ToString();
        }

    }
}
