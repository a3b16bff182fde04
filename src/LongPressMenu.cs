/*
 * Drives a long-press context menu that is placed on screen and remembers the picked world point.
 * One menu action shows a photo canvas, the other opens the on-screen keyboard. Update polls that
 * keyboard each frame. Confirmed non-empty text becomes a Text3D at the picked point, after which
 * the whole scene is saved to JSON and posted to the server by a coroutine. The reply is shown in
 * the prompt panel and the keyboard is cleared so the next text action opens a fresh one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
	
	public class LongPressMenu : MonoBehaviour {

		//长按弹出的菜单控件
		public GameObject lpMenuobj;
		//LongPressMenu脚本inspector修改。
		public Canvas unityCamera;

		//长按选中的坐标
		private Vector3 pickPos = new Vector3 ();
		private LPMenuControl mcScript;

		/// <summary>
		/// Non-null from the moment takeText opens it until the input is empty or the upload
		/// finishes.
		/// </summary>
		private TouchScreenKeyboard keyboard;
		private string inputStr = string.Empty;
		/// <summary>
		/// Set true when a new keyboard opens and false once its result is taken, so a finished
		/// keyboard is handled only once.
		/// </summary>
		private bool isKeyDone = true;
		// Use this for initialization
		void Start () {
			mcScript = Camera.main.gameObject.GetComponent<LPMenuControl> ();
		}
		
		// Update is called once per frame
		void Update () {

			if(isKeyDone && keyboard!=null){
				if (keyboard.wasCanceled) {
					mcScript.isShow = false;
				}
				// Without the isKeyDone guard, the done keyboard would create another Text3D and
				// upload again every frame.
				if (keyboard.done) {
					
					UnityEngine.Debug.Log("=================Key is Done!");
					isKeyDone = false;
					inputStr = string.Empty;
					inputStr = keyboard.text;
					if (!string.IsNullOrEmpty (inputStr)) {
						PromptPanel.Instance.ShowInfo ("正在更新场景数据！");
						Text3D text3d = Text3D.Create (ObjectManager.Instance.GenObjectID (), pickPos, FloorPlan.current);
						text3d.Text = inputStr;

						// The server receives the full scene, which already includes the Text3D
						// just created, wrapped as {"id": sceneId, "resource": sceneJson}.
						string jsonParam = SceneLoader.Instance.SaveJson();
						string updateUrl = "https://www.scene-server.example/rest/web/model/update/only/string";
						JsonWriter writer = new JsonWriter ();
						writer.PrettyPrint = false;
						writer.WriteObjectStart ();
						writer.WritePropertyName ("id");
						writer.Write (SceneData.sceneId);
						writer.WritePropertyName ("resource");
						writer.Write (jsonParam);
						writer.WriteObjectEnd ();

						StartCoroutine (UploadJsonToServer (updateUrl, writer.ToString ()));
					} else {
						// Empty input means nothing is created, and clearing the keyboard lets
						// takeText build a new one.
						keyboard = null;
					}
						
				}
			}
		}

		/// <summary>
		/// showPos is the menu's anchored UI position, and _pickPos is the world point that later
		/// receives the text. Both are ignored if the menu object has no RectTransform.
		/// </summary>
		public void setPosition(Vector2 showPos,Vector3 _pickPos){
			RectTransform rt = lpMenuobj.GetComponent<RectTransform> ();
			if (rt != null) {
				rt.anchoredPosition = showPos;
				pickPos = _pickPos;
			}
		}

		/// <summary>
		/// Hides the menu and the three panels that exist, then activates the Inspector-assigned
		/// canvas. Nothing else changes if no canvas is set.
		/// </summary>
		public void takePhoto(){
			mcScript.isShow = false;
			if (unityCamera) {
				if(Switch3DPanel.Instance)
					Switch3DPanel.Instance.enabled = false;
				if(LevelPanel.Instance)
					LevelPanel.Instance.enabled = false;
				if(PlanPanel.Instance)
					PlanPanel.Instance.enabled = false;
				unityCamera.gameObject.SetActive (true);
			}
		}

		public void takeText(){
			if (keyboard==null) {
				keyboard = new TouchScreenKeyboard (inputStr, TouchScreenKeyboardType.Default, true, true, false, true, "请输入内容！");
				keyboard.text = string.Empty;
				isKeyDone = true;
			}
			// A keyboard that was opened earlier but is no longer active is reshown rather than
			// recreated.
			if (!keyboard.active) {
				keyboard.active = true;
			}
		}

		IEnumerator UploadJsonToServer(string url,string param)
		{
			keyboard.active = false;
			keyboard.text = string.Empty;
			WWWForm wf = new WWWForm();
			Dictionary<string,string> headers = wf.headers;
			headers ["Content-Type"] = "application/x-www-form-urlencoded; charset=UTF-8";
			if (!string.IsNullOrEmpty (SceneData.userSession)) {
				headers ["Cookie"] = SceneData.userSession;
			}
			
			wf.AddField ("param", param);
			// Posts the JSON as form field "param", sending the session cookie when one is known.
			WWW www = new WWW(url, wf.data, headers);
			yield return www;
			mcScript.isShow = false;
			if (www.error != null) {
				PromptPanel.Instance.HidePanel ();
				PromptPanel.Instance.ShowInfo("保存失败!",3.0f);
				Debug.Log(www.error);
				keyboard = null;
			}else if (www.isDone) {
				JsonData jsonData = JsonMapper.ToObject (www.text);
				// The reply is expected to be a JSON object with a boolean "state" field.
				bool successful = (bool)jsonData["state"];
				if (successful) {
					PromptPanel.Instance.HidePanel ();
					PromptPanel.Instance.ShowInfo ("场景更新成功！",3.0f);
				} else {
					PromptPanel.Instance.HidePanel ();
					PromptPanel.Instance.ShowInfo(Language.get("保存失败!"),3.0f);
				}
				keyboard = null;
			}
		}
	}

}
