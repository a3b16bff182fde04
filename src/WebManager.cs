/*
 * Schedules monitoring and alarm requests from Unity's frame loop. Timers registered by
 * InitMonitoringSetting count frame time in Update and, when due, call WebTimeCallBack, which
 * starts a request only if MonitorRunningState does not mark that kind as running. GetMonitoring
 * rotates QueueList to pick a monitor type, marks monitoring as running and re-arms its timer
 * before handing off to WebExecute. The flag stays set until StopMonitoringState or a Stop method
 * clears it. InitMonitoringSetting must run before any timer is started, because StartWebTime
 * ignores types it does not know.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using System;

namespace Dranonor
{
    public class WebManager : MonoBehaviour
    {
        public static WebManager Instance { get; private set; }
        private List<string> QueueList = new List<string>();

        /// <summary>
        /// GetMonitoringState can read only these keys and throws KeyNotFoundException for any
        /// other, while StopMonitoringState with a new key adds it.
        /// </summary>
        private Dictionary<string, bool> MonitorRunningState = new Dictionary<string, bool>()
        {
            { "data",false},
            { "monitoring",false},
            { "alarm",false}
        };
        private string url = "http://api.dataserver.example/rest/get/data";
        public string URL
        {
            get { return url; }
            set { url = value; }
        }

        void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            // Switches the endpoint when the player's absoluteURL contains one of two LAN hosts;
            // if both were present, the second check would win.
            if (Application.absoluteURL.IndexOf("192.168.1.51") != -1)
            {
                url = "http://192.168.1.51:8080/imomoda/rest/get/data";
            }
            if (Application.absoluteURL.IndexOf("192.168.1.35") != -1)
            {
                url = "http://192.168.1.35:8080/imomoda/rest/get/data";
            }
            Debug.Log("WebManager URL :" + url);
        }

        public void GetDataInfo(Placement pm)
        {
            WebAjax.Instance.DataInfo(pm);
        }

        public void GetMonitoring()
        {
            // Cycles through the registered types on successive calls; an empty queue throws at
            // the index in GetQueue.
            string type = GetQueue(true);
            if (MonitorManager.Instance.settings.ContainsKey(type))
            {
                MonitorParam param = MonitorManager.Instance.settings[type];
                MonitorDataList list = MonitorManager.Instance.item2Data[param.name];
                // When this call comes from the timer, Update has already switched off the
                // one-shot timer, so an empty list or an unknown type ends polling until
                // CallMonitoring arms the timer again.
                if (list.GetLength() == 0)
                {
                    return;
                }
                // The flag is set before the timer is re-armed, so the next tick skips
                // GetMonitoring while this request is marked running.
                MonitorRunningState["monitoring"] = true;
                CallMonitoring();
                WebExecute.Instance.Monitoring(null, type);
            }
        }

        public void GetAlarm()
        {
            MonitorRunningState["alarm"] = true;
            StartWebTime("alarm");
            WebExecute.Instance.Alarm(string.Empty);
        }

        public void StopMonitoringState()
        {
            StopMonitoringState("monitoring");
        }

        public void StopMonitoringState(string type)
        {
            MonitorRunningState[type] = false;
        }

        public bool GetMonitoringState(string type)
        {
            return MonitorRunningState[type];
        }

        void Update()
        {
            // Each active timer adds the frame's deltaTime; with time 1 it fires on the first
            // frame where the sum reaches 1 s. Repeating timers restart from zero and one-shot
            // timers switch off before the callback runs, so the callback can re-arm the same
            // timer.
            for (int i = 0; i < dataPointList.Count; i++)
            {
                var data = dataPointList[i];
                if (data.active)
                {
                    data.SleepTime += Time.deltaTime;
                    if (data.SleepTime >= data.time)
                    {
                        if (data.repeat)
                        {
                            data.ResetTime();
                        }
                        else
                        {
                            data.RestAll();
                        }
                        WebTimeCallBack(data.type);
                    }
                }
            }

        }

        //定时器
        private Dictionary<string, WebTime> WebTimeDict = new Dictionary<string, WebTime>();
        private List<WebTime> dataPointList = new List<WebTime>();
        private Dictionary<string, float> WebSleepTimeDict = new Dictionary<string, float>();

        /// <summary>
        /// A countdown for one type: time is the interval in seconds, SleepTime the seconds counted
        /// since the last reset, active gates counting, and repeat picks restart or stop when the
        /// interval is reached.
        /// </summary>
        private class WebTime
        {
            public string type;
            public float time;
            private float timeOut;
            public bool active;
            public bool repeat;

            public float SleepTime
            {
                get { return timeOut; }
                set { timeOut = value; }
            }

            public void ResetTime()
            {
                timeOut = 0;
            }

            public void RestAll()
            {
                active = false;
                ResetTime();
            }
        }

        /// <summary>
        /// Stores the timer in three collections; Dictionary.Add throws ArgumentException for a
        /// type that is already registered, so InitMonitoringSetting can succeed only once per
        /// instance.
        /// </summary>
        private void AddWebTime(string type, float t, bool a, bool r)
        {
            WebTime w = new WebTime();
            w.type = type;
            w.time = t;
            w.active = a;
            w.repeat = r;
            WebTimeDict.Add(w.type, w);
            dataPointList.Add(w);
            WebSleepTimeDict.Add(w.type, 0);
        }

        public void InitMonitoringSetting()
        {
            // Both timers start inactive and one-shot with a 1 s interval; GetMonitoring and
            // GetAlarm re-arm them after each request.
            AddWebTime("monitoring", 1, false, false);
            AddWebTime("alarm", 1, false, false);
        }

        private void StartWebTime(string type)
        {
            if (WebTimeDict.ContainsKey(type))
            {
                WebTimeDict[type].active = true;
            }
        }

        private void StartWebTime(string type, bool repeat)
        {
            StartWebTime(type);
            if (WebTimeDict.ContainsKey(type))
            {
                WebTimeDict[type].repeat = repeat;
            }
        }

        /// <summary>
        /// Unlike StopWebTime, keeps the elapsed time, so a later StartWebTime continues counting
        /// from where it paused.
        /// </summary>
        private void PauseWebTime(string type)
        {
            if (WebTimeDict.ContainsKey(type))
            {
                WebTimeDict[type].active = false;
            }
        }

        private void StopWebTime(string type)
        {
            if (WebTimeDict.ContainsKey(type))
            {
                WebTimeDict[type].RestAll();
            }
        }

        public void CallMonitoring()
        {
            CallMonitoring("monitoring");
        }

        public void CallMonitoring(string type)
        {
            StartWebTime(type);
        }

        /// <summary>
        /// Clears timer, coroutine and flag together; clearing only the flag would let the armed
        /// timer start a new request.
        /// </summary>
        public void StopMonitoring()
        {
            StopWebTime("monitoring");
            WebAjax.Instance.StopCoroutineByType("monitoring");
            StopMonitoringState("monitoring");
        }

        public void StopAlarm()
        {
            StopWebTime("alarm");
            WebAjax.Instance.StopCoroutineByType("alarm");
            StopMonitoringState("alarm");
        }

        private void WebTimeCallBack(string type)
        {
            switch (type)
            {
                case "monitoring":
                    if (!GetMonitoringState(type))
                    {
                        GetMonitoring();
                    }
                    break;
                case "alarm":
                    if (!GetMonitoringState(type))
                    {
                        GetAlarm();
                    }
                    break;
            }
        }

        public void SetQueue(string type)
        {
            if (!QueueList.Contains(type))
            {
                QueueList.Add(type);
            }
        }

        public void SetFirstQueue(string type)
        {
            if (!QueueList.Contains(type))
            {
                QueueList.Insert(0, type);
            }
        }

        /// <summary>
        /// Example: queue [a, b, c] returns a and becomes [b, c, a]; with one element, or with
        /// isNext false, the first element is returned and the order stays as it is.
        /// </summary>
        public string GetQueue(bool isNext)
        {
            string type = QueueList[0];
            if (isNext && QueueList.Count > 1)
            {
                type = QueueList[0];
                QueueList.RemoveAt(0);
                SetQueue(type);
            }
            return type;
        }

        public void DeleteQueue(string type)
        {
            if (QueueList.Contains(type))
            {
                QueueList.Remove(type);
            }
        }

    }
}
