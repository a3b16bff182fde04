/*
 * Base for modifiers that apply an effect to a set of BaseObjects. AddObject ignores an object
 * whose ID is already present; otherwise it stores the object in both collections, calls
 * applyModify and reports it to ModifierManager. RemoveObject undoes each of those steps, calling
 * resetModify. Subclasses supply applyModify and resetModify.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dranonor
{
	/// <summary>
	/// 修饰器
	/// </summary>
	public class Modifier : MonoBehaviour {
    public string id;
    public ModifierManager manager;
    public Dictionary<string, BaseObject> objectDict = new Dictionary<string, BaseObject>();
    public List<BaseObject> objectList = new List<BaseObject>();

    protected virtual void applyModify(BaseObject bo) {}
    protected virtual void resetModify(BaseObject bo) {}

    public List<BaseObject> GetObjects() {
        return objectList;
    }

    public BaseObject FindObject(string id) {
        if (!objectDict.ContainsKey(id)) {
            return null;
        }
        return objectDict[id];
    }

    public void AddObject(BaseObject bo) {
        if (objectDict.ContainsKey(bo.ID)) {
            return;
        }
        objectDict.Add(bo.ID, bo);
        objectList.Add(bo);
        applyModify(bo);
        manager.AddObjectModToDic(bo, this);
    }

    public void RemoveObject(BaseObject bo) {
        if (!objectDict.ContainsKey(bo.ID)) {
            return;
        }
        objectDict.Remove(bo.ID);
        objectList.Remove(bo);
        resetModify(bo);
        manager.removeObjectModFormDic(bo, this);
    }

    /// <summary>
    /// 清除所有修饰
    /// </summary>
    public virtual void Clear() {
        for (int i = 0; i < objectList.Count; i++ ) {
            BaseObject bo = objectList[i];
            resetModify(bo);
        }
        objectDict.Clear();
        objectList.Clear();
    }
   }
}
