/*
 * Asks the hosting web page to open a URL with an extra parameter through
 * Application.ExternalCall. The URL comes from JSON. When a urlBuffer entry keyed "ObjectManager"
 * has been read, Execute instead takes the URL from the object manager, reading the property along
 * the buffer's path. Undo does nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
namespace Dranonor
{
    class CmdOpenUrl : ObjectCommand
    {
        private string url;
        private string param;
        /// <summary>
        /// The key names the source object and the value names a property path. Both empty means
        /// Execute skips the lookup.
        /// </summary>
        protected KeyValuePair<string, string> urlBuffer = new KeyValuePair<string, string>(string.Empty, string.Empty);

        public CmdOpenUrl()
        {
        }

        public override void Execute()
        {
            if (urlBuffer.Key != string.Empty)
            {
                if (urlBuffer.Key == "ObjectManager")
                {
                    // The looked-up value replaces the url field itself, not just the argument for
                    // this one call.
                    url = Util.GetPropertyByPath(ObjectManager.Instance, urlBuffer.Value).ToString();
                }
            }
            Application.ExternalCall("uModel.externalInterface", new object[] { "OpenUrl", url, param });
        }

        public override void UnExecute()
        {
            
        }

        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);

            if (jsonData.ContainsKey("url"))
            {
                url = jsonData["url"].ToString();
            }
            else
            {
                url = string.Empty;
            }

            if (jsonData.ContainsKey("param"))
            {
                param = jsonData["param"].ToString();
            }
            else
            {
                param = string.Empty;
            }

            if (jsonData.ContainsKey("urlBuffer"))
            {
                // A missing urlBuffer key leaves the buffer at its previous value.
                urlBuffer = ParseBufferFromJson(jsonData["urlBuffer"]); 
            }
        }
    }
}
