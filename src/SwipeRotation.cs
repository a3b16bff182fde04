/*
 * Orbits the camera around its target with one-finger drags. The static enableRotation is set true
 * by CameraModuleCtl in perspective and false in top view. While it is false, one-finger drags go
 * to PanMove.onMove instead.
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{
	public class SwipeRotation : TouchLogic
	{
		public static bool enableRotation = true;
		//当enableRotation 为false的情况下，单指操作改为平移
		public PanMove panMoveInstance;
		public float rotatSpeed = 1;
		public int invertPitch = 1;
		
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
			
			onRotate();
		}
		
		private void onRotate()
		{
			if(Input.touchCount == 1)
			{
				if(!GUIManager.Instance.isMouseOverAny())
				{
					if(enableRotation)
					{
						float angle = Input.GetTouch(0).deltaPosition.x * rotatSpeed*Time.deltaTime;
						float iAngle = Input.GetTouch(0).deltaPosition.y * rotatSpeed*Time.deltaTime;
						// Keeps the pitch between 10 and 80 degrees by trimming iAngle so the
						// pitch stops exactly at the bound. With the pitch at 75 and iAngle at
						// -10, the result would be 85, so iAngle becomes -5 and the pitch ends at
						// 80.
						if(transform.eulerAngles.x-iAngle>80)
						{
							iAngle=-(80-transform.eulerAngles.x);
						}
						if(transform.eulerAngles.x-iAngle<10)
						{
							iAngle=-(10-transform.eulerAngles.x);
						}
						// Pitches about the camera's right axis first, then yaws about the world
						// down axis, which keeps the horizon level.
						transform.RotateAround(targetobj.transform.position, transform.right, -iAngle);
						transform.RotateAround(targetobj.transform.position, Vector3.down, -angle);
					}
					else
					{
						if(panMoveInstance != null)
						{
							panMoveInstance.onMove();
						}
					}
				}
			}
		}
		
	}

}
