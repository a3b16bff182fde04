/*
 * Takes no parameters and hides the DataInfoPanel singleton through Show(false). The JSON input is
 * ignored.
 */
using LitJson;
namespace Dranonor
{
    class CmdHideKeyValuePanel : BaseCommand
    {

        public CmdHideKeyValuePanel()
        {
        }

        public override void Execute()
        {
            DataInfoPanel.Instance.Show(false);
        }

        public override void UnExecute()
        {
        }

        public override void FromJson(JsonData jsonData)
        {
        }
    }
}
