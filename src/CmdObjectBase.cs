/*
 * Base class for commands that act on scene objects, plus simple commands built on it.
 * ObjectCommand resolves its subject from a scene id, a user id, or a named buffer that yields a
 * list. FromJson fills these ids and buffers, and subclasses call FindObject or FindObjects in
 * Execute. CmdDestroy and CmdAddObjectToGroup apply one operation to each object FindObjects
 * returns, and CmdSleep is a timer that finishes in Update after a set number of seconds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
    /// <summary>
    /// 基本指令類別, 
    /// </summary>
    public class ObjectCommand : BaseCommand
    {
        /// <summary>
        /// 執行這個Command的對象
        /// </summary>
        protected string sceneObjectId;
        /// <summary>
        /// User-side id, looked up through UserObjectManager when sceneObjectId is empty.
        /// </summary>
        protected string userObjectId;

        /// <summary>
        /// Source of an object list as (kind, path), where an empty key means no buffer. The kind
        /// is ObjectManager (property path) or ObjectGroup (group name).
        /// </summary>
        protected KeyValuePair<string, string> fromBuffer = new KeyValuePair<string, string>(string.Empty, string.Empty);
        /// <summary>
        /// Destination for SaveToBuffer, as (kind, path).
        /// </summary>
        protected KeyValuePair<string, string> toBuffer = new KeyValuePair<string, string>(string.Empty, string.Empty);


        public ObjectCommand()
        {
           
        }

        /// <summary>
        /// The scene id wins. Otherwise the user object is found and its scene id cached in
        /// sceneObjectId, so later calls go straight to ObjectManager. Returns null when nothing
        /// matches.
        /// </summary>
        protected BaseObject FindObject()
        {
            BaseObject obj = null;

            // 場景物件
            if (!string.IsNullOrEmpty(sceneObjectId))
            {
                obj = ObjectManager.Instance.FindObject(sceneObjectId);
            }
            // 使用者物件
            else
            {
                obj = UserObjectManager.Instance.FindObject(userObjectId);  
                if( obj != null)
                {
                    sceneObjectId = obj.ID;
                }
            }
            return obj;
        }

        /// <summary>
        /// 如果要操作的對象是群組物件,會得到list of object
        /// </summary>
        /// <returns></returns>
        protected List<BaseObject> FindObjects()
        {
            // Returns the single resolved object, else the buffer's list, else an empty list when
            // no buffer is set.
            List<BaseObject> boList = new List<BaseObject>();
            BaseObject obj = null;

            // 場景物件
            if (!string.IsNullOrEmpty(sceneObjectId))
            {
                obj = ObjectManager.Instance.FindObject(sceneObjectId);
            }
            // 使用者物件
            else if (!string.IsNullOrEmpty(userObjectId))
            {
                obj = UserObjectManager.Instance.FindObject(userObjectId);
                if (obj != null)
                {
                    sceneObjectId = obj.ID;
                }
            }

            if( obj)
            {
                boList.Add(obj);
            }
            else if( !string.IsNullOrEmpty(fromBuffer.Key))
            {
                // 從ObjectManager取得屬性 list
                if (fromBuffer.Key == "ObjectManager")
                {
                    // The property at the path must be a List<BaseObject>; any other type makes
                    // the cast throw InvalidCastException.
                    boList = (List<BaseObject>)Util.GetPropertyByPath(ObjectManager.Instance, fromBuffer.Value);
                }
                // 從ObjectGroup取得物件列表
                else if (fromBuffer.Key == "ObjectGroup")
                {
                    string groupName = fromBuffer.Value;
                    boList = ObjectManager.Instance.FindGroup(groupName);
                }
                else
                {
                    // An unknown buffer kind is reported as an exception rather than an empty
                    // list.
                    throw new Exception("Command " + GetType().Name + " parse \"fromBuffer\", but cann't find " + fromBuffer.Key);
                }                
            }

            return boList;
        }

        /// <summary>
        /// Writes value into the ObjectManager property at the buffer's path; other kinds throw.
        /// </summary>
        protected void SaveToBuffer(KeyValuePair<string, string> buffer, object value)
        {
            if (buffer.Key == "ObjectManager")
            {
                Util.SetPropertyByPath(ObjectManager.Instance, buffer.Value, value);
            }
            else
            {
                throw new Exception("Command " + GetType().Name + " SaveToBuffer , but cann't find " + fromBuffer.Key);
            }
        }

        protected object GetFromBuffer(KeyValuePair<string, string> buffer)
        {
            if (buffer.Key == "ObjectManager")
            {
                return Util.GetPropertyByPath(ObjectManager.Instance, buffer.Value);
            }
            else
            {
                throw new Exception("Command " + GetType().Name + " SaveToBuffer , but cann't find " + fromBuffer.Key);
            }
        }

        public override void Execute()
        { }

        public override void UnExecute()
        { }

        /// <summary>
        /// Reads a one-pair object such as {"ObjectGroup":"cars"} into (ObjectGroup, cars). With
        /// several pairs the last one wins, and an empty object gives (empty, empty).
        /// </summary>
        public KeyValuePair<string, string> ParseBufferFromJson(LitJson.JsonData jsonData)
        {
            string key = string.Empty;
            string value = string.Empty;

            foreach (KeyValuePair<string, JsonData> kv in jsonData.Inst_Object)
            {
                key = kv.Key.ToString();
                value = kv.Value.ToString();
            }

            return new KeyValuePair<string, string>(key, value);
        }

        public override void FromJson(LitJson.JsonData jsonData)
        {
            base.FromJson(jsonData);
            // An absent id or uid is set to empty so a value from an earlier parse does not
            // remain.
            if (jsonData.ContainsKey("id"))
            {
                sceneObjectId = jsonData["id"].ToString();
            }
            else
            {
                sceneObjectId = string.Empty;
            }
            if (jsonData.ContainsKey("uid"))
            {
                userObjectId = jsonData["uid"].ToString();
            }
            else
            {
                userObjectId = string.Empty;
            }
            // The buffers are replaced only when their key is present.
            if (jsonData.ContainsKey("fromBuffer"))
            {
                fromBuffer = ParseBufferFromJson(jsonData["fromBuffer"]);
            }
            if (jsonData.ContainsKey("toBuffer"))
            {
                toBuffer = ParseBufferFromJson(jsonData["toBuffer"]);
            }
        }
    }

    /// <summary>
    /// 刪除物件指令
    /// </summary>
    class CmdDestroy : ObjectCommand
    {
        public CmdDestroy()
        {

        }

        public override void Execute()
        {
            // Each object from FindObjects is destroyed, whether a single object or a whole group
            // or list.
            List<BaseObject> boList = FindObjects();
            for( int i = 0; i < boList.Count; i ++)
            {
                BaseObject bo = boList[i];
                ObjectManager.Instance.DestroyObject(bo);
            }          
        }

        public override void UnExecute()
        {
            
        }
    }

    /// <summary>
    /// 加入群組指令
    /// </summary>
    class CmdAddObjectToGroup : ObjectCommand
    {
        /// <summary>
        /// Group the objects join; stays null when groupName is absent.
        /// </summary>
        string groupName;
        public CmdAddObjectToGroup()
        {

        }

        public override void Execute()
        {
            List<BaseObject> boList = FindObjects();
            for (int i = 0; i < boList.Count; i++)
            {
                BaseObject bo = boList[i];
                ObjectManager.Instance.AddObjetctToGroup(groupName, bo);
            }
        }

        public override void UnExecute()
        {

        }

        public override void FromJson(LitJson.JsonData jsonData)
        {
            base.FromJson(jsonData);
            if( jsonData.ContainsKey("groupName"))
            {
                groupName = jsonData["groupName"].ToString();
            }
        }
    }

    /// <summary>
    /// 使用cmd的update功能 , 假睡眠
    /// </summary>
    public class CmdSleep : BaseCommand
    {
        
        /// <summary>
        /// Duration from the time key; 0 makes the first Update finish.
        /// </summary>
        float timeMax = 0;  // 依秒為單位
        /// <summary>
        /// Seconds accumulated so far by Update.
        /// </summary>
        float time = 0;

        public CmdSleep()
        {
            oneShot = false;
        }
        public override void Execute()
        {

        }

        public override void UnExecute()
        {
            
        }

        public override string ToJson()
        {
            JsonWriter writer = new JsonWriter();
            return writer.ToString();
        }

        /// <summary>
        /// Does not call base.FromJson; only time is read.
        /// </summary>
        public override void FromJson(LitJson.JsonData jsonData)
        {
            if (jsonData.ContainsKey("time"))
            {
                timeMax = float.Parse(jsonData["time"].ToString());
            }
        }


        /// <summary>
        /// Checks before adding this frame's delta. With timeMax 0.05 and 0.02-second frames, calls
        /// at 0, 0.02 and 0.04 return false, and the fourth call, at 0.06, returns true.
        /// </summary>
        public override bool Update()
        {
            if( time >= timeMax)
            {
                return true;
            }
            time += UnityEngine.Time.deltaTime;
            return false;
        }
    }
}
