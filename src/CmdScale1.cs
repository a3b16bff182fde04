/*
 * Sets the local scale of a group of objects to their saved original scale times a per-axis ratio,
 * with undo back to the original. The object IDs and the original scales are parallel lists
 * indexed alike. Execute always starts from the saved scale rather than the current one, so
 * running it twice gives the same result, and UnExecute simply restores the saved values.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
    /// <summary>
    /// Scale1 transform .
    /// </summary>
    public class CmdScale1 : BaseCommand
    {
        public CmdScale1() { }

        // oldscale is the scale before you change
        public CmdScale1(List<GameObject> objs, List<Vector3> oldScale, Vector3 scale)
        {
            for (int i = 0; i < objs.Count; i++)
            {
                objIDs.Add(objs[i].GetComponent<BaseObject>().ID);
            }
            // oldScale entries pair with objs by index, and AddRange copies the elements into the
            // command's own list.
            this.oldScale.AddRange(oldScale);
            this.scale = scale;
        }

        public static string CmdName = "Scale1";

        private List<string> objIDs = new List<string>();
        private List<Vector3> oldScale = new List<Vector3>();

        // x,y,z meaning ratio 
        private Vector3 scale = Vector3.one;

        public override void Execute()
        {
            for (int i = 0; i < objIDs.Count; i++)
            {
                BaseObject obj = ObjectManager.Instance.FindObject<BaseObject>(objIDs[i]);

                // Example: saved scale (2,4,1) with scale (0.5,0.5,3) gives (1,2,3), whatever the
                // object's scale was just before.
                obj.transform.localScale =
                     new Vector3(oldScale[i].x * scale.x,
                                 oldScale[i].y * scale.y,
                                 oldScale[i].z * scale.z);
            }
        }

        public override void UnExecute()
        {
            for (int i = 0; i < objIDs.Count; i++)
            {
                BaseObject obj = ObjectManager.Instance.FindObject<BaseObject>(objIDs[i]);

                // Works even when a ratio component is zero, since it writes the saved value
                // instead of dividing.
                obj.transform.localScale = oldScale[i];
            }
        }

        public override string ToJson()
        {
            JsonWriter writer = new JsonWriter();
            writer.WriteObjectStart();
            writer.WritePropertyName("cmd");
            writer.Write(CmdName);
            writer.WritePropertyName("scale");
            writer.Write(StringConverter.ToString(scale));
            writer.WritePropertyName("objIDs");
            writer.WriteArrayStart();
            for (int i = 0; i < objIDs.Count; i++)
            {
                writer.Write(objIDs[i]);
            }
            writer.WriteArrayEnd();
            writer.WritePropertyName("oldScale");
            writer.WriteArrayStart();
            for (int i = 0; i < oldScale.Count; i++)
            {
                writer.Write(StringConverter.ToString(oldScale[i]));
            }
            writer.WriteArrayEnd();
            writer.WriteObjectEnd();
            return writer.ToString();
        }

        public override void FromJson(JsonData jsonData)
        {
            // Clear
            objIDs.Clear();

            // Init value
            scale = StringConverter.ParseVector3(jsonData["scale"].ToString());

            // scale, objIDs and oldScale are all read without ContainsKey checks. The two lists
            // must have matching lengths for Execute to pair them by index.
            JsonData objIdsData = jsonData["objIDs"];
            for (int i = 0; i < objIdsData.Count; i++)
            {
                JsonData item = objIdsData[i];
                objIDs.Add(item.ToString());
            }

            JsonData oldScalesData = jsonData["oldScale"];
            for (int i = 0; i < oldScalesData.Count; i++)
            {
                JsonData item = oldScalesData[i];
                oldScale.Add(StringConverter.ParseVector3(item.ToString()));
            }
        }
    }
}
