/*
 * Forwards a widget name, a property name and a raw JSON value to WidgetManager.SetProperty. The
 * value is passed without conversion.
 */
using LitJson;
namespace Dranonor
{
    class CmdSetWidgetProperty : BaseCommand
    {
        protected string name;
        protected string property;
        protected JsonData value;

        public CmdSetWidgetProperty()
        {
        }

        public override void Execute()
        {
            WidgetManager.Instance.SetProperty(name, property, value);
        }

        public override void UnExecute()
        {
        }

        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);

            if(jsonData.ContainsKey("name"))
            {
                name = jsonData["name"].ToString();
            }

            if (jsonData.ContainsKey("property"))
            {
                // The prefix is added here, so "color" is sent as "Externalcolor", the same as in
                // the placemark property command.
                property = "External" + jsonData["property"].ToString();
            }

            if (jsonData.ContainsKey("value"))
            {
                value = jsonData["value"];
            }
        }
    }
}
