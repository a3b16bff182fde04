/*
 * Commands that change an object's transform relationships. They attach one user object under
 * another with an offset and rotation, detach an object to its holder's own parent, toggle an
 * AutoRotate component, or apply a one-time relative rotation. Each reads its ids and vectors in
 * FromJson and acts once in Execute, and none undoes its change.
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{
    /// <summary>
    /// 將target物件Attach到uid物件上, reference Frame, based on UID
    /// Attach後的位置, 設定為者的offset, 是本機座標, 
    /// 僅支援單一target, 不支援object
    /// </summary>
    public class CmdAttach : BaseCommand
    {

        string id;
        string userId;

        string target;
        Vector3 offset;
        Vector3 rot;

        public CmdAttach()
        {

        }
        public override void Execute()
        {
            // Both the parent (uid) and the attached object (target) are looked up as user
            // objects; if either is missing, nothing changes.
            BaseObject obj = UserObjectManager.Instance.FindObject(userId);
            BaseObject targetObj = UserObjectManager.Instance.FindObject(target);
            if (obj == null || targetObj == null) return;
            // World position is set before parenting, and Unity keeps world position when parent
            // is assigned, so the offset holds in the parent's rotated axes. For example, an
            // unrotated parent at (5,0,0) with offset (0,1,0) puts the target at (5,1,0).
            targetObj.transform.position = obj.transform.position + obj.transform.rotation * offset;
            targetObj.transform.parent = obj.transform;

            Quaternion rotQuat = Quaternion.Euler(rot);
            // Rotation is set relative to the new parent, so rot (0,90,0) turns the target 90
            // degrees about the parent's up axis.
            targetObj.transform.localRotation = rotQuat;

        }

        public override void UnExecute()
        {

        }

        public override void FromJson(LitJson.JsonData jsonData)
        {
            base.FromJson(jsonData);
            if (jsonData.ContainsKey("id"))
            {
                id = jsonData["id"].ToString();
            }

            if (jsonData.ContainsKey("uid"))
            {
                userId = jsonData["uid"].ToString();
            }

            if (jsonData.ContainsKey("target"))
            {
                target = jsonData["target"].ToString();
            }

            if (jsonData.ContainsKey("offset"))
            {
                JsonData offsetData = jsonData["offset"];
                offset = JsonConverter.ParseVector3(offsetData);
            }

            // pos is parsed after offset, so when both keys are present pos wins.
            if (jsonData.ContainsKey("pos"))
            {
                JsonData offsetData = jsonData["pos"];
                offset = JsonConverter.ParseVector3(offsetData);
            }

            if (jsonData.ContainsKey("rot"))
            {
                JsonData rotData = jsonData["rot"];
                rot = JsonConverter.ParseVector3(rotData);
            }
        }
    }

    /// <summary>
    /// 解除物件被Attach的狀態
    /// 僅支援單一target, 不支援object
    /// </summary>
    public class CmdDetach : ObjectCommand
    {

        string id;
        string userId;

        string target;

        public CmdDetach()
        {

        }
        /// <summary>
        /// Reparents the target to the parent of the object named by id or uid, making it that
        /// object's sibling; a null parent moves it to the scene root. Nothing happens unless both
        /// objects exist.
        /// </summary>
        public override void Execute()
        {
            BaseObject obj = FindObject();
            BaseObject targetObj = UserObjectManager.Instance.FindObject(target);
            if( targetObj && obj)
                    targetObj.transform.parent = obj.transform.parent;
        }

        public override void UnExecute()
        {

        }

        public override void FromJson(LitJson.JsonData jsonData)
        {
            base.FromJson(jsonData);
            if (jsonData.ContainsKey("target"))
            {
                target = jsonData["target"].ToString();
            }
        }
    }

    /// <summary>
    /// 控制物體自轉的動作
    /// </summary>
    public class CmdAutoRotate : BaseCommand
    {

        string id;
        string userId;
        bool enable = true;
        float speed = 0;


        public CmdAutoRotate()
        {

        }
        public override void Execute()
        {
            BaseObject obj = null;
            // A scene id takes priority; the user id is tried only when id is empty.
            if (!string.IsNullOrEmpty(id))
            {
                obj = ObjectManager.Instance.FindObject(id);
            }
            // user object
            else if (!string.IsNullOrEmpty(userId))
            {
                obj = UserObjectManager.Instance.FindObject(userId);
            }
            if (obj == null)
            {
                return;
            }
            AutoRotate rotObj = obj.gameObject.GetComponent<AutoRotate>();
            // Enabling reuses an existing AutoRotate and only updates its speed; disabling
            // destroys the component, which Unity removes at the end of the frame.
            if (enable)
            {
                if (rotObj == null)
                {
                    rotObj = obj.gameObject.AddComponent<AutoRotate>();
                }
                rotObj.speed = this.speed;
            }
            else
            {
                if( rotObj != null)
                {
                    GameObject.Destroy(rotObj);
                }
            }

        }

        public override void UnExecute()
        {
            
        }

        public override void FromJson(LitJson.JsonData jsonData)
        {
            base.FromJson(jsonData);
            if (jsonData.ContainsKey("id"))
            {
                id = jsonData["id"].ToString();
            }

            if (jsonData.ContainsKey("uid"))
            {
                userId = jsonData["uid"].ToString();
            }
            if (jsonData.ContainsKey("enable"))
            {
                this.enable = bool.Parse(jsonData["enable"].ToString());
            }
            if (jsonData.ContainsKey("speed"))
            {
                this.speed = float.Parse(jsonData["speed"].ToString());
            }
        }
    }

    class CmdRotate : BaseCommand
    {
        string id;
        string userId;
        Vector3 rot = Vector3.zero;

        public CmdRotate()
        {

        }
        public override void Execute()
        {
            BaseObject obj = null;
            // scene object got id. 
            if (!string.IsNullOrEmpty(id))
            {
                obj = ObjectManager.Instance.FindObject(id);
            }
            else
            {
                // Falls back to the user id even when it is empty.
                obj = UserObjectManager.Instance.FindObject(userId);
            }
            if (obj == null)
            {
                return;
            }
            // The rotation is relative, in local space and in degrees, so running the command
            // twice rotates by twice rot.
            obj.transform.Rotate(rot.x, rot.y, rot.z, Space.Self);
        }

        public override void UnExecute()
        {

        }

        public override string ToJson()
        {
            // Serialises to an empty string.
            return string.Empty;
        }

        public override void FromJson(LitJson.JsonData jsonData)
        {
            base.FromJson(jsonData);
            if (jsonData.ContainsKey("id"))
            {
                id = jsonData["id"].ToString();
            }

            if (jsonData.ContainsKey("uid"))
            {
                userId = jsonData["uid"].ToString();
            }
            if (jsonData.ContainsKey("rot"))
            {
                rot = JsonConverter.ParseVector3(jsonData["rot"]);
            }
        }
    }
}
