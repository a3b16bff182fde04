/*
 * Takes no parameters and tells the LayerPanel singleton to remove itself through
 * DestroyLayerPanel. The JSON input is ignored.
 */
using LitJson;
namespace Dranonor
{
    class CmdDestroyLayerPanel : BaseCommand
    {
        protected bool state = true;
        public CmdDestroyLayerPanel()
        {
        }

        public override void Execute()
        {
            LayerPanel.Instance.DestroyLayerPanel();
        }

        public override void UnExecute()
        {
        }

        public override void FromJson(JsonData jsonData)
        {
        }
    }
}
