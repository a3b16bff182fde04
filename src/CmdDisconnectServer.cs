/*
 * Disconnects the WebServer singleton; it holds no state, its undo is empty, and ToJson returns an
 * empty JsonWriter's text.
 */
using LitJson;

namespace Dranonor
{
  public class CmdDisconnectServer : BaseCommand
  {
    public CmdDisconnectServer()
    {
        
     }

        public override void Execute()
        {
           
            WebServer.Instance.Disconnect();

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
        }
    }
}
