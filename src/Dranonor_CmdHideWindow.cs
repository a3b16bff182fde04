/*
 * Asks the hosting web page to hide its window by calling the external interface with the single
 * argument "HideWindow". Undo does nothing, and FromJson reads no fields.
 */
using UnityEngine;
using LitJson;
namespace Dranonor
{
    class CmdHideWindow : BaseCommand
    {
        private string html;
        private string title;
        private string width;
        private string height;

        public CmdHideWindow()
        {
        }
        
        public override void Execute()
        {
            Application.ExternalCall("uModel.externalInterface", new object[] { "HideWindow" });
        }

        public override void UnExecute()
        {
            
        }

        public override void FromJson(JsonData jsonData)
        {
            
        }
    }
}
