/*
 * Registers a template JSON node under a name in PlacemarkManager's template table. If the name is
 * already present, the existing entry is left as it is and only a debug message is logged.
 */
using Dranonor;
using UnityEngine;
using LitJson;
namespace Dranonor
{
    class CmdCreatePlacemarkTemplate : BaseCommand
    {
        protected JsonData template;
        protected string name;

        public CmdCreatePlacemarkTemplate()
        {
        }

        public override void Execute()
        {
            if (!PlacemarkManager.Instance.PlacemarkTemplate.ContainsKey(name))
            {
                // The node from the incoming JSON is stored by reference, so changes made to it
                // through this dictionary affect that same node.
                PlacemarkManager.Instance.PlacemarkTemplate.Add(name, template);
            }
            else
            {
                Debug.Log("模版名称已经存在!");
            }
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

            if (jsonData.ContainsKey("template"))
            {
                template = jsonData["template"];
            }
        }
    }
}
