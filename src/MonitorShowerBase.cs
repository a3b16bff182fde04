/*
 * A Placemark that works out what a widget displays from a JSON config. The config's "getMethod"
 * picks the source: "objectProperty" reads a property path on a Placement, "objectPropertyMapping"
 * reads that property and maps it through the config's "objectPropertyMapping" table, and
 * "presetValue" returns a fixed value. getValue applies the mapping, while getOriginValue returns
 * the raw value with JsonData unwrapped. Numeric threshold lists derived from a mapping are cached
 * per config name, and setWidgetConfig edits entries under "showMapping".
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace Dranonor
{

    public class MonitorShowerBase : Placemark
    {
        /// <summary>
        /// Cache keyed by config "name". A null entry records that the mapping keys are not all
        /// numeric. Each list is built once, so later changes to the same name's mapping reuse the
        /// cached list.
        /// </summary>
        Dictionary<string, List<KeyValuePair<float, object>>> _propertyMappingConfig = new Dictionary<string, List< KeyValuePair<float, object>>>();
        
        public MonitorShowerBase()
        {
        }

        /// <summary>
        /// 设置组件
        /// </summary>
        public bool setWidgetConfig(string name, string key, LitJson.JsonData config) {
            // Only widget names already present under "showMapping" are updated; an unknown name
            // returns false and adds nothing.
            LitJson.JsonData smJD = jsonDataRoot["showMapping"];
            if (!smJD.ContainsKey(name))
            {
                return false;
            }
            smJD[name][key] = config;
            return true;
        }



        /// <summary>
        /// For "objectPropertyMapping" this returns the unmapped property value. An unknown or
        /// missing getMethod returns null.
        /// </summary>
        public object getOriginValue(Placement pm, LitJson.JsonData config) {
            if (!config.ContainsKey("getMethod")) {
                return null;
            }
            string m = (string)config["getMethod"];
            object objectWillBeCount = null;
            //根据属性路径访问
            if (m == "objectProperty")
            {
                string s = (string)config["propertyPath"];
                objectWillBeCount = Util.GetPropertyByPath(pm, s);
                
            }
            else if (m == "objectPropertyMapping") {
                string s = (string)config["propertyPath"];
                objectWillBeCount = Util.GetPropertyByPath(pm, s);
            }
            else if (m == "presetValue") {
                objectWillBeCount = config["presetValue"];
            }
           
            if (objectWillBeCount == null)
            {
                return null;
            }
            // Results of type JsonData are passed through Util.GetValueByJsonData; any other type
            // is returned as is.
            if (objectWillBeCount.GetType() == Util.GetTypeBuffer("JsonData")) {
                JsonData jd = (JsonData)objectWillBeCount;
                objectWillBeCount = Util.GetValueByJsonData(jd);
            }
           
            return objectWillBeCount;
        }

        public object getValue(Placement pm, LitJson.JsonData config) {
            if (!config.ContainsKey("getMethod")) {
                return null;
            }
            string m = (string)config["getMethod"];
            // "name" is read for every getMethod but is only used as the cache key for threshold
            // lists.
            string name= (string)config["name"];
            //根据属性路径访问
            if (m == "objectProperty")
            {
                string s = (string)config["propertyPath"];
                return Util.GetPropertyByPath(pm, s);
            }
            else if (m == "objectPropertyMapping")
            {
                string s = (string)config["propertyPath"];
                object objectWillBeCount = Util.GetPropertyByPath(pm, s);
               
                if (objectWillBeCount == null)
                {
                    if (config["objectPropertyMapping"].ContainsKey("_default_"))
                    {
                        return config["objectPropertyMapping"]["_default_"];
                    }
                    else {
                        return null;
                    }
                    
                }
                // An exact key match on the property text is tried first; the cast throws if the
                // property is not a string.
                string os = (string)objectWillBeCount;
                if (config["objectPropertyMapping"].ContainsKey(os))
                {
                    return config["objectPropertyMapping"][os];
                }
                else { 
                    //列表
                    List< KeyValuePair<float, object>> list;
                    if (!_propertyMappingConfig.ContainsKey(name))
                    {
                        list = new List<KeyValuePair<float, object>>();
                        JsonData itemData = config["objectPropertyMapping"];
                        foreach (KeyValuePair<string, JsonData> kvp in itemData.Inst_Object)
                        {
                            float ft;
                            bool enable = float.TryParse(kvp.Key, out ft);
                            if (!enable)
                            {
                                // Any non-numeric key, including "_default_" itself, makes the
                                // list null, so a mapping that contains "_default_" never uses
                                // threshold lookup.
                                list = null;
                                break;
                            }
                            list.Add(new KeyValuePair<float, object>(ft, kvp.Value));
                        }
                        if (list != null)
                        {
                            list.Sort((KeyValuePair<float, object> a, KeyValuePair<float, object> b) =>
                            {
                                if (a.Key > b.Key)
                                {
                                    return 1;
                                }
                                return -1;
                            });
                        }
                        _propertyMappingConfig[name] = list;
                    }
                    list = _propertyMappingConfig[name];
                    if (list != null)
                    {
                        // Thresholds [0, 50, 100] with "75" pick the 100 entry, and "120" falls
                        // back to the last entry; float.Parse throws on non-numeric text.
                        int index = list.Count - 1;
                        float f = float.Parse(os);
                        for (int i = 0; i < list.Count; i++)
                        {
                            if (f <= list[i].Key)
                            {
                                index = i;
                                break;
                            }
                        }
                        return list[index].Value;
                    }
                    if (config["objectPropertyMapping"].ContainsKey("_default_"))
                    {
                        return config["objectPropertyMapping"]["_default_"];
                    }
                }
            }
            else if (m == "presetValue")
            {
                return config["presetValue"];
            }
            // Reached for an unknown getMethod, or when a non-numeric mapping has neither an exact
            // match nor "_default_".
            return null;
        }

    }
}
