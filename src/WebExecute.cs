/*
 * Builds the JSON request body for WebAjax and turns its responses into UI. Info responses go to
 * DataInfoPanel. Monitoring and alarm results show boards on monitored objects and then restart
 * WebManager's polling for that kind. Monitoring and Alarm each return at once while WebManager
 * reports their state as inactive.
 */
using UnityEngine;
using System.Collections.Generic;


using LitJson;


namespace Dranonor{
	public class WebExecute : MonoBehaviour {

		public static WebExecute Instance { get; private set; }
		
		void Awake () {
			Instance = this;
		}

		/// <summary>
		/// 请求数据
		/// </summary>
		/// <returns>The parameter.</returns>
		/// <param name="sid">Sid.</param>
		/// <param name="type">Type.</param>
		/// <param name="ids">Identifiers.</param>
		public string GetParam(string sid,string type,List<string> ids){

            // Produces compact JSON: for sid "s1", type "t" and ids ["a","b"] the result is
            // {"ids":["a","b"],"sceneid":"s1","type":"t"}. An empty list gives "ids":[].
            JsonWriter json = new JsonWriter();
            json.PrettyPrint = false;
            json.WriteObjectStart();

            json.WritePropertyName("ids");
            json.WriteArrayStart();
            for (int i = 0; i < ids.Count; i++)
            {
                json.Write(ids[i]);
            }
            json.WriteArrayEnd();

            json.WritePropertyName("sceneid");
            json.Write(sid);

            json.WritePropertyName("type");
            json.Write(type);

            json.WriteObjectEnd();
            return json.ToString();
		}

		/// <summary>
		/// 返回数据
		/// </summary>
		/// <param name="jsonStr">Json string.</param>
		/// <param name="pm">Pm.</param>
		public void DataInfo(string jsonStr,Placement pm){
			// Expects a "content" array and reads only its first element. An object is flattened
			// into alternating key and value strings, so {"x":1,"y":2} becomes ["x","1","y","2"].
			// Any other element is shown as text if non-empty.
			JsonData jd = JsonMapper.ToObject(jsonStr);
			JsonData jdc = jd["content"];
			JsonData data = jdc[0];
			if (data.IsObject) {
				List<string> list = new List<string>();
				foreach (KeyValuePair<string,JsonData> kv in data.Inst_Object) {
					string key = kv.Key;
					string value = kv.Value.ToString();
					list.Add(key);
					list.Add(value);
				}
				DataInfoPanel.Instance.SetParam (pm.UserID, list);
				DataInfoPanel.Instance.Show (true);
			} else {
				string str = data.ToString ();
				if (!string.IsNullOrEmpty (str)) {
					Debug.Log (str);
					DataInfoPanel.Instance.SetParam (pm.UserID, str);
					DataInfoPanel.Instance.Show (true);
				}
			}
		}

		public void Monitoring(string jsonStr,string type){
			if (!WebManager.Instance.GetMonitoringState("monitoring")) return;
			MonitorManager mm = MonitorManager.Instance;
			// Types without a settings entry are skipped. Boards show values already held in each
			// item's RealTimeData under the type key, empty when missing. The state is stopped and
			// the next call requested whether the item list is empty or the boards were drawn.
			if (mm.settings.ContainsKey (type)) {
				MonitorParam mp = mm.settings[type];
				MonitorDataList mdl = mm.item2Data[mp.name];
				if (mdl.GetLength() == 0) {
					WebManager.Instance.StopMonitoringState();
					WebManager.Instance.CallMonitoring();
					return;
				}
				for (int i = 0; i < mdl.GetLength (); i++) {
					MonitorData md = mdl.GetData(i);
					string str = string.Empty;
					if (md.RealTimeData.ContainsKey (type)) {
						str = md.RealTimeData[type];
					}
					md.ShowBoard(true, mp.icon, md.Owner.UserID, str, type);
				}
				WebManager.Instance.StopMonitoringState();
				WebManager.Instance.CallMonitoring();
			}
			
		}

		//告警
		public void Alarm(string jsonStr){
			if(!WebManager.Instance.GetMonitoringState("alarm")) return;

			// Only placements with monitor data and a non-empty entry under the alarm key get a
			// board; the cycle then restarts on the "alarm" channel.
			List<BaseObject> list = UserObjectManager.Instance.objectList;
			for (int i = 0; i < list.Count; i++) {
				BaseObject bo = list[i];
				if (bo.ClsID != ObjectFactory.CLSID_PLACEMENT) continue;

				Placement pm = bo as Placement;
				MonitorData md = pm.GetMonitorData();
				if (md == null) continue;
				if(!md.RealTimeData.ContainsKey("告警"))continue;
				string str = md.RealTimeData["告警"];
				if (string.IsNullOrEmpty(str)) continue;
				md.ShowAlarmBoard(true,pm.UserID,str);
			}
			WebManager.Instance.StopMonitoringState("alarm");
			WebManager.Instance.CallMonitoring("alarm");
		}
	}
}
