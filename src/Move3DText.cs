/*
 * Moves a Text3D by a fixed offset as an undoable command. Execute adds the offset to the current
 * position and UnExecute subtracts it, so each undo reverses one execute relative to wherever the
 * text is at that moment. The offset is serialized as a string through StringConverter.
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{
    class CmdMove3DText : BaseCommand
    {
        public CmdMove3DText()
        {

        }

        /// <summary>
        /// The fields are set only when a Text3D with this id is found; otherwise an error is
        /// logged.
        /// </summary>
        public CmdMove3DText(string textID, Vector3 offSet)
        {
            Text3D text = ObjectManager.Instance.FindObject<Text3D>(textID);

            if (text != null)
            {
                this.id = textID;

                this.mOffSet = offSet;
            }
            else
                Debug.LogError("找不到" + textID + "的3DText,无法移动!");
        }

        public static string CmdName = "Move3DText";

        string id;

        private Vector3 mOffSet;

        public override void Execute()
        {
            Text3D text = ObjectManager.Instance.FindObject<Text3D>(this.id);

            Vector3 curPos = text.GetPosition();

            // Relative to the current position: at (1,2,0) with offset (0,1,0), Execute gives
            // (1,3,0) and UnExecute returns it to (1,2,0).
            text.SetPosition(curPos + mOffSet);
        }

        public override void UnExecute()
        {
            Text3D text = ObjectManager.Instance.FindObject<Text3D>(this.id);

            Vector3 curPos = text.GetPosition();

            text.SetPosition(curPos - mOffSet);
        }

        public override string ToJson()
        {
            JsonWriter json = new JsonWriter();

            json.WriteObjectStart();

            json.WritePropertyName("cmd");
            json.Write(CmdName);

            json.WritePropertyName("id");
            json.Write(this.id);

            json.WritePropertyName("offset");
            json.Write(StringConverter.ToString(this.mOffSet));

            json.WriteObjectEnd();

            return json.ToString();
        }

        public override void FromJson(JsonData jsonData)
        {
            this.id = jsonData["id"].ToString();

            this.mOffSet = StringConverter.ParseVector3(jsonData["offset"].ToString());

        }
    }
}
