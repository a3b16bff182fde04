/*
 * Turns FunctionPanel toggles on or off by name. FromJson keeps the "monitorItems" node and an
 * optional "state" flag, and Execute sets isOn to that flag on every toggle whose game-object name
 * matches.
 */
using LitJson;
using UnityEngine;
namespace Dranonor
{
    class CmdRunMonitorPanel : BaseCommand
    {
        protected JsonData monitorItems;
        protected bool state = true;
        public CmdRunMonitorPanel()
        {
        }

        public override void Execute()
        {
            foreach (var item in FunctionPanel.Instance.Toggles)
            {
                if (item != null)
                {
                    // monitorItems can be an array of names or a single value. In the array case,
                    // a toggle matching any element is set, and a name listed twice simply sets
                    // the same toggle again.
                    if (monitorItems.IsArray)
                    {
                        for (var kk = 0; kk < monitorItems.Count; kk++)
                        {
                            var it = monitorItems[kk].ToString();
                            if (item.name.Equals(it))
                            {
                                // Setting isOn on a Unity Toggle fires its onValueChanged
                                // listeners when the value actually changes.
                                item.isOn = state;
                            }
                        }
                    }
                    else
                    {
                        // A value that is not an array is compared through its ToString text, so a
                        // single string name matches directly.
                        var it = monitorItems.ToString();
                        if (item.name.Equals(it))
                        {
                            item.isOn = state;
                        }
                    }
                }
            }
        }

        public override void UnExecute()
        {
        }

        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);
            if (jsonData.ContainsKey("monitorItems"))
            {
                monitorItems = jsonData["monitorItems"];
            }
            if (jsonData.ContainsKey("state"))
            {
                state = bool.Parse(jsonData["state"].ToString());
            }
        }
    }
}
