/*
 * Tracks monitoring for one Placement: the set of monitored item names, the latest real-time value
 * per item, and two world-space panels (data board and alarm board) placed above the owner. Each
 * panel is created from a Resources prefab the first time it is shown, with an "_en" prefab suffix
 * when the language is English, and is parented under the "uGUI" object. SetOwner must be called
 * before any show call: without an owner, creation returns early and the SetActive that follows
 * throws. setMonitorRespond parses a JSON config into exact-value tables or sorted numeric
 * threshold lists. Update then checks realTimeData, which callers fill through RealTimeData,
 * against those tables and sends a command to CommandManager only when an item's value has
 * changed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor
{
    public class MonitorData
    {
        private string id;
        private MonitorManager manager;
        //被监控的对象
        private Placement owner;
        //被监控的ItemName集合
        private HashSet<string> items;

        //数据板dataPointPanel
        private GameObject boardObj;
        private DataPointPanel boardPanel;

        //数据板AlarmpPanel
        private GameObject alarmObj;
        private AlarmPanel alarmPanel;

        //被监控对象实时数据
        private Dictionary<string, string> realTimeData = new Dictionary<string,string>();

        //是否报警
        public bool isAlarm = false;

        //监控响应
        private Dictionary<string, List<KeyValuePair<float, object>>> monitorRespondList;
        /// <summary>
        /// monitorRespondList maps each item name to thresholds sorted in ascending order;
        /// monitorRespondDic maps each item name to commands keyed by exact value text.
        /// </summary>
        private Dictionary<string, Dictionary<string, object>> monitorRespondDic;
        /// <summary>
        /// Last value acted on for each item name; both tables share it so a command fires once per
        /// change, not once per Update.
        /// </summary>
        private Dictionary<string, string> _monitorRespondBuffer = new Dictionary<string, string>();

        public MonitorData(string i, MonitorManager mm)
        {
            id = i;
            manager = mm;
        }

        public string ID
        {
            get { return id; }
        }

        public Placement Owner
        {
            get
            {
                return owner;
            }
        }

        public HashSet<string> Items
        {
            set
            {
                items = value;
            }
            get
            {
                return items;
            }
        }

        public Dictionary<string, string> RealTimeData
        {
            get { return realTimeData; }
        }

        /// <summary>
        /// True when either panel exists and is active; Unity's implicit bool conversion treats a
        /// destroyed GameObject as false.
        /// </summary>
        public bool BoardSate
        {
            get
            {
                bool state = false;
                if (alarmObj && alarmObj.activeSelf)
                {
                    state = true;
                }

                if (boardObj && boardObj.activeSelf)
                {
                    state = true;
                }
                return state;
            }
        }

        public void SetOwner(Placement pm)
        {
            owner = pm;
        }

        /// <summary>
        /// The board sits above the owner at the owner's y plus its collider bounds height plus
        /// 1.72; an owner at y = 0 with bounds height 2 gives y = 3.72. Assigning transform.parent
        /// keeps the world position, so reparenting under "uGUI" does not move the board. An active
        /// "uGUI" object must exist, or Find returns null and the reparent throws.
        /// </summary>
        private void CreateBoard()
        {
            if (owner == null)
            {
                return;
            }
            string suffix = string.Empty;
            if (Language.language.Equals("en"))
            {
                suffix = "_en";
            }
            GameObject prefab = Resources.Load<GameObject>("UGUI/Prefabs/MonitorData" + suffix);
            boardObj = GameObject.Instantiate(prefab);

            Bounds b = ObjectUtil.CalculateColliderBounds(owner.transform);
            Vector3 post = owner.transform.position;
            post.y += b.size.y + 1.72f;
            boardObj.transform.position = post;

            boardPanel = boardObj.GetComponent<DataPointPanel>();
            boardPanel.ParentSize = b.size;
            
            GameObject uGUI = GameObject.Find("uGUI");
            boardObj.transform.parent = uGUI.transform;
            boardPanel.parentPlacement = owner;
        }

        /// <summary>
        /// Higher idx draws further back: idx 0 gives sortingOrder 0 and idx 3 gives -3, which
        /// renders behind it.
        /// </summary>
        public void SetSort(int idx)
        {
            if (boardPanel)
            {
                this.boardPanel.DataPointPanelCanvas.sortingOrder = -idx;
            }
            if (alarmPanel)
            {
                this.alarmPanel.AlarmPanelCanvas.sortingOrder = -idx;
            }
        }

        /// <summary>
        /// Only panels that already exist are scaled; a panel created later starts at its prefab
        /// scale.
        /// </summary>
        public void SetScale(float scale)
        {
            if (boardPanel)
            {
                this.boardPanel.Root.transform.localScale = new Vector3(scale,scale,scale);
            }
            if (alarmPanel) 
            {
                this.alarmPanel.Root.transform.localScale = new Vector3(scale, scale, scale);
            }
        }
        

        /// <summary>
        /// 显示数据板
        /// </summary>
        public void ShowBoard(bool b)
        {
            // First call builds the board lazily; later calls only toggle it.
            if (boardObj == null)
            {
                CreateBoard();
            }

            boardObj.SetActive(b);
        }

        public void ShowBoard(bool b,string icon, string title, string data,string t)
        {
            if (boardObj == null)
            {
                CreateBoard();
            }

            ShowBoard(b);
            // Non-empty data is also written to the Unity console before the panel fields are set.
            if (!string.IsNullOrEmpty(data))
            {
                Debug.Log(data);
            }
            boardPanel.SetIcon(icon);
            boardPanel.SetType(t);
            boardPanel.SetTitle(title);
            boardPanel.SetInfo(data);
            
        }

        /// <summary>
        /// Same placement and parenting rules as CreateBoard, using the alarm prefab. The panel
        /// component is fetched after reparenting, and its size and owner are set from the same
        /// bounds.
        /// </summary>
        private void CreateAlarmBoard()
        {
            if (owner == null)
            {
                return;
            }

            string suffix = string.Empty;
            if (Language.language.Equals("en"))
            {
                suffix = "_en";
            }
            GameObject prefab = Resources.Load<GameObject>("UGUI/Prefabs/AlarmData" + suffix);
            alarmObj = GameObject.Instantiate(prefab);

            Bounds b = ObjectUtil.CalculateColliderBounds(owner.transform);
            Vector3 post = owner.transform.position;
            post.y += b.size.y + 1.72f;
            alarmObj.transform.position = post;

            GameObject uGUI = GameObject.Find("uGUI");
            alarmObj.transform.parent = uGUI.transform;

            alarmPanel = alarmObj.GetComponent<AlarmPanel>();
            alarmPanel.ParentSize = b.size;
            alarmPanel.parentPlacement = owner;
        }

        /// <summary>
        /// 显示告警板
        /// </summary>
        public void ShowAlarmBoard(bool b)
        {
            if (alarmObj == null)
            {
                CreateAlarmBoard();
            }

            alarmObj.SetActive(b);
            isAlarm = b;
        }

        /// <summary>
        /// Toggles the alarm board without touching isAlarm, so the alarm state survives hiding and
        /// showing for display reasons.
        /// </summary>
        public void ShowAlarmScaleBoard(bool b)
        {
            if (alarmObj == null)
            {
                CreateAlarmBoard();
            }

           
            alarmObj.SetActive(b);
            
        }

        /// <summary>
        /// Text is set before showing, and the call goes through ShowAlarmBoard(b), so isAlarm
        /// follows b.
        /// </summary>
        public void ShowAlarmBoard(bool b, string title, string text)
        {
            if (alarmObj == null)
            {
                CreateAlarmBoard();
            }

            alarmPanel.SetTitle(title);
            alarmPanel.SetInfo(text);

            ShowAlarmBoard(b);
        }

        /// <summary>
        /// Destroys only the data board and resets its reference so a later ShowBoard creates it
        /// again. The alarm board, real-time data and response tables remain.
        /// </summary>
        public void Clear()
        {
            if (boardObj)
            {
                GameObject.Destroy(this.boardObj);
                boardObj = null;
            }
        }

        /// <summary>
        /// Writes an "items" array into the object currently being written, and writes nothing when
        /// items is null.
        /// </summary>
        public void SaveJson(LitJson.JsonWriter jsonWriter) 
        {
            if (this.items != null)
            {
                jsonWriter.WritePropertyName("items");
                jsonWriter.WriteArrayStart();
                foreach (string item in items)
                {
                    jsonWriter.Write(item);
                }
                jsonWriter.WriteArrayEnd();
            }
        }

        /// <summary>
        /// When "items" is present, it replaces the set with a new one and duplicate names
        /// collapse; when the key is absent, the existing items are kept.
        /// </summary>
        public void LoadJson(LitJson.JsonData jsonData)
        {
            if (jsonData.Inst_Object.ContainsKey("items"))
            {
                LitJson.JsonData jd = jsonData.Inst_Object["items"];
                items = new HashSet<string>();
                for (int i = 0; i < jd.Count; i++)
                {
                    string n = jd[i].ToString();
                    items.Add(n);
                }
            }
        }

        /// <summary>
        /// For each item, if every key parses as a float the entries become a threshold list, e.g.
        /// {"10":A,"30":B} becomes [(10,A),(30,B)]. Otherwise the whole object becomes an
        /// exact-value map, e.g. {"on":X,"_default_":Y}, and one non-numeric key discards any
        /// partial list. An empty object also ends up in the map, as an empty dictionary. Both
        /// tables are rebuilt on each call, but _monitorRespondBuffer is kept, so values that have
        /// not changed do not fire commands again.
        /// </summary>
        public void setMonitorRespond(LitJson.JsonData jd)
        {
            monitorRespondList = new Dictionary<string, List<KeyValuePair<float, object>>>();
            monitorRespondDic = new Dictionary<string, Dictionary<string, object>>();
            foreach (KeyValuePair<string, LitJson.JsonData> kvp in jd.Inst_Object) 
            {
                string name = kvp.Key;
                LitJson.JsonData demands = kvp.Value;
                List<KeyValuePair<float, object>> list = null;
                foreach (KeyValuePair<string, LitJson.JsonData> kvp2 in demands.Inst_Object) 
                {
                    float f;
                    bool success = float.TryParse(kvp2.Key, out f);
                    if (!success)
                    {
                        list = null;
                        break;
                    }
                    if (list == null) { 
                        list = new List<KeyValuePair<float, object>>();
                    }
                    list.Add(new KeyValuePair<float, object>(f, kvp2.Value));
                }

                if (list == null)
                {
                    Dictionary<string, object> dic = new Dictionary<string, object>();
                    foreach (KeyValuePair<string, LitJson.JsonData> kvp2 in demands.Inst_Object)
                    {
                        dic[kvp2.Key] = kvp2.Value;
                    }
                    monitorRespondDic[name] = dic;
                    continue;
                }

                // Ascending order lets Update pick the first threshold that is greater than or
                // equal to the value.
                list.Sort((KeyValuePair<float, object> a, KeyValuePair<float, object> b) =>
                {
                    if (a.Key > b.Key)
                    {
                        return 1;
                    }
                    return -1;
                });
                
                monitorRespondList[name] = list;
            }

        }

        /// <summary>
        /// Before any command runs, Owner is placed in slot 0 of the shared RunBuffer list
        /// "lastMonitorRespondObj", creating the list the first time it is needed.
        /// </summary>
        public void Update()
        {
            if (monitorRespondDic != null && monitorRespondDic.Count > 0)
            {
                if (!ObjectManager.Instance.RunBuffer.ContainsKey("lastMonitorRespondObj"))
                {
                    ObjectManager.Instance.RunBuffer["lastMonitorRespondObj"] = new List<BaseObject> { null };
                }
                (ObjectManager.Instance.RunBuffer["lastMonitorRespondObj"] as List<BaseObject>)[0] = Owner;

                foreach (KeyValuePair<string, Dictionary<string, object>> kvp in monitorRespondDic)
                {
                    if(! realTimeData.ContainsKey(kvp.Key)){
                        continue;
                    }
                    string tar = realTimeData[kvp.Key];
                    // An unchanged value is skipped. The buffer is updated even when no entry
                    // matches, so an unmatched value does not retry on every call.
                    if (_monitorRespondBuffer.ContainsKey(kvp.Key) && _monitorRespondBuffer[kvp.Key] == tar)
                    {
                        continue;
                    }
                    _monitorRespondBuffer[kvp.Key] = tar;
                    // An exact match on the value text wins; otherwise "_default_" is used, and if
                    // neither exists nothing runs.
                    if (kvp.Value.ContainsKey(tar))
                    {
                        CommandManager.Instance.RunJson( kvp.Value[tar] as LitJson.JsonData,true);
                    }
                    else if (kvp.Value.ContainsKey("_default_"))
                    {
                        CommandManager.Instance.RunJson(kvp.Value["_default_"] as LitJson.JsonData,true);
                    }
                }
            }

            if (monitorRespondList != null && monitorRespondList.Count > 0)
            {
                if (!ObjectManager.Instance.RunBuffer.ContainsKey("lastMonitorRespondObj"))
                {
                    ObjectManager.Instance.RunBuffer["lastMonitorRespondObj"] = new List<BaseObject> { null };
                }
                (ObjectManager.Instance.RunBuffer["lastMonitorRespondObj"] as List<BaseObject>)[0] = Owner;

                foreach (KeyValuePair<string, List<KeyValuePair<float, object>>> kvp in monitorRespondList)
                {
                    if (!realTimeData.ContainsKey(kvp.Key))
                    {
                        continue;
                    }
                    string tar = realTimeData[kvp.Key];
                    if (_monitorRespondBuffer.ContainsKey(kvp.Key) && _monitorRespondBuffer[kvp.Key] == tar)
                    {
                        continue;
                    }
                    _monitorRespondBuffer[kvp.Key] = tar;
                    // A real-time value that is not numeric makes float.Parse throw here.
                    float f = float.Parse(tar);
                    List<KeyValuePair<float, object>> list = kvp.Value;
                    // With thresholds [10, 30, 50]: a value of 25 picks 30, 10 picks 10, -5 picks
                    // 10, and 70 matches no threshold, so it falls back to the last entry, 50.
                    int index = list.Count - 1;
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (f <= list[i].Key)
                        {
                            index = i;
                            break;
                        }
                    }
                    CommandManager.Instance.RunJson(list[index].Value as LitJson.JsonData,true);
                }
            }
        }
    }
}
