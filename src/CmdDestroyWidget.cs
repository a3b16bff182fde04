/*
 * Asks WidgetManager to remove the widget named by the JSON "name" key. The name defaults to the
 * empty string.
 */
using LitJson;
namespace Dranonor
{
    class CmdDestroyWidget : BaseCommand
    {
        protected string name = string.Empty;
        public CmdDestroyWidget()
        {
        }

        public override void Execute()
        {
            WidgetManager.Instance.DestroyWidget(name);
        }

        public override void UnExecute()
        {
        }

        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);
            if (jsonData.ContainsKey("name"))
            {
                name = jsonData["name"].ToString();
            }
        }
    }
}
