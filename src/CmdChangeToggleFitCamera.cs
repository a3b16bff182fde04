/*
 * Takes no parameters and asks the Switch3DPanel singleton, when one exists, to fit the camera.
 * Its JSON input is ignored.
 */
using LitJson;
using UnityEngine;
namespace Dranonor
{
    class CmdChangeToggleFitCamera : BaseCommand
    {
        public CmdChangeToggleFitCamera()
        {
        }

        public override void Execute()
        {
            if (Switch3DPanel.Instance)
            {
                Switch3DPanel.Instance.FitCamera();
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
