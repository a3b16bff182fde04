/*
 * Shows or hides the link Line between two objects, keeping the previous visibility for undo. The
 * line ID is the two object IDs joined by an underscore. Each call looks the line up again by that
 * ID. The old state is read from the live line at construction, or at load time when the JSON
 * gives only the new state.
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{
    public class CmdShowLinkLine : BaseCommand
    {
        public CmdShowLinkLine()
        {
        }
        
        /// <summary>
        /// The line must already exist here, since its IsShown value becomes the undo state.
        /// </summary>
        public CmdShowLinkLine(BaseObject objA, BaseObject objB, bool flag)
        {
            id = objA.ID + "_" + objB.ID;
            Line line = ObjectManager.Instance.FindObject<Line>(id);
            oldShowState = line.IsShown;
            newShowState = flag;
        }

        public static string CmdName = "ShowLinkLine";
        public override void Execute()
        {
            Line line = ObjectManager.Instance.FindObject<Line>(id);
            line.Show(newShowState);
        }

        public override void UnExecute()
        {
            Line line = ObjectManager.Instance.FindObject<Line>(id);
            line.Show(oldShowState);
        }

        /// <summary>
        /// Both states are written as JSON booleans. FromJson reads them back through their string
        /// form with bool.Parse.
        /// </summary>
        public override string ToJson()
        {
            JsonWriter writer = new JsonWriter();
            writer.WriteObjectStart();
            
            writer.WritePropertyName("cmd");
            writer.Write(CmdName);
            
            writer.WritePropertyName("id");
            writer.Write(id);
            
            writer.WritePropertyName("oSS");
            writer.Write(oldShowState);
            
            writer.WritePropertyName("nSS");
            writer.Write(newShowState);
            
            writer.WriteObjectEnd();

            return writer.ToString();
        }

        /// <summary>
        /// The ID is given directly or rebuilt from two user IDs, trying both key orders.
        /// </summary>
        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);
            if (jsonData.ContainsKey("id"))
            {
                id = jsonData["id"].ToString();
            }
            else if (jsonData.ContainsKey("sUId") && jsonData.ContainsKey("eUId"))
            {
                BaseObject objA = UserObjectManager.Instance.FindObject(jsonData["sUId"].ToString());
                BaseObject objB = UserObjectManager.Instance.FindObject(jsonData["eUId"].ToString());
                id = objA.ID + "_" + objB.ID;

                Line line = ObjectManager.Instance.FindObject<Line>(id);
                if (line == null)
                {
                    id = objB.ID + "_" + objA.ID;
                    line = ObjectManager.Instance.FindObject<Line>(id);
                }
            }

            // With "oSS" and "nSS" both present, the command replays exactly. With only "state",
            // the old state is read from the line, which must exist at load time.
            if (jsonData.ContainsKey("oSS") && jsonData.ContainsKey("nSS"))
            {
                oldShowState = bool.Parse(jsonData["oSS"].ToString());
                newShowState = bool.Parse(jsonData["nSS"].ToString());
            }
            else if (jsonData.ContainsKey("state"))
            {
                newShowState = bool.Parse(jsonData["state"].ToString());
                oldShowState = ObjectManager.Instance.FindObject<Line>(id).IsShown;
            }
        }
        string id;
        bool oldShowState;
        bool newShowState;
    }
}
