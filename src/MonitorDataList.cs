// The monitor data of the placements that watch one monitored item.
using System.Collections.Generic;

namespace Dranonor
{
    /// <summary>
    /// Keeps MonitorData in the order they were added, without duplicates; GetData takes indexes 0
    /// to GetLength() - 1.
    /// </summary>
    public class MonitorDataList
    {
        private List<MonitorData> datas = new List<MonitorData>();

        public int GetLength()
        {
            return datas.Count;
        }

        public MonitorData GetData(int index)
        {
            return datas[index];
        }

        public void Add(MonitorData data)
        {
            // A second Add of the same data is ignored, so Remove takes it out fully.
            if (!datas.Contains(data))
            {
                datas.Add(data);
            }
        }

        public void Remove(MonitorData data)
        {
            datas.Remove(data);
        }

        public void Clear()
        {
            datas.Clear();
        }
    }
}
