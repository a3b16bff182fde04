/*
 * Moves a scene BaseObject with iTween according to commands parsed from JSON, either to one point
 * or offset (CmdMoveTo) or along a path (CmdMovePath). FromJson fills the fields. The first Update
 * call runs Execute, and each later call reports whether the move has finished. Execute can first
 * create a missing object as a Placement, place it at a start position and add it to a group. It
 * then stops the object's running tweens and starts a new one. CmdMoveTo finishes when the object
 * is within 1 cm of a target position computed by Execute, while CmdMovePath finishes when the
 * object's iTween component is gone or stopped.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using LitJson;

namespace Dranonor
{
   
    /// <summary>
    /// 物件移動
    /// 1. 透過iTween讓物件移動
    /// 2. speed優先級高於time
    /// </summary>
    public class CmdMoveTo : ObjectCommand
    {
        /// <summary>
        /// World destination, or, when islocal is true, the offset passed to MoveAdd as its amount.
        /// </summary>
        protected Vector3 position = Vector3.zero;
        /// <summary>
        /// Start point the object is placed at before tweening, used only while useFromPos is true;
        /// when autoCreate.target matches an object, Execute replaces it with that object's
        /// position.
        /// </summary>
        protected Vector3 fromPos = Vector3.zero;
        private bool useFromPos = false;
        
        protected string target;
        protected float time = 2;
        protected float delay = 0;
        protected string easetype = "linear";
        protected bool orienttopath = false;
        protected string looptype = "none";
        /// <summary>
        /// Negative means unset; any value above zero is sent to iTween as speed instead of time.
        /// </summary>
        protected float speed = -1;
        protected bool islocal = false;
        protected bool autoCreate = false;
        protected string autoCreateTarget;
        protected string autoCreateGroup;
        protected string bundleId;
        /// <summary>
        /// Entries are copied into the PropertyDict of an auto-created object with Add, so a key
        /// already present there throws.
        /// </summary>
        protected Dictionary<string, string> propDict = new Dictionary<string, string>();

        // 第一次Update時執行並記錄checkPosition, 之後比對物件位置是否已到達checkPosition
        bool firstTime = true;
        /// <summary>
        /// Position that Update compares against; it is set only by Execute, so it stays zero until
        /// the first Update has run.
        /// </summary>
        Vector3 checkPosition = Vector3.zero;
        public CmdMoveTo()
        {
            // Default waits for the move to finish; FromJson inverts waitComplete into oneShot
            // when that key is present.
            oneShot = false;
        }

        public CmdMoveTo(BaseObject bo)
        {
            this.sceneObjectId = bo.ID;
            oneShot = false;
        }

        /// <summary>
        /// Restores only the fields listed here; target, fromPos, autoCreate, its target, group,
        /// bundleId and propDict keep whatever earlier parsing left in them.
        /// </summary>
        protected virtual void Reset()
        {
            this.sceneObjectId = null;  // reset object UID
            this.position = Vector3.zero;
            this.time = 2;
            this.delay = 0;
            this.easetype = "linear";
            this.orienttopath = false;
            this.looptype = "none";
            this.speed = -1;
            this.islocal = false;
            this.useFromPos = false;
        }

        
        /// <summary>
        /// Resolves the object (creating it if allowed), stops its tweens, then picks the MoveAdd
        /// or MoveTo branch and records checkPosition to match the chosen destination.
        /// </summary>
        public override void Execute()
        {
            BaseObject bo = FindObject();
            // 如果本地端沒有這個物件, 判斷是否設定為自動產生物件
            if (bo == null && autoCreate)
            {
                string newID = ObjectManager.Instance.GenObjectID();
                // 產生類型是placement 的物件,using bundleId
                Placement plcmnt = ObjectManager.Instance.CreateObject<Placement>(newID, FloorPlan.current);
                plcmnt.BuildParam("AutoCreatePlacement", bundleId);
                plcmnt.UserID = this.userObjectId;

                bo = plcmnt;
                // 複製字典
                foreach (KeyValuePair<string, string> item in propDict)
                {
                    // Dictionary.Add throws ArgumentException if the new object already has this
                    // key.
                    bo.PropertyDict.Add(item.Key, item.Value);
                }

                // 如果有目標可以match, 更改初始位置
                if (!String.IsNullOrEmpty(autoCreateTarget))
                {
                    BaseObject targetObj = UserObjectManager.Instance.FindObject(autoCreateTarget);
                    // Unity's bool conversion also treats a destroyed object as missing; in that
                    // case fromPos keeps its parsed or default value, although useFromPos was
                    // already set by FromJson.
                    if (targetObj)
                    {
                        fromPos = targetObj.transform.position;
                    }
                }

                // 加入群組
                if (!String.IsNullOrEmpty(autoCreateGroup))
                {
                    ObjectManager.Instance.AddObjetctToGroup(autoCreateGroup, bo);
                }

                // Hack - 以前發生過的Event重新Send一次
                if( ObjectManager.Instance.enableFireEvent)
                    EventManager.Instance.FireEvent(bo, EventType.CreateObjectMoveTo, new EventParamsCreateObject(bo));
            }
            // Reached when the object is absent and auto-create is off; Update then finishes on
            // its next call because FindObject still returns null.
            if (bo == null)
            {
                return;
            }

            // Stops any running tween on the object so the new one does not compete with it.
            iTween.Stop(bo.gameObject);
            Hashtable t1 = iTween.Hash(
                "name", "BaseObj_" + sceneObjectId,
                "delay", delay,
                "orienttopath", orienttopath,
                "easetype", easetype,
                "looptype", looptype,
                "oncompletetarget", CommandManager.Instance.gameObject);

            // if speed is assigned, ingnore the time property
            if (speed > 0)
                t1["speed"] = speed;
            else
                t1["time"] = time;

            // Relative move: the offset goes to MoveAdd, and checkPosition is the start plus the
            // offset turned by the object's current rotation.
            if (islocal)
            {
                t1["amount"] = position;
                // Example: start (0,0,0), rotation 90° about Y, position (1,0,0) gives
                // checkPosition (0,0,-1).
                checkPosition = (useFromPos ? fromPos : bo.transform.position) + bo.transform.rotation * position;

                // Placing the object before MoveAdd makes the tween start from fromPos, matching
                // the start used for checkPosition.
                if(useFromPos)
                {
                    bo.transform.position = fromPos;
                }
                iTween.MoveAdd(bo.gameObject, t1);
            }   
            else
            {
                // No target name: move to the absolute position.
                if (string.IsNullOrEmpty(target))
                {
                    t1["position"] = position;
                    checkPosition = position;
                }
                else
                {
                    BaseObject targetObj = UserObjectManager.Instance.FindObject(target);
                    if (targetObj != null)
                    {
                        Vector3 toPosition = targetObj.transform.position;
                        t1["position"] = toPosition;
                        checkPosition = toPosition;
                    }
                    else
                    {
                        // Unknown target: the destination is the start point itself, so the object
                        // stays put and Update reports completion on its next call.
                        checkPosition = useFromPos ? fromPos : bo.transform.position;
                        t1["position"] = checkPosition;
                    }
                }
                //  如果有指定起始移動點, 則override  bo的起始位置
                if (useFromPos)
                {
                    bo.transform.position = fromPos;
                }
            
                iTween.MoveTo(bo.gameObject, t1);
            }
        }
        public override void  UnExecute()
        {
            return;
        }

        /// <summary>
        /// Writes nothing to the writer before returning its text, so this command's settings are
        /// not serialized.
        /// </summary>
        public override string ToJson()
        {
            JsonWriter writer = new JsonWriter();

            return writer.ToString();
        }

        /// <summary>
        /// Reset runs before base.FromJson because Reset clears sceneObjectId.
        /// </summary>
        public override void FromJson(LitJson.JsonData jsonData)
        {
            // reset member variables
            Reset();
            
            base.FromJson(jsonData);

            if (jsonData.ContainsKey("waitComplete"))
            {
                // waitComplete true gives oneShot false; bool.Parse throws on any text other than
                // true or false in any letter case.
                oneShot = !bool.Parse(jsonData["waitComplete"].ToString());
            }

            if (jsonData.ContainsKey("pos"))
            {
                JsonData posData = jsonData["pos"];
                position = JsonConverter.ParseVector3(posData);
            }

            if (jsonData.ContainsKey("fromPos"))
            {
                JsonData fromPosData = jsonData["fromPos"];
                fromPos = JsonConverter.ParseVector3(fromPosData);
                // A top-level fromPos always takes effect; an autoCreate.pos parsed later
                // overwrites it.
                useFromPos = true;
            }

            if (jsonData.ContainsKey("target"))
            {
                target = jsonData["target"].ToString();
            }



            if (jsonData.ContainsKey("time"))
            {
                time = float.Parse(jsonData["time"].ToString());
            }

            if (jsonData.ContainsKey("speed"))
            {
                speed = float.Parse(jsonData["speed"].ToString());
            }

            if (jsonData.ContainsKey("delay"))
            {
                delay = float.Parse(jsonData["delay"].ToString());
            }

            if (jsonData.ContainsKey("orientToPath"))
            {
                orienttopath = bool.Parse(jsonData["orientToPath"].ToString());
            }

            if (jsonData.ContainsKey("easeType"))
            {
                easetype = jsonData["easeType"].ToString();
            }

            if (jsonData.ContainsKey("loopType"))
            {
                looptype = jsonData["loopType"].ToString();
            }

            if (jsonData.ContainsKey("isLocal"))
            {
                islocal = bool.Parse(jsonData["isLocal"].ToString());
            }

            // 如果本地端沒有這個物件, 就自己動態產生
            if (jsonData.ContainsKey("autoCreate"))
            {
                JsonData acData = jsonData["autoCreate"];
                // Walks the keys of the autoCreate object; keys not handled below are ignored.
                foreach (KeyValuePair<string, JsonData> subkv in acData.Inst_Object)
                {
                    string subkey = subkv.Key.ToString();

                    if (subkey == "enable")
                    {
                        this.autoCreate = bool.Parse(acData["enable"].ToString());
                    }
                    // 產生哪一種模型
                    else if (subkey == "bundleId")
                    {
                        this.bundleId = acData["bundleId"].ToString();
                    }
                    // 直接以座標指定,且以第一手fromPos為準
                    else if (subkey == "pos")
                    {
                        JsonData fromPosData = acData["pos"];
                        this.fromPos = JsonConverter.ParseVector3(fromPosData);
                        this.useFromPos = true;
                    }
                    // 配合目標給與初始位置
                    else if (subkey == "target")
                    {
                        this.autoCreateTarget = acData["target"].ToString();
                        // Only marks a start point; the position itself is looked up in Execute,
                        // when the target object can be found.
                        this.useFromPos = true;
                    }
                    // 指定初始屬性
                    else if (subkey == "props")
                    {
                        JsonData propData = acData["props"];
                        foreach (KeyValuePair<string, JsonData> item in propData.Inst_Object)
                        {
                            string propKey = item.Key;
                            string propValue = item.Value.ToString();
                            // Values are stored as their JSON text.
                            this.propDict.Add(propKey, propValue);
                        }
                    }
                    // 加入群組
                    else if (subkey == "groupName")
                    {
                        this.autoCreateGroup = acData["groupName"].ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the command is done. The first call only starts the move and returns
        /// false, so completion is checked from the second call on.
        /// </summary>
        public override bool Update()
        {
            if( firstTime)
            {
                Execute();
                firstTime = false;
                return false;
            }


            BaseObject bo = FindObject();
            if (bo == null)
            {
                return true;
            }
            // 如果移動目標已經非常接近 -> 完成
            // circle check 1cm
            if (Vector3.SqrMagnitude(bo.transform.position - checkPosition) <= 0.0001f)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Path variant reusing the parent's parsed fields and auto-create steps, then tweening through
    /// points or through the positions of named objects.
    /// </summary>
    public class CmdMovePath : CmdMoveTo
    {
        /// <summary>
        /// Literal points; when both paths are set, this one wins in Execute.
        /// </summary>
        protected Vector3[] pointPath;
        protected string[] objUIDPath;

        /// <summary>
        /// Separate from the parent's private flag, so this class's Update drives Execute on its
        /// own.
        /// </summary>
        bool firstTime = true;
        Vector3 checkPosition = Vector3.zero;
        public CmdMovePath()
        {
            
            oneShot = false;
        }

        public CmdMovePath(BaseObject bo)
        {
            this.sceneObjectId = bo.ID;
            oneShot = false;
        }
        
        /// <summary>
        /// Same auto-create steps as the parent, then snaps the object to the path's first point
        /// and starts MoveTo with the whole path.
        /// </summary>
        public override void Execute()
        {
            BaseObject bo = FindObject();
            // 如果本地端沒有這個物件, 判斷是否設定為自動產生物件
            if (bo == null && autoCreate)
            {
                string newID = ObjectManager.Instance.GenObjectID();
                // 產生類型是placement 的物件,using bundleId
                Placement plcmnt = ObjectManager.Instance.CreateObject<Placement>(newID, FloorPlan.current);
                plcmnt.BuildParam("AutoCreatePlacement", bundleId);
                plcmnt.UserID = this.userObjectId;

                bo = plcmnt;
                // 複製字典
                foreach (KeyValuePair<string, string> item in propDict)
                {
                    bo.PropertyDict.Add(item.Key, item.Value);
                }

                // 如果有目標可以match, 更改初始位置
                if (!String.IsNullOrEmpty(autoCreateTarget))
                {
                    BaseObject targetObj = UserObjectManager.Instance.FindObject(autoCreateTarget);
                    if (targetObj)
                    {
                        fromPos = targetObj.transform.position;
                    }
                }
                // 加入群組
                if (!String.IsNullOrEmpty(autoCreateGroup))
                {
                    ObjectManager.Instance.AddObjetctToGroup(autoCreateGroup, bo);
                }
                // Hack - 以前發生過的Event重新Send一次
                if (ObjectManager.Instance.enableFireEvent)
                    EventManager.Instance.FireEvent(bo, EventType.CreateObjectMoveTo, new EventParamsCreateObject(bo));
            }
            if (bo == null)
            {
                return;
            }

            iTween.Stop(bo.gameObject);
            // Unlike the parent, no oncompletetarget is passed.
            Hashtable t1 = iTween.Hash(
                "name", "BaseObj_" + sceneObjectId,
                "delay", delay,
                "orienttopath", orienttopath,
                "easetype", easetype,
                "looptype", looptype);

            // if speed is assigned, ingnore the time property
            if (speed > 0)
                t1["speed"] = speed;
            else
                t1["time"] = time;

            // init move to
            Vector3 target = Vector3.zero;
            if (pointPath != null)
            {
                // Empty point path: the tween was already stopped, and the object is left where it
                // is.
                if (pointPath.Length == 0)
                {
                    return;
                }
                // The object is snapped to the first point so the path starts from where the
                // object is.
                target = pointPath[0];
                t1["path"] = pointPath;
            }
            else if (objUIDPath != null)
            {
                List<Transform> pathList = new List<Transform>();

                // Names with no matching object are skipped, so the path may be shorter than
                // objUIDPath.
                for (int j = 0; j < objUIDPath.Length; j++)
                {
                    string uid = objUIDPath[j];
                    BaseObject targetObj = UserObjectManager.Instance.FindObject(uid);
                    if (targetObj)
                    {
                        pathList.Add(targetObj.transform);
                    }
                }

                if (pathList.Count > 0)
                {
                    target = pathList[0].position;
                }
                if (pathList.Count == 0)
                {
                    return;
                }
                // One resolved object: the object is moved there at once and no tween starts.
                if (pathList.Count == 1)
                {
                    bo.transform.position = target;
                    return;
                }
                t1["path"] = pathList.ToArray();
            }
            
            // With neither path set, target stays Vector3.zero, so the object is placed at the
            // origin and MoveTo gets no path entry.
            bo.transform.position = target;
            iTween.MoveTo(bo.gameObject, t1);

        }
        public override void UnExecute()
        {
            return;
        }

        public override string ToJson()
        {
            JsonWriter writer = new JsonWriter();

            return writer.ToString();
        }

        /// <summary>
        /// base.FromJson resets and parses the shared keys first; pointPath and objUIDPath are
        /// replaced only when their keys are present.
        /// </summary>
        public override void FromJson(LitJson.JsonData jsonData)
        {
            base.FromJson(jsonData);

            if (jsonData.ContainsKey("pointPath"))
            {
                JsonData data = jsonData["pointPath"];
                pointPath = new Vector3[data.Count];
                for (int i = 0; i < data.Count; i++)
                {
                    JsonData item = data[i];
                    Vector3 vec = new Vector3();
                    // Each point is read as an array of three numbers [x, y, z].
                    vec.x = float.Parse(item[0].ToString());
                    vec.y = float.Parse(item[1].ToString());
                    vec.z = float.Parse(item[2].ToString());
                    pointPath[i] = vec;
                }
            }
            if (jsonData.ContainsKey("objectPath"))
            {
                JsonData data = jsonData["objectPath"];
                objUIDPath = new string[data.Count];
                for (int i = 0; i < data.Count; i++)
                {
                    string uid = data[i].ToString();
                    objUIDPath[i] = uid;
                }
            }

            if (jsonData.ContainsKey("time"))
            {
                time = float.Parse(jsonData["time"].ToString());
            }

            if (jsonData.ContainsKey("speed"))
            {
                speed = float.Parse(jsonData["speed"].ToString());
            }

            if (jsonData.ContainsKey("delay"))
            {
                delay = float.Parse(jsonData["delay"].ToString());
            }

            if (jsonData.ContainsKey("orientToPath"))
            {
                orienttopath = bool.Parse(jsonData["orientToPath"].ToString());
            }

            if (jsonData.ContainsKey("easeType"))
            {
                easetype = jsonData["easeType"].ToString();
            }

            if (jsonData.ContainsKey("loopType"))
            {
                looptype = jsonData["loopType"].ToString();
            }
        }

        /// <summary>
        /// Done when the object is gone, its iTween component is gone, or the tween is not running
        /// and no delay was set.
        /// </summary>
        public override bool Update()
        {
            if (firstTime)
            {
                Execute();
                firstTime = false;
                return false;
            }


            BaseObject bo = FindObject();
            if (bo == null)
            {
                return true;
            }
            iTween tween = bo.gameObject.GetComponent<iTween>();
            if (tween == null)
            {
                return true;
            }
            // A positive delay leaves completion to the component check above, so a tween still
            // waiting out its delay is not taken as finished.
            if( !tween.isRunning && delay <= 0)
            {
                return true;
            }
            return false;
        }

    }
}
