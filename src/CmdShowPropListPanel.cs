/*
 * Shows the PropListPanel for the objects from FindObjects, titled with the first object's user
 * ID, placed at a preset position and filled from a config node. The nested "initCmds" run through
 * CommandManager before the buttons are set up. Each entry of "items" labels the button at the
 * same index. When an entry has "clickCmds", those commands are stored in a fixed template through
 * a SetPlacemarkTemplateConfig command, under a path made from a fixed prefix and the 1-based
 * button number.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace Dranonor
{
    class CmdShowPropListPanel : ObjectCommand
    {
        protected JsonData config;
        protected Vector3 presetPos;
        protected int buttonCount;
        public CmdShowPropListPanel()
        {
        }

        public override void Execute()
        {
            var arr = FindObjects();
            // With no objects the panel still opens, but its title is not set.
            if (arr != null && arr.Count != 0)
            {
                PropListPanel.Instance.SetTitle(arr[0].UserID);
            }
            PropListPanel.Instance.Show(true);
            PropListPanel.Instance.SetPresetPos(presetPos);
            if (config.ContainsKey("initCmds"))
            {
                CommandManager.Instance.RunJson(config["initCmds"]);
            }
            
            if (config.ContainsKey("items"))
            {
                JsonData items = config["items"];
                // Without "items", buttonCount keeps its current value, which is 0 on a new
                // command.
                buttonCount = items.Count;
                var buttons = PropListPanel.Instance.GetButtons();
                // Requires GetButtons to return at least as many buttons as there are items.
                for (int i = 0; i < items.Count; i++)
                {
                    JsonData item = items[i];
                    if (item.ContainsKey("name"))
                    {
                        buttons[i].SetText(item["name"].ToString());
                    }
                    if (item.ContainsKey("clickCmds"))
                    {
                        JsonData jsonData = new JsonData();
                        jsonData["cmd"] = "SetPlacemarkTemplateConfig";
                        jsonData["name"] = "默认模版4";
                        // Item 0 maps to button 1, item 1 to button 2, and so on.
                        jsonData["path"] = "按钮" + (i+1).ToString() + "/cmds";
                        jsonData["config"] = item["clickCmds"];
                        CommandManager.Instance.RunJson(jsonData);
                    }
                }
            }
            // Called last, after the labels and click commands are in place.
            PropListPanel.Instance.SetButtonCount(buttonCount);
        }

        public override void UnExecute()
        {
        }

        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);

            if(jsonData.ContainsKey("config"))
            {
                config = jsonData["config"];
            }

            if (jsonData.ContainsKey("presetPos"))
            {
                var arr = jsonData["presetPos"];
                // Only the first two numbers are read, and z is 0.
                presetPos = new Vector3(float.Parse(arr[0].ToString()), float.Parse(arr[1].ToString()));
            }
        }
    }
}
