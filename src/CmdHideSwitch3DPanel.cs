/*
 * Takes no parameters and disables both the Compass and the Switch3DPanel components. Each is
 * checked on its own, so one is still disabled when the other is missing.
 */
using LitJson;
using UnityEngine;

namespace Dranonor
{
    class CmdHideSwitch3DPanel : BaseCommand
    {

        public CmdHideSwitch3DPanel()
        {
        }

        public override void Execute()
        {
            if (Compass.Instance)
            {
                Compass.Instance.enabled = false;
            }
            if (Switch3DPanel.Instance)
            {
                Switch3DPanel.Instance.enabled = false;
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
