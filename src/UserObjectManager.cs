/*
 * Indexes BaseObjects by UserID and lets several objects share one id. objectList holds every
 * added object in order, and objectDict keeps one object per id: the latest added, or after a
 * removal the last remaining one. Lookups use the dict to check that an id exists and scan the
 * list to find all matches.
 */
using System.Collections.Generic;
using UnityEngine;
using Dranonor;

namespace Dranonor
{
    public class UserObjectManager : MonoBehaviour
    {
        public static UserObjectManager Instance { get; private set; }
        private void Awake()
        {
            Instance = this;
        }

        Dictionary<string, BaseObject> objectDict = new Dictionary<string, BaseObject>();
        public List<BaseObject> objectList = new List<BaseObject>();

        /// <summary>
        /// 用户层级架构，方便查询进行添加
        /// </summary>
        /// <param name="baseObj"></param>
        public int AddObject(BaseObject baseObj)
        {
            // Returns this object's 1-based rank among objects with the same id. If two objects
            // already have "P1", adding a third returns 3.
            int curIdx = 0;
            if (objectDict.ContainsKey(baseObj.UserID))
            {

                for (int i = 0; i < objectList.Count; i++)
                {
                    BaseObject bo = objectList[i];
                    if (bo.UserID == baseObj.UserID)
                    {
                        curIdx++;
                    }
                }

            }
            objectDict[baseObj.UserID] = baseObj;
            objectList.Add(baseObj);

            curIdx++;

            return curIdx;
        }

        /// <summary>
        /// Objects with an empty or unknown id are ignored.
        /// </summary>
        public void RemoveObject(BaseObject baseObj)
        {
            if (string.IsNullOrEmpty(baseObj.UserID))
            {
                return;
            }

            if (!objectDict.ContainsKey(baseObj.UserID))
            {
                return;
            }
            objectDict.Remove(baseObj.UserID);
            objectList.Remove(baseObj);

            // Points the dict at the last remaining object with that id, so the id stays findable
            // while any object still has it.
            for (int i = 0; i < objectList.Count; i++)
            {
                BaseObject bo = objectList[i];
                if (bo.UserID == baseObj.UserID)
                {
                    objectDict[bo.UserID] = bo;
                }
            }
        }

        public void OnDestroyObject(BaseObject bo)
        {
            RemoveObject(bo);
        }
        /// <summary>
        /// 查找对象，继承该类的实例调用
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public BaseObject FindObject(string userId)
        {
            // Returns the single object the dict holds for the id, which may be one of several
            // sharing it.
            if (!objectDict.ContainsKey(userId))
            {
                return null;
            }

            return objectDict[userId];
        }

        public List<BaseObject> FindObjects(string userId)
        {
            return FindObjects(userId, null);
        }

        /// <summary>
        /// Returns an empty list for an unknown id. Otherwise it returns the matches in add order,
        /// filtered by tag only when a tag is given.
        /// </summary>
        public List<BaseObject> FindObjects(string userId, string tag)
        {
            bool tagValid = !string.IsNullOrEmpty(tag);
            List<BaseObject> results = new List<BaseObject>();
            if (!objectDict.ContainsKey(userId))
            {
                return results;
            }

            for (int i = 0; i < objectList.Count; i++)
            {
                BaseObject bo = objectList[i];
                if (bo.UserID == userId)
                {
                    if (tagValid)
                    {
                        if (bo.CompareTag(tag))
                        {
                            results.Add(bo);
                        }
                    }
                    else
                    {
                        results.Add(bo);
                    }
                    
                }
            }

            return results;
        }


        /// <summary>
        /// 通过obj类型找到对象，obj类型必须为Dranonor.BaseObject的子类
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public List<T> FindAllObjectByType<T>() where T : BaseObject
        {
            // Matches by a Unity tag equal to the type's short name, not by the object's runtime
            // type.
            string tagName = typeof(T).Name;
            List<T> results = new List<T>();
            for (int i = 0; i < objectList.Count; i++)
            {
                if (objectList[i].CompareTag(tagName))
                {
                    T result = objectList[i] as T;
                    results.Add(result);
                }
            }

            return results;
        }

        /// <summary>
        /// An empty id logs an error and returns false.
        /// </summary>
        public bool ContainObject(string userId)
        {
            if (string.IsNullOrEmpty(userId))
            {
                Debug.LogError("FindObject User Id is null");
                return false;
            }

            if (objectDict.ContainsKey(userId))
            {
                return true;
            }
            return false;
        }
    }
}
