/*
 * Makes a GameObject's renderers pulse toward a target color in a ping-pong iTween loop and can
 * restore their colors afterwards. Execute records each renderer's material color, keyed by the
 * renderer's GameObject instance ID, then starts the tween; Restore stops the tweens on the target
 * and writes the recorded colors back. Every setter restores first, but only SetTarget and
 * ResetTarget start again, so a new color or time takes effect on the next Execute. Start targets
 * this GameObject when no target is set; OnDestroy and Exit restore the colors.
 */
using UnityEngine;
using System.Collections.Generic;

public class TwinkleModifier : MonoBehaviour {
	private GameObject target;
	private Color targetColor = Color.red;
	private float tweenTime = 1.0f;
	private Dictionary<int, Color> rawColors = new Dictionary<int, Color>();
	
	void Start () {
		if(target == null)
			SetTarget(gameObject);
		else
			SetTarget(target);
		
		Execute();
	}
	
	void Update () {
	
	}

	void OnDestroy()
	{
		Restore();
	}
	
	public void SetTarget(GameObject obj)
	{
		Restore();
		
		target = obj;
		Execute();
	}
	
	public void ResetTarget(GameObject obj, Color color, float time)
	{
		Restore();
		
		target = obj;
		targetColor = color;
		tweenTime = time;
		Execute();
	}
	
	public void SetTargetColor(Color color)
	{
		Restore();
		
		targetColor = color;
	}
	
	public void SetTweenTime(float time)
	{
		Restore();
		
		tweenTime = time;
	}
	
	public void Execute()
	{
		if(!target) return;
		
		rawColors.Clear();
		
		Renderer[] renderers = target.GetComponentsInChildren<Renderer>();
		for(int i = 0; i < renderers.Length; i++)
		{
			rawColors.Add(renderers[i].gameObject.GetInstanceID(), renderers[i].material.color);
		}
	
		iTween.ColorTo(target, iTween.Hash(	"color", targetColor, 
											"time", tweenTime, 
											"delay", 0, 
											"looptype", iTween.LoopType.pingPong, 
											"easetype", iTween.EaseType.easeInOutQuad));
	}
	
	public void Restore()
	{
		if(!target) return;

		iTween.Stop(target, true);

		Renderer[] renderers = target.GetComponentsInChildren<Renderer>();
		for(int i = 0; i < renderers.Length; i++)
		{
			int instanceID = renderers[i].gameObject.GetInstanceID();
			renderers[i].material.color = rawColors[instanceID];
		}
	}
	
	public void Exit()
	{
		Restore();
		
		Destroy(this);
	}
}
