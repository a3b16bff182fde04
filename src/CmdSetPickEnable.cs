/*
 * Command that turns picking on or off for scene objects, with undo and a JSON round trip. Execute
 * applies the new flag to every object from FindObjects and remembers the prior flag. UnExecute
 * puts that remembered flag back on the single object found by scene or user id. ToJson and
 * FromJson carry the command name, scene id and new flag.
 */
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
    public class CmdSetPickEnable : ObjectCommand
    {
        public CmdSetPickEnable()
        {

        }
        public CmdSetPickEnable(BaseObject bo, bool s)
        {
            sceneObjectId = bo.ID;
            newPickEnable = s;
        }

        private bool oldPickEnable = false;
        private bool newPickEnable = false;

        public override void Execute()
        {
            List<BaseObject> boList = this.FindObjects();
            if (boList == null)
                return;
            for (int i = 0; i < boList.Count; i++)
            {
                BaseObject bo = boList[i];
                // The field is overwritten on each pass, so after a run over several objects it
                // holds the earlier state of the last object in the list.
                oldPickEnable = bo.PickEnabled;
                bo.SetPickEnabled(newPickEnable);
            }
        }

        public override void UnExecute()
        {
            BaseObject bo = null;
            // A non-empty scene id takes priority; otherwise the inherited user object id is
            // looked up instead.
            if (!string.IsNullOrEmpty(sceneObjectId))
            {
                bo = ObjectManager.Instance.FindObject(sceneObjectId);
            }
            else
            {
                bo = UserObjectManager.Instance.FindObject(userObjectId);
            }
            if (bo == null)
                return;
            bo.SetPickEnabled(oldPickEnable);
        }

        public override string ToJson()
        {
            JsonWriter writer = new JsonWriter();
            writer.WriteObjectStart();
            writer.WritePropertyName("cmd");
            writer.Write("SetPickEnable");
            writer.WritePropertyName("id");
            writer.Write(sceneObjectId);
            writer.WritePropertyName("enable");
            writer.Write(newPickEnable);
            writer.WriteObjectEnd();
            return writer.ToString();
        }

        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);
            newPickEnable = bool.Parse(jsonData["enable"].ToString());
        }
    }
}
