/*
 * Reads an object id, a user id and a monitoring-items value from its JSON into fields. Execute
 * and UnExecute have empty bodies, so running this command does nothing beyond storing those
 * fields.
 */
using UnityEngine;
using LitJson;
namespace Dranonor
{
    class CmdAddMonitoringObject : BaseCommand
    {
        protected string id;
        protected string userId;
        protected string monitoringItems;

        public CmdAddMonitoringObject()
        {
        }

        public override void Execute()
        {
        }

        public override void UnExecute()
        {
        }

        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);

            if (jsonData.ContainsKey("id"))
            {
                id = jsonData["id"].ToString();
            }

            // The user id comes from the JSON key "uid".
            if (jsonData.ContainsKey("uid"))
            {
                userId = jsonData["uid"].ToString();
            }

            if (jsonData.ContainsKey("monitoringItems"))
            {
                monitoringItems = jsonData["monitoringItems"].ToString();
            }
        }
    }
}
