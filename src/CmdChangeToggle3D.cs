/*
 * Sets the 3D toggle of the Switch3DPanel singleton to a state read from JSON, defaulting to true.
 * Nothing happens when no panel instance exists.
 */
using LitJson;
using UnityEngine;
namespace Dranonor
{
    class CmdChangeToggle3D : BaseCommand
    {

        protected bool state = true;
        public CmdChangeToggle3D()
        {
        }

        public override void Execute()
        {
            if (Switch3DPanel.Instance)
            {
                Switch3DPanel.Instance.Toggle3D = state;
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
        }
    }
}
