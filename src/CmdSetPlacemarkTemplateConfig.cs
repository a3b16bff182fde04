/*
 * Edits a placemark template in PlacemarkManager. It takes the template's "showMapping" member and
 * hands it, with a path and a config node, to PlacemarkManager.setPropertyByPath.
 */
using LitJson;
using UnityEngine;
namespace Dranonor
{
    class CmdSetPlacemarkTemplateConfig : BaseCommand
    {
        protected string name;
        protected string path;
        protected JsonData config;
        public CmdSetPlacemarkTemplateConfig()
        {
        }

        public override void Execute()
        {
            if(PlacemarkManager.Instance.PlacemarkTemplate.ContainsKey(name))
            {
                JsonData data = PlacemarkManager.Instance.PlacemarkTemplate[name];
                // The template must be a JSON object with a "showMapping" key, because indexing
                // Inst_Object throws on a missing key. tmp is the template's own node, not a copy,
                // so changes made under it land in the stored template.
                JsonData tmp = data.Inst_Object["showMapping"];

                PlacemarkManager.Instance.setPropertyByPath(tmp, path, config);
            }
            else
            {
                // An unknown template name changes nothing; only a debug message is logged.
                Debug.Log("没有找到模版[" + name +"]");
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

            if (jsonData.ContainsKey("path"))
            {
                path = jsonData["path"].ToString();
            }

            if(jsonData.ContainsKey("config"))
            {
                config = jsonData["config"];
            }
        }
    }
}
