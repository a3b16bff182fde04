/*
 * Points the WebServer singleton at a host, a port and one topic, then connects. Host and port
 * keep their defaults unless FromJson supplies them, while topic has no default and is set only
 * from JSON.
 */
using LitJson;

namespace Dranonor
{
  public class CmdConnectServer : BaseCommand
  {
        private string host = "192.168.1.51"; //服务器网址
        private int port = 1883; //端口
        private string topic;
        public CmdConnectServer()
        {
        }
        
        public override void Execute()
        {
            WebServer.Instance.Host = host;
            WebServer.Instance.Port = port;
            // Topics always gets a one-element array holding the single stored topic.
            WebServer.Instance.Topics = new string[] {topic};

            WebServer.Instance.Connect();
            
        }

        public override void UnExecute()
        {

        }

        public override string ToJson()
        {
            JsonWriter writer = new JsonWriter();

            return writer.ToString();
        }

        public override void FromJson(JsonData jsonData)
        {
            if (jsonData.ContainsKey("host"))
                host = jsonData["host"].ToString();
            if (jsonData.ContainsKey("port"))
                port = int.Parse(jsonData["port"].ToString());
            if (jsonData.ContainsKey("topic"))
                topic = jsonData["topic"].ToString();
        }
    }
}
