/*
 * Opens the DataInfoPanel for the first object FindObjects returns, titled with that object's user
 * ID or, when the user ID is empty, with its ID. It reads a value from the object through
 * Util.GetPropertyByPath. When that value is a JsonData object or a string dictionary, the panel
 * is filled with alternating key and value strings; any other type throws.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace Dranonor
{
    class CmdShowKeyValuePanel : ObjectCommand
    {
        protected string path;
        public CmdShowKeyValuePanel()
        {
        }

        public override void Execute()
        {
            var arr = FindObjects();
            // A null or empty result shows nothing, and only the first object is used.
            if (arr == null || arr.Count == 0) return;

            var bo = arr[0];
            var result = Util.GetPropertyByPath(bo, path);
            var head = bo.UserID;
            if (string.IsNullOrEmpty(head))
            {
                head = bo.ID;
            }
            // The panel is first shown with just the title, so a null property value leaves it
            // open with no entries.
            DataInfoPanel.Instance.SetParam(head, string.Empty);
            DataInfoPanel.Instance.Show(true);
            if (result != null)
            {
                // strs alternates keys and values: {"t":"21","h":"40"} gives ["t","21","h","40"].
                var strs = new List<string>();
                // Types are compared exactly, so a subclass of either type falls through to the
                // exception.
                if (result.GetType() == Util.GetTypeBuffer("JsonData"))
                {
                    var data = (JsonData) result;
                    // Inst_Object assumes an object-type node, and each value is turned into text
                    // through ToString.
                    foreach (var jsonData in data.Inst_Object)
                    {
                        var key = jsonData.Key;
                        var value = jsonData.Value.ToString();
                        strs.Add(key);
                        strs.Add(value);
                    }

                    DataInfoPanel.Instance.SetParam(head, strs);
                }
                else if (result.GetType() == Util.GetTypeBuffer("Dictionary<string,string>"))
                {
                    var dictionary = (Dictionary<string, string>) result;
                    foreach (var KeyValue in dictionary)
                    {
                        var key = KeyValue.Key;
                        var value = KeyValue.Value.ToString();
                        strs.Add(key);
                        strs.Add(value);
                    }
                    DataInfoPanel.Instance.SetParam(head, strs);

                }
                else
                {
                    throw new Exception("Command " + GetType().Name + " cann't support type " + result.GetType().Name);
                }
            }



        }

        public override void UnExecute()
        {
        }


        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);

            if (jsonData.ContainsKey("path"))
            {
                path = jsonData["path"].ToString();
            }
        }
    }
}
