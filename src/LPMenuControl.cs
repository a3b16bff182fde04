/*
 * Opens a popup menu on a long press while the main camera is orthographic, and passes the press
 * positions to the LongPressMenu on the menu canvas. The long-press handler only stores the
 * positions and sets isShow. Update then shows or hides the canvas every frame to match isShow,
 * and LongPressMenu clears that flag to close the menu.
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{
	/// <summary>
	/// 长按手势属性菜单控制脚本。
	/// </summary>
	[RequireComponent(typeof(LongPressGesture))]
	public class LPMenuControl : MonoBehaviour
	{
		/// <summary>
		/// Public so LongPressMenu can reset it; the canvas follows the new value on the next
		/// frame.
		/// </summary>
		public bool isShow = false;
		//弹出菜单所在的canvas
		public Canvas lpMenuCanvas;

		private OrbitCamera orbit;
		//长按手势的世界坐标
		private UnityEngine.Vector3 pickPos = new UnityEngine.Vector3();
		//长按手势的屏幕坐标
		private UnityEngine.Vector2 pickScreenPos = new UnityEngine.Vector2();

		// Use this for initialization
		void Start ()
		{
			orbit = Camera.main.GetComponent<OrbitCamera> ();
			//绑定长按手势操作功能
			LongPressRecognizer longPressRecognizer = GetComponent<LongPressRecognizer>();
			longPressRecognizer.OnGesture += longPressHandler;

			//绑定轻触手势操作功能
			TapRecognizer tapRecognizer = GetComponent<TapRecognizer>();
			tapRecognizer.OnGesture += tapHandler;
		}

		// Update is called once per frame
		void Update ()
		{
			switchMenuStatus ();
		}

		/// <summary>
		/// 长按手势的处理方法
		/// </summary>
		/// <param name="gesture">长按手势数据</param>
		private void longPressHandler(LongPressGesture gesture)
		{
			// Long presses in perspective view are ignored.
			if (orbit.cam.orthographic) {
				Vector3 touchScreenPos = new Vector3(0,0,0);
				pickScreenPos = gesture.Position;

				Vector3 touchPos = Input.mousePosition ;
				// The world point is unprojected from Input.mousePosition, while the menu is
				// placed at the gesture position.
				touchScreenPos = Camera.main.ScreenToWorldPoint(touchPos);

				// Only x and z come from the unprojected point; the height is fixed at 2.
				pickPos.Set(touchScreenPos.x,2,touchScreenPos.z);
				isShow = true;
			}

		}

		//根据当前菜单的显示状态切换菜单的enable
		private void switchMenuStatus(){
			// Runs every frame, so setPosition is reapplied continuously while the menu is shown.
			if (isShow) {
				lpMenuCanvas.gameObject.SetActive (true);
				LongPressMenu lpScript = lpMenuCanvas.GetComponent<LongPressMenu> ();
				lpScript.setPosition (pickScreenPos, pickPos);
			} else {
				lpMenuCanvas.gameObject.SetActive (false);
			}
		}

		//屏幕轻触的处理方法
		private void tapHandler(TapGesture gesture)
		{
			// Does work only while an object named menuPanel exists in the scene.
			GameObject lpMenuobj = GameObject.Find ("menuPanel");
			if (lpMenuobj != null) {
				Vector2 touchPos = new Vector2();//Unity屏幕坐标
				touchPos.x = gesture.Position.x;
				touchPos.y = Screen.height - gesture.Position.y;
			}
		}
	}

}
