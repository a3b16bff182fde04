/*
 * Loads the compass prefab from Resources on Awake and spawns one instance named "Compass".
 */
using UnityEngine;

public class CompassSetup : MonoBehaviour {

	// Use this for initialization
	void Awake () 
	{
		GameObject compassModel  = Resources.Load("Prefabs/Compass/HomeModel") as GameObject;
		GameObject compass = GameObject.Instantiate(compassModel) as GameObject;
		compass.name = "Compass";
	}
}
