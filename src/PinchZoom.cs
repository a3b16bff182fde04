/*
 * Zooms by how much the distance between two fingers changed since the last frame. In perspective
 * the camera moves along its view axis. In orthographic view the orthographic size changes within
 * 10 to 100, the same range CameraModuleCtl uses.
 */
using UnityEngine;

namespace Dranonor
{
	/// <summary>
	/// 对设备中摄像机的视距进行缩放操作
	/// Pinch: 捏;拧;快要成功
	/// </summary>
	public class PinchZoom : TouchLogic
	{
		public float zoomSpeed = 1; //视距缩放速度
		
		public float currTouchDist = 0; //两个指头之间当前的距离
		public float lastTouchDist = 0; //两个指头之间上一个的距离
		public float zoomFactor = 0;    //两指头之间距离差,实际使用中只取该值
		
		public bool ctrlStatus = true;  //当前脚本的控制状态,默认激活
		
		private Vector2 currTouch1 = Vector2.zero; //第一个手指的当前位置(多点触控中,第一点的位置)
		private Vector2 lastTouch1 = Vector2.zero; //第一个手指的上一个位置(多点触控中,第一点移动的上一个位置)
		private Vector2 currTouch2 = Vector2.zero; //第二个手指的当前位置(多点触控中,第二点的位置)
		private Vector2 lastTouch2 = Vector2.zero; //第二个手指的上一个位置(多点触控中,第二点移动的上一个位置)
		

		void onTouchEndedAnywhere()
		{
			if (SceneData.showMobileGuide) {
				SceneUseGuid.Instance.showGuide ();
			}
		}
		
		void onTouchStayAnywhere()
		{
		}


		void onTouchBeganAnywhere()
		{
		}
		
		
		void onTouchMovedAnywhere()
		{
			if (SceneData.showMobileGuide) {
				SceneUseGuid.Instance.hiddenAll ();
			}
			Zoom();
		}

		private void Zoom()
		{
			// The inherited currTouch picks which finger's positions this callback refreshes. The
			// previous position is the current one minus this frame's delta.
			switch(currTouch) 
			{
			case(0):
				currTouch1 = Input.GetTouch (0).position;
				lastTouch1 = currTouch1 - Input.GetTouch (0).deltaPosition;
				break;
			case(1):
				currTouch2 = Input.GetTouch (1).position;
				lastTouch2 = currTouch2 - Input.GetTouch (1).deltaPosition;
				break;
			}
			// The distance is measured only once a second finger is tracked; otherwise both values
			// are zero and nothing zooms.
			if(currTouch >= 1)
			{
				currTouchDist = Vector2.Distance (currTouch1, currTouch2);
				lastTouchDist = Vector2.Distance (lastTouch1, lastTouch2);
			} else
			{
				currTouchDist = 0;
				lastTouchDist = 0;
			}
			
			// Positive when the fingers close in; limited to ±30 per frame.
			zoomFactor = Mathf.Clamp (lastTouchDist - currTouchDist, -30f, 30f);
			if(!orbit.cam.orthographic)
			{
				// Fingers closing in move the camera back along its local view axis; fingers
				// spreading move it forward.
				transform.Translate(-Vector3.forward * zoomFactor * touchSpeed * Time.deltaTime);
			}else{
				// With size 20, factor 30, touchSpeed 0.5 and deltaTime 0.02, the new size is
				// 20.3; pinching in widens the view.
				float newViewSize = Mathf.Clamp(orbit.cam.orthographicSize + zoomFactor * touchSpeed * Time.deltaTime , 10f, 100f);
					orbit.cam.orthographicSize = newViewSize;
			}

		}
		
	}

}
