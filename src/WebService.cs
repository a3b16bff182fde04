/*
 * Polls an HTTP service for personnel positions, device monitor readings, alarms and object info,
 * or builds matching JSON locally when Simulated is true. Each polling loop is a coroutine guarded
 * by a run flag checked before and after its request; when a pass finishes it schedules its own
 * restart with Invoke, so a Stop method only clears the flag and the pending restart exits on its
 * first check. Info, monitor and alarm replies are parsed with LitJson into dictionaries of label
 * to value. Requests use Unity's WWW, with a form POST only for the monitor query.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using System.Collections;

namespace Dranonor 
{
    public class WebService : MonoBehaviour
    {
        public static WebService Instance { get; private set; }

        private string url = "http://192.168.1.99:8080/sprout/rest/";
        /// <summary>
        /// Seconds between personnel polls after the first pass, which restarts after 1 s.
        /// </summary>
        private float vpTime = 10;
        private bool isRunVp;
        private bool isRunMonitor;
        private bool isSimulated;
        private int curIdx;
        private string[] curIds;
        /// <summary>
        /// True while a RunMonitor restart is pending or after StopMonitor, so at most one restart
        /// is scheduled per pass; RunMonitor clears it.
        /// </summary>
        private bool isRunMonitorInvoke;

        private bool isRunAlarm;

        void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            // Overrides any value assigned through Simulated before Start, so live requests need
            // Simulated set to false after this runs.
            isSimulated = true;
        }

        public bool Simulated
        {
            get { return isSimulated; }
            set { isSimulated = value; }
        }

        #region vp
        bool isFirstTime = true;
        /// <summary>
        /// 运行人员定位
        /// </summary>
        public void StartWP()
        {
            // Set before RunWP, because ReceiveWP exits at once while the flag is false.
            isRunVp = true;
            RunWP();
            if (isSimulated)
            {
                Invoke("TryAgainRunWP", 1);
            }
        }

        void TryAgainRunWP()
        {
        }

        /// <summary>
        /// 停止人员定位
        /// </summary>
        public void StopWP()
        {
            // A RunWP already scheduled still fires, but its ReceiveWP exits at the first check,
            // which ends the loop.
            isRunVp = false;
        }

        void RunWP()
        {
            StartCoroutine("ReceiveWP");
        }

        IEnumerator ReceiveWP()
        {
            if (!isRunVp)
                yield break;
            string rsData;
            if (!isSimulated)
            {
                WWW www = new WWW(url + "personnel");
                yield return www;
                rsData = www.text;
            }
            else
            {
                rsData = SimulatedWP();
            }
            // Checked again after the wait so a StopWP during the request stops the loop before
            // another pass is scheduled.
            if (!isRunVp)
                yield break;
            // isFirstTime is never reset, so only the first completed pass of this instance
            // reschedules after 1 s; every later pass, including after a restart, waits vpTime.
            if (isFirstTime)
            {
                isFirstTime = false;
                Invoke("RunWP", 1f);
            }
            else
            {
                Invoke("RunWP", vpTime);
            }
        }
        #endregion

        #region data
        public void StartInfo(int idx, string id)
        {
            // ReceiveInfo reads curIdx only after its request completes, so a second StartInfo
            // before then changes which group the first call reads.
            curIdx = idx;
            StartCoroutine("ReceiveInfo", id);
        }

        IEnumerator ReceiveInfo(string id)
        {
            string rsData;
            if (!isSimulated)
            {
                WWW www = new WWW(url + "info/" + id);
                yield return www;
                rsData = www.text;
            }
            else
            {
                rsData = SimulatedInfo();
            }
            //json
            JsonData jsonRoot = JsonMapper.ToObject(rsData);
            // A usable reply has exactly two root members, as the simulated reply with state and
            // content does; any other count is logged as no data for this id.
            if (jsonRoot.Count != 2)
            {
                Debug.Log("这个id没有数据");
                yield break;
            }
            JsonData content = jsonRoot["content"];
            Dictionary<string, string> data = new Dictionary<string, string>();
            // content is an array of groups and curIdx selects one, so an index outside the array
            // throws; with the simulated reply, index 0 yields two entries. A repeated cn within a
            // group throws ArgumentException from Dictionary.Add.
            var json = content[curIdx];
            int aIdx = 0;
            while (aIdx < json.Inst_Object["attributes"].Count)
            {
                var jd = json.Inst_Object["attributes"][aIdx];
                data.Add(jd["cn"].ToString(), jd["value"].ToString());
                aIdx++;
            }
            string key = json.Inst_Object["cn"].ToString();
        }
        #endregion

        #region monitor
        public void StartMonitor(string[] ids)
        {
            // curIds is reused by every later pass, so the same ids are polled until StartMonitor
            // is called again.
            isRunMonitor = true;
            curIds = ids;
            RunMonitor();
        }

        /// <summary>
        /// 停止监控
        /// </summary>
        public void StopMonitor()
        {
            // Marking a restart as pending stops ReceiveMonitor from scheduling another
            // RunMonitor, while clearing the run flag makes any pass still running exit.
            isRunMonitorInvoke = true;
            isRunMonitor = false;
        }

        void RunMonitor()
        {
            if (!isRunMonitor)
                return;
            // Cleared here so the pass started below may schedule exactly one follow-up
            // RunMonitor.
            isRunMonitorInvoke = false;
            StartCoroutine("ReceiveMonitor", curIds);
        }

        /// <summary>
        /// 01设备温湿度
        /// {
        ///     state: true,
        ///     content: {
        ///         000101: [{
        ///             "value": 0.5,
        ///             "unit": "℃",
        ///             "color": "#fff",
        ///             "tooltip": true,
        ///             "en": "temperature",
        ///             "cn": "温度"
        ///         }, {
        ///             "value": 0.5,
        ///             "unit": "%",
        ///             "color": "#fff",
        ///             "tooltip": true,
        ///             "en": "humidity",
        ///             "cn": "湿度"
        ///         }]
        ///     }
        /// }
        /// 02相机
        /// {
        ///     state: true,
        ///     content: {
        ///         000201: [{
        ///             "value": "相机IP地址",
        ///             "color": "#fff",
        ///             "tooltip": true,
        ///             "en": "cameraip",
        ///             "cn": "相机IP"
        ///         }, {
        ///             "value": "相机监控图片地址",
        ///             "color": "#fff",
        ///             "tooltip": true,
        ///             "en": "img",
        ///             "cn": "相机监控图片"
        ///         }]
        ///     }
        /// }
        /// </summary>
        /// <param name="ids"></param>
        IEnumerator ReceiveMonitor(string[] ids)
        {
            if (!isRunMonitor)
                yield break;
            Debug.Log("ReceiveMonitor");
            string rsData;
            if (!isSimulated)
            {
                WWWForm wf=new WWWForm();
                // Builds a JSON array of quoted ids, so ids a and b give ["a","b"], sent as the
                // form field param.
                string rqStr = "[";
                for (int i = 0; i < ids.Length; i++)
                {
                    if (i != 0)
                    {
                        rqStr += ",";
                    }
                    rqStr += "\"" + ids[i] + "\"";
                }
                rqStr += "]";
                wf.AddField("param",rqStr.ToString());
                WWW www = new WWW(url + "monitor",wf);
                yield return www;
                rsData = www.text;
                // After a transport error or an empty body the loop still retries after
                // monitorTime, unless a restart is already pending or StopMonitor has run.
                if (!string.IsNullOrEmpty(www.error) || string.IsNullOrEmpty(rsData))
                {
                    if (!isRunMonitorInvoke)
                    {
                        Invoke("RunMonitor", monitorTime);
                    }
                    isRunMonitorInvoke = true;
                    yield break;
                }
            }
            else
            {
                // The simulated reply covers only ids[0]; an empty ids array throws here.
                rsData = SimulatedMonitor(ids[0]);
            }
            if(!isRunMonitor)
                yield break;
            //json
            JsonData jsonRoot = JsonMapper.ToObject(rsData);
            if (jsonRoot.Count != 2)
            {
                Debug.Log("这个id没有监控数据");
                yield break;
            }
            JsonData content = jsonRoot["content"];
            // Each content key holds an array of readings; a reading maps cn to value plus two
            // spaces and the unit when a unit is present, so value 23.4 with unit ℃ gives "23.4
            // ℃".
            foreach (var jsonData in content.Inst_Object)
            {
                
                Dictionary<string, string> data = new Dictionary<string, string>();
                int i = 0;
                while (i < jsonData.Value.Count)
                {
                    var json = jsonData.Value[i];
                    data.Add(json["cn"].ToString(), json["value"].ToString() + (json.Inst_Object.ContainsKey("unit") ? "  " + json["unit"].ToString() : string.Empty));
                    i++;
                }
            }

            // Same guard as the error path: schedule one restart, then mark it pending.
            if (!isRunMonitorInvoke)
            {
                Invoke("RunMonitor", monitorTime);
            }
            isRunMonitorInvoke = true;
        }
        /// <summary>
        /// Seconds between monitor passes.
        /// </summary>
        float monitorTime = 2.0f;

    

        /// <summary>
        /// Fetches monitor data without ids and keys each reading set by its content key; unlike
        /// ReceiveMonitor it appends the unit unconditionally, so every reading needs one.
        /// </summary>
        IEnumerator ReceiveMonitorAll()
        {
            WWW www = new WWW(url + "monitor");
            yield return www;
            //json
            JsonData jsonRoot = JsonMapper.ToObject(www.text);
            JsonData content = jsonRoot["content"];
            var allMonitorData = new Dictionary<string, Dictionary<string, string>>();
            foreach (var jsonData in content.Inst_Object)
            {
                Dictionary<string, string> data = new Dictionary<string, string>();
                int i = 0;
                while (i < jsonData.Value.Count)
                {
                    var json = jsonData.Value[i];
                    data.Add(json["cn"].ToString(), json["value"].ToString() + "  " + json["unit"].ToString());
                    i++;
                }
                allMonitorData.Add(jsonData.Key, data);
            }

        }
        #endregion

        #region alarm
        public void StartAlarm()
        {
            isRunAlarm = true;
            RunAlarm();
        }
        /// <summary>
        /// 停止alarm
        /// </summary>
        public void StopMAlarm()
        {
            // A restart already scheduled still calls RunAlarm, which then returns at its flag
            // check.
            isRunAlarm = false;
        }

        void RunAlarm()
        {
            if (!isRunAlarm)
                return;
            StartCoroutine("ReceiveAlarm");
        }
        float alarmTime=5f;
        IEnumerator ReceiveAlarm()
        {
            Debug.Log("ReceiveAlarm");
            if (!isRunAlarm)
                yield break;
            string rsData;
            if (!isSimulated)
            {
                WWW www = new WWW(url + "alarm");
                yield return www;
                rsData = www.text;
            }
            else
            {
                rsData = SimulatedAlarm();
            }
            // An empty reply, which SimulatedAlarm gives when no named Placement exists, ends the
            // alarm loop without rescheduling; only StartAlarm resumes it.
            if (string.IsNullOrEmpty(rsData))
            {
                Debug.Log("模拟数据中没有可以报警的物体,请给物体命名!");
                yield break;
            }
            if (!isRunAlarm)
                yield break;
            //json
            JsonData jsonRoot = JsonMapper.ToObject(rsData);
            JsonData content = jsonRoot["content"];
            var allMonitorData = new Dictionary<string, Dictionary<string, string>>();
            // Keeps only the alarm labels, each mapped to an empty string under its content key; a
            // repeated label for one key throws from Dictionary.Add.
            foreach (var jsonData in content.Inst_Object)
            {
                Dictionary<string, string> data = new Dictionary<string, string>();
                int i = 0;
                while (i < jsonData.Value.Count)
                {
                    var json = jsonData.Value[i];
                    data.Add(json["cn"].ToString(), string.Empty);
                    i++;
                }
                allMonitorData.Add(jsonData.Key, data);
            }
            // Reschedules only while still running, every alarmTime seconds.
            if (isRunAlarm)
            {
                Invoke("RunAlarm", alarmTime);
            }
        }
        #endregion



        #region WebService Simulated
        /// <summary>
        /// Fixed reply in the shape ReceiveInfo expects: two root members, with content as an array
        /// of two groups of two attributes each.
        /// </summary>
        private string SimulatedInfo()
        {
            string rsData = "{";
            rsData += "\"state\": true,";
            rsData += "\"content\": [";
            rsData += "{";
            rsData += "\"cn\": \"基本信息\",";
            rsData += "\"attributes\": [";
            rsData += "{";
            rsData += "\"cn\": \"名称\",";
            rsData += "\"value\": \"测试机001\"";
            rsData += "},";
            rsData += "{";
            rsData += "\"cn\": \"负责人\",";
            rsData += "\"value\": \"管理员\"";
            rsData += "}";
            rsData += "]";
            rsData += "},";
            rsData += "{";
            rsData += "\"cn\": \"资产信息\",";
            rsData += "\"attributes\": [";
            rsData += "{";
            rsData += "\"cn\": \"成本\",";
            rsData += "\"unit\": \"￥\",";
            rsData += "\"value\": \"5300\"";
            rsData += "},";
            rsData += "{";
            rsData += "\"cn\": \"购买时间\",";
            rsData += "\"value\": \"2012-12-26\"";
            rsData += "}";
            rsData += "]";
            rsData += "}";
            rsData += "]";
            rsData += "}";
            return rsData;
        }

        private string SimulatedMonitor(string id)
        {
            string rsData = "{";
            rsData += "\"state\": true,";
            rsData += "\"content\": {";
            rsData += "\"" + id + "\": [";
            rsData += "{";
            // Temperature falls in [20, 30] and humidity below it in [30, 40], written with one
            // decimal, so Random.value 0.34 gives 23.4.
            float v = UnityEngine.Random.value * 10 + 20;
            rsData += "\"value\": " + v.ToString("F1") + ",";
            rsData += "\"unit\": \"℃\",";
            rsData += "\"color\": \"#fff\",";
            rsData += "\"tooltip\": true,";
            rsData += "\"en\": \"temperature\",";
            rsData += "\"cn\": \"温度\"";
            rsData += "},";
            rsData += "{";
            v = UnityEngine.Random.value * 10 + 30;
            rsData += "\"value\": " + v.ToString("F1") + ",";
            rsData += "\"unit\": \"%\",";
            rsData += "\"color\": \"#fff\",";
            rsData += "\"tooltip\": true,";
            rsData += "\"en\": \"humidity\",";
            rsData += "\"cn\": \"湿度\"";
            rsData += "}";
            rsData += "]";
            rsData += "}";
            rsData += "}";
            return rsData;
        }

        List<string> SimulatedNameList = new List<string>();
        /// <summary>
        /// Filled once from ObjectManager's list, so objects added after the first non-empty result
        /// are not picked up; takes objects tagged Placement unless their name is exactly
        /// Placement.
        /// </summary>
        private void GetSimulatedNames()
        {
            if (SimulatedNameList.Count != 0)
                return;
            for (int i = 0; i < ObjectManager.Instance.objectList.Count; i++)
            {
                var obj = ObjectManager.Instance.objectList[i];
                if (obj.CompareTag("Placement") && !obj.name.Equals("Placement"))
                    SimulatedNameList.Add(obj.name);
            }
        }

        /// <summary>
        /// Each cached name becomes a content key with two alarm entries; with no names it returns
        /// an empty string, which ends the alarm loop.
        /// </summary>
        private string SimulatedAlarm()
        {
            GetSimulatedNames();
            if (SimulatedNameList.Count == 0)
                return string.Empty;
            string rsData = "{";
            rsData += "\"state\": true,";
            rsData += "\"content\": {";
            for (int n = 0; n < SimulatedNameList.Count; n++)
            {
                if (n != 0)
                    rsData += ",";
                rsData += "\"" + SimulatedNameList[n] + "\": [";
                rsData += "{";
                rsData += "\"color\": \"#fff\",";
                rsData += "\"tooltip\": true,";
                rsData += "\"cn\": \"温度异常\"";
                rsData += "},";
                rsData += "{";
                rsData += "\"color\": \"#fff\",";
                rsData += "\"tooltip\": true,";
                rsData += "\"cn\": \"湿度异常\"";
                rsData += "}";
                rsData += "]";
            }
            rsData += "}";
            rsData += "}";
            return rsData;
        }

        private string SimulatedWP()
        {
            print("SimulatedWP");
            string rsData = "{";
            rsData += "\"state\": true,";
            rsData += "\"content\": {";
            // Builds nine keys, A005001 to A005009, each with one entry whose wp is a whole number
            // from 1 to 9, made from Random.value times 8 plus 1 rounded by F0.
            for (int i = 1; i < 10; i++)
            {
                if (i != 1)
                    rsData += ",";
                rsData += "\"A00500" + i + "\": [";
                rsData += "{";
                rsData += "\"title\": \"人\",";
                float v = UnityEngine.Random.value * 8 + 1;
                rsData += "\"wp\": \"" + v.ToString("F0") + "\",";
                rsData += "\"bi\": \"1E153884FAF94EB5B7BD1C15AE1BDC34\"";
                rsData += "}";
                rsData += "]";
            }
            rsData += "}";
            rsData += "}";
            return rsData;
        }
        #endregion
    }
}
