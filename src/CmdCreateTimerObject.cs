/*
 * The constructor, Execute, UnExecute and FromJson of this command are all empty. Its state field
 * defaults to true and is not set from JSON.
 */
using LitJson;
namespace Dranonor
{
    class CmdCreateTimerObject : BaseCommand
    {
        protected bool state = true;
        public CmdCreateTimerObject()
        {

        }

        public override void Execute()
        {
        }

        public override void UnExecute()
        {
        }

        public override void FromJson(JsonData jsonData)
        {
                 
        }
    }
}
