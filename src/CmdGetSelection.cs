/*
 * Collects the BaseObject component of each item selected in Selector, in selection order, and
 * saves them as a new list in the target buffer.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace Dranonor
{
    class CmdGetSelection : ObjectCommand
    {
        public CmdGetSelection()
        {
        }
        public static string CmdName = "GetSelection";
        public override void Execute()
        {
            List<BaseObject> objList = new List<BaseObject>();
            for (int i = 0; i < Selector.Instance.SelectedList.Count; i++)
                objList.Add(Selector.Instance.SelectedList[i].GetComponent<BaseObject>());
            SaveToBuffer(toBuffer, objList);
        }

        public override void UnExecute()
        {

        }

        public override string ToJson()
        {
            return string.Empty;
        }

        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);
        }
    }
}
