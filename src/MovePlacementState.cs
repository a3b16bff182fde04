/*
 * Drags the selected placements, placement groups and buildings across a horizontal plane while
 * the mouse button is held, and records the move as one undoable command. OnEnable gathers the
 * targets and reads the drag start point from the state parameter, and SetStartValue sets the drag
 * plane and a rectangular limit around the selection's center. Update moves the selection on mouse
 * motion and leaves the state on release. OnDisable pushes a move command only if the center
 * changed, then commits the group.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Dranonor
{
	public class MovePlacementState : MonoBehaviour
	{	
		List<GameObject> targetList = new List<GameObject>();
		
		[SerializeField]
		private Vector3 lastMouseDragPos;
		private Plane plane;
		private Vector3 beforeCenter;
		
		// Limit Box
		private GameObject limitBox;
		private Vector3 minRange = new Vector3(-10,-10,-10);	// x > center.position.x + min , y , z
		private Vector3 maxRange = new Vector3(10,10,10);		// x < center.position.x + max , y , z
		public float limitAngle = 10;
		
		// Limit Plane(Infinite)
		private Vector3 offsetPos = Vector3.zero;
		
		void OnEnable() {
			Selector.Instance.enabled = false;

			// Unlike other Objects, PlacementGroup and Building has batch position method.
			targetList.Clear();
			for (int i=0; i<Selector.Instance.SelectedList.Count; i++)
			{	
				GameObject obj = Selector.Instance.SelectedList[i];

				// Objects with any other tag stay selected but are not moved.
				if( !(obj.CompareTag( typeof(Placement).Name ) || obj.CompareTag( typeof(PlacementGroup).Name) || obj.CompareTag( typeof(Building).Name ) ) )
					continue;
				
				targetList.Add( obj );
			}

			object o = StateManager.Instance.Param;
			// The state parameter must be a boxed Vector3; any other value makes this cast throw.
			lastMouseDragPos = (Vector3)o;
			
			// Must run after targetList is filled, since the center, bounds and limits come from
			// it.
			SetStartValue();
			
			// Opens the command group that OnDisable commits, so the whole drag undoes as one
			// step.
			CommandManager.Instance.Begin("Moving Placement");	// main command
			
			if(Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
			{				
				print("Not Impl CmdCloneObjects yet");
			}
			CtrlHandle.Instance.Show(false);

			
		}
		
		void OnDisable() {
			Selector.Instance.enabled = true;
			
			// A zero offset means the drag ended where it started; no move command is pushed then,
			// but the group is still committed.
			Vector3 center = ObjectUtil.CalculateObjectsCenter(targetList);
			Vector3 offset = center - beforeCenter;
			if(Vector3.Magnitude(offset) > 0)
			{
				// 배치 모드에서 이동했으면 Deploy 시킴, 그렇지 않으면 Project 종료 시 Save 되지 않음
				if(DeployManager.Instance && DeployManager.Instance.IsDeploying)
				{
					List<BaseObject> targetObjects = new List<BaseObject>();
					for (int i=0; i<targetList.Count; ++i)
					{
						BaseObject obj = targetList[i].GetComponent<BaseObject>();
						targetObjects.Add(obj);
					}
				
					EventManager.Instance.FireEvent(null, EventType.DeployObjects, new EventParamsDeployObjects(targetObjects));
				}
				// The objects were already moved during the drag; the command records the net
				// offset of the center.
				CommandManager.Instance.Push(new CmdMoveObjects(targetList, offset));
			}
			CommandManager.Instance.Commit();

			// 편집 미니메뉴의 위치 갱신
			if(MiniMenu.Instance != null)
				MiniMenu.Instance.UpdateWorldPos();

			ProcessVideoProbe(targetList);
		}
		
		void Update() {
			bool check = (!Input.GetAxis("Mouse X").Equals(0) || !Input.GetAxis("Mouse Y").Equals(0));
			
			if(check) MoveSelection();
			if(Input.GetMouseButtonUp(0)) {
				StateManager.Instance.ChangePrevState();
				DrawRangeBox(false);				
			}
		}
		
		
		#region Box Limit
		private void SetStartValue() {
			beforeCenter = ObjectUtil.CalculateObjectsCenter(targetList);
			plane = new Plane(Vector3.up, new Vector3(0,lastMouseDragPos.y,0));
			offsetPos  = Vector3.zero;
			
			limitBox.transform.position = beforeCenter;
			// The limit is ten times the bounds diagonal, at least 1: a 3-unit diagonal allows 30
			// units either way.
			float diffSize = ObjectUtil.CalculateBounds(targetList).size.magnitude;
			if(diffSize < 1) diffSize = 1;			
			minRange = new Vector3(-10,-10,-10);
			maxRange = new Vector3(10,10,10);
			maxRange *= diffSize;
			minRange *= diffSize;
			
			// X and z limits are widened to reach the camera: with center x 0 and diffSize 2,
			// maxRange.x is 20, and a camera at x 30 raises it by 10 to 30.
			Vector3 cameraPos = Camera.main.transform.position;
			if(cameraPos.x > beforeCenter.x + maxRange.x)			maxRange.x += (cameraPos.x - (beforeCenter.x + maxRange.x));
			else if(cameraPos.x < beforeCenter.x + minRange.x)		minRange.x += (cameraPos.x - (beforeCenter.x + minRange.x));
			
			if(cameraPos.z > beforeCenter.z + maxRange.z)			maxRange.z += (cameraPos.z - (beforeCenter.z + maxRange.z));
			else if(cameraPos.z < beforeCenter.z + minRange.z)		minRange.z += (cameraPos.z - (beforeCenter.z + minRange.z));
			
			// Corners are local to limitBox, which sits at the start center, so they outline where
			// offsetPos may go.
			Vector3[] verticles = new Vector3[4]{	new Vector3(minRange.x, 0 ,minRange.z),
													new Vector3(minRange.x, 0 ,maxRange.z),
													new Vector3(maxRange.x, 0 ,maxRange.z),
													new Vector3(maxRange.x, 0 ,minRange.z)													
			};
			
			MeshFilter mf = limitBox.GetComponent<MeshFilter>();
			mf.mesh.vertices = verticles;
		}
		
		/// <summary>
		/// MoveSelection
		/// </summary>
		private void MoveSelection() {		
			Ray r = Camera.main.ScreenPointToRay (Input.mousePosition);
			Vector3 dragPos = lastMouseDragPos;
			float distance = 0;
			// When the ray misses the plane, dragPos stays at the last point, so the move is zero.
			if(plane.Raycast (r, out distance)) dragPos = r.GetPoint(distance);

			// Snapping
			if( SnapPanel.Instance != null )
				dragPos = SnapPanel.Instance.SnapPosition(dragPos);
			
			Vector3 diff = dragPos - lastMouseDragPos;
			Vector3 move = new Vector3(diff.x, 0, diff.z);
			// Limits apply only to a perspective camera whose forward is less than 105 degrees
			// from up, at most 15 degrees below the horizon; steeper views move freely.
			if(Vector3.Angle(Camera.main.transform.forward, plane.normal) < 105 && !Camera.main.orthographic) {
				Vector3 backup = offsetPos;
				// The clamp works on the total offset; move becomes only what the clamp allowed,
				// possibly zero.
				offsetPos = LimitRange(offsetPos + move);
				move = offsetPos - backup;
			}
						
			ObjectUtil.MoveObjects(targetList, move);
			lastMouseDragPos += move;
		}
		
		/// <summary>
		/// Clamps a total offset per axis, then, if x or z hit a limit, tries to keep the point on
		/// the line from the origin through the requested offset so the drag direction holds; the
		/// outline shows only when that correction is used.
		/// </summary>
		private Vector3 LimitRange(Vector3 pos) {
			Vector3 ret = pos;
			Vector3 center = Vector3.zero;
			
			ret.x = Mathf.Max(minRange.x, Mathf.Min(maxRange.x,pos.x)); 
			ret.y = Mathf.Max(minRange.y, Mathf.Min(maxRange.y,pos.y));
			ret.z = Mathf.Max(minRange.z, Mathf.Min(maxRange.z,pos.z));
				
			float a = (pos.z - center.z) / (pos.x - center.x);
			float d = center.z - a * center.x;
			
			// Example: pos (30,0,15) with limits of 20 clamps x to 20; slope 0.5 gives z 10,
			// inside the range, so the result is (20,0,10).
			if(ret.x != pos.x) {
				float retz = a * ret.x + d;
				if(retz > minRange.z && retz < maxRange.z) {					
					ret.z = retz;
					DrawRangeBox(true);
					return ret;
				}
					
			}
			// Reached when only z was clamped or the x correction left the z range; x is then
			// solved from the clamped z.
			if(ret.z != pos.z) {				
				float retx = (ret.z - d) / a;
				if(retx > minRange.x && retx < maxRange.x) {					
					ret.x = retx;
					DrawRangeBox(true);
					return ret;
				}
			}
			
			DrawRangeBox(false);
			return ret;
		}
		
		private void Awake() {
			CreateRangeBox();
			DrawRangeBox(false);
		}
		
		private void DrawRangeBox(bool show) {
			if(limitBox)
				limitBox.SetActive(show);
		}
		
		private void CreateRangeBox() {
			limitBox = new GameObject("LimitBox");
			limitBox.transform.parent = this.transform;			
			limitBox.transform.localPosition = Vector3.zero;
			
			Vector3[] verticles = new Vector3[4]{	new Vector3(minRange.x, 0 ,minRange.z),
													new Vector3(minRange.x, 0 ,maxRange.z),
													new Vector3(maxRange.z, 0 ,maxRange.z),
													new Vector3(maxRange.z, 0 ,minRange.z)													
			};
			
			
			Vector2[] uv = new Vector2[4]{	new Vector2(0,0),
											new Vector2(0,0),
											new Vector2(0,0),
											new Vector2(0,0),
			};
			Vector3[] normal = new Vector3[4]{	new Vector3(0,1,0),
												new Vector3(0,1,0),
												new Vector3(0,1,0),
												new Vector3(0,1,0),
			};
			
			Color normalColor = new Color(0.8f, 0.5f, 0.5f);
			Color[] color = new Color[4]{	normalColor,
											normalColor,
											normalColor,
											normalColor
			};
			// Index 0 repeats at the end so the line strip closes the rectangle.
			int[] indexes = new int[5] {0,1,2,3,0};
			
			// Mesh
			MeshFilter filter = limitBox.AddComponent<MeshFilter>();
			filter.mesh = new Mesh();
			filter.mesh.vertices = verticles;
			filter.mesh.normals = normal;
			filter.mesh.uv = uv;
			filter.mesh.colors = color;
			filter.mesh.SetIndices( indexes, MeshTopology.LineStrip, 0);
			
			// Renderer
			MeshRenderer meshRenderer = limitBox.AddComponent<MeshRenderer>();
			meshRenderer.material = new Material(Shader.Find("Diffuse"));
			meshRenderer.material.color = Color.red;
		}
		
		private void ProcessVideoProbe( List<GameObject> objs )
		{
			if(objs.Count == 0)
				return;

			for( int i=0; i<objs.Count; ++i )
			{
				BaseObject obj = objs[i].GetComponent<BaseObject>();
				if(obj.ClsID == (int)EObjectType.OBJ_VIDEOPROBE)
				{
					VideoProbe probe = obj as VideoProbe;
					probe.CreateViewFrustum();
				}
			}
		}
		#endregion Box Limit
	}
}
