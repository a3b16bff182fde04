/*
 * Shows or hides the LayerPanel singleton through ShowPanel, when an instance exists.
 */
using LitJson;
using UnityEngine;
namespace Dranonor
{
    class CmdShowHideLayerPanel : BaseCommand
    {
        protected bool state = true;
        public CmdShowHideLayerPanel()
        {
        }

        public override void Execute()
        {
            if (LayerPanel.Instance)
            {
                LayerPanel.Instance.ShowPanel(state);
            }
        }

        public override void UnExecute()
        {
        }

        public override void FromJson(JsonData jsonData)
        {
            if (jsonData.ContainsKey("state"))
            {
                state = bool.Parse(jsonData["state"].ToString());
            }
            else
            {
                // Without "state", the value is fixed when the JSON is parsed, as the opposite of
                // the panel's current ActiveSelf, so the command toggles the panel relative to its
                // state at parse time.
                state = !LayerPanel.Instance.ActiveSelf();
            }
        }
    }
}
