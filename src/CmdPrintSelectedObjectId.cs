/*
 * Logs the ID of every currently selected GameObject to the Unity console, reading the selection
 * from Selector.Instance at the moment it executes. The command takes no parameters, so ToJson
 * writes only the cmd name and FromJson defers to the base class.
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{
    class CmdPrintSelectedObjectId : BaseCommand
    {
        public CmdPrintSelectedObjectId()
            : base()
        {

        }
        private string msg;

        public static string CmdName = "PrintSelectedObjectId";

        public override void Execute()
        {
            for (int i = 0; i < Selector.Instance.SelectedList.Count; i++)
            {
                GameObject obj = Selector.Instance.SelectedList[i];
                // Each selected GameObject must carry a BaseObject component for its ID to be
                // read.
                BaseObject baseObj = obj.GetComponent<BaseObject>();
                Debug.Log(baseObj.ID);
            }
        }

        public override void UnExecute()
        {
           
        }

        #region Parse Data
        public override string ToJson()
        {
            JsonWriter writer = new JsonWriter();
            writer.WriteObjectStart();
            writer.WritePropertyName("cmd");
            writer.Write(CmdName);
            writer.WriteObjectEnd();
            return writer.ToString();
        }

        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);
        }
        #endregion
    }
}
