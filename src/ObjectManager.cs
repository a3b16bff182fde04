/*
 * ObjectManager is a scene-wide registry that creates BaseObject components, indexes them by
 * string id and destroys them again. Every creation path follows the same steps. It rejects a
 * taken id and adds the component while the GameObject is inactive. It sets ID, manager and
 * parent, names and tags the GameObject from TagString, and registers the object in both
 * objectDict and objectList. It then notifies OnCreateObject and, when enableFireEvent is set, the
 * EventManager, and activates the GameObject last. Destruction unregisters the object, notifies,
 * drops its group memberships and destroys its GameObject, while named groups track membership
 * through each object's GroupCount.
 */
using System;
using System.Collections.Generic;
using CSharpVitamins;
using UnityEngine;

namespace Dranonor
{

    ///<summary>
    /// 事件参数 - 创建对象
    ///</summary>
    public class EventParamsCreateObject : EventParams
    {
        private BaseObject obj;

        public EventParamsCreateObject(BaseObject bo)
        {
            obj = bo;
        }
    }

    ///<summary>
    /// 事件参数 - 删除对象
    ///</summary>
    public class EventParamsDestroyObject : EventParams
    {
        private BaseObject obj;

        public EventParamsDestroyObject(BaseObject bo)
        {
            obj = bo;
        }
    }

    /// <summary>
    /// object manager
    /// 用于创建、取得、删除、保存、读取 全部的对象
    /// </summary>
    public class ObjectManager : MonoBehaviour
    {
        #region delegate and event defines
        ///<summary>
        /// 创建对象的事件委托，第一个参数为创建的新对象
        ///</summary>
        public delegate void CreateObjectDelegate(
            BaseObject obj
            );
        /// <summary>
        /// Raised after the object is in objectDict and objectList but before its GameObject is
        /// activated.
        /// </summary>
        public event CreateObjectDelegate OnCreateObject;


        ///<summary>
        /// 删除对象的事件委托，第一个参数为被删除的对象
        ///</summary>
        public delegate void DestroyObjectDelegate(
            BaseObject obj
            );
        /// <summary>
        /// Raised after the object has been cleared and removed from both collections but before it
        /// leaves its groups. During handlers, FindObject on its id returns null while FindGroup
        /// lists may still hold it.
        /// </summary>
        public event DestroyObjectDelegate OnDestroyObject;
        #endregion


        #region public methods
		
        
        #endregion
        #region Public properties
        /// <summary>
        /// 各种运行时环境变量的哈希表
        /// </summary>
        public Dictionary<string, System.Object> RunBuffer {
            get {
                return runBuffer;
            }
        }
        private Dictionary<string, System.Object> runBuffer = new Dictionary<string, System.Object>();

        /// <summary>
        /// 用于各模块间临时传递数据
        /// 当目标模块取出数据后，应及时将该对象从这里清除
        /// </summary>
        public Dictionary<string, System.Object> CmdSetBuffer {
            get {
                return cmdSetBuffer;
            }
        }
        /// <summary>
        /// The property hands out the live dictionary, and the manager itself never removes
        /// entries, so consumers delete what they take.
        /// </summary>
        private Dictionary<string, System.Object> cmdSetBuffer = new Dictionary<string, System.Object>();
        #endregion
        #region Singleton impl
        public static ObjectManager Instance { get; private set; }

        private void Awake()
        {
            // Whichever ObjectManager runs Awake last becomes Instance, and Instance is null until
            // one has run.
            Instance = this;
        }
        #endregion


        #region To obtain and query properties object
        /// <summary>
        /// 所有对象的字典
        /// 使用id索引
        /// </summary>
        public Dictionary<string, BaseObject> objectDict = new Dictionary<string, BaseObject>();
        /// <summary>
        /// 所有对象的列表
        /// </summary>
        public List<BaseObject> objectList = new List<BaseObject>();


        /// <summary>
        /// Setting this lets the id counter resume from a stored value; ids stay distinct only
        /// while it is never set back to a value already handed out.
        /// </summary>
        public int GenBaseIdx {
            get {
                return genBaseIdx;
            }

            set {
                genBaseIdx = value;
            }
        }

        private int genBaseIdx = 0;

        // 生成一个用于创建object的ID（生成的ID不存在对象）
        public string GenObjectID()
        {
            // Post-increment returns the current value and then advances it: starting from 0, the
            // calls yield "0", then "1", then "2". Nothing here checks objectDict for the id.
            return (genBaseIdx++).ToString();
        }

        /// <summary>
        /// 生成一个全局唯一ID
        /// </summary>
        /// <returns></returns>
        public string GenObjectGUID()
        {
            Guid guid = Guid.NewGuid();

            // The ShortGuid conversion gives a compact text form of the random Guid, independent
            // of genBaseIdx.
            return ((ShortGuid)guid).ToString();
        }

        public BaseObject FindObject(string id)
        {
            return FindObject<BaseObject>(id);
        }
        ///<summary>
        /// 获取某类型的对象，如果不存在，返回null。
        /// 类型泛型必须为BaseObject的派生类
        ///</summary>
        public T FindObject<T>(string id) where T : BaseObject
        {
            // A null or empty id logs and returns null, so the dictionary lookup below never
            // receives a null key.
            if (string.IsNullOrEmpty(id)) {
                Debug.LogError("FindObject id is null");
                return null;
            }

            if (objectDict.ContainsKey(id)) {
                // The as cast yields null when the stored object is not a T, so a wrong-typed
                // object looks the same as a missing one.
                return objectDict[id] as T;
            }

            return null;
           
        }

        public List<T> FindAllObjectByType<T>() where T:BaseObject
        {
            // Matching is by Unity tag, set from TagString at creation, compared with the type's
            // simple name rather than by C# type. An object whose tag matches but which is not a T
            // is added as null by the as cast.
            string tag = typeof(T).Name;
            List<T> result = new List<T>();
            for (int i= 0; i < objectList.Count; i++) {
                if (objectList[i].CompareTag(tag)) {
                    T obj = objectList[i] as T;
                    result.Add(obj);
                }
            }
            return result;
        }
        ///<summary>
        /// 判断某ID对象是否存在
        ///</summary>
        public bool ContainObject(string id)
        {
            if (string.IsNullOrEmpty(id)) {
                Debug.LogError("FindObject id is null");
                return false;
            }

            if (objectDict.ContainsKey(id)) {
                return true;
            }

            return false;
        }

        public BaseObject CreateObject(string id, BaseObject parentObj, string cls)
        {
            // Duplicate ids are refused; the error names the object already holding the id.
            if (ContainObject(id)) {
                BaseObject obj = FindObject(id);
                Debug.LogError("Can't create: " + id + " already exist: " + obj.name);
                return null;
            }

            GameObject go = new GameObject();
            // Unity defers Awake and OnEnable of components added to an inactive GameObject, so
            // the new component first runs only after the fields below are set.
            go.SetActive(false);
            BaseObject baseObj = ObjectFactory.AddComponent(go, cls);
            // Null means the factory supplied no component for cls; nothing is registered and no
            // event fires.
            if (baseObj == null) {
                return null;
            }

            baseObj.ID = id;
            baseObj.manager = this;
            baseObj.ParentObject = parentObj;
            // Unity throws when assigning a tag not defined in the project, so TagString must name
            // an existing tag; FindAllObjectByType depends on this tag.
            go.name = go.tag = baseObj.TagString;


            // The ContainObject check above keeps Add from throwing, and the dictionary and list
            // are always updated together.
            objectDict.Add(id, baseObj);
            objectList.Add(baseObj);

            if (OnCreateObject != null) {
                OnCreateObject(baseObj);
            }

            // Off by default; when on, EventManager.Instance must already exist.
            if (enableFireEvent) {
                EventManager.Instance.FireEvent(baseObj, EventType.CreateObject, new EventParamsCreateObject(baseObj));
            }

            // Activation is last so the component's Awake and OnEnable see ID, manager and
            // ParentObject already set.
            go.SetActive(true);
            return baseObj;
        }

        public bool enableFireEvent = false;


        /// <summary>
        /// Same sequence as the string overload; only the way ObjectFactory picks the component
        /// differs.
        /// </summary>
        public BaseObject CreateObject(string id, BaseObject parentObj, int clsId)
        {
            if (ContainObject(id)) {
                BaseObject obj = FindObject(id);
                Debug.LogError("Can't create: " + id + " already exist: " + obj.name);
                return null;
            }

            GameObject go = new GameObject();
            go.SetActive(false);
            BaseObject baseObj = ObjectFactory.AddComponent(go, clsId);
            if (baseObj == null) {
                return null;
            }

            baseObj.ID = id;
            baseObj.manager = this;
            baseObj.ParentObject = parentObj;
            go.name = go.tag = baseObj.TagString;


            objectDict.Add(id, baseObj);
            objectList.Add(baseObj);

            if (OnCreateObject != null) {
                OnCreateObject(baseObj);
            }

            if (enableFireEvent) {
                EventManager.Instance.FireEvent(baseObj, EventType.CreateObject, new EventParamsCreateObject(baseObj));
            }

            go.SetActive(true);
            return baseObj;
        }
        ///<summary>
        /// 创建新的对象，如果对象已经存在，则失败
        ///</summary>
        public T CreateObject<T>(string id, BaseObject parentObj) where T : BaseObject
        {
            if (ContainObject(id)) {
                Debug.LogError("Can't create: " + id + " already exist");
                return null;
            }

            GameObject go = new GameObject();
            go.SetActive(false);
            // The component type comes from T directly, so no factory lookup is involved.
            T obj = go.AddComponent<T>();
            if (obj == null) {
                return null;
            }

            obj.ID = id;
            obj.manager = this;
            obj.ParentObject = parentObj;
            go.name = go.tag = obj.TagString;


            objectDict.Add(id, obj);
            objectList.Add(obj);

            if (OnCreateObject != null)
                OnCreateObject(obj);
			
            if (enableFireEvent) {
                EventManager.Instance.FireEvent(obj, EventType.CreateObject, new EventParamsCreateObject(obj));
            }

            go.SetActive(true);
            return obj;
        }

        ///<summary>
        /// 创建新的对象，如果对象已经存在，则失败
        ///</summary>
        public T CreateObjectFrom<T>(string id, BaseObject parentObj, GameObject givenObj) where T : BaseObject
        {
            if (ContainObject(id)) {
                Debug.LogError("Can't create: " + id + " already exist");
                return null;
            }

            // givenObj ends up active after this call whatever its prior state, and its name and
            // tag are overwritten with TagString.
            givenObj.SetActive(false);
            T obj = givenObj.AddComponent<T>();
            if (obj == null) {
                return null;
            }

            obj.ID = id;
            obj.manager = this;
            obj.ParentObject = parentObj;
            givenObj.name = givenObj.tag = obj.TagString;


            objectDict.Add(id, obj);
            objectList.Add(obj);

            if (OnCreateObject != null)
                OnCreateObject(obj);
			
            if (enableFireEvent) {
                EventManager.Instance.FireEvent(obj, EventType.CreateObject, new EventParamsCreateObject(obj));
            }

            givenObj.SetActive(true);

            return obj;
        }
        ///<summary>
        /// 删除对象
        ///</summary>
        public void DestroyObject(BaseObject baseObj)
        {
            // baseObj must not be null. Clear runs before unregistering, so the object is still
            // findable by id while it clears.
            baseObj.Clear();
            objectDict.Remove(baseObj.ID);
            objectList.Remove(baseObj);

            if (OnDestroyObject != null) {
                OnDestroyObject(baseObj);
            }

            // This comes after OnDestroyObject, so handlers still see the object in its groups.
            RemoveFromAllGroup(baseObj);
			
            if (enableFireEvent) {
                EventManager.Instance.FireEvent(baseObj, EventType.DestroyObject, new EventParamsDestroyObject(baseObj));
            }
			
            // Destroy below is deferred to the end of the frame. Until then, the FINISH tag keeps
            // the object out of tag-name matches in FindAllObjectByType.
            baseObj.tag = FindObjectWithTag.FINISH;
                
            MonoBehaviour.Destroy(baseObj.gameObject);
        }

        ///<summary>
        /// 删除对象
        ///</summary>
        public void DestroyObject(string id)
        {
            // An unknown id only logs a warning; an empty id also logs an error inside FindObject.
            BaseObject obj = FindObject(id);
            if (obj == null) {
                Debug.LogWarning("Can't destroy: " + id + " not found");
                return;
            }

            DestroyObject(obj);
        }

        ///<summary>
        /// 删除所有对象
        ///</summary>
        public void DestroyAllObjects()
        {
            // Only World.current goes through DestroyObject here, so what else is removed follows
            // from that object's Clear; a null World.current fails at Clear.
            BaseObject rootObj = World.current;
            DestroyObject(rootObj);
        }
        #endregion

        #region group methods

        public Dictionary<string, List<BaseObject>> groupDict = new Dictionary<string, List<BaseObject>>();

        /// <summary>
        /// The object is looked up by id; an unknown id adds nothing and reports nothing here.
        /// </summary>
        public void AddObjetctToGroup(string groupName, string objName)
        {
            BaseObject bo = FindObject(objName);
            if (bo != null) {
                AddObjetctToGroup(groupName, bo);
            }
        }

        public void AddObjetctToGroup(string groupName, BaseObject bo)
        {
            if (bo == null) {
                return;
            }

            List<BaseObject> group = null;
            // Groups are created on first use and are never removed, even when they become empty.
            if (groupDict.ContainsKey(groupName)) {
                group = groupDict[groupName];
            } else {
                group = new List<BaseObject>();
                groupDict.Add(groupName, group);
            }

            // The Contains check keeps GroupCount equal to the number of groups holding bo: adding
            // it to "a" twice and to "b" once leaves GroupCount at 2.
            if (!group.Contains(bo)) {
                group.Add(bo);
                ++bo.GroupCount;
            }            
        }

        public void RemoveFromAllGroup(BaseObject bo)
        {
            // The counter lets objects in no group skip scanning every group.
            if (bo.GroupCount == 0) {
                return;
            }
            foreach (var itr in groupDict) {
                List<BaseObject> group = itr.Value;
                if (!group.Contains(bo)) {
                    continue;
                }
                // List.Remove drops only the first occurrence, which suffices because
                // AddObjetctToGroup never adds duplicates.
                group.Remove(bo);
            }
            // Reset rather than decremented, since bo has now left every group.
            bo.GroupCount = 0;
        }


        public void RemoveFromGroup(string groupName, BaseObject bo)
        {
            // A GroupCount of zero means bo is in no group, so the lookups below are skipped.
            if (bo.GroupCount == 0) {
                return;
            }

            if (!groupDict.ContainsKey(groupName)) {
                return;
            }
            List<BaseObject> group = groupDict[groupName];
            if (!group.Contains(bo)) {
                return;
            }
            group.Remove(bo);
            --bo.GroupCount;
        }


        /// <summary>
        /// Returns the live list, so edits made through it bypass GroupCount. An unknown name gives
        /// null, while a group whose members all left gives an empty list.
        /// </summary>
        public List<BaseObject> FindGroup(string groupName)
        {
            if (!groupDict.ContainsKey(groupName)) {
                return null;
            }

            return groupDict[groupName];
        }

        #endregion
    }

}
