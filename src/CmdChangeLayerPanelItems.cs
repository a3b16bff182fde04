/*
 * Switches a list of layer-panel items using a flag. FromJson keeps the "items" node and an
 * optional "state" value, and Execute passes each item's text, together with that flag, to
 * LayerPanel.ChangeItem.
 */
using LitJson;
using UnityEngine;
namespace Dranonor
{
    class CmdChangeLayerPanelItems : BaseCommand
    {
        protected JsonData json;
        /// <summary>
        /// Defaults to true, so every item receives true when the JSON has no "state".
        /// </summary>
        protected bool state = true;
        public CmdChangeLayerPanelItems()
        {
        }

        public override void Execute()
        {
            // Nothing happens when no LayerPanel instance exists.
            if (LayerPanel.Instance)
            {
                for (var i = 0; i < json.Count; i++)
                {
                    LayerPanel.Instance.ChangeItem(json[i].ToString(), state);
                }
            }

        }

        public override void UnExecute()
        {
        }

        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);
            if (jsonData.ContainsKey("items"))
            {
                json = jsonData["items"];
            }
            if (jsonData.ContainsKey("state"))
            {
                // bool.Parse accepts only "true" or "false" in any letter case and throws on any
                // other text.
                state = bool.Parse(jsonData["state"].ToString());
            }
        }
    }
}
