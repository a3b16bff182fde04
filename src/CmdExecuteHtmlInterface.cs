/*
 * Gathers the ID, user ID, properties and real-time monitor data of every object FindObjects
 * returns. It wraps them, together with an interface name, into one JSON object and passes that
 * object's text to the JavaScript function uModel.externalInterface in the hosting page through
 * Application.ExternalCall.
 */
using LitJson;

namespace Dranonor
{
    class CmdExecuteHtmlInterface : ObjectCommand
    {
        protected string interfaceName = string.Empty;

        public CmdExecuteHtmlInterface()
        {
        }

        public override void Execute()
        {
            JsonData jsonData = new JsonData();
            var arr = FindObjects();
            // When FindObjects returns null nothing is sent; an empty list still sends a message.
            if (arr == null) return;
            JsonData arrData = new JsonData();
            // Setting the array type up front makes ToJson write [] when there are no objects.
            arrData.SetJsonType(JsonType.Array);
            for (var i = 0; i < arr.Count; i++)
            {
                var placement = (Placement) arr[i];
                JsonData d = new JsonData();
                d["ID"] = placement.ID;
                d["UserID"] = placement.UserID;
                // Empty dictionaries are left out entirely instead of being written as empty
                // objects.
                if (placement.PropertyDict.Count != 0)
                {
                    d["PropertyDict"] = new JsonData();
                    foreach (var item in placement.PropertyDict)
                    {
                        d["PropertyDict"][item.Key] = item.Value;
                    }
                }
                if (placement.MonitorDatas.RealTimeData.Count != 0)
                {
                    // The slash is part of a single key name, not a nested path.
                    d["MonitorDatas/RealTimeData"] = new JsonData();
                    foreach (var item in placement.MonitorDatas.RealTimeData)
                    {
                        d["MonitorDatas/RealTimeData"][item.Key] = item.Value;
                    }
                }
                
                arrData.Add(d);
            }
            jsonData["items"] = arrData;
            jsonData["interfaceName"] = interfaceName;
            // The payload has the shape {"items":[{"ID":..,"UserID":..}],"interfaceName":..}, and
            // "ExecuteHtmlInterface" is passed ahead of it as the first argument.
            UnityEngine.Application.ExternalCall("uModel.externalInterface", "ExecuteHtmlInterface", jsonData.ToJson());
        }

        public override void UnExecute()
        {
        }

        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);
            if (jsonData.ContainsKey("interfaceName"))
            {
                interfaceName = jsonData["interfaceName"].ToString();
            }
        }
    }
}
