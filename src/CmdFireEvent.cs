/*
 * Fires a named event on one object in response to a JSON command. The object is looked up by
 * scene id first. The user id is used only when the scene id is null or empty. If no object is
 * found, nothing fires. The optional "param" JSON reaches the handlers wrapped in
 * EventParamsForCmd, whose getParams returns the raw JsonData.
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{
    /// <summary>
    /// Carries a command's JSON payload to event handlers unchanged.
    /// </summary>
    class EventParamsForCmd : EventParams
    {
        public JsonData jsondata;
        public EventParamsForCmd(JsonData jd)
        {
            this.jsondata = jd;
        }

        public override object getParams()
        {
            return this.jsondata;
        }
    }
    class CmdFireEvent : BaseCommand
    {
        public CmdFireEvent()
        {
        }

        public static string CmdName = "FireEvent";
        string id = null;
        string userId = null;
        string eventPath = null;
        /// <summary>
        /// Stays null when "param" is absent, so handlers then receive a wrapper that holds null.
        /// </summary>
        JsonData param = null;

        public override void Execute()
        {
            BaseObject eventObject = null;
            // A non-empty scene id wins even when a user id is also given.
            if (!string.IsNullOrEmpty(id))
            {
                eventObject = ObjectManager.Instance.FindObject(id);
            }
            else
            {
                eventObject = UserObjectManager.Instance.FindObject(userId);
            }
            if (eventObject == null)
                return;
            EventManager.Instance.FireEvent(eventObject, eventPath, new EventParamsForCmd(param));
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
            // Unlike "id", "uid" and "param", "event" is read without a presence check.
            eventPath = (string)jsonData["event"];
            if (jsonData.ContainsKey ("param"))
            {
                param = jsonData["param"];
            }
        }
    }
}
