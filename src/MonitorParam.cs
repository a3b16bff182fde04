// One kind of monitored value from the monitor settings ("监控" of the setting reply): its name and icon index.
using LitJson;

namespace Dranonor
{
    /// <summary>
    /// One monitored value kind: its name and an icon index kept as text.
    /// </summary>
    public class MonitorParam
    {
        public string name;
        // index into the monitor icon sprites (FunctionPanel parses it)
        public string icon = "0";

        public MonitorParam(string name, JsonData jsonData)
        {
            this.name = name;
            // The icon stays "0" unless the data is an object that has an "icon" key, so null or
            // non-object data keeps the default.
            if (jsonData != null && jsonData.IsObject && jsonData.ContainsKey("icon"))
            {
                icon = jsonData["icon"].ToString();
            }
        }
    }
}
