/*
 * Changes the custom texture of placements and can undo the change. The constructor stores the
 * placement's current texture ID as the old one, or an empty string if the placement is not found.
 * Execute goes through the objects from the base class's FindObjects. If a download of the same
 * new texture is already under way it stops. If a different download is under way it cancels it.
 * Otherwise it buffers the placement's modifiers. In both of the last two cases it then sets the
 * new texture, with a callback that restores the buffered modifiers. UnExecute always buffers the
 * modifiers and sets the old texture. ToJson leaves out an empty old ID, and FromJson then reads
 * the old ID from the object itself.
 */
using System.Collections.Generic;

namespace Dranonor
{
    public class CmdCustomTexture : ObjectCommand
    {
        public static string CmdName = "CustomTexture";
        private string oldTexID;
        private string newTexID;

        public CmdCustomTexture()
        {
        }

        public CmdCustomTexture(string pID, string newID)
        {
            this.sceneObjectId = pID;
            this.newTexID = newID;
            this.oldTexID = string.Empty;
            Placement placement = ObjectManager.Instance.FindObject<Placement>(this.sceneObjectId);
            if (placement != null)
            {
                this.oldTexID = placement.GetCustomTextureID();
            }
        }

        public override void Execute()
        {
            List<BaseObject> list = base.FindObjects();
            for (int i = 0; i < list.Count; i++)
            {
                // Every object in the list must be a Placement, because the result of the cast is
                // used without a null check.
                Placement placement = list[i] as Placement;
                string downloadingCustomTexture = placement.GetDownloadingCustomTexture();
                // A non-null value means a texture download is already under way for this
                // placement.
                bool flag = downloadingCustomTexture != null;
                if (flag)
                {
                    bool flag2 = this.newTexID == downloadingCustomTexture;
                    if (flag2)
                    {
                        // The return leaves the whole method, so any placements after this one in
                        // the list are not processed in this call.
                        return;
                    }
                    // The pending operation is cancelled before the new one starts. Modifiers are
                    // not buffered again on this path.
                    placement.cancelCustomTextureOp();
                    placement.SetCustomTexture(this.newTexID, delegate
                    {
                        ModifierManager.Instance.recoverBufferModifiers(placement);
                    });
                }
                else
                {
                    ModifierManager.Instance.bufferModifiers(placement);
                    placement.SetCustomTexture(this.newTexID, delegate
                    {
                        ModifierManager.Instance.recoverBufferModifiers(placement);
                    });
                }
            }
        }

        public override void UnExecute()
        {
            List<BaseObject> list = base.FindObjects();
            for (int i = 0; i < list.Count; i++)
            {
                Placement placement = list[i] as Placement;
                // Undo does not check for a pending download. It always buffers the modifiers
                // before setting the old texture.
                ModifierManager.Instance.bufferModifiers(placement);
                placement.SetCustomTexture(this.oldTexID, delegate
                {
                    ModifierManager.Instance.recoverBufferModifiers(placement);
                });
            }
        }

        public override string ToJson()
        {
            LitJson.JsonWriter jsonWriter = new LitJson.JsonWriter();
            jsonWriter.WriteObjectStart();
            jsonWriter.WritePropertyName("cmd");
            jsonWriter.Write(CmdCustomTexture.CmdName);
            jsonWriter.WritePropertyName("id");
            jsonWriter.Write(this.sceneObjectId);
            // The old ID is left out when it is null or empty. FromJson then works it out again
            // from the object.
            bool flag = !string.IsNullOrEmpty(this.oldTexID);
            if (flag)
            {
                jsonWriter.WritePropertyName("oldTexID");
                jsonWriter.Write(this.oldTexID);
            }
            jsonWriter.WritePropertyName("texID");
            jsonWriter.Write(this.newTexID);
            jsonWriter.WriteObjectEnd();
            return jsonWriter.ToString();
        }

        public override void FromJson(LitJson.JsonData jsonData)
        {
            base.FromJson(jsonData);
            this.newTexID = jsonData["texID"].ToString();
            this.oldTexID = string.Empty;
            bool flag = jsonData.ContainsKey("oldTexID");
            if (flag)
            {
                this.oldTexID = jsonData["oldTexID"].ToString();
            }
            else
            {
                // With no stored old ID, the placement's texture at load time becomes the old one,
                // so FromJson has to run before Execute changes that texture.
                BaseObject baseObject = base.FindObject();
                bool flag2 = baseObject != null;
                if (flag2)
                {
                    Placement placement = baseObject as Placement;
                    this.oldTexID = placement.GetCustomTextureID();
                }
            }
        }
    }
}
