/*
 * Copies the RunBuffer entry "lastClickedButtonPlacemarkHost" from ObjectManager into the buffer
 * slot named by toBuffer.
 */
using LitJson;

namespace Dranonor
{
    class CmdGetLastClickedButtonPlacemarkHost : ObjectCommand
    {
        public CmdGetLastClickedButtonPlacemarkHost()
        {
        }

        public override void Execute()
        {
            SaveToBuffer(toBuffer, ObjectManager.Instance.RunBuffer["lastClickedButtonPlacemarkHost"]);
        }

        public override void UnExecute()
        {
        }

        /// <summary>
        /// Serialises to an empty string instead of using the base serialisation.
        /// </summary>
        public override string ToJson()
        {
            return string.Empty;
        }
        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);
        }

    }
}
