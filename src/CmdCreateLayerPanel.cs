/*
 * Adds a LayerPanel component to the scene object named "uGUI" and builds it from the
 * "layerConfig" node of the JSON.
 */
using LitJson;
using UnityEngine;
namespace Dranonor
{
    class CmdCreateLayerPanel : BaseCommand
    {
        protected JsonData json;
        protected bool state = true;
        public CmdCreateLayerPanel()
        {
        }

        public override void Execute()
        {
            GameObject canvas = GameObject.Find("uGUI");
            canvas.AddComponent<LayerPanel>();
            // The new component is reached through LayerPanel.Instance rather than through the
            // value returned by AddComponent.
            LayerPanel.Instance.Build(json);
        }

        public override void UnExecute()
        {
        }

        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);
            if (jsonData.ContainsKey("layerConfig"))
            {
                json = jsonData["layerConfig"];
            }
        }
    }
}
