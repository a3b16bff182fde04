/*
 * Places one object at an absolute position and can put it back. The constructor records the
 * object's current position as the old one. Execute writes the new position and UnExecute the old
 * one, both looking the object up by ID through ObjectManager.
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{
    /// <summary>
    /// 设置物体的位置
    /// </summary>
    public class CmdSetPositon : BaseCommand
    {
        private string objId;

        private Vector3 oldPosition;

        private Vector3 newPosition;

        public CmdSetPositon()
        {

        }

        public CmdSetPositon(BaseObject bo, Vector3 newPos)
        {
            newPosition = newPos;
            // The old position is read when the command is built, so UnExecute returns the object
            // there even if something moved it after Execute; for example, built at (0, 0, 0) with
            // new position (5, 0, 0), undo always ends at (0, 0, 0).
            oldPosition = bo.transform.position;
            objId = bo.ID;
        }

        public static string CmdName = "SetPositon";

        public override void Execute()
        {
            BaseObject bo = ObjectManager.Instance.FindObject<BaseObject>(objId);
            bo.transform.position = newPosition;
        }

        public override void UnExecute()
        {
            BaseObject bo = ObjectManager.Instance.FindObject<BaseObject>(objId);
            bo.transform.position = oldPosition;
        }
        
        public override string ToJson()
        {
            JsonWriter writer = new JsonWriter();

            writer.WriteObjectStart();

            writer.WritePropertyName("cmd");
            writer.Write(CmdName);

            writer.WritePropertyName("objId");
            writer.Write(objId);

            writer.WritePropertyName("oldPosition");
            writer.Write(StringConverter.ToString(oldPosition));

            writer.WritePropertyName("newPosition");
            writer.Write(StringConverter.ToString(newPosition));

            writer.WriteObjectEnd();

            return writer.ToString();
        }

        public override void FromJson(JsonData jsonData)
        {
            // All three keys are required, and the positions use the StringConverter text format
            // that ToJson writes.
            objId = jsonData["objId"].ToString();
            oldPosition = StringConverter.ParseVector3(jsonData["oldPosition"].ToString());
            newPosition = StringConverter.ParseVector3(jsonData["newPosition"].ToString());
        }
    }
}
