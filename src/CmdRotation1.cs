/*
 * Rotates a group of objects about an anchor point and axis by an angle, with undo. The command
 * stores each object's ID plus its position and rotation from before the rotation, in three
 * parallel lists indexed alike. Execute restores those saved poses and then rotates, so repeated
 * runs give the same result, and UnExecute only restores the poses. ToJson and FromJson carry all
 * of this as strings through StringConverter, so a command can be saved and replayed.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
    public class CmdRotation1 : BaseCommand
    {
        public CmdRotation1() { }
        /// <summary>
        /// objs, oldRots and oldPoss must line up index by index and hold the poses from before the
        /// rotation. Only the IDs are kept, and the objects are looked up again through
        /// ObjectManager on each run.
        /// </summary>
        public CmdRotation1(List<GameObject> objs, List<Quaternion> oldRots, List<Vector3> oldPoss, Vector3 anchor, Vector3 axis, float angle)
        {
            for (int i = 0; i < objs.Count; i++ )
            {
                objIDs.Add(objs[i].GetComponent<BaseObject>().ID);
            }
            this.oldRots.AddRange(oldRots);
            this.oldPoss.AddRange(oldPoss);
            this.anchor = anchor;
            this.axis = axis;
            this.angle = angle;
        }

        public static string CmdName = "Rotation1";

        private Vector3 anchor;
        private Vector3 axis;
        private float angle;
        private List<string> objIDs = new List<string>();
        private List<Quaternion> oldRots = new List<Quaternion>();
        private List<Vector3> oldPoss = new List<Vector3>();

        public override void Execute()
        {
            for (int i = 0; i < objIDs.Count; i++)
            {
                // FindObject must find every stored ID. The saved pose is then read from the lists
                // at the same index i.
                BaseObject obj = ObjectManager.Instance.FindObject<BaseObject>(objIDs[i]);
                // Revert to the old position and rotation
                obj.transform.position = oldPoss[i];
                obj.transform.rotation = oldRots[i];
                // Rotation
                obj.transform.RotateAround(anchor, axis, angle);
            }
        }

        public override void UnExecute()
        {
            for (int i = 0; i < objIDs.Count; i++)
            {
                BaseObject obj = ObjectManager.Instance.FindObject<BaseObject>(objIDs[i]);
                obj.transform.rotation = oldRots[i];
                obj.transform.position = oldPoss[i];
            }
        }

        public override string ToJson()
        {
            JsonWriter writer = new JsonWriter();
            writer.WriteObjectStart();
            writer.WritePropertyName("cmd");
            writer.Write(CmdName);
            writer.WritePropertyName("angle");
            // angle is written as a string, and FromJson parses it back with float.Parse.
            writer.Write(angle.ToString());
            writer.WritePropertyName("anchor");
            writer.Write(StringConverter.ToString(anchor));
            writer.WritePropertyName("axis");
            writer.Write(StringConverter.ToString(axis));
            writer.WritePropertyName("objIDs");
            writer.WriteArrayStart();
            for (int i = 0; i < objIDs.Count; i++)
            {
                writer.Write(objIDs[i]);
            }
            writer.WriteArrayEnd();
            writer.WritePropertyName("oldPoss");
            writer.WriteArrayStart();
            for (int i = 0; i < oldPoss.Count; i++)
            {
                writer.Write(StringConverter.ToString(oldPoss[i]));
            }
            writer.WriteArrayEnd();
            writer.WritePropertyName("oldRots");
            writer.WriteArrayStart();
            for (int i = 0; i < oldRots.Count; i++) writer.Write(StringConverter.ToString(oldRots[i]));
            writer.WriteArrayEnd();
            writer.WriteObjectEnd();
            return writer.ToString();
        }

        public override void FromJson(JsonData jsonData)
        {
            // Clear
            objIDs.Clear();
            oldPoss.Clear();
            oldRots.Clear();

            angle = float.Parse( jsonData["angle"].ToString());

            // Init value
            anchor = StringConverter.ParseVector3( jsonData["anchor"].ToString());
            axis = StringConverter.ParseVector3( jsonData["axis"].ToString());

            JsonData objIdsData = jsonData["objIDs"];
            for (int i = 0; i < objIdsData.Count; i++)
            {
                JsonData item = objIdsData[i];
                objIDs.Add(item.ToString());
            }

            JsonData oldPosData = jsonData["oldPoss"];
            for (int i = 0; i < oldPosData.Count; i++)
            {
                JsonData item = oldPosData[i];
                oldPoss.Add(StringConverter.ParseVector3(item.ToString()));
            }
            for (int i = 0; i < jsonData["oldRots"].Count; i++) oldRots.Add(StringConverter.ParseQuaternion(jsonData["oldRots"][i].ToString()));
        }
    }
}
