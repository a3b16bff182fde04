/*
 * Pans a camera and its target object together, driven by the first touch's frame delta. Touch
 * callbacks from the base class route to onMove, which applies the gating rules before moveAction
 * moves both objects the same distance. Vertical finger motion moves along the camera's forward
 * direction flattened to the horizontal plane, or along its up axis when the orbit camera is
 * orthographic. Horizontal finger motion moves along the camera's right axis.
 */
using UnityEngine;

namespace Dranonor
{

	public class PanMove : TouchLogic
	{
		public float panSpeed = 1;
		//双指之间的初始距离
		public float initDist = 0;
		//双指之间的当前距离
		public float lastDist = 0;
		//双指之间的距离差值
		public float resultDist = 0;

		/// <summary>
		/// Toggled by setCtrlStatus. While false, onMove ignores all touches.
		/// </summary>
		public bool ctrlStatus = true;
		
		private Vector2 initTouch1 = Vector2.zero;
		private Vector2 lastTouch1 = Vector2.zero;
		private Vector2 initTouch2 = Vector2.zero;
		private Vector2 lastTouch2 = Vector2.zero;
		
		private Vector3 eyePos;
		private Vector3 forwardVector;
		private Vector3 rightVector;

		/// <summary>
		/// Static, so the setting is shared by every PanMove instance.
		/// </summary>
		public static bool extCtrl = false;
		/// <summary>
		/// Flattens the view direction so vertical drags don't change height. For example, forward
		/// (0,-0.6,0.8) gives an ahead point offset (0,-6,8). Setting its y to the eye's height
		/// leaves (0,0,8), which normalizes to (0,0,1).
		/// </summary>
		void calcDirect(){                                                          
			eyePos = transform.position;                                          
			var forward = transform.forward;                                           
			                                                                    
			forward.Normalize();                                                   
			var aheadPoint = eyePos + forward * 10;                                             
			var flatPoint = aheadPoint;                                                      
			flatPoint.y = eyePos.y;                                                    
			forwardVector = flatPoint - eyePos;                                       
			forwardVector.Normalize();                                      
			rightVector = transform.right;                                 
			rightVector.Normalize();                                     
		}
		
		void onTouchEndedAnywhere()
		{
			if (SceneData.showMobileGuide) {
				SceneUseGuid.Instance.showGuide ();
			}
		}


		void onTouchStayAnywhere()
		{
		}
		

		/// <summary>
		/// With two fingers down, records their starting positions and the distance between them.
		/// </summary>
		void onTouchBeganAnywhere()
		{
			if (Input.touchCount == 2) {
				initTouch1 = Input.GetTouch (0).position;
				initTouch2 = Input.GetTouch (1).position;
				initDist = Vector2.Distance (initTouch1, initTouch2);
			}
		}
		
		void onTouchMovedAnywhere()
		{
			if (SceneData.showMobileGuide) {
				SceneUseGuid.Instance.hiddenAll ();
			}

			onMove();
		}
		
		public void onMove()
		{
			if(ctrlStatus)
			if(!GUIManager.Instance.isMouseOverAny())
			{
				// Without extCtrl, one finger pans only when rotation is disabled, since a single
				// finger is otherwise left for rotating. With extCtrl, one or two fingers always
				// pan.
				if(!extCtrl)
				{		
					if (Input.touchCount == 2 || !SwipeRotation.enableRotation)
					{
						moveAction();
					}
					return; 
				}
				
				if(Input.touchCount == 1 || Input.touchCount == 2)     
				{                  
					moveAction();                 
				}
			}
		}
		
		public void moveAction()
		{
			calcDirect();                                                                 
			// The delta is scaled by touchSpeed and the frame time so panning speed doesn't depend
			// on frame rate.
			var bwidth = Input.GetTouch(0).deltaPosition.x * touchSpeed * Time.deltaTime;            
			var bheight = Input.GetTouch(0).deltaPosition.y * touchSpeed * Time.deltaTime;
			if (orbit != null) {
				if(orbit.cam.orthographic)
				{                                                      
					// The offset is subtracted, so the view moves opposite to the finger and the
					// scene appears to follow the drag.
					transform.position -= transform.up * bheight;                                               
					targetobj.transform.position -= targetobj.transform.up * bheight;
				}
				else                                                                      
				{                                                                         
					transform.position -= forwardVector * bheight;                             
					targetobj.transform.position -= forwardVector * bheight;                             
				}			
			}

			// Sideways panning is applied even when orbit is null.
			transform.position -= rightVector * bwidth;                                     	  
			targetobj.transform.position -= rightVector * bwidth;         
		}
		
		public void setCtrlStatus(){
			ctrlStatus = !ctrlStatus;
		}
		
	}

}
