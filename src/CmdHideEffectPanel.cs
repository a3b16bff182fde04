/*
 * Takes no parameters and disables the PreviewEffectPanel component by clearing its enabled flag,
 * when an instance exists. The JSON input is ignored.
 */
using LitJson;
namespace Dranonor
{
    class CmdHideEffectPanel : BaseCommand
    {

        public CmdHideEffectPanel()
        {
        }

        public override void Execute()
        {
            if (PreviewEffectPanel.Instance)
            {
                PreviewEffectPanel.Instance.enabled = false;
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
