/*
 * Creates a Text3D at a position under a parent object as an undoable command. The ID is generated
 * once in the constructor and then kept. Because of this, Execute after UnExecute recreates the
 * text under the same ID, and the JSON form reproduces it as well. UnExecute destroys the object
 * by that ID.
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{
    class CmdCreateText3D : BaseCommand
    {
        private Vector3 mPos;        //3D 文字显示在场景中的坐标

        private Text3D mText3D;      //创建的 3D 文字

        private string mParentID;    //管理 3D 文字的物体的 ID

        /// <summary>
        /// Empty until it is set by the constructor or by FromJson.
        /// </summary>
        private string mID = string.Empty;

        public CmdCreateText3D() { }

        public CmdCreateText3D(Vector3 pos, BaseObject parent)
        {
            this.mPos = pos;
            this.mID = ObjectManager.Instance.GenObjectID();
            // Only the parent's ID is kept, so the parent is looked up again on each Execute.
            this.mParentID = parent.ID; 
        }        

        public static string CmdName = "CreateText3D";
             
        /// <summary>
        /// Returns null until Execute has run.
        /// </summary>
        public Text3D GetResult()
        {
            return this.mText3D;
        }

        public override void Execute()
        {
            //获取 3D 文字的管理器
            BaseObject parent = ObjectManager.Instance.FindObject<BaseObject>(this.mParentID);
            //创建 3D 文字
            mText3D = Text3D.Create(this.mID, mPos, parent);
            return;
        }

        public override void UnExecute()
        {
            ObjectManager.Instance.DestroyObject(this.mID);
            return;
        }

        public override string ToJson()
        {
            JsonWriter json = new JsonWriter();
            json.WriteObjectStart();

            json.WritePropertyName("cmd");
            json.Write(CmdName);

            json.WritePropertyName("id");
            json.Write(this.mID);

            json.WritePropertyName("pID");
            json.Write(this.mParentID);

            json.WritePropertyName("pos");
            // The position is written as a string by StringConverter and read back by ParseVector3
            // in FromJson.
            json.Write(StringConverter.ToString(this.mPos));

          
            json.WriteObjectEnd();

            return json.ToString();
        }

        public override void FromJson(JsonData jsonData)
        {
            this.mID = jsonData["id"].ToString();
            this.mParentID = jsonData["pID"].ToString();            
            this.mPos = StringConverter.ParseVector3(jsonData["pos"].ToString());

        }
    }
}
