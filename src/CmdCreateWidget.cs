/*
 * Asks WidgetManager to create a widget from a name and a config node, both read from the JSON.
 */
using LitJson;
namespace Dranonor
{
    class CmdCreateWidget : BaseCommand
    {
        protected JsonData config;
        /// <summary>
        /// Defaults to the empty string, so a command without "name" still passes a non-null name
        /// to WidgetManager.
        /// </summary>
        protected string name = string.Empty;
        public CmdCreateWidget()
        {
        }

        public override void Execute()
        {
            WidgetManager.Instance.CreateWidget(name, config);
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

            if (jsonData.ContainsKey("config"))
            {
                config = jsonData["config"];
            }
        }
    }
}
