/*
 * Rotates a set of objects in one of two ways and can undo it. rotType 0 applies a stored
 * quaternion on top of each object's current rotation; rotType 1 turns each object around a world
 * point and axis by an angle. The constructors fill either the quaternion or the anchor, axis and
 * angle, and set rotType to match. Execute and UnExecute branch on rotType, and ToJson writes
 * every field for either kind so FromJson can restore both.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

namespace Dranonor
{
    /// <summary>
    /// 设置物体旋转角度
    /// </summary>
    public class CmdRotation : BaseCommand
    {
        #region 变量

        /// <summary>
        /// 旋转的方式 0：通过旋转欧拉角的方式；1：绕指定轴和点的方式
        /// </summary>
        private int rotType;

        /// <summary>
        /// 绕此点进行旋转
        /// </summary>
        private Vector3 anchor;

        /// <summary>
        /// 绕此轴方向进行旋转
        /// </summary>
        private Vector3 axis;

        /// <summary>
        /// 旋转角度
        /// </summary>
        private float angle;

        /// <summary>
        /// 旋转的四元数
        /// </summary>
        private Quaternion deltaRot;

        /// <summary>
        /// 所有要旋转对象的ID集合
        /// </summary>
        private List<string> objIDs = new List<string>();

        #endregion

        #region Methods

        public CmdRotation()
        {

        }

        public CmdRotation(List<GameObject> objs, Vector3 eulerAngle)
        {
            for (int i = 0; i < objs.Count; i++)
            {
                objIDs.Add(objs[i].GetComponent<BaseObject>().ID);
            }
            // For example, an eulerAngle of (0, 90, 0) becomes a 90-degree turn about Y.
            deltaRot = Quaternion.Euler(eulerAngle);
            this.rotType = 0;
        }

        /// <summary>
        /// 让物体对象绕着指定的轴指定的轴和中的某个点进行旋转
        /// </summary>
        /// <param name="objs">要旋转的一组对象</param>
        /// <param name="anchor">绕此点进行旋转</param>
        /// <param name="axis">绕此轴方向</param>
        /// <param name="angle">旋转的角度</param>
        public CmdRotation(List<GameObject> objs, Vector3 anchor, Vector3 axis, float angle)
        {
            for (int i = 0; i < objs.Count; i++)
            {
                objIDs.Add(objs[i].GetComponent<BaseObject>().ID);
            }

            this.anchor = anchor;
            this.axis = axis;
            this.angle = angle;
            this.rotType = 1;
        }

        public CmdRotation(GameObject obj, Quaternion rotation)
        {
            objIDs.Add(obj.GetComponent<BaseObject>().ID);
            deltaRot = rotation;
            this.rotType = 0;
        }

        public CmdRotation(List<GameObject> objs, Quaternion rotation)
        {
            for (int i = 0; i < objs.Count; i++)
            {
                objIDs.Add(objs[i].GetComponent<BaseObject>().ID);
            }
            deltaRot = rotation;
            this.rotType = 0;
        }
        #endregion

        public static string CmdName = "Rotation";

        public override void Execute()
        {
            // Any rotType other than 0 or 1 makes Execute do nothing.
            if (this.rotType == 0)
            {
                for (int i = 0; i < objIDs.Count; ++i)
                {
                    BaseObject bo = ObjectManager.Instance.FindObject<BaseObject>(objIDs[i]);
                    // Multiplying on the right applies deltaRot in the object's local frame, after
                    // its current rotation.
                    bo.transform.rotation *= deltaRot;
                }
            }
            else if (this.rotType == 1)
            {
                for (int i = 0; i < objIDs.Count; ++i)
                {
                    BaseObject bo = ObjectManager.Instance.FindObject<BaseObject>(objIDs[i]);
                    // RotateAround changes both position and rotation, so an object away from the
                    // anchor moves along a circle; for example, 90 degrees about (0, 1, 0) with
                    // the anchor at the origin takes position (1, 0, 0) to (0, 0, -1).
                    bo.transform.RotateAround(this.anchor, this.axis, this.angle);
                }
            }
        }

        public override void UnExecute()
        {
            if (this.rotType == 0)
            {
                // Since (r · d) · d⁻¹ = r, applying the inverse on the same side restores the
                // rotation, up to float rounding.
                Quaternion rot = Quaternion.Inverse(deltaRot);
                for (int i = 0; i < objIDs.Count; ++i)
                {
                    BaseObject bo = ObjectManager.Instance.FindObject<BaseObject>(objIDs[i]);
                    bo.transform.rotation *= rot;
                }
            }
            else if (this.rotType == 1)
            {
                for (int i = 0; i < objIDs.Count; ++i)
                {
                    BaseObject bo = ObjectManager.Instance.FindObject<BaseObject>(objIDs[i]);
                    // Turning by the negated angle about the same anchor and axis reverses both
                    // the position and the rotation change.
                    bo.transform.RotateAround(this.anchor, this.axis, -this.angle);
                }
            }
        }

        public override string ToJson()
        {
            JsonWriter writer = new JsonWriter();

            writer.WriteObjectStart();

            writer.WritePropertyName("cmd");
            writer.Write(CmdName);

            writer.WritePropertyName("rotType");
            // rotType and angle are written as strings, matching the int.Parse and float.Parse
            // calls in FromJson.
            writer.Write(rotType.ToString());

            writer.WritePropertyName("angle");
            writer.Write(angle.ToString());

            writer.WritePropertyName("deltaRot");
            // Both sets of fields are written for either rotType; the unused ones keep their
            // default values.
            writer.Write(StringConverter.ToString(this.deltaRot));

            writer.WritePropertyName("anchor");
            writer.Write(StringConverter.ToString(this.anchor));

            writer.WritePropertyName("axis");
            writer.Write(StringConverter.ToString(this.axis));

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
            this.objIDs.Clear();
            // Every key written by ToJson must be present, otherwise the indexer throws.
            this.rotType = int.Parse(jsonData["rotType"].ToString());
            this.angle = float.Parse(jsonData["angle"].ToString());
            deltaRot = StringConverter.ParseQuaternion(jsonData["deltaRot"].ToString());
            this.anchor = StringConverter.ParseVector3(jsonData["anchor"].ToString());
            this.axis = StringConverter.ParseVector3(jsonData["axis"].ToString());

            JsonData jsonDj = jsonData["objIDs"];
            for (int i = 0; i < jsonDj.Count; i++)
            {
                JsonData jd = jsonDj[i];
                this.objIDs.Add(jd.ToString());
            }
        }
    }
}
