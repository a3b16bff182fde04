/*
 * Destroys a Text3D as an undoable command, keeping a memento captured when the command is
 * constructed. UnExecute recreates the text under the saved ID and parent, restores the memento
 * and rebuilds it. ToJson nests the memento's own serialization under "mem". FromJson fills the
 * empty memento that the parameterless constructor creates.
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{
    class CmdDestoryText3D : BaseCommand
    {
        //被销毁的 3D 文字的备忘录  
        private IMemento mMem;

        //备份的对象ID
        private string mID;

        public CmdDestoryText3D()
        {
            mMem = new Text3D.Text3DMemento();
        }

        /// <summary>
        /// The text must exist at construction. Its state is captured here, not at Execute, so
        /// later changes before Execute are not kept.
        /// </summary>
        public CmdDestoryText3D(string id)
        {
            Text3D text3D = ObjectManager.Instance.FindObject<Text3D>(id);

            mMem = text3D.CreateMemento();

            mID = id;
        }

        public static string CmdName = "DestoryText3D";

        public override void Execute()
        {
            ObjectManager.Instance.DestroyObject(mID);         
        }

        public override void UnExecute()
        {
            BaseObject parent = ObjectManager.Instance.FindObject<BaseObject>(mMem.GetParentID());

            // Order matters: create, then restore the saved state, then Build, so the text is
            // built from the restored values.
            Text3D text3D = Text3D.Create(mMem.GetID(), parent);

            text3D.RestoreMemento(mMem);

            text3D.Build();            
        }

        public override string ToJson()
        {
            JsonWriter json = new JsonWriter();

            json.WriteObjectStart();

            json.WritePropertyName("cmd");
            json.Write(CmdName);

            json.WritePropertyName("id");
            json.Write(this.mID);

            json.WritePropertyName("mem");
            json.WriteObjectStart();
            mMem.SerializeToJson(json);
            json.WriteObjectEnd();

            json.WriteObjectEnd();

            return json.ToString();
        }

        public override void FromJson(JsonData jsonData)
        {
            this.mID = jsonData["id"].ToString();

            JsonData memJD = jsonData["mem"];

            mMem.DeseriallizeFromJson(memJD);
        }
    }
}
