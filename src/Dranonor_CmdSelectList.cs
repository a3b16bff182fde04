/*
 * Replaces the current selection with a given set of objects as an undoable command. It stores
 * object IDs for the selection both before and after the change. The constructor takes the new IDs
 * from the passed list and the old IDs from the selector's current state, so it must be built
 * before the selection changes. Execute and UnExecute each resolve one list of IDs to game
 * objects, clear the selector and select that list. ToJson and FromJson carry both lists as arrays
 * of IDs.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
namespace Dranonor
{
    class CmdSelectList : BaseCommand
    {
        public static string CmdName = "SelectList"; 

        List<string> oldObjList = new List<string>();
        List<string> newObjList = new List<string>();

        public CmdSelectList()
        {
        }

        /// <summary>
        /// Each game object must carry a BaseObject component. An empty list makes Execute only
        /// clear the selection.
        /// </summary>
        public CmdSelectList(List<GameObject> resultObjs)
        {
            for (int i = 0; i < resultObjs.Count; ++i)
            {
                var obj = resultObjs[i].GetComponent<BaseObject>();
                newObjList.Add(obj.ID);
            }
            for (int i = 0; i < Selector.Instance.SelectedList.Count; ++i)
            {
                var obj = Selector.Instance.SelectedList[i].GetComponent<BaseObject>();
                oldObjList.Add(obj.ID);
            }
        }

        public override void Execute()
        {
            // Despite its name, this list holds the new objects. IDs are resolved at execute time,
            // so the objects must still exist.
            List<GameObject> oldObjs = new List<GameObject>();
            for (int i = 0; i < newObjList.Count; ++i)
            {
                var id = newObjList[i];
                BaseObject obj = ObjectManager.Instance.FindObject<BaseObject>(id);
                oldObjs.Add(obj.gameObject);
            }
            Selector.Instance.ClearSelection();
            Selector.Instance.SelectList(oldObjs);
        }

        public override void UnExecute()
        {
            // Mirrors Execute, but resolves the IDs that were selected when the command was built.
            List<GameObject> oldObjs = new List<GameObject>();
            for (int i = 0; i < oldObjList.Count; ++i)
            {
                var id = oldObjList[i];
                BaseObject obj = ObjectManager.Instance.FindObject<BaseObject>(id);
                oldObjs.Add(obj.gameObject);
            }
            Selector.Instance.ClearSelection();
            Selector.Instance.SelectList(oldObjs);
        }

        /// <summary>
        /// Both arrays are always written, even when empty, which FromJson depends on because it
        /// reads both keys unconditionally.
        /// </summary>
        public override string ToJson()
        {
            JsonWriter write = new JsonWriter();
            write.WriteObjectStart();
            write.WritePropertyName("cmd");
            write.Write(CmdName);
            write.WritePropertyName("oldObjList");
            write.WriteArrayStart();
            for (int i = 0; i < oldObjList.Count; ++i)
            {
                write.Write(oldObjList[i]);
            }
            write.WriteArrayEnd();
            
            write.WritePropertyName("newObjList");
            write.WriteArrayStart();
            for (int i = 0; i < newObjList.Count; ++i)
            {
                write.Write(newObjList[i]);
            }
            write.WriteArrayEnd();
            write.WriteObjectEnd();
            return write.ToString();
        }

        public override void FromJson(JsonData jsonData)
        {
            // Both lists are cleared so that loading into a reused instance starts empty. Unlike
            // in ClearSelection, both arrays are required keys here.
            this.oldObjList.Clear();
            this.newObjList.Clear();
            var osArray = jsonData["oldObjList"];
            for (int i = 0; i < osArray.Count; ++i)
            {
                JsonData data = osArray[i];
                oldObjList.Add(data.ToString());
            }
            var nsArray = jsonData["newObjList"];
            for (int i = 0; i < nsArray.Count; ++i)
            {
                JsonData data = nsArray[i];
                newObjList.Add(data.ToString());
            }
        }
    }
}
