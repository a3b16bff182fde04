/*
 * Registers an event handler with EventManager for the event path read from JSON, at a priority
 * that defaults to 50. When called, the handler records the event's source object in
 * ObjectManager.RunBuffer under "lastEventObj" as a one-element list. It then runs the stored JSON
 * commands through CommandManager and returns true. The listener's condition comes from the scene
 * id, else the user id, else the raw "condition" value from JSON.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace Dranonor
{
    class CmdRegEvent : BaseCommand
    {
        public CmdRegEvent()
        {
        }

        public static string CmdName = "RegEvent";
        string id = null;
        string userId = null;
        /// <summary>
        /// Holds either a KeyValuePair built in Execute, the raw "condition" JsonData, or null.
        /// </summary>
        object condition;
        string eventPath = null;
        JsonData cmds = null;

        /// <summary>
        /// Replaced only when JSON has "priority", which is cast to int.
        /// </summary>
        int priority = 50;
        public override void Execute()
        {
            // The scene id overrides the user id, and either one overrides a "condition" read from
            // JSON. For example, "id":"7" registers ("ID","7").
            if (!string.IsNullOrEmpty(id))
            {
                condition = new KeyValuePair<string, object>("ID", id);
            }
            else if (!string.IsNullOrEmpty(userId))
            {
                condition = new KeyValuePair<string, object>("userID", userId);
            }

            System.Func<object, EventParams, bool> eventFunc = (obj, eventParams) =>
            {
                object eventParam = eventParams.getParams();

                if (obj != null)
                {


                    // Placemarks are kept in a List<Placemark>; any other object goes in a
                    // List<BaseObject> and must cast to BaseObject.
                    if (Util.IsSubclassOfByTypeBuffer(obj, "Placemark"))
                    {
                        // The list is replaced only when the current entry is not a list of the
                        // needed element type; otherwise slot 0 is overwritten. For example, a
                        // Placemark event after a BaseObject event replaces the List<BaseObject>,
                        // because a List<BaseObject> is not a List<Placemark>.
                        if (!(ObjectManager.Instance.RunBuffer.GetValueOrDefault("lastEventObj") is List<Placemark>))
                            ObjectManager.Instance.RunBuffer["lastEventObj"] = new List<Placemark> { null };
                        (ObjectManager.Instance.RunBuffer["lastEventObj"] as List<Placemark>)[0] = (Placemark)obj;
                    }
                    else if (obj.GetType() == Util.GetTypeBuffer("Placemark"))
                    {
                        if (!(ObjectManager.Instance.RunBuffer.GetValueOrDefault("lastEventObj") is List<Placemark>))
                            ObjectManager.Instance.RunBuffer["lastEventObj"] = new List<Placemark> { null };
                        (ObjectManager.Instance.RunBuffer["lastEventObj"] as List<Placemark>)[0] = (Placemark)obj;
                    }
                    else
                    {
                        if (!(ObjectManager.Instance.RunBuffer.GetValueOrDefault("lastEventObj") is List<BaseObject>))
                            ObjectManager.Instance.RunBuffer["lastEventObj"] = new List<BaseObject> { null };
                        (ObjectManager.Instance.RunBuffer["lastEventObj"] as List<BaseObject>)[0] = (BaseObject)obj;
                    }
                }
                // Without commands, the handler only records the object.
                if (cmds != null)
                    CommandManager.Instance.RunJson(cmds, true);
                return true;
            };


            // EventManager receives the handler as "func" and its priority as "priority" in one
            // dictionary.
            EventManager.Instance.RegConfig(condition, eventPath, new Dictionary<string, object> { { "priority", priority }, { "func", eventFunc } });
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
            if (jsonData.ContainsKey("priority"))
                priority = (int)jsonData["priority"];
            eventPath = (string)jsonData["event"];
            cmds = jsonData["cmds"];
        }
    }
}
