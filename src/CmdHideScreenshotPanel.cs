/*
 * Takes no parameters and sets the state flag of the PrintScreenPanel singleton to false, when an
 * instance exists. The JSON input is ignored.
 */
using LitJson;
using UnityEngine;

namespace Dranonor
{
    class CmdHideScreenshotPanel : BaseCommand
    {
        public CmdHideScreenshotPanel()
        {
        }

        public override void Execute()
        {
            if (PrintScreenPanel.Instance)
            {
                PrintScreenPanel.Instance.state = false;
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
