/*
 * Builds a toolbar of toggles, one for each monitor parameter that has items plus a final alarm
 * toggle, and turns toggle changes into WebManager start and stop calls. Turning a toggle off also
 * hides the boards it fed. After setup and after each monitor toggle click, the on state of each
 * toggle is copied into MonitorManager.MonitorDataState, keyed by toggle name. Setup happens in
 * Start, so Instance exists from Awake but Toggles stays null until the component is enabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Dranonor
{
    public class FunctionPanel :MonoBehaviour
    {
        private Toggle[] toggles;
        public UnityEngine.GameObject togglePrefab;
        public static FunctionPanel Instance { get; private set; }
        public Toggle[] Toggles
        {
            get { return toggles; }
        }
        void Awake()
        {
            Instance = this;
            // Disabled at wake so that Start, and with it the toggle build, runs only once
            // something enables this component.
            this.enabled = false;
        }

        void Start()
        {
            CheckButtonCount();
        }

        void CheckButtonCount()
        {
            MonitorManager monitorManager = MonitorManager.Instance;
            int monitorParamCount = monitorManager.settings.Count;
            // One slot per setting plus one for the alarm toggle; e.g. 3 settings give 4 slots,
            // with the alarm at index 3. Slots of parameters with no items stay null.
            toggles = new Toggle[monitorParamCount + 1];
            Sprite[] monitorOffSprites = Resources.LoadAll<Sprite>("UGUI/Monitor/func_icon");
            Sprite[] monitorOnSprites = Resources.LoadAll<Sprite>("UGUI/Monitor/func_icon_on");
            bool[] monitorParamExist = new bool[monitorParamCount + 1];

            for (int j = 0; j < monitorParamExist.Length; j++)
            {
                //导致数组越界这里必须得去掉+1
                if (j >= monitorManager.settingList.Count) continue;
                string name = monitorManager.settingList[j];
                // A parameter gets a toggle only if MonitorManager finds at least one item for it.
                monitorParamExist[j] = monitorManager.FindItemCount(name) > 0;
            }

            int i = 0;
            for (; i < monitorParamCount; i++)
            {
                if (monitorParamExist[i] == false) continue;
                //导致数组越界这里必须得去掉+1
                if (i >= monitorManager.settingList.Count) continue;
                 
                GameObject go = Instantiate(togglePrefab) as GameObject;
                go.transform.SetParent(transform);

                Toggle toggle = go.GetComponent<Toggle>();
                // The toggle name is the settings key that ClickMonitorToggle and StoreItemsState
                // look up.
                toggle.name = MonitorManager.Instance.settingList[i];
                toggle.onValueChanged.AddListener((bool b) => { ClickMonitorToggle(toggle); });
                string monitorLangName = MonitorManager.Instance.settingList[i];
                MonitorParam mp = MonitorManager.Instance.settings[monitorLangName];
                // The icon string indexes both sprite sheets, so it must be numeric and within
                // both arrays.
                int iconIndex = int.Parse(mp.icon);

                Image backgroundImage = go.transform.FindChild("Background").GetComponent<Image>();
                backgroundImage.sprite = monitorOffSprites[iconIndex];

                Image checkmarkImage = go.transform.FindChild("Checkmark").GetComponent<Image>();
                checkmarkImage.sprite = monitorOnSprites[iconIndex];
                toggle.transform.localScale = new Vector3(1, 1, 1);

                // Stored at the parameter's own index rather than packed, so indices line up with
                // settingList.
                toggles[i] = toggle;
                Tooltips.Instance.RegisterTip(toggle.gameObject, toggle.name);
            }
            //告警toggle
            GameObject alarmToggleGO = Instantiate(togglePrefab) as GameObject;
            alarmToggleGO.transform.SetParent(transform);
            Toggle alarmToggle = alarmToggleGO.GetComponent<Toggle>();
            alarmToggle.name = Language.get("告警");
            alarmToggle.onValueChanged.AddListener((bool b) => { ClickAlarmToggle(alarmToggle); });
            alarmToggle.transform.localScale = new Vector3(1, 1, 1);
            // After the loop i equals monitorParamCount, so the alarm toggle takes the last slot.
            toggles[i] = alarmToggle;
            Tooltips.Instance.RegisterTip(alarmToggle.gameObject, alarmToggle.name);
            StoreItemsState();
        }

        public void ClickAlarmToggle(Toggle toggle)
        {
            if (toggle.isOn == true)
            {
                WebManager.Instance.GetAlarm();
            }
            else
            {
                WebManager.Instance.StopAlarm();
                //取消告警，删除面板
                List<BaseObject> items = UserObjectManager.Instance.objectList;
                for (int i = 0; i < items.Count; i++)
                {
                    BaseObject item = items[i];
                    if(item.ClsID == ObjectFactory.CLSID_PLACEMENT)
                    {
                        Placement placement = item as Placement;
                        MonitorData data = placement.GetMonitorData();
                        // Only placements whose real-time data has a "告警" entry have an alarm
                        // board to hide.
                        if(data != null && data.RealTimeData.ContainsKey("告警"))
                        {
                            data.ShowAlarmBoard(false);
                        }
                    }
                }
            }
        }

        public void ClickMonitorToggle(Toggle toggle)
        {
            MonitorManager monitorManager = MonitorManager.Instance;
            if (monitorManager.settings.ContainsKey(toggle.name) == true)
            {
                if (toggle.isOn == true)
                {
                    // Passes this parameter's name to SetFirstQueue before monitoring starts.
                    WebManager.Instance.SetFirstQueue(toggle.name);
                    WebManager.Instance.GetMonitoring();
                }
                else
                {
                    // Monitoring is stopped as a whole, this parameter is taken out of the queue
                    // and its boards are hidden; polling restarts below only if another monitor
                    // toggle is still on.
                    WebManager.Instance.StopMonitoring();
                    WebManager.Instance.DeleteQueue(toggle.name);
                    //删除面板
                    MonitorParam mp = monitorManager.settings[toggle.name];
                    MonitorDataList mdl = monitorManager.item2Data[mp.name];
                    for (int i = 0; i < mdl.GetLength(); i++)
                    {
                        MonitorData md = mdl.GetData(i);
                        md.ShowBoard(false);
                    }
                    // Counts only toggles whose names are settings keys, so the alarm toggle does
                    // not restart monitoring unless its name is also a key.
                    if (Array.Exists(toggles, t => t != null && t.isOn && monitorManager.settings.ContainsKey(t.name)))
                    {
                        WebManager.Instance.GetMonitoring();
                    }
                }
            }
            StoreItemsState();
        }
        private void StoreItemsState()
        {
            // Reads through the static Instance, which is this object once Awake has run.
            Toggle[] items = FunctionPanel.Instance.Toggles;
            bool[] itemStates = new bool[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                // Null slots count as off and are skipped, so parameters without toggles never get
                // a MonitorDataState entry.
                itemStates[i] = items[i]!=null ? items[i].isOn : false;
                if(items[i] != null)
                {
                    if (!MonitorManager.Instance.MonitorDataState.ContainsKey(items[i].name))
                    {
                        MonitorManager.Instance.MonitorDataState.Add(items[i].name,itemStates[i]);
                    }
                    else 
                    {
                        MonitorManager.Instance.MonitorDataState[items[i].name] = itemStates[i];
                    }
                }
            }
        }
    }
}
