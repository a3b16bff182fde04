/*
 * Shows and edits the string key/value pairs in the propertyDict of one or more BaseObject
 * targets, as a list of PropertyButton1 items under the child transform "items". SetTarget stores
 * the targets. The list is rebuilt from them only when the panel is enabled or after a removal, so
 * targets should be set before enabling. With one target, each pair gets its own button. With
 * several, pairs are merged per key, and each button carries a CustomPropertyOption that says
 * whether every target has the key and whether the values agree. SetKey, SetValue and
 * RemoveProperty take a button's change and write it into every target's dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor
{
    public class PropertyPanel : MonoBehaviour
    {
        /// <summary>
        /// Template that is instantiated once per displayed key; if it lacks a PropertyButton1,
        /// AddPropertyButton adds one.
        /// </summary>
        public GameObject propertyButtonPrefab;
        /// <summary>
        /// Container whose children are the property buttons; it is found in Awake and emptied on
        /// every rebuild.
        /// </summary>
        private Transform propertyItemTrans;
        /// <summary>
        /// Objects that are edited together; every key or value change is applied to all of them.
        /// </summary>
        private List<BaseObject> objList = new List<BaseObject>();

        public PropertyPanel()
        {
        }

        /// <summary>
        /// Replaces the targets with a single object; the buttons are not rebuilt here but in
        /// OnEnable.
        /// </summary>
        public void SetTarget(BaseObject bo)
        {
            objList.Clear();
            objList.Add(bo);
        }

        /// <summary>
        /// Replaces the targets with the given list's items; an empty list gives no buttons on the
        /// next rebuild.
        /// </summary>
        public void SetTarget(List<BaseObject> objs)
        {
            objList.Clear();
            objList.AddRange(objs);
        }

        private void Awake()
        {
            propertyItemTrans = transform.FindChild("items");
        }
        private void OnEnable()
        {
            ResetPropertyButtons();
        }
        private void OnDisable()
        {
        }

        /// <summary>
        /// Adds a placeholder button marked CPO_New; no target dictionary is touched here.
        /// </summary>
        public void OnClickAddPorpertyButton()
        {
            AddPropertyButton("属性", "属性值", CustomPropertyOption.CPO_New);
        }

        /// <summary>
        /// Acts on the first selected button only, since the loop breaks after it. If that button's
        /// RemoveProperty returns true, the whole list is rebuilt so the merged options are
        /// recomputed; otherwise only that button is destroyed. Logs a hint when nothing is
        /// selected.
        /// </summary>
        public void OnClickSubPorpertyButton()
        {
            bool flag = false;
            for (int i = 0; i < propertyItemTrans.childCount; i++)
            {
                PropertyButton1 pbutton = propertyItemTrans.GetChild(i).GetComponent<PropertyButton1>();
                if (pbutton != null && pbutton.isSelected)
                {
                    bool reset = false;
                    if (pbutton.RemoveProperty())
                    {
                        reset = true;
                    }
                    Destroy(pbutton.gameObject);
                    flag = true;
                    if (reset)
                    {
                        ResetPropertyButtons();
                    }
                    break;
                }
            }
            if (!flag)
            {
                Debug.Log("请先选择需要移除的属性!");
            }
        }
        private void ResetPropertyButtons()
        {
            for (int i = 0; i < propertyItemTrans.GetChildCount(); i++)
            {
                Destroy(propertyItemTrans.GetChild(i).gameObject);
            }
            // Destroy is deferred to the end of the frame, so detaching takes the old buttons out
            // of the container at once and keeps them apart from the new ones added below.
            propertyItemTrans.DetachChildren();

            // With one target, every pair is shown as it is, with CPO_KV.
            if (objList.Count == 1)
            {
                foreach (var dict in objList[0].propertyDict)
                {
                    AddPropertyButton(dict.Key, dict.Value, CustomPropertyOption.CPO_KV);//构建一个新 PropertyButton
                }
            }
            else if (objList.Count > 1)
            {//对objList各项的 propertyDict 的 key 和 value 进行整理,在对应个数的 propertyItem 上显示
                // Groups values by key in target order; for example, targets {a:1,b:x} and {a:2}
                // give a→[1,2] and b→[x].
                Dictionary<string, List<string>> tmp = new Dictionary<string, List<string>>();
                for (int i = 0; i < objList.Count; i++)
                {
                    foreach (var dict in objList[i].propertyDict)
                    {
                        if (tmp.ContainsKey(dict.Key))
                        {
                            tmp[dict.Key].Add(dict.Value);
                        }
                        else
                        {
                            List<string> item = new List<string>();
                            item.Add(dict.Value);
                            tmp.Add(dict.Key, item);
                        }
                    }
                }
                foreach (var kv in tmp)
                {
                    List<string> vList = kv.Value;
                    // True when every target has this key, because each target adds at most one
                    // value per key.
                    bool sameKeyItemCount = (vList.Count == objList.Count);
                    bool sameValue = true;
                    for (int i = 0; i < vList.Count; i++)
                    {
                        if (vList[i] != vList[0])
                        {
                            sameValue = false;
                            break;
                        }
                    }
                    // All targets have the key and the same value → CPO_KV; all have it but values
                    // differ → CPO_K0; some lack it but the present values agree → CPO_0V;
                    // otherwise CPO_00. In the example above, a gets CPO_K0 and b gets CPO_0V.
                    CustomPropertyOption option = CustomPropertyOption.CPO_KV;
                    if (sameKeyItemCount)
                    {
                        if (!sameValue)
                        {
                            option = CustomPropertyOption.CPO_K0;
                        }
                    }
                    else
                    {
                        if (sameValue)
                        {
                            option = CustomPropertyOption.CPO_0V;
                        }
                        else
                        {
                            option = CustomPropertyOption.CPO_00;
                        }
                    }
                    // The button shows the value from the first target that has the key, even when
                    // the values differ.
                    AddPropertyButton(kv.Key, vList[0], option);
                }
            }
        }
        /// <summary>
        /// Parents the new button under the container and passes it this panel through
        /// SetNotifyPanel before setting its key, value and option.
        /// </summary>
        private void AddPropertyButton(string k, string v, CustomPropertyOption opt)
        {
            GameObject go = (GameObject)Instantiate(propertyButtonPrefab);
            go.transform.SetParent(propertyItemTrans);
            PropertyButton1 pbutton = go.GetComponent<PropertyButton1>();
            if (pbutton == null)
            {
                pbutton = go.AddComponent<PropertyButton1>();
            }
            pbutton.SetNotifyPanel(this);
            pbutton.ResetIndex();
            pbutton.SetKeyValue(k, v, opt);
        }

        /// <summary>
        /// Removes the key from every target; Dictionary.Remove skips targets that lack it. Always
        /// returns true.
        /// </summary>
        public bool RemoveProperty(string key)
        {
            for (int i = 0; i < objList.Count; i++)
            {
                objList[i].propertyDict.Remove(key);
            }
            return true;
        }

        /// <summary>
        /// Renames oldKey to newKey in every target. The button is reset to oldKey and no data
        /// changes when its option is CPO_00 or when any target already has newKey; the second
        /// check also keeps Dictionary.Add below from throwing on a duplicate.
        /// </summary>
        public void SetKey(string oldKey, string newKey, string propValue, PropertyButton1 pBtn)
        {
            if (pBtn.option == CustomPropertyOption.CPO_00)
            {
                pBtn.SetKeyValue(oldKey, propValue, pBtn.option);
                return;
            }
            if (newKey != oldKey)
            {
                for (int i = 0; i < objList.Count; i++)
                {
                    if (objList[i].propertyDict.ContainsKey(newKey))
                    {
                        pBtn.SetKeyValue(oldKey, propValue, pBtn.option);
                        return;
                    }
                }
            }
            // A target that had oldKey keeps its own value under newKey, and one that lacked it
            // gets propValue; for example, renaming a→c with propValue 5 on {a:1} and {} gives
            // {c:1} and {c:5}.
            for (int i = 0; i < objList.Count; i++)
            {
                string v = propValue;
                if (objList[i].propertyDict.ContainsKey(oldKey))
                {
                    v = objList[i].propertyDict[oldKey];
                    objList[i].propertyDict.Remove(oldKey);
                }
                objList[i].propertyDict.Add(newKey, v);
            }

            // The button keeps CPO_K0 if it had that option; any other option becomes CPO_KV.
            CustomPropertyOption option = CustomPropertyOption.CPO_KV;
            if (pBtn.option == CustomPropertyOption.CPO_K0)
            {
                option = CustomPropertyOption.CPO_K0;
            }
            pBtn.SetKeyValue(newKey, propValue, option);
        }
        /// <summary>
        /// Writes propV under key into every target, adding the key where it is missing, so
        /// afterwards all targets share the value and the button is marked CPO_KV.
        /// </summary>
        public void SetValue(string key, string propV, PropertyButton1 pBtn)
        {
            for (int i = 0; i < objList.Count; i++)
            {
                if (objList[i].propertyDict.ContainsKey(key))
                {
                    objList[i].propertyDict[key] = propV;
                }
                else
                {
                    objList[i].propertyDict.Add(key, propV);
                }
            }
            pBtn.SetKeyValue(key, propV, CustomPropertyOption.CPO_KV);
        }

        public enum CustomPropertyOption
        {
            CPO_New = 0,
            CPO_KV = 1,
            CPO_K0 = 2,
            CPO_0V = 3,
            CPO_00 = 4,
        }
    }

}
