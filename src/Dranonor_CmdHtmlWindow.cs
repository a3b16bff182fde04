/*
 * Asks the hosting web page, through Application.ExternalCall, to open a window showing HTML
 * content with a title and a size. The four values are set only in FromJson. Undo does nothing.
 */
using UnityEngine;
using LitJson;
namespace Dranonor
{
    class CmdHtmlWindow : BaseCommand
    {
        private string html;
        private string title;
        private string width;
        private string height;

        public CmdHtmlWindow()
        {
        }
        
        public override void Execute()
        {
            // The four values go out as strings in a fixed order after the "HtmlWindow" tag. Width
            // and height are passed through without being parsed as numbers.
            Application.ExternalCall("uModel.externalInterface", new object[] { "HtmlWindow", html, title, width, height });
        }

        public override void UnExecute()
        {
            
        }

        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);
            
            // Each missing key becomes an empty string, so a partial JSON object still yields four
            // non-null arguments.
            if (jsonData.ContainsKey("html"))
            {
                html = jsonData["html"].ToString();
            }
            else
            {
                html = string.Empty;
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
