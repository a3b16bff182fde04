/*
 * Sets one property on a placemark made from a template for a scene object, or on one of that
 * placemark's widgets. The object is named by "id" or resolved from "uid" through
 * UserObjectManager. The placemark is then found in PlacemarkDict under that ID followed by the
 * template name, which is the same key the create command builds. Execute tries the text, button,
 * progress, image and prop-list lookups for widgetName in that order and writes through
 * Util.SetPropertyByPath. The property name read from JSON is given the prefix "External".
 */
using System;
using LitJson;

namespace Dranonor
{
    internal class CmdSetPlacemarkProperty : BaseCommand
    {
        protected string id;
        protected string userId;
        protected string templateName;
        protected string widgetName;
        protected string property;
        protected JsonData value;

        public CmdSetPlacemarkProperty()
        {
        }
        /// <summary>
        /// Looks the object up by id when id is set, and otherwise by userId. When found through
        /// userId, its ID is stored in id, so a later Execute builds its key directly. Returns null
        /// when nothing is found.
        /// </summary>
        protected BaseObject FindObject()
        {
            BaseObject bo = null;
            if (!string.IsNullOrEmpty(id))
            {
                bo = ObjectManager.Instance.FindObject(id);
            }
            else
            {
                bo = UserObjectManager.Instance.FindObject(userId);
                if (bo != null)
                {
                    id = bo.ID;
                }
            }
            return bo;
        }
        public override void Execute()
        {
            // Resolves only when id is empty. The return value is dropped because only the stored
            // id matters here. If the user id matches nothing, id stays empty and the key is just
            // the template name.
            if (string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(userId))
            {
                FindObject();
            }
            // ID "p7" with template "tip" gives the key "p7tip".
            string key = id + templateName;
            if(PlacemarkManager.Instance.PlacemarkDict.ContainsKey(key))
            {
                Placemark p = PlacemarkManager.Instance.PlacemarkDict[key];

                // The first lookup that returns a non-null object wins, so a text widget hides a
                // button that has the same name.
                UnityEngine.Object obj = p.GetText(widgetName);

                if(obj == null)
                {
                    obj = p.GetButton(widgetName);
                }
                if(obj == null)
                {
                    obj = p.GetProgress(widgetName);
                }
                if(obj == null)
                {
                    obj = p.GetImage(widgetName);
                }
                if(obj == null)
                {
                    obj = p.GetPropList(widgetName);
                }

                if (obj != null)
                {
                    // A value object that carries "cmds", such as {"cmds":[...]}, is passed as raw
                    // JsonData; any other value is first converted by Util.GetValueByJsonData.
                    if (value.IsObject && value.ContainsKey("cmds"))
                    {
                        Util.SetPropertyByPath(obj, property, value);
                    }
                    else
                    {
                        var val = Util.GetValueByJsonData(value);
                        Util.SetPropertyByPath(obj, property, val);
                    }

                }
                else
                {
                    // When no widget has that name, the property is set on the placemark itself.
                    var val = Util.GetValueByJsonData(value);
                    Util.SetPropertyByPath(p, property, val);
                }
            }
        }

        public override void UnExecute()
        {
        }

        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);

            if (jsonData.ContainsKey("id"))
            {
                id = jsonData["id"].ToString();
            }

            if (jsonData.ContainsKey("uid"))
            {
                userId = jsonData["uid"].ToString();
            }

            if (jsonData.ContainsKey("templateName"))
            {
                templateName = jsonData["templateName"].ToString();
            }
            
            if (jsonData.ContainsKey("widgetName"))
            {
                widgetName = jsonData["widgetName"].ToString();
            }

            if (jsonData.ContainsKey("property"))
            {
                // "text" becomes "Externaltext".
                property = "External" + jsonData["property"].ToString();
            }

            if (jsonData.ContainsKey("value"))
            {
                value = jsonData["value"];
            }
        }
    }
}
