/*
 * Asks the hosting web page to open a window showing a URL, with a title and a size, through
 * Application.ExternalCall. FromJson fills the fields and turns absent keys into empty strings. If
 * a urlBuffer entry keyed "ObjectManager" was read, Execute replaces the URL with the value found
 * on the object manager along the buffer's path and logs it. Undo does nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
namespace Dranonor
{
    class CmdUrlWindow : ObjectCommand
    {
        private string url;
        private string title;
        private string width;
        private string height;
        /// <summary>
        /// Defaults to two empty strings, which Execute treats as no lookup. Any key other than
        /// "ObjectManager" is ignored.
        /// </summary>
        protected KeyValuePair<string, string> urlBuffer = new KeyValuePair<string, string>(string.Empty, string.Empty);

        public CmdUrlWindow()
        {
        }
        
        public override void Execute()
        {
            if (urlBuffer.Key != string.Empty)
            {
                if (urlBuffer.Key == "ObjectManager")
                {
                    // ToString is called on the looked-up value, so the path must resolve to a
                    // non-null property.
                    url = Util.GetPropertyByPath(ObjectManager.Instance, urlBuffer.Value).ToString();
                    Debug.Log("urlBuffer:"+url);
                }
            }
            // The arguments follow the tag in the order url, title, width, height, all as strings.
            Application.ExternalCall("uModel.externalInterface", new object[] { "UrlWindow", url, title, width, height });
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
          
            // A missing urlBuffer key leaves the existing buffer in place, while every other
            // absent key resets its field to an empty string.
            if (jsonData.ContainsKey("urlBuffer"))
            {
                urlBuffer = ParseBufferFromJson(jsonData["urlBuffer"]); 
            }
            
            if (jsonData.ContainsKey("title"))
            {
                title = jsonData["title"].ToString();
            }
            else
            {
                title = string.Empty;
            }
            
            if (jsonData.ContainsKey("width"))
            {
                width = jsonData["width"].ToString();
            }
            else
            {
                width = string.Empty;
            }
            
            if (jsonData.ContainsKey("height"))
            {
                height = jsonData["height"].ToString();
            }
            else
            {
                height = string.Empty;
            }
        }
    }
}
