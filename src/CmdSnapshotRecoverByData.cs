/*
 * Restores a snapshot from data carried in the command itself by passing it to
 * SnapshotManager.Recover.
 */
using UnityEngine;

using LitJson;

namespace Dranonor
{
    class CmdSnapshotRecoverByData : BaseCommand
    {
        public CmdSnapshotRecoverByData()
            : base()
        {

        }

        public static string CmdName = "SnapshotRecoverByData";

        private JsonData data;

        public override void Execute()
        {
            SnapshotManager.Instance.Recover(data);
        }

        public override void UnExecute()
        {

        }

        #region Parse Data
        public override string ToJson()
        {
            return string.Empty;
        }

        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);
            // data may arrive as a JSON string, which JsonMapper.ToObject parses, or as a
            // structured JSON value used directly. Both paths end as a JsonData tree.
            if (jsonData["data"].IsString)
            {
              
                data = JsonMapper.ToObject(jsonData["data"].ToString());
            }
            else 
            {
                
                data = jsonData["data"];
            }
        }
        #endregion
    }
}
