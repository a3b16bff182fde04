// The monitoring registry (a scene object): the monitor settings, every placement's MonitorData and which watch each item.
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace Dranonor
{
    public class MonitorManager : MonoBehaviour
    {
        public static MonitorManager Instance { get; private set; }

        public Dictionary<string, MonitorParam> settings = new Dictionary<string, MonitorParam>();
        public List<string> settingList = new List<string>();
        public Dictionary<string, MonitorDataList> item2Data = new Dictionary<string, MonitorDataList>();
        // on/off of each monitoring toggle of FunctionPanel, by name
        public Dictionary<string, bool> MonitorDataState = new Dictionary<string, bool>();

        private List<MonitorData> datas = new List<MonitorData>();

        void Awake()
        {
            Instance = this;
        }

        // runs the responses of the monitor data whose real-time values changed
        void Update()
        {
            // A copy is iterated so an update may create or destroy data without breaking the
            // loop.
            foreach (MonitorData data in datas.ToArray())
            {
                data.Update();
            }
        }

        // one monitored item of the settings, by name
        public void AddJsonData(string name, JsonData jsonData)
        {
            // settingList keeps first-add order. Re-adding a name replaces its parameters without
            // a duplicate entry.
            if (!settings.ContainsKey(name))
            {
                settingList.Add(name);
            }
            settings[name] = new MonitorParam(name, jsonData);
            // An empty list is made so the item shows up in item2Data with count 0.
            GetList(name);
        }

        private MonitorDataList GetList(string item)
        {
            MonitorDataList list;
            if (!item2Data.TryGetValue(item, out list))
            {
                list = new MonitorDataList();
                item2Data[item] = list;
            }
            return list;
        }

        // Fills item2Data from the items each monitor data watches.
        public void BuildItemData()
        {
            // Lists are cleared, not removed, so every known item keeps an entry.
            foreach (MonitorDataList list in item2Data.Values)
            {
                list.Clear();
            }
            for (int i = 0; i < datas.Count; i++)
            {
                // Data with no Items watches nothing and is left out.
                if (datas[i].Items == null)
                {
                    continue;
                }
                foreach (string item in datas[i].Items)
                {
                    GetList(item).Add(datas[i]);
                }
            }
        }

        public int FindItemCount(string item)
        {
            MonitorDataList list;
            // An unknown item counts as 0.
            return item2Data.TryGetValue(item, out list) ? list.GetLength() : 0;
        }

        public MonitorData CreateData(string id)
        {
            MonitorData data = new MonitorData(id, this);
            datas.Add(data);
            return data;
        }

        public void DestroyData(MonitorData data)
        {
            data.Clear();
            // The data is removed from every item's list, not only the items it watched.
            datas.Remove(data);
            foreach (MonitorDataList list in item2Data.Values)
            {
                list.Remove(data);
            }
        }
    }
}
