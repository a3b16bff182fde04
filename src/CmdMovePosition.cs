/*
 * Moves a set of objects by one world-space offset and back. The constructors record the object
 * IDs and the offset. Execute adds the offset to each position found through ObjectManager and
 * UnExecute subtracts it, so the move is relative and works whatever the start positions are.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

namespace Dranonor
{
  /// <summary>
  /// 按偏移量移动物体位置
  /// </summary>
  public class CmdMovePositon : BaseCommand
    {
        /// <summary>
        /// One offset applies to every object; for example, (1, 0, 2) takes (3, 0, 0) to (4, 0, 2),
        /// and undo returns it to (3, 0, 0).
        /// </summary>
        private Vector3 deltaPos;

        private List<string> objIDs = new List<string>();
        
        public CmdMovePositon()
        {
            
        }

        public CmdMovePositon(GameObject obj, Vector3 offset)
        {
            objIDs.Add(obj.GetComponent<BaseObject>().ID);
            deltaPos = offset;
        }

        public CmdMovePositon(List<GameObject> objs, Vector3 offset)
        {
            for(int i = 0; i < objs.Count; i++)
            {
                objIDs.Add(objs[i].GetComponent<BaseObject>().ID);
            }
            deltaPos = offset;
        }

        public static string CmdName = "MovePositon";

        public override void Execute()
        {
            for (int i = 0; i < objIDs.Count; ++i)
            {
                BaseObject bo = ObjectManager.Instance.FindObject<BaseObject>(objIDs[i]);
                bo.transform.position += deltaPos;
            }
        }

        public override void UnExecute()
        {
            for (int i = 0; i < objIDs.Count; ++i)
            {
                BaseObject bo = ObjectManager.Instance.FindObject<BaseObject>(objIDs[i]);
                bo.transform.position -= deltaPos;
            }
        }
        
        public override string ToJson()
        {
            JsonWriter writer = new JsonWriter();

            writer.WriteObjectStart();

            writer.WritePropertyName("cmd");
            writer.Write(CmdName);

            writer.WritePropertyName("deltaPos");
            // The vector is written as text through StringConverter and read back with
            // ParseVector3, so both must use the same format.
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

        public override void FromJson(JsonData jsonData)
        {
            // objIDs is cleared first; the "deltaPos" and "objIDs" keys must both be present or
            // the indexer throws.
            objIDs.Clear();
            
                deltaPos = StringConverter.ParseVector3(jsonData["deltaPos"].ToString());

                JsonData jsonDj = jsonData["objIDs"];
                for (int i = 0; i < jsonDj.Count; i++)
                {
                    JsonData jd = jsonDj[i];
                    objIDs.Add(jd.ToString());
                }
            
        }
    }
}
