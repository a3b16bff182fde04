/*
 * Two commands that act on the first object returned by FindObjects, and only if its class ID is
 * the video probe's; otherwise they log and return. One starts or stops a twinkle effect on the
 * target's "Frustum" child. The other changes the probe's effect, body color and plane color.
 * Neither command undoes anything.
 */
using UnityEngine;
using LitJson;

namespace Dranonor{
public class CmdVideoProbeFlash : ObjectCommand{

	
	/// <summary>
	/// Set in FromJson from "enable": true maps to 0 and false to 1. A missing key keeps the
	/// previous mode.
	/// </summary>
	private int mode = 0; // 0 打开 ;1 关闭。
	
	private Color flashColor = Color.red;
	
	private float flashTime = 1;
	
	public CmdVideoProbeFlash(){}
	
	public override void Execute(){
		
		var objects = FindObjects();
		
		if(objects.Count == 0){
			Debug.Log("CmdVideoProbeFlash : don't find  BaseObject");
			return;
		}
		
		BaseObject target = objects[0];
		
		if(target.ClsID != ObjectFactory.CLSID_VIDEOPROBE){
			Debug.Log("target isn't a VideoProbe");
			return;
		}
		
		var t = target.transform.FindChild("Frustum");
		
		var frutumGo = t.gameObject;
		
		// Mode 0 adds a TwinkleModifier with the color and time, or resets an existing one to
		// them. Mode 1 calls Exit on the modifier if one is present.
		if(mode == 0){
			var m = frutumGo.GetComponent<TwinkleModifier>();
			if(m == null){
				m = frutumGo.AddComponent<TwinkleModifier>();
				m.SetTargetColor(flashColor);
				m.SetTweenTime(flashTime);
			}
			else{
				m.ResetTarget(frutumGo,flashColor,flashTime);
			}
		}
		else if(mode == 1){
			var m = frutumGo.GetComponent<TwinkleModifier>();
			if(m != null){
				m.Exit();
			}
		}
		
		
	}
	
	public override void UnExecute(){
	}
	
	public override void FromJson(JsonData jsonData){
		base.FromJson(jsonData);
		if(jsonData.ContainsKey("color")){
			flashColor = StringConverter.ParseColor(jsonData["color"].ToString());
		}
		// Time resets to 1 on each load, but the color keeps its previous value when "color" is
		// absent.
		flashTime = 1f; 
		if(jsonData.ContainsKey("time")){
			flashTime = float.Parse(jsonData["time"].ToString());
		}
		
		
		if(jsonData.ContainsKey("enable")){
			bool b = bool.Parse(jsonData["enable"].ToString());
			if(b){
				mode = 0;
			}else{
				mode = 1;
			}
		}
		
	}
}



public class CmdVideoProbeSetting : ObjectCommand{
	private int effectID;
	
	/// <summary>
	/// Each setting is applied only if its key appeared in the latest FromJson, because the flags
	/// are reset on every load.
	/// </summary>
	private bool changeEffect = false;
	
	private bool setBodyColor;
	
	private bool setPlaneColor;
	
	private Color bodyColor = Color.red;
	
	private Color planeColor = Color.green;
	
	public CmdVideoProbeSetting(){}
	
	public override void Execute(){
		
		var objects = FindObjects();
		
		if(objects.Count == 0){
			Debug.Log("CmdVideoProbeFlash : don't find  BaseObject");
			return;
		}
		
		BaseObject target = objects[0];
		
		if(target.ClsID != ObjectFactory.CLSID_VIDEOPROBE){
			Debug.Log("target isn't a VideoProbe");
			return;
		}
		
		
		var v = target.GetComponent<VideoProbe>();
		
		if(v == null){
			Debug.Log("VideoProbe is null");
			return;
		}
		
		if(changeEffect){
			v.EffectChange(effectID);
		}
		
		if(setBodyColor){
			v.EffectSetBodyColor(bodyColor);
		}
		
		if(setPlaneColor){
			v.EffectSetPlaneColor(planeColor);
		}
	}
	
	public override void UnExecute(){
	}
	
	public override void FromJson(JsonData jsonData){
		base.FromJson(jsonData);
		changeEffect = false;
		if(jsonData.ContainsKey("effectID")){
			effectID = int.Parse(jsonData["effectID"].ToString());
			changeEffect = true;
		}
		
		setBodyColor = false;
		if(jsonData.ContainsKey("bodyColor")){
			bodyColor = JsonToColor(jsonData["bodyColor"]);
			setBodyColor = true;
		}
		
		setPlaneColor = false;
		if(jsonData.ContainsKey("planeColor")){
			planeColor = JsonToColor(jsonData["planeColor"]);
			setPlaneColor = true;
		}
	}
	
	/// <summary>
	/// 将json 解析为color
	/// </summary>
	Color JsonToColor(JsonData jd){
		// Accepts a four-element array read as red, green, blue and alpha, so [1,0,0,1] gives
		// opaque red. Any other value is parsed as text by StringConverter.ParseColor.
		if(jd.IsArray){
			//格式为[1,0,0,0]
			return new Color(float.Parse(jd[0].ToString()),
			                 float.Parse(jd[1].ToString()),
			                 float.Parse(jd[2].ToString()),
			                 float.Parse(jd[3].ToString())
			                );
			
		}
		//格式为1,0,0,0
		return StringConverter.ParseColor(jd.ToString());
	}
}

}
