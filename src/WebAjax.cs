/*
 * Sends POST form requests to WebManager.Instance.URL for three kinds of query: one placement's
 * info, monitoring status for a list of ids, and alarm status. Each public method cancels any
 * pending request of its kind before starting a new coroutine. Each coroutine passes the response
 * text to WebExecute. On failure the monitoring and alarm coroutines still give WebExecute an
 * empty string, while the info request only logs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Dranonor {
	public class WebAjax : MonoBehaviour {
		
		public static WebAjax Instance {	get;private set;		}

		private static Dictionary<string,int> ex;


		void Awake () {
			Instance = this;
		}
		
		void Start () {		
		}

		/// <summary>
		/// 获取信息
		/// </summary>
		/// <param name="pm">Placement</param>
		public void DataInfo (Placement pm) {
			StopCoroutineByType("data");
			// Started by name because StopCoroutine(string) only stops coroutines that were
			// started with the string overload.
			StartCoroutine("IEDataInfo", pm);
		}

		private IEnumerator IEDataInfo (Placement pm){
			Debug.Log("IEDataInfo:"+pm.UserID);
			WWWForm wf = new WWWForm();
			Debug.Log("URL:"+WebManager.Instance.URL+";param :"+WebExecute.Instance.GetParam(UserInfo.sceneID ,"信息",new List<string>(){pm.UserID}));
			var headers = wf.headers;
			headers["Content-Type"] = "application/x-www-form-urlencoded; charset=UTF-8";
			// The form's single field, "param", holds the JSON from WebExecute.GetParam with the
			// scene id, a type label and the ids.
			wf.AddField ("param",WebExecute.Instance.GetParam(UserInfo.sceneID,"信息",new List<string>(){pm.UserID}));
			WWW www = new WWW(WebManager.Instance.URL,wf.data,headers);
			yield return www;
			if (string.IsNullOrEmpty(www.error)){    
				WebExecute.Instance.DataInfo(www.text,pm);
			}else{
				Debug.Log("IEMonitoring Error :"+www.error);
			}
		}

		//设施监控状态信息
		public void Monitoring(List<string> ids) {
			StopCoroutineByType("monitoring");
			StartCoroutine("IEMonitoring", ids);
		}

		private IEnumerator IEMonitoring (List<string> ids){

			// The type label comes from WebManager's queue and is returned with the response, so
			// WebExecute.Monitoring can look up the matching display setting.
			var type = WebManager.Instance.GetQueue(true);
			Debug.Log("IETemperature");
			Debug.Log("URL:"+WebManager.Instance.URL+";param :"+WebExecute.Instance.GetParam(UserInfo.sceneID,type,ids));
           
            
            WWWForm wf = new WWWForm();
            var headers = wf.headers;
            headers["Content-Type"] = "application/x-www-form-urlencoded; charset=UTF-8";
            wf.AddField("param", WebExecute.Instance.GetParam(UserInfo.sceneID, type.ToString(), ids));
            WWW www = new WWW(WebManager.Instance.URL, wf.data, headers);
            yield return www;

			if (string.IsNullOrEmpty(www.error)){    
				WebExecute.Instance.Monitoring(www.text,type);
			}else{
				Debug.Log("IEMonitoring Error :"+www.error);
				// An empty response still reaches WebExecute.Monitoring, which can then show
				// boards and request the next monitoring call.
				WebExecute.Instance.Monitoring(string.Empty,type);
			}
		}

		//设施告警状态信息
		public void Alarm(List<string> ids) {
			StopCoroutineByType("alarm");
			StartCoroutine("IEAlarm", ids);
		}

		private IEnumerator IEAlarm (List<string> ids){
			
			Debug.Log("IEAlarm");
			Debug.Log("URL:"+WebManager.Instance.URL+";param :"+WebExecute.Instance.GetParam(UserInfo.sceneID,"告警",ids));
			WWWForm wf = new WWWForm();
			var headers = wf.headers;
            headers["Content-Type"] = "application/x-www-form-urlencoded; charset=UTF-8";
			wf.AddField("param",WebExecute.Instance.GetParam(UserInfo.sceneID,"告警",ids));
			WWW www = new WWW(WebManager.Instance.URL,wf.data,headers);
			yield return www;
			if (string.IsNullOrEmpty(www.error)){    
				WebExecute.Instance.Alarm(www.text);
			}else{
				Debug.Log("IEAlarm Error :"+www.error);
				WebExecute.Instance.Alarm(string.Empty);
			}
		}

		/// <summary>
		/// Type names other than the three listed are ignored.
		/// </summary>
		public void StopCoroutineByType(string type){
			switch(type){
			case "data":
				StopCoroutine("IEDataInfo");
				break;
			case "monitoring":
				StopCoroutine("IEMonitoring");
				break;
			case "alarm":
				StopCoroutine("IEAlarm");
				break;
			}
		}
	}
}
