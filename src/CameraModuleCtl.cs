/*
 * Switches the main orbit camera between a perspective view and an orthographic top view when the
 * toolbar toggle changes, and sets how the floors of the current building are shown for each view.
 * ChangeToggle(true) turns swipe rotation on, leaves orthographic mode and frames the selection or
 * the current scene object from an oblique direction. ChangeToggle(false) turns rotation off, goes
 * orthographic and frames from straight above. Each branch runs only when the camera is not
 * already in its target mode, so repeating the same value does nothing. Rotation and drag
 * behaviour reach SwipeRotation and PanMove through their static flags.
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{
	public class CameraModuleCtl : MonoBehaviour {
		public ToolBarAction tba;
		// Use this for initialization
		void Awake () {
			// With no toolbar assigned, nothing is subscribed and the toggle never reaches
			// ChangeToggle.
			if (tba != null) {
				tba.OnChanged += ChangeToggle;
			}
		}
	
		/// <summary>
		/// Picks what to frame when nothing is selected: an inner current floor plan, else the
		/// current building, else the world. A current floor that is not inner falls back to the
		/// world, not to its building.
		/// </summary>
		GameObject FindCurrentObject(){
			if (FloorPlan.current != null) {
				if (FloorPlan.current.IsInner) {
					return FloorPlan.current.gameObject;
				} else {
					return World.current.gameObject;
				}
			} else if(Building.current != null) {
				return Building.current.gameObject;
			} else {
				return World.current.gameObject;
			}
		}
				
		public void ChangeToggle(bool b)
		{
			OrbitCamera orbit = Camera.main.GetComponent<OrbitCamera> ();
			if (orbit) {
				if (b && orbit.cam.orthographic) {
					SwipeRotation.enableRotation = true;
					PanMove.extCtrl = false; //操纵杆的双指拖拽功能，默认false
					tba.lockrotBtn_normal.gameObject.SetActive(true);
					tba.lockrotBtn_action.gameObject.SetActive(false);
					orbit.cam.orthographic = false;
					// Perspective pitch is kept between 2 and 65 degrees.
					orbit.pitchLimit = new Vector2 (2, 65);
					if(Selector.Instance.SelectedList.Count > 0){
						orbit.FitBestView(Selector.Instance.CalculateSelectedBounds(), new Vector3(-1, 1.5f, -1.5f));
                    } else {
						orbit.FitBestView(FindCurrentObject(), new Vector3(-1, 1.5f, -1.5f));
					}
					orbit.PunchDistance (2.5f);

					// Floors are ranked by Offset against the current floor. For example, with the
					// current offset at 3, a floor at 6 is hidden and a floor at 0 is shown
					// simplified, so the current floor stays visible from the side.
					if (FloorPlan.current && FloorPlan.current.IsInner) {
						FloorPlan tempFloor = FloorPlan.current;
						Building tempBuild = tempFloor.ParentObject as Building;
						for (int i = 0; i < tempBuild.planList.Count; i++) {
							FloorPlan pf = tempBuild.planList [i];
							//去掉当前层
							if(pf.ID == tempFloor.ID)
								continue;
							//当前层上面的层全部隐藏
							if (pf.Offset > tempFloor.Offset) {
								pf.SetShowMode(FloorPlan.ShowMode.Hide);
							} else {
								//当前层下面的层显示简单展示层
								pf.SetShowMode (FloorPlan.ShowMode.Simple);
							}
						}

					}

				}

				if (!b && !orbit.cam.orthographic) {
					SwipeRotation.enableRotation = false;
					PanMove.extCtrl = false; //操纵杆的双指拖拽功能，默认false
					tba.lockrotBtn_normal.gameObject.SetActive(false);
					tba.lockrotBtn_action.gameObject.SetActive(false);
					orbit.cam.orthographic = true;
					orbit.defaultRadius = 10;
					if(Selector.Instance.SelectedList.Count > 0){
						orbit.FitBestView(Selector.Instance.CalculateSelectedBounds(), new Vector3(0,1,0));
                    } else {
						orbit.FitBestView(FindCurrentObject(), new Vector3(0,1,0));
                    }
					orbit.PunchDistance (5.5f);

					//正交状态时应该根据视域距离调整显示的大小
					orbit.cam.orthographicSize = Mathf.Clamp(orbit.distance / 2.0f, 10f, 100f);

					// In top view every other floor is hidden, except the one FindPrevPlan
					// returns, which is set to Reference mode.
					if (FloorPlan.current && FloorPlan.current.IsInner) {
						FloorPlan tempFloor = FloorPlan.current;
						Building tempBuild = tempFloor.ParentObject as Building;
						FloorPlan prevPlan = tempBuild.FindPrevPlan (tempFloor);
						for (int i = 0; i < tempBuild.planList.Count; i++) {
							FloorPlan pf = tempBuild.planList [i];

							if(pf.ID == tempFloor.ID)
								continue;
							if(prevPlan != null && pf.ID == prevPlan.ID)
								continue;
							pf.SetShowMode(FloorPlan.ShowMode.Hide);
						}
						if(prevPlan != null){
							prevPlan.SetShowMode(FloorPlan.ShowMode.Reference);
						}
					}
				}
			}
		}
	}

}
