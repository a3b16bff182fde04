/*
 * Changes a Floor's texture bundle as an undoable command. The constructor records the floor's ID,
 * the new bundle ID and the floor's current bundle ID. Execute and UnExecute look the floor up by
 * ID and assign the new or the old value. ToJson and FromJson carry all three strings, so a loaded
 * command can undo and redo without the original Floor instance.
 */
using UnityEngine;

namespace Dranonor
{
    public class CmdFloorFillMaterial : BaseCommand
    {
        public static string CmdName = "FloorFillMaterial";
        private string mID;
        private string mNewTexBundleID;
        private string mOldTexBundleID;

        public CmdFloorFillMaterial()
            : base()
        {

        }

        public CmdFloorFillMaterial(Floor floor, string texBundleID)
        {
            mID = floor.ID;
            mNewTexBundleID = texBundleID;
            // Read before anything is assigned, so the command must be constructed before the
            // floor's texture is changed.
            mOldTexBundleID  = floor.TextureBundleID;
        }

        public override void Execute()
        {
            Floor floor = ObjectManager.Instance.FindObject<Floor>(mID);
            floor.TextureBundleID = mNewTexBundleID;
        }

        public override void UnExecute()
        {
            Floor floor = ObjectManager.Instance.FindObject<Floor>(mID);
            floor.TextureBundleID = mOldTexBundleID;
        }

        public override string ToJson()
        {
            LitJson.JsonWriter writer = new LitJson.JsonWriter();
            writer.WriteObjectStart();
            {
                writer.WritePropertyName("cmd");
                writer.Write(CmdName);

                writer.WritePropertyName("id");
                writer.Write(mID);

                writer.WritePropertyName("new");
                writer.Write(mNewTexBundleID);

                writer.WritePropertyName("old");
                writer.Write(mOldTexBundleID);
            }
            writer.WriteObjectEnd();

            return writer.ToString();
        }

        public override void FromJson(LitJson.JsonData jsonData)
        {
            base.FromJson(jsonData);

            mID = jsonData["id"].ToString();
            mNewTexBundleID = jsonData["new"].ToString();
            mOldTexBundleID = jsonData["old"].ToString();
        }
    }
}
