/*
 * Helpers for building export data. They round vector parts into a JSON array, insert or replace
 * entries in a string-keyed export dictionary, nest extra values under the EXTEND key, and merge
 * two dictionaries while refusing shared keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
namespace Dranonor.Export
{
    class Util
    {
        public Util()
        {
        }
        /// <summary>
        /// Returns a three-item JSON array in x, y, z order, each rounded to two decimals: (1.234,
        /// 0, 5.678) becomes [1.23, 0, 5.68].
        /// </summary>
        public static JsonData ChangeVector3ToListF(Vector3 vec)
        {
            JsonData datalist = new JsonData();

            datalist.Add(GetfloatFixedTo(vec.x));
            datalist.Add(GetfloatFixedTo(vec.y));
            datalist.Add(GetfloatFixedTo(vec.z));

            return datalist;
        }
        /// <summary>
        /// Adds the key or replaces its value, so a repeated key keeps only the last value.
        /// </summary>
        public static void SetExportData(string key, IEnumerable value, ref Dictionary<string, IEnumerable> exportVisData)
        {
            if (exportVisData.ContainsKey(key))
            {
                exportVisData[key] = value;
            }
            else
            {
                exportVisData.Add(key, value);
            }
        }
        public static void SetExendValue(string key, IEnumerable value, ref Dictionary<string, IEnumerable> exportVisData)
        {
            Dictionary<string, IEnumerable> exend = null;
            if (exportVisData.ContainsKey(ExportDataKeys.EXTEND))
            {
                // An existing EXTEND entry must be a Dictionary<string, IEnumerable>; any other
                // type makes this cast throw InvalidCastException.
                exend = (Dictionary<string, IEnumerable>)exportVisData[ExportDataKeys.EXTEND];
            }
            else
            {
                exend = new Dictionary<string, IEnumerable>();
            }
            SetExportData(key, value, ref exend);
            // Stores a newly created nested dictionary; for an existing one it reassigns the same
            // object.
            SetExportData(ExportDataKeys.EXTEND, exend, ref exportVisData);

        }
        /// <summary>
        /// 两个字典的所有元素放到一起。
        /// </summary>
        public static Dictionary<string, IEnumerable> Unin(Dictionary<string, IEnumerable> oneMap, Dictionary<string, IEnumerable> twoMap)
        {
            Dictionary<string, IEnumerable> retValue = new Dictionary<string, IEnumerable>();
            foreach (string key in oneMap.Keys)
            {
                retValue.Add(key, oneMap[key]);
            }
            foreach (string key in twoMap.Keys)
            {
                try
                {
                    retValue.Add(key, twoMap[key]);
                }
                catch (Exception ex)
                {
                    // A key present in both maps throws an exception naming that key; neither
                    // input dictionary is changed.
                    if (retValue.ContainsKey(key))
                    {
                        throw new Exception("已经存在" + key.ToString());
                    }
                    else
                    {
                        throw ex;
                    }
                }

            }
            return retValue;
        }
        public static float GetfloatFixedTo(float num)
        {
            // The float is widened to double and rounded with the default midpoint rule, which
            // sends halves to the even neighbour.
            return (float)Math.Round(num, 2);
        }
    }
}
