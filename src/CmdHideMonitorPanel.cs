/*
 * Takes no parameters and deactivates the whole game object of the FunctionPanel singleton, when
 * one exists, rather than only its component. The JSON input is ignored.
 */
using LitJson;
using UnityEngine;

namespace Dranonor
{
    class CmdHideMonitorPanel : BaseCommand
    {

        public CmdHideMonitorPanel()
        {
        }

        public override void Execute()
        {
            if (FunctionPanel.Instance)
            {
                FunctionPanel.Instance.gameObject.SetActive(false);
            }
        }

        public override void UnExecute()
        {
        }

        public override void FromJson(JsonData jsonData)
        {
        }
    }
}
