/*
 * Passes a condition and an event path to EventManager.UnregConfig. The condition is built the
 * same way CmdRegEvent builds it. The same id, uid or "condition" together with the same "event"
 * therefore reproduce the values used at registration.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace Dranonor
{
    class CmdUnregEvent : BaseCommand
    {
        public CmdUnregEvent()
        {
        }

        public static string CmdName = "UnregEvent";
        string id = null;
        string userId = null;
        object condition = null;
        string eventPath = null;

        public override void Execute()
        {
            // A non-empty scene id gives ("ID", id), else a non-empty user id gives ("userID",
            // uid), else the JSON condition is kept.
            if (!string.IsNullOrEmpty(id))
            {
                condition = new KeyValuePair<string, object>("ID", id);
            }
            else if (!string.IsNullOrEmpty(userId))
            {
                condition = new KeyValuePair<string, object>("userID", userId);
            }

            EventManager.Instance.UnregConfig(condition, eventPath);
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
            if (jsonData.ContainsKey("id"))
                id = jsonData["id"].ToString();
            if (jsonData.ContainsKey("uid"))
                userId = jsonData["uid"].ToString();
            if (jsonData.ContainsKey("condition"))
                condition = jsonData["condition"] as object;
            // Read without a presence check, unlike the other keys.
            eventPath = (string)jsonData["event"];
        }
    }
}
