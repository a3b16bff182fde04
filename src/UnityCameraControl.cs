/*
 * Runs a photo panel. After the user grants camera permission, it streams the first webcam into
 * the CameraImage child on each GUI pass. cameraAction freezes the feed and shows the confirm
 * group; cameraCancle resumes it. cameraOK saves the screen as a JPEG. cameraClose hides the panel
 * and enables the panels that LongPressMenu.takePhoto disabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.IO;

namespace Dranonor
{
	public class UnityCameraControl : MonoBehaviour {
	
		public GameObject actionGroup;
		public Button actionButton;
		public Button actionClose;
		public WebCamTexture webTex;
		public string deviceName;
		/// <summary>
		/// The screen size is read when the component is created; it sets both the requested feed
		/// size and the screenshot size.
		/// </summary>
		private int height = Screen.height;
		private int width = Screen.width;

		// Use this for initialization
		void Start () {
			StartCoroutine (CallCamera ());
		}

		// Update is called once per frame
		void Update () {
			
		}

		void OnGUI(){
			if (webTex != null) {
				// The texture and layout are reassigned on every OnGUI call.
				transform.FindChild ("CameraImage").GetComponent<RawImage> ().texture = webTex;

				RectTransform rect = transform.FindChild ("CameraImage").GetComponent<RectTransform> ();
				// On a 1920 by 1080 screen the offset is 420, so the image is inset 420 at the
				// left and right and extended 420 at the top and bottom.
				float offset = (Screen.width - Screen.height) / 2f;
				rect.offsetMax = new Vector2 (-offset, offset);
				rect.offsetMin = new Vector2 (offset, -offset);
			}
		}

		public void cameraClose(){
			this.gameObject.SetActive (false);
			if(Switch3DPanel.Instance)
				Switch3DPanel.Instance.enabled = true;
			if(LevelPanel.Instance)
				LevelPanel.Instance.enabled = true;
			if(PlanPanel.Instance)
				PlanPanel.Instance.enabled = true;
		}

		public void cameraAction(){
			if (actionGroup) {
				webTex.Pause ();
				actionGroup.gameObject.SetActive (true);
				actionButton.gameObject.SetActive (false);
			}
		}
		public void cameraOK(){
			StartCoroutine(getTexture2d());
		}
		public void cameraCancle(){
			actionGroup.gameObject.SetActive (false);
			actionButton.gameObject.SetActive (true);
			webTex.Play ();
		}

		IEnumerator CallCamera () {
			yield return Application.RequestUserAuthorization (UserAuthorization.WebCam);
			if (Application.HasUserAuthorization (UserAuthorization.WebCam)) {   
				WebCamDevice[] devices = WebCamTexture.devices;
				deviceName = devices[0].name;
				// Requests the screen resolution at 12 frames per second.
				webTex = new WebCamTexture(deviceName,width,height,12);  
				webTex.Play (); 
			}
		}

		IEnumerator getTexture2d(){
			// Waiting for the end of the frame lets ReadPixels read the finished frame.
			yield return new WaitForEndOfFrame();
			Texture2D t = new Texture2D (width, height, TextureFormat.RGB24, false);
			t.ReadPixels (new Rect (0, 0, width, height), 0, 0);
			t.Apply ();
			byte[] byt = t.EncodeToJPG ();
			Directory.CreateDirectory (Application.dataPath +"/tempphoto/");
			// The file name is Time.time in seconds, and the tempphoto folder is created if
			// needed.
			File.WriteAllBytes (Application.dataPath +"/tempphoto/"+ Time.time +".jpg", byt);
		}
	}

}
