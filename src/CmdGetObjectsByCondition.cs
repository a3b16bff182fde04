/*
 * Filters objects by a condition and saves the matches, in their original order, as a new list in
 * the target buffer. The candidates are the objects the base resolves. When that yields null or an
 * empty list, every object in ObjectManager.objectList is tested instead. Each candidate goes
 * through ConfigManager.CheckCondition against the key/value pair that FromJson parses from
 * "condition".
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace Dranonor
{
    class CmdGetObjectsByCondition : ObjectCommand
    {
        public CmdGetObjectsByCondition()
        {
        }
        public static string CmdName = "GetObjectsByCondition";
        /// <summary>
        /// Holds two empty strings until FromJson replaces it.
        /// </summary>
        KeyValuePair<string, object> condition = new KeyValuePair<string, object>(string.Empty, string.Empty);
        public override void Execute()
        {
            List<BaseObject> objList = FindObjects();

            if (objList == null || objList.Count == 0)
                objList = ObjectManager.Instance.objectList;

            // A fresh list, so the candidate list itself is left unchanged.
            List<BaseObject> res = new List<BaseObject>();

            for (int i = 0; i < objList.Count; i++)
            {
                if (objList[i].ID == "21")
                {
                    Debug.Log("ssss");
                }
                if (ConfigManager.CheckCondition(objList[i], condition))
                    res.Add(objList[i]);
            }

            SaveToBuffer(toBuffer, res);
        }

        public override void UnExecute()
        {

        }

        public override string ToJson()
        {
            return string.Empty;
        }

        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);
            JsonData jsonCondition = jsonData["condition"];
            condition = ConfigManager.ParseRegCondition(jsonCondition);
        }
    }
}
