/*
 * Sets the texture bundle on one side of a straight manual wall and remembers that side's previous
 * bundle for undo. mIsRightOrLeft chooses the side: true is the right, false the left. Execute and
 * UnExecute find the wall by ID, set the chosen side's bundle, and rebuild door/window info and
 * then the mesh. JSON stores the ID, both bundle IDs and the side flag.
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{
    public class CmdWallFillMaterial : BaseCommand
    {
        string mID;
        string mNewBundleID;
        string mOldBundleID;
        bool mIsRightOrLeft;

        public CmdWallFillMaterial() { }

        public CmdWallFillMaterial(StraightManualWall wall,bool rightOrLeft, string bundleID)
        {
            mID = wall.ID;
            mNewBundleID = bundleID;
            mIsRightOrLeft = rightOrLeft;
            // Only the chosen side's bundle is recorded, and the other side is never touched by
            // Execute or UnExecute.
            mOldBundleID = rightOrLeft ? wall.RightTextureBundleID : wall.LeftTextureBundleID;
        }

        public CmdWallFillMaterial(StraightManualWall wall, bool rightOrLeft, string bundleID, bool useShadow)
        {
            mID = wall.ID;
            mNewBundleID = bundleID;
            mIsRightOrLeft = rightOrLeft;
            mOldBundleID = rightOrLeft ? wall.RightTextureBundleID : wall.LeftTextureBundleID;
        }

        public static string CmdName = "WallFillMaterial";

        public override void Execute()
        {
            StraightManualWall w = ObjectManager.Instance.FindObject<StraightManualWall>(mID);
            
            if(mIsRightOrLeft)
            {
                w.RightTextureBundleID = mNewBundleID;
            } else
            {
                w.LeftTextureBundleID = mNewBundleID;
            }
            w.BuildAboutDoorOrWinsInfo();
            w.Build();
        }

        public override void UnExecute()
        {
            StraightManualWall w = ObjectManager.Instance.FindObject<StraightManualWall>(mID);
            if (mIsRightOrLeft)
            {
                w.RightTextureBundleID = mOldBundleID;
            }
            else
            {
                w.LeftTextureBundleID = mOldBundleID;
            }
            w.BuildAboutDoorOrWinsInfo();
            w.Build();
        }

        public override string ToJson()
        {
            JsonWriter writer = new JsonWriter();
            writer.WriteObjectStart();
            writer.WritePropertyName("cmd");
            writer.Write(CmdName);
            writer.WritePropertyName("id");
            writer.Write(mID);
            writer.WritePropertyName("nBID");
            writer.Write(mNewBundleID);
            writer.WritePropertyName("oBID");
            writer.Write(mOldBundleID);
            writer.WritePropertyName("rOrL");
            // The flag is written as the text from bool.ToString, "True" or "False", and
            // bool.Parse in FromJson reads it back without regard to case.
            writer.Write(mIsRightOrLeft.ToString());
            writer.WriteObjectEnd();

            return writer.ToString();
        }

        public override void FromJson(JsonData jsonData)
        {
            mID = jsonData["id"].ToString();
            mNewBundleID = jsonData["nBID"].ToString();
            mOldBundleID = jsonData["oBID"].ToString();
            mIsRightOrLeft = bool.Parse(jsonData["rOrL"].ToString());
        }
    }
}
