/*
 * Records an undoable change to a Text3D's parameters as an old and a new parameter map, both
 * keyed by the Text3D parameter constants. Execute applies the new map and UnExecute the old one,
 * each time finding the text again by id through ObjectManager, so the text must exist whenever
 * either runs. ToJson and FromJson translate the maps to short JSON keys and back. A command
 * rebuilt from JSON starts from the parameterless constructor, which supplies the empty maps that
 * FromJson clears and fills.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace Dranonor
{
    class CmdChangeTextParam : BaseCommand
    {
        /// <summary>
        /// Parameter values to restore on undo, keyed by Text3D.FONTSIZE, COLOR, TEXT or SUSPEND.
        /// </summary>
        private Dictionary<string, object> mOldParamMap;

        /// <summary>
        /// Parameter values applied on execute, with the same keys as the old map.
        /// </summary>
        private Dictionary<string, object> mNewParamMap;

        private string id;

        public CmdChangeTextParam()
        {
            mOldParamMap = new Dictionary<string, object>();

            mNewParamMap = new Dictionary<string, object>();
        }

        /// <summary>
        /// The fields are set only when a Text3D with this id is found; otherwise an error is
        /// logged and the fields keep their defaults.
        /// </summary>
        public CmdChangeTextParam(string textID, Dictionary<string, object> oldMap, Dictionary<string, object> newMap)
        {
            Text3D text = ObjectManager.Instance.FindObject<Text3D>(textID);

            if (text != null)
            {
                this.mOldParamMap = oldMap;

                id = textID;

                this.mNewParamMap = newMap;
            }
            else
                Debug.LogError("找不到" + textID + "的3DText,无法修改!");
        }
        public static string CmdName = "ChangeTextParam";

        public override void Execute()
        {

            Text3D text = ObjectManager.Instance.FindObject<Text3D>(id);

            // The whole map goes to SetParamInfo, so a key left out of the map is passed on as
            // absent rather than reset.
            text.SetParamInfo(mNewParamMap);
        }

        public override void UnExecute()
        {
            Text3D text = ObjectManager.Instance.FindObject<Text3D>(id);

            text.SetParamInfo(mOldParamMap);
        }

        public override string ToJson()
        {
            JsonWriter json = new JsonWriter();

            json.WriteObjectStart();

            json.WritePropertyName("cmd");
            json.Write(CmdName);

            json.WritePropertyName("id");
            json.Write(id);

            json.WritePropertyName("oParam");
            json.WriteObjectStart();
            // Only the four known keys are written, and any other key in the map is skipped. Font
            // size, text and suspend are written through ToString. Color goes through
            // StringConverter. For example, {FONTSIZE: 24} becomes "oParam":{"fontsize":"24"}.
            foreach (string key in this.mOldParamMap.Keys)
            {
                if (key.Equals(Text3D.FONTSIZE))
                {
                    json.WritePropertyName("fontsize");
                    json.Write(mOldParamMap[key].ToString());
                }
                else if (key.Equals(Text3D.COLOR))
                {
                    json.WritePropertyName("col");
                    json.Write(StringConverter.ToString((Color)mOldParamMap[key]));
                }
                else if (key.Equals(Text3D.TEXT))
                {
                    json.WritePropertyName("cont");
                    json.Write(mOldParamMap[key].ToString());
                }
                else if (key.Equals(Text3D.SUSPEND))
                {
                    json.WritePropertyName("susp");
                    json.Write(mOldParamMap[key].ToString());
                }
            }
            json.WriteObjectEnd();

            json.WritePropertyName("nParam");
            json.WriteObjectStart();
            // Mirrors the old-map loop, so both objects share one key scheme that FromJson reads
            // back.
            foreach (string key in this.mNewParamMap.Keys)
            {
                if (key.Equals(Text3D.FONTSIZE))
                {
                    json.WritePropertyName("fontsize");
                    json.Write(mNewParamMap[key].ToString());
                }
                else if (key.Equals(Text3D.COLOR))
                {
                    json.WritePropertyName("col");
                    json.Write(StringConverter.ToString((Color)mNewParamMap[key]));
                }
                else if (key.Equals(Text3D.TEXT))
                {
                    json.WritePropertyName("cont");
                    json.Write(mNewParamMap[key].ToString());
                }
                else if (key.Equals(Text3D.SUSPEND))
                {
                    json.WritePropertyName("susp");
                    json.Write(mNewParamMap[key].ToString());
                }
            }
            json.WriteObjectEnd();

            json.WriteObjectEnd();

            return json.ToString();
        }

        public override void FromJson(JsonData jsonData)
        {
            // Clearing first lets Add run without duplicate-key failures when the command is
            // loaded more than once.
            this.mOldParamMap.Clear();
            this.mNewParamMap.Clear();

            this.id = jsonData["id"].ToString();

            JsonData oldData = jsonData["oParam"];
            if (oldData.ContainsKey("fontsize"))
            {
                // Font size is stored as a string in JSON and parsed back to an int here, so "24"
                // becomes 24 again.
                this.mOldParamMap.Add(Text3D.FONTSIZE, int.Parse(oldData["fontsize"].ToString()));
            }
            if (oldData.ContainsKey("col"))
            {
                this.mOldParamMap.Add(Text3D.COLOR, StringConverter.ParseColor(oldData["col"].ToString()));
            }
            if (oldData.ContainsKey("cont"))
            {
                this.mOldParamMap.Add(Text3D.TEXT, oldData["cont"].ToString());
            }
            if (oldData.ContainsKey("susp"))
            {
                // Suspend is restored as a string, whatever type it had before serialization.
                this.mOldParamMap.Add(Text3D.SUSPEND, oldData["susp"].ToString());
            }

            JsonData newData = jsonData["nParam"];
            if (newData.ContainsKey("fontsize"))
            {
                this.mNewParamMap.Add(Text3D.FONTSIZE, int.Parse(newData["fontsize"].ToString()));
            }
            if (newData.ContainsKey("col"))
            {
                this.mNewParamMap.Add(Text3D.COLOR, StringConverter.ParseColor(newData["col"].ToString()));
            }
            if (newData.ContainsKey("cont"))
            {
                this.mNewParamMap.Add(Text3D.TEXT, newData["cont"].ToString());
            }
            if (newData.ContainsKey("susp"))
            {
                this.mNewParamMap.Add(Text3D.SUSPEND, newData["susp"].ToString());
            }
        }
    }
}
