/*
 * Clears the selection as an undoable command by recording the IDs of the objects selected when it
 * was built. Execute clears the selector. UnExecute looks up each recorded ID again and reselects
 * its game object. The ID list is written to JSON only when it is non-empty, and FromJson treats a
 * missing list as empty.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
namespace Dranonor
{
    class CmdClearSelection : BaseCommand
    {
        public static string CmdName = "ClearSelection"; 

        List<string> selObjList = new List<string>();

        /// <summary>
        /// Snapshots the current selection at construction. Each selected game object must carry a
        /// BaseObject component, because its ID is read directly from that component.
        /// </summary>
        public CmdClearSelection()
        {
            for (int i = 0; i < Selector.Instance.SelectedList.Count; ++i)
            {
                var obj = Selector.Instance.SelectedList[i].GetComponent<BaseObject>();
                this.selObjList.Add(obj.ID);
            }
        }

        public override void Execute()
        {
            Selector.Instance.ClearSelection();
        }

        public override void UnExecute()
        {
            // Objects are reselected one at a time, in their original order and by ID, so every
            // recorded object must still exist in the object manager.
            for (int i = 0; i < this.selObjList.Count; ++i)
            {
                BaseObject obj = ObjectManager.Instance.FindObject<BaseObject>(selObjList[i]);
                Selector.Instance.Select(obj.gameObject);
            }
        }

        public override string ToJson()
        {
            JsonWriter write = new JsonWriter();
            write.WriteObjectStart();
            write.WritePropertyName("cmd");
            write.Write(CmdName);
            // With nothing selected, the selObjList key is omitted entirely, which FromJson's
            // ContainsKey check accepts.
            if (selObjList.Count > 0)
            {
                write.WritePropertyName("selObjList");
                write.WriteArrayStart();
                for (int i = 0; i < selObjList.Count; ++i)
                {
                    write.Write(selObjList[i]);
                }
                write.WriteArrayEnd();
            }
           
            write.WriteObjectEnd();
            return write.ToString();
        }

        public override void FromJson(JsonData jsonData)
        {
            // Clearing first keeps a reused instance from carrying IDs over from an earlier load.
            this.selObjList.Clear();
            if (jsonData.ContainsKey("selObjList"))
            {
                var arrayData = jsonData["selObjList"];
                for (int i = 0; i < arrayData.Count; ++i)
                {
                    JsonData data = arrayData[i];
                    selObjList.Add(data.ToString());
                }
            }
        }
    }
}
