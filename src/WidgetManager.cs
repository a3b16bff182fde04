/*
 * Creates and tracks UI widgets, described by JSON and addressed by name, that are drawn over the
 * screen. CreateWidget makes a GameObject with its own canvas and builds a text, image, button or
 * progress bar in it through JsonToUGUI. It then parents the object to uGUI and records it.
 * WidgetDict holds each root object, and the type-specific dictionaries hold the components.
 * DestroyWidget and SetProperty look widgets up by the same name.
 */
using LitJson;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Dranonor
{
	public class WidgetManager : MonoBehaviour
	{
		/// <summary>
		/// Gets an entry only for widgets created with a non-empty type.
		/// </summary>
		Dictionary<string,GameObject> WidgetDict = new Dictionary<string, GameObject>();
		Dictionary<string,WidgetText> WidgetTextDict = new Dictionary<string, WidgetText>();
		Dictionary<string,WidgetButton> WidgetButtonDict = new Dictionary<string, WidgetButton>();
		Dictionary<string,WidgetImage> WidgetImageDict = new Dictionary<string, WidgetImage>();
		Dictionary<string,WidgetProgress> WidgetProgressDict = new Dictionary<string, WidgetProgress>();

		Sprite spriteLine;

		public static WidgetManager Instance{get;private set;}
		void Awake(){
			Instance = this;
			// Loaded once in Awake and exposed through DefaultSpriteLine.
			spriteLine = Resources.Load<Sprite>("uGUI/PropListPanel/横线");
		}

		public Sprite DefaultSpriteLine
		{
			get { return spriteLine; }
		}


		public void CreateWidget(string name,JsonData jsonData){

			// A duplicate name is rejected with a five-second notice, and nothing is created.
			if (WidgetDict.ContainsKey(name)) {
				InfoPushPanel.Instance.ShowInfo ("["+name+"]已经存在不", 5.0f);
				return;
			}

			// Each widget gets its own overlay canvas and raycaster, so it can receive clicks.
			GameObject newObj = new GameObject (name);
			Canvas canvas = newObj.AddComponent<Canvas> ();
			canvas.pixelPerfect = true;
			newObj.AddComponent<UnityEngine.UI.GraphicRaycaster> ();
			canvas.renderMode = RenderMode.ScreenSpaceOverlay;

			string caption = string.Empty;
			if (jsonData.ContainsKey ("caption")) {
				caption = jsonData["caption"].ToString(); 
			}
			// A missing or empty caption falls back to the widget name.
			if (string.IsNullOrEmpty (caption)) {
				caption = name;
			}

			string type = string.Empty;
			if (jsonData.ContainsKey ("type")) {
				type = jsonData["type"].ToString();
			}
			if (type == "text") {
				WidgetText wt = JsonToUGUI.CreateText (caption, jsonData,newObj.transform);
				wt.text = caption;
				WidgetTextDict.Add (name, wt);
			} else if (type == "image") {
				// StartCoroutine runs the image code right away up to its yield. The image is
				// stored under parent.name, which equals the widget name.
				StartCoroutine (IECreateImage(caption,jsonData,newObj.transform));
			} else if (type == "button"){
				WidgetButton wbt = JsonToUGUI.CreateButton (caption, jsonData,newObj.transform);
				WidgetButtonDict.Add (name, wbt);
			}else if (type == "progressBar"){
				WidgetProgress wbp = JsonToUGUI.CreateProgress (caption, jsonData,newObj.transform);
				WidgetProgressDict.Add (name, wbp);
			}

			// With an empty type the object is neither parented nor recorded, so DestroyWidget
			// cannot find it. An unknown type is parented and recorded, but gets no component
			// entry.
			if (!string.IsNullOrEmpty (type)) {
				GameObject uGUI = GameObject.Find("uGUI");
				newObj.transform.SetParent(uGUI.transform);
				WidgetDict.Add (name, newObj);
			}

		}

		IEnumerator IECreateImage(string name,JsonData jsonData,Transform parent){
			// The JSON must contain an image key.
			Sprite sprite = Resources.Load<Sprite>(jsonData["image"].ToString());
			WidgetImageDict.Add (parent.name, JsonToUGUI.CreateImage (name,sprite,jsonData,parent));
			yield return null;
		}

		/// <summary>
		/// Unknown names are ignored. Destroy removes the object at the end of the frame, but the
		/// name is free for reuse at once.
		/// </summary>
		public void DestroyWidget(string name){

			if (WidgetDict.ContainsKey (name)) {
				Destroy(WidgetDict[name]);
				WidgetDict.Remove(name);
			}

			if (WidgetTextDict.ContainsKey (name)) {
				WidgetTextDict.Remove(name);
			}
			if (WidgetButtonDict.ContainsKey (name)) {
				WidgetButtonDict.Remove(name);
			}
			if (WidgetImageDict.ContainsKey (name)) {
				WidgetImageDict.Remove(name);
			}
			if (WidgetProgressDict.ContainsKey (name)) {
				WidgetProgressDict.Remove(name);
			}
		}

		public void SetProperty(string name,string property,JsonData value){
			UnityEngine.Object uObj = null;
			// Checks text, button, image, then progress; a later match overwrites an earlier one.
			if (WidgetTextDict.ContainsKey (name)) {
				uObj = WidgetTextDict [name];
			}
			if (WidgetButtonDict.ContainsKey (name)) {
				uObj = WidgetButtonDict [name];
			}
			if (WidgetImageDict.ContainsKey (name)) {
				uObj = WidgetImageDict [name];
			}
			if (WidgetProgressDict.ContainsKey (name)) {
				uObj = WidgetProgressDict [name];
			}
			// An unknown name does nothing. Otherwise the JSON value is converted and written
			// along the property path.
			if(uObj != null){
				System.Object valTemp = Util.GetValueByJsonData (value);
				Util.SetPropertyByPath (uObj, property, valTemp);
			}

		}
	}
}
