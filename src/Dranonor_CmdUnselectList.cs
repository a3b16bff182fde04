/*
 * Removes a set of scene objects from the selection and can put them back. Execute unselects each
 * object that FindObjects returns, UnExecute selects that same lookup again as one list, and
 * ToJson records the command name and id.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
namespace Dranonor
{
    class CmdUnselectList : ObjectCommand
    {
        public static string CmdName = "UnselectList"; 

        List<string> objList = new List<string>();

        public CmdUnselectList()
        {
        }

        public CmdUnselectList(List<GameObject> resultObjs)
        {
        }

        public override void Execute()
        {
            List<BaseObject> newObjs = FindObjects();
            for (int i = 0; i < newObjs.Count; ++i)
            {
                Selector.Instance.Unselect(newObjs[i].gameObject);
            }
        }

        public override void UnExecute()
        {
            List<BaseObject> oldObjs = FindObjects();
            // Collects the game objects first so the whole group is reselected in a single
            // SelectList call.
            List<GameObject> oldGos = new List<GameObject>();
            for (int i = 0; i < oldObjs.Count; ++i)
            {
                oldGos.Add(oldObjs[i].gameObject);
            }
            Selector.Instance.SelectList(oldGos);
        }

        public override string ToJson()
        {
            JsonWriter write = new JsonWriter();
            write.WriteObjectStart();
            write.WritePropertyName("cmd");
            // The "cmd" value is the CmdName string, "UnselectList".
            write.Write(CmdName);
            write.WritePropertyName("id");
            write.Write(sceneObjectId);
            write.WriteObjectEnd();
            return write.ToString();
        }

        public override void FromJson(JsonData jsonData)
        {
            // ToJson writes only "cmd" and "id", so this command reads no properties of its own
            // beyond the base fields.
            base.FromJson(jsonData);
        }
    }
}
