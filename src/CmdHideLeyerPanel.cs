/*
 * Takes no parameters and disables the LevelPanel component by clearing its enabled flag, when an
 * instance exists. The JSON input is ignored.
 */
using LitJson;
using UnityEngine;

namespace Dranonor
{
    class CmdHideLeyerPanel : BaseCommand
    {
        public CmdHideLeyerPanel()
        {
        }

        public override void Execute()
        {
            if (LevelPanel.Instance)
            {
                LevelPanel.Instance.enabled = false;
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
