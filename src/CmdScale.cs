/*
 * Applies a relative move and a per-axis scale to one or more objects, with undo. Execute adds
 * deltaPos to each object's current position and multiplies its current local scale by deltaScale
 * component by component. UnExecute subtracts and divides by the same values. Both work from the
 * current state, so they cancel each other only when run in alternation, and repeated Execute
 * calls compound.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
    /// <summary>
    /// Scale object command, parameters are transferred as a json string.
    /// </summary>
    public class CmdScale : BaseCommand
    {
        private List<string> objIDs = new List<string>();
        /// <summary>
        /// Stays zero unless a constructor or FromJson sets it, and every component must be nonzero
        /// for UnExecute to divide back.
        /// </summary>
        private Vector3 deltaScale = Vector3.zero;
        private Vector3 deltaPos = Vector3.zero;

        public CmdScale() { }
        
        /// <summary>
        /// Single-object form. The object must carry a BaseObject component, whose ID is what gets
        /// stored.
        /// </summary>
        public CmdScale(GameObject obj, Vector3 offset, Vector3 scaleRatio)
        {
            objIDs.Add(obj.GetComponent<BaseObject>().ID);
            deltaPos = offset;
            deltaScale = scaleRatio;
        }

        public CmdScale(List<GameObject> objs, Vector3 offset, Vector3 scaleRatio)
        {
            for (int i = 0; i < objs.Count; i++)
            {
                objIDs.Add(objs[i].GetComponent<BaseObject>().ID);
            }
            deltaPos = offset;
            deltaScale = scaleRatio;
        }

        public static string CmdName = "Scale";

        public override void Execute()
        {
            for (int i = 0; i < objIDs.Count; i++)
            {
               BaseObject obj = ObjectManager.Instance.FindObject<BaseObject>(objIDs[i]);
               
               // The move is in world space through transform.position, while the scale is local.
               obj.transform.position = obj.transform.position + deltaPos;

               // Example: local scale (2,2,2) with deltaScale (1.5,1,0.5) becomes (3,2,1), and
               // UnExecute divides it back to (2,2,2).
               obj.transform.localScale =
                   new Vector3(obj.transform.localScale.x * deltaScale.x,
                               obj.transform.localScale.y * deltaScale.y,
                               obj.transform.localScale.z * deltaScale.z);
            }
        }

        public override void UnExecute()
        {
            for (int i = 0; i < objIDs.Count; i++)
            {
                BaseObject obj = ObjectManager.Instance.FindObject<BaseObject>(objIDs[i]);

                obj.transform.position = obj.transform.position - deltaPos;

                obj.transform.localScale =
                    new Vector3(obj.transform.localScale.x / deltaScale.x,
                                obj.transform.localScale.y / deltaScale.y,
                                obj.transform.localScale.z / deltaScale.z);
            }
        }

        #region Parse Data
        public override string ToJson()
        {
            JsonWriter writer = new JsonWriter();
            writer.WriteObjectStart();
            writer.WritePropertyName("cmd");
            writer.Write(CmdName);
            writer.WritePropertyName("deltaScale");
            writer.Write(StringConverter.ToString(deltaScale));
            writer.WritePropertyName("deltaPos");
            writer.Write(StringConverter.ToString(deltaPos));
            writer.WritePropertyName("objIDs");
            writer.WriteArrayStart();
            for (int i = 0; i < objIDs.Count; i++)
            {
                writer.Write(objIDs[i]);
            }
            writer.WriteArrayEnd();
            writer.WriteObjectEnd();
            return writer.ToString();
        }

        /// <summary>
        /// Both vectors and the ID list are required keys. The IDs are cleared first so a reused
        /// instance starts empty.
        /// </summary>
        public override void FromJson(JsonData jsonData)
        {
            // Clear
            objIDs.Clear();
            // Init value
            deltaScale = StringConverter.ParseVector3(jsonData["deltaScale"].ToString());
            deltaPos = StringConverter.ParseVector3(jsonData["deltaPos"].ToString());
            JsonData objIdsData = jsonData["objIDs"];
            for (int i = 0; i < objIdsData.Count; i++)
            {
                JsonData item = objIdsData[i];
                objIDs.Add(item.ToString());
            }
        }
        #endregion
    }
}
