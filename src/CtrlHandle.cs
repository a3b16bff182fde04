/*
 * Drives an in-scene transform gizmo: it shows move, scale and rotate handles at the centre of a
 * list of target objects. It picks the handle under the mouse by raycasting against the CtrlHandle
 * layer and turns mouse drags into offsets, scale factors or rotation angles. It never moves the
 * targets itself. Each drag raises BeginDrag, UpdateDrag and EndDrag with the targets, the mode, a
 * TransParam and rawTrans, which holds the gizmo's pose at grab time. The owner calls SetTargets
 * and then UpdateProcess every frame, while LateUpdate keeps the gizmo on the targets and its own
 * camera aligned with Camera.main.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dranonor
{
	public class CtrlHandle : MonoBehaviour {

		/// <summary>
		/// Set in Awake, so it refers to whichever instance woke last.
		/// </summary>
		public static CtrlHandle Instance { get; private set;}
		
		/// <summary>
		/// AMove and ARot are only entered through SetTransMode while already in Anchor, AMove or
		/// ARot; Anchor itself is set when the "Anchor" handle is grabbed.
		/// </summary>
		public enum TransMode
		{
			None,
			Move,
			Rot,
			Zoom,
			Anchor,
			AMove,
			ARot
		}
		
		public enum ReferAxis
		{
			Free,
			X,
			Y,
			Z,
			XY,
			XZ,
			YZ,
			XYZ
		}
		/// <summary>
		/// Set by HoldHandle from the grabbed handle's name; the drag methods use it to choose
		/// which components of the drag are kept.
		/// </summary>
		public ReferAxis referAxis;
		
		public enum ReferSpace
		{
			Self,
			World,
			View,
			ReferPlane
		}
		/// <summary>
		/// Self aligns the anchor and handles to the first target's rotation, World to the
		/// identity; the T key toggles between these two.
		/// </summary>
		public ReferSpace referSpace = ReferSpace.Self;
		public GameObject referPlane;
		public Transform worldTrans;
		public TransMode transMode = TransMode.Rot;
		
		/// <summary>
		/// Set in HoldHandle through the gizmo's position; every drag sample is where the main
		/// camera's mouse ray meets this plane.
		/// </summary>
		private Plane dragPlane = new Plane();
		private bool isDrag = false;
		/// <summary>
		/// Created in Start as a sibling of the gizmo and set to the gizmo's pose only at grab
		/// time, so drag values stay in one fixed frame even though LateUpdate moves the gizmo
		/// during the drag.
		/// </summary>
		private Transform rawTrans;
		/// <summary>
		/// For move and axis zoom this is the grab point in rawTrans local space; for uniform (XYZ)
		/// zoom it is the mouse screen position; for rotation it is the world grab point.
		/// </summary>
		private Vector3 startPos;
		/// <summary>
		/// Tangent at the grab point (plane normal crossed with the radius), pointing in the
		/// positive rotation direction; it gives the sign of the total angle.
		/// </summary>
		private Vector3 rotDir;
		/// <summary>
		/// rotDir2 and startPos2 are the same tangent and point, but they advance every frame to
		/// accumulate rotAngle step by step.
		/// </summary>
		private Vector3 rotDir2;
		private Vector3 startPos2;
		private Vector3 anchorPos;
		private Quaternion anchorRot;
		private Vector3 anchorOffsetPos;
		private Vector3 anchorOffsetRot;
		
		/// <summary>
		/// SetTargets stores the caller's list reference rather than a copy, so later changes the
		/// caller makes to the list are seen here.
		/// </summary>
		private System.Collections.Generic.List<GameObject> target=new List<GameObject>();
		/// <summary>
		/// These handle parts are looked up by child path in CreateParts.
		/// </summary>
		private GameObject xMove, yMove, zMove; 
		private GameObject xZoom, yZoom, zZoom, xyzZoom; 
		private GameObject xAxis, yAxis, zAxis; 
		private GameObject xRot, yRot, zRot; 
		private GameObject xOrbit, yOrbit, zOrbit; 
		public GameObject handles;
		public Camera cam;
		
		protected GameObject highLightObj;
		public float zoomAllSpeed = 0.01f;
		protected Color restoreColor = Color.white;
		
		public Texture2D zoomCursorIcon;
		public Texture2D moveCursorIcon;
		public Texture2D rotCursorIcon;
		private Vector2 cursorHotSpot = new Vector2(16,16);

		/// <summary>
		/// offset is the move since the grab in rawTrans local axes; zoom is a per-axis factor
		/// where 1 means unchanged; point, axis and angle describe the total rotation since the
		/// grab; rotAngle is the accumulated turn, kept within (-360, 360).
		/// </summary>
		public struct TransParam
		{
			public Vector3 offset;
			public Vector3 zoom;
			public Vector3 point;
			public Vector3 axis;
			public float angle;
			public float rotAngle;
		}
		
		/// <summary>
		/// One value reused across drags, so fields a mode doesn't write keep their last values;
		/// being a struct, it is copied into each event call.
		/// </summary>
		private TransParam transParam = new TransParam();

		public delegate void DragHander(List<GameObject> objs, TransMode transMode, TransParam transParam, Transform referTrans);
		public event DragHander BeginDrag;
		public event DragHander EndDrag;
		public event DragHander UpdateDrag;

		/// <summary>
		/// An empty list deactivates the gizmo; otherwise it is shown and the anchor is recomputed
		/// at once.
		/// </summary>
		public void SetTargets(List<GameObject> objs)
		{
			target = objs;
			if(target.Count == 0)
			{
				Show (false);
			}
			else
			{
				Show (true);
				SetAnchor();
			}
		}
		
		public bool IsShow()
		{
			return gameObject.activeSelf;
		}

		/// <summary>
		/// Deactivating this GameObject also stops Unity from calling LateUpdate until it is shown
		/// again.
		/// </summary>
		public void Show(bool show)
		{
			gameObject.SetActive(show);
		}
		
		/// <summary>
		/// Strings other than the four shown leave the mode unchanged. Move and Rot stay in the
		/// anchor family when already in it: from Anchor, "Move" gives AMove. Zoom always leaves
		/// that family.
		/// </summary>
		public void SetTransMode(string cmd)
		{
			if(cmd == "None")
			{
				transMode = TransMode.None;
			}
			if(cmd == "Move")
			{
				if(transMode == TransMode.Anchor || transMode == TransMode.AMove || transMode == TransMode.ARot)
				{
					transMode = TransMode.AMove;
				}
				else
				{
					transMode = TransMode.Move;	
				}
			}
			if(cmd == "Rot")
			{
				if(transMode == TransMode.Anchor || transMode == TransMode.AMove || transMode == TransMode.ARot)
				{
					transMode = TransMode.ARot;
				}
				else
				{
					transMode = TransMode.Rot;
				}
			}
			if(cmd == "Zoom")
			{
				transMode = TransMode.Zoom;	
			}
		}
		
		/// <summary>
		/// Puts the chosen move and/or zoom handles on layer 4. Unless that is the CtrlHandle
		/// layer, UpdateProcess's raycast, which only hits CtrlHandle, can no longer pick them.
		/// Free has no case and changes nothing.
		/// </summary>
		public void FreezeAxis(ReferAxis axis, bool bMove, bool bZoom, bool bRot)
		{
			if (bMove) {
				switch (axis) {
				case ReferAxis.X:
					xMove.layer = 4;
					break;
				case ReferAxis.Y:
					yMove.layer = 4;
					break;
				case ReferAxis.Z:
					zMove.layer = 4;
					break;
				case ReferAxis.XY:
					xMove.layer = yMove.layer = 4;
					break;
				case ReferAxis.XZ:
					xMove.layer = zMove.layer = 4;
					break;
				case ReferAxis.YZ:
					yMove.layer = zMove.layer = 4;
					break;
				case ReferAxis.XYZ:
					xMove.layer = yMove.layer = zMove.layer = 4;
					break;
				}
			}
			if (bZoom) {
				switch (axis) {
				case ReferAxis.X:
					xZoom.layer = 4;
					break;
				case ReferAxis.Y:
					yZoom.layer = 4;
					break;
				case ReferAxis.Z:
					zZoom.layer = 4;
					break;
				case ReferAxis.XY:
					xZoom.layer = yZoom.layer = 4;
					break;
				case ReferAxis.XZ:
					xZoom.layer = zZoom.layer = 4;
					break;
				case ReferAxis.YZ:
					yZoom.layer = zZoom.layer = 4;
					break;
				case ReferAxis.XYZ:
					xZoom.layer = yZoom.layer = zZoom.layer = 4;
					break;
				}
			}
		}
		
		/// <summary>
		/// Puts the same handles back on the CtrlHandle layer so the raycast can pick them again.
		/// </summary>
		public void UnfreezeAxis(ReferAxis axis, bool bMove, bool bZoom, bool bRot)
		{
			int noctrlHandleLayer = LayerMask.NameToLayer("CtrlHandle");
			if (bMove) {
				switch (axis) {
				case ReferAxis.X:
					xMove.layer = noctrlHandleLayer;
					break;
				case ReferAxis.Y:
					yMove.layer = noctrlHandleLayer;
					break;
				case ReferAxis.Z:
					zMove.layer = noctrlHandleLayer;
					break;
				case ReferAxis.XY:
					xMove.layer = yMove.layer = noctrlHandleLayer;
					break;
				case ReferAxis.XZ:
					xMove.layer = zMove.layer = noctrlHandleLayer;
					break;
				case ReferAxis.YZ:
					yMove.layer = zMove.layer = noctrlHandleLayer;
					break;
				case ReferAxis.XYZ:
					xMove.layer = yMove.layer = zMove.layer = noctrlHandleLayer;
					break;
				}
			}
			if (bZoom) {
				switch (axis) {
				case ReferAxis.X:
					xZoom.layer = noctrlHandleLayer;
					break;
				case ReferAxis.Y:
					yZoom.layer = noctrlHandleLayer;
					break;
				case ReferAxis.Z:
					zZoom.layer = noctrlHandleLayer;
					break;
				case ReferAxis.XY:
					xZoom.layer = yZoom.layer = noctrlHandleLayer;
					break;
				case ReferAxis.XZ:
					xZoom.layer = zZoom.layer = noctrlHandleLayer;
					break;
				case ReferAxis.YZ:
					yZoom.layer = zZoom.layer = noctrlHandleLayer;
					break;
				case ReferAxis.XYZ:
					xZoom.layer = yZoom.layer = zZoom.layer = noctrlHandleLayer;
					break;
				}
			}
		}
		
		public void FreezeTransform(TransMode mode)
		{
			
		}
		
		// return finished
		public bool UpdateProcess()
		{
			if(target.Count == 0)
				return true;
			
			ProcessKeyCode();
			
			bool clickDown = Input.GetMouseButtonDown(0);
			bool clickUp = Input.GetMouseButtonUp(0);
			
			Vector3 mousePos = Input.mousePosition;
			Ray ray = cam.ScreenPointToRay(mousePos);
			RaycastHit hit;
			// The ray comes from the handle camera, because the handles are placed in front of it
			// in LateUpdate.
			if (Physics.Raycast(ray, out hit, Mathf.Infinity, (1 << LayerMask.NameToLayer("CtrlHandle")))) {
				if (hit.collider) {
					// Hover highlight is frozen during a drag, so the held handle stays lit even
					// when the mouse leaves it.
					if (!isDrag) {
						HighLightHandle(hit.collider.name,hit.transform);
					}
					if (clickDown) {
						HoldHandle(hit.collider.name, hit.point);
						isDrag = true;
					}
				}else{
					LostLightHandle();
				}
			}else{
				if (!isDrag) {
					LostLightHandle();
				}
			}
			
			// On release, EndDrag gets the transParam from the last update; no drag step runs on
			// that frame.
			if(clickUp)
			{
				if (isDrag) {
					isDrag = false;
					if (EndDrag != null) {
						EndDrag (target, transMode, transParam, rawTrans);
					}
					return false;
				}
			}
			
			// None and Anchor have no case here, so a drag in those modes produces no updates.
			if(isDrag)
			{
				switch (transMode) {
				case TransMode.Move:
					DragMoveTarget();
					break;
				case TransMode.Zoom:
					DragZoomTarget();
					break;
				case TransMode.Rot:
					DragRotateTarget();
					break;
				case TransMode.AMove:
					DragMoveAnchor();
					break;
				case TransMode.ARot:
					DragRotateAnchor();
					break;
				}
				return false;
			}
			else
			{
				return true;
			}
		}
		
		void Awake()
		{
			Instance = this;
		}

		// Use this for initialization
		void Start () {
			// CreateParts must run before UpdateProcess, because LostLightHandle and ShowParts use
			// the handle fields it fills.
			CreateParts();
			GameObject rt = new GameObject("RawTrans");
			// Parenting to the gizmo's parent puts rawTrans in the same space without being
			// carried along when the gizmo is moved.
			rt.transform.parent = transform.parent;
			rawTrans = rt.transform;
			// Starts hidden until SetTargets supplies targets.
			Show(false);
		}
		
		/// <summary>
		/// Recomputes the anchor every frame so the gizmo follows targets that listeners move. The
		/// handle camera copies the main camera's projection, viewport rect and rotation. The
		/// handles are put at the anchor's viewport point but a fixed depth of 7 from the handle
		/// camera: an anchor at the main view's centre gives viewport (0.5, 0.5), so the handles
		/// sit 7 units straight ahead of the handle camera and keep a steady on-screen size.
		/// </summary>
		void LateUpdate()
		{
			SetAnchor();
			transform.position = anchorPos + anchorOffsetPos;
			transform.rotation = anchorRot * Quaternion.Euler(anchorOffsetRot);
			if(Camera.main.orthographic != cam.orthographic)
			{
				cam.orthographic = Camera.main.orthographic;
			}
			cam.rect = Camera.main.rect;
			cam.transform.rotation = Camera.main.transform.rotation;
			Vector3 fp = Camera.main.WorldToViewportPoint(anchorPos + anchorOffsetPos);
			fp.z = 7f;
			Vector3 np = cam.ViewportToWorldPoint(fp);
			handles.transform.position = np;
			switch (referSpace) {
			case ReferSpace.Self:
				handles.transform.rotation = anchorRot * Quaternion.Euler(anchorOffsetRot);
				break;
			case ReferSpace.World:
				handles.transform.rotation = Quaternion.identity;
				break;
			}
		}
		
		/// <summary>
		/// Also resets both offsets to zero, so they have no lasting effect beyond the current
		/// call.
		/// </summary>
		void SetAnchor()
		{
			if(target.Count == 0)
				return;
			// Rotation comes from target[0] only, even with several targets.
			anchorPos = GetObjectsCenter(target);
			if(referSpace == ReferSpace.Self)
				anchorRot = target[0].transform.rotation;
			else
				anchorRot = Quaternion.identity;
			anchorOffsetPos = Vector3.zero;
			anchorOffsetRot = Vector3.zero;
		}
		
		/// <summary>
		/// Q, W, E, R and T form an else-if chain, so at most one is handled per frame. Q sets None
		/// and shows every part; W, E and R show only the parts of their mode.
		/// </summary>
		void ProcessKeyCode()
		{
			if(Input.GetKeyDown(KeyCode.Q))
			{
				SetTransMode("None");
				ShowParts(true,true,true);
			}
			else if(Input.GetKeyDown(KeyCode.W))
			{
				SetTransMode("Move");
				ShowParts(true,false,false);
			}
			else if(Input.GetKeyDown(KeyCode.E))
			{
				SetTransMode("Rot");
				ShowParts(false,false,true);
			}
			else if(Input.GetKeyDown(KeyCode.R))
			{
				SetTransMode("Zoom");
				ShowParts(false,true,false);
			}
			else if(Input.GetKeyDown(KeyCode.T))
			{
				if(referSpace == ReferSpace.World)
					referSpace = ReferSpace.Self ;
				else
					referSpace = ReferSpace.World ;
				
			}
		}
		
		/// <summary>
		/// Maps the handle name to an axis and mode; the bare axis names X to XZ keep the current
		/// mode. It then builds the drag plane and the start values for that mode and raises
		/// BeginDrag.
		/// </summary>
		void HoldHandle(string handleName, Vector3 hitPoint)
		{
			switch (handleName) {
			case "X":
				referAxis = ReferAxis.X;
				break;
			case "Y":
				referAxis = ReferAxis.Y;
				break;
			case "Z":
				referAxis = ReferAxis.Z;
				break;
			case "XY":
				referAxis = ReferAxis.XY;
				break;
			case "YZ":
				referAxis = ReferAxis.YZ;
				break;
			case "XZ":
				referAxis = ReferAxis.XZ;
				break;
			case "MoveX":
				referAxis = ReferAxis.X;
				SetTransMode ("Move");
				break;
			case "MoveY":
				referAxis = ReferAxis.Y;
				SetTransMode ("Move");
				break;
			case "MoveZ":
				referAxis = ReferAxis.Z;
				SetTransMode ("Move");
				break;
			case "MoveXY":
				referAxis = ReferAxis.XY;
				SetTransMode ("Move");
				break;
			case "MoveYZ":
				referAxis = ReferAxis.YZ;
				SetTransMode ("Move");
				break;
			case "MoveXZ":
				referAxis = ReferAxis.XZ;
				SetTransMode ("Move");
				break;
			case "ZoomX":
				referAxis = ReferAxis.X;
				SetTransMode ("Zoom");
				break;
			case "ZoomY":
				referAxis = ReferAxis.Y;
				SetTransMode ("Zoom");
				break;
			case "ZoomZ":
				referAxis = ReferAxis.Z;
				SetTransMode ("Zoom");
				break;
			case "ZoomXY":
				referAxis = ReferAxis.XY;
				SetTransMode ("Zoom");
				break;
			case "ZoomYZ":
				referAxis = ReferAxis.YZ;
				SetTransMode ("Zoom");
				break;
			case "ZoomXZ":
				referAxis = ReferAxis.XZ;
				SetTransMode ("Zoom");
				break;
			case "ZoomXYZ":
				referAxis = ReferAxis.XYZ;
				SetTransMode ("Zoom");
				break;
			case "RotX":
				referAxis = ReferAxis.X;
				SetTransMode("Rot");
				break;
			case "RotY":
				referAxis = ReferAxis.Y;
				SetTransMode("Rot");
				break;
			case "RotZ":
				referAxis = ReferAxis.Z;
				SetTransMode("Rot");
				break;
			
			case "Anchor":
				transMode = TransMode.Anchor;
				break;

			default:
				return;
			}
			float angle;
			Vector3 hitDir;
			// Uses the main camera's ray because the gizmo transform sits at the targets' world
			// position.
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			Vector3 rayDir = Vector3.zero;
			switch (transMode) {
			case TransMode.Move:
			case TransMode.Zoom:
				// A single-axis plane must contain the axis. Its normal is the axis crossed with
				// the camera's up vector, unless that normal lies between 75 and 105 degrees from
				// the view direction. Then the plane would be seen nearly edge-on, so the camera's
				// right vector is used instead. Example: the X axis along world right, viewed down
				// +Z with Y up, gives the normal forward at 0 degrees, so it is kept.
				switch (referAxis) {
				case ReferAxis.X:
					hitDir = Vector3.Cross(transform.right, Camera.main.transform.up);
					angle = Vector3.Angle(Camera.main.transform.forward, hitDir);
					if (angle > 75f && angle < 105f) {
						rayDir = Vector3.Cross(transform.right, Camera.main.transform.right);
					}else
						rayDir = hitDir;
					break;
				case ReferAxis.Y:
					hitDir = Vector3.Cross(transform.up, Camera.main.transform.up);
					angle = Vector3.Angle(Camera.main.transform.forward, hitDir);
					if (angle > 75f && angle < 105f) {
						rayDir = Vector3.Cross(transform.up, Camera.main.transform.right);
					}else
						rayDir = hitDir;
					break;
				case ReferAxis.Z:
					hitDir = Vector3.Cross(transform.forward, Camera.main.transform.up);
					angle = Vector3.Angle(Camera.main.transform.forward, hitDir);
					if (angle > 75f && angle < 105f) {
						rayDir = Vector3.Cross(transform.forward, Camera.main.transform.right);
					}else
						rayDir = hitDir;
					break;
				// A two-axis plane takes the remaining axis as its normal, so it spans the two
				// held axes.
				case ReferAxis.XY:
					rayDir = transform.forward;
					break;
				case ReferAxis.XZ:
					rayDir = transform.up;
					break;
				case ReferAxis.YZ:
					rayDir = transform.right;
					break;
				// Uniform zoom reads screen movement, so no plane is built for it below.
				case ReferAxis.XYZ:
					rayDir = Camera.main.transform.forward;
					break;
				}
				if (referAxis == ReferAxis.XYZ) {
					startPos = Input.mousePosition;
				} else {
					// The gizmo pose is recorded first, so startPos and later samples share
					// rawTrans's local axes and the drag methods can mask components per axis.
					rawTrans.position = transform.position;
					rawTrans.rotation = transform.rotation;
					dragPlane.SetNormalAndPosition (rayDir, transform.position);
					startPos = PlaneRayIntersection (dragPlane, ray);
					startPos = rawTrans.InverseTransformPoint (startPos);
				}
				
				if (BeginDrag != null) {
					BeginDrag (target, transMode, transParam, rawTrans);
				}
				break;
			// The plane normal is the rotation axis, taken from the gizmo (Self) or the world
			// (World); rawTrans gets the matching rotation, so DragRotateTarget reads the same
			// axis back from it.
			case TransMode.Rot:
				if(referSpace == ReferSpace.Self)
				{
					switch (referAxis) {
					case ReferAxis.X:
						rayDir = transform.right;
						break;
					case ReferAxis.Y:
						rayDir = transform.up;
						break;
					case ReferAxis.Z:
						rayDir = transform.forward;
						break;
					}
					rawTrans.position = transform.position;
					rawTrans.rotation = transform.rotation;
				}
				else if(referSpace == ReferSpace.World)
				{
					switch (referAxis) {
					case ReferAxis.X:
						rayDir = Vector3.right;
						break;
					case ReferAxis.Y:
						rayDir = Vector3.up;
						break;
					case ReferAxis.Z:
						rayDir = Vector3.forward;
						break;
					}
					rawTrans.position = transform.position;
					rawTrans.rotation = Quaternion.identity;
				}
				dragPlane.SetNormalAndPosition(rayDir, transform.position);
				startPos = PlaneRayIntersection(dragPlane, ray);
				// The normal crossed with the radius points along the circle in the positive
				// direction.
				rotDir = Vector3.Cross(dragPlane.normal, startPos - rawTrans.position);
				startPos2 = startPos;
				rotDir2 = rotDir;
				// The accumulated angle restarts at zero for each rotation drag.
				transParam.rotAngle = 0f;
				if (BeginDrag != null) {
					BeginDrag (target, transMode, transParam, rawTrans);
				}
				break;
			}
		}
		
		/// <summary>
		/// Computes the total offset since the grab in rawTrans local space, then zeroes the axes
		/// not held. Example: on X, a start of (1, 0.2, 0) and a current point of (3, 0.5, 0) give
		/// (2, 0, 0).
		/// </summary>
		void DragMoveTarget()
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			Vector3 curDragPos = PlaneRayIntersection(dragPlane, ray);
			curDragPos = rawTrans.InverseTransformPoint (curDragPos);
			Vector3 offset = curDragPos - startPos;
			
			switch (referAxis) {
			case ReferAxis.X:
				offset = new Vector3(offset.x,0f,0f);
				break;
			case ReferAxis.Y:
				offset = new Vector3(0f,offset.y,0f);
				break;
			case ReferAxis.Z:
				offset = new Vector3(0f,0f,offset.z);
				break;
			case ReferAxis.XY:
				offset = new Vector3(offset.x,offset.y,0f);
				break;
			case ReferAxis.XZ:
				offset = new Vector3(offset.x,0f,offset.z);
				break;
			case ReferAxis.YZ:
				offset = new Vector3(0f,offset.y,offset.z);
				break;
			}
			transParam.offset = offset;
			if (UpdateDrag != null) {
				UpdateDrag(target, transMode, transParam, rawTrans);
			}
		}
		
		/// <summary>
		/// Uniform zoom scales by the larger screen delta times zoomAllSpeed: dragging 50 px right
		/// and 10 px up gives v = 0.5 and zoom (1.5, 1.5, 1.5). A single axis uses the ratio of
		/// current to grab coordinate, so grabbing at x = 2 and dragging to x = 3 gives 1.5. Two
		/// axes use the ratio of distances from the gizmo centre.
		/// </summary>
		void DragZoomTarget()
		{
			Vector3 zoom = Vector3.one;
			if (referAxis == ReferAxis.XYZ) {
				Vector3 offset = Input.mousePosition - startPos;
				float v = Mathf.Abs (offset.x) > Mathf.Abs (offset.y) ? offset.x : offset.y;
				v *= zoomAllSpeed;
				zoom = new Vector3 (1f + v, 1f + v, 1f + v);
			} else {
				Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
				Vector3 curPos = PlaneRayIntersection (dragPlane, ray);
				Vector3 curDragPos = rawTrans.InverseTransformPoint (curPos);

				float v = curDragPos.magnitude / startPos.magnitude;
				switch (referAxis) {
				case ReferAxis.X:
					zoom.x *= curDragPos.x / startPos.x;
					break;
				case ReferAxis.Y:
					zoom.y *= curDragPos.y / startPos.y;
					break;
				case ReferAxis.Z:
					zoom.z *= curDragPos.z / startPos.z;
					break;
				case ReferAxis.XY:
					zoom.x *= v;
					zoom.y *= v;
					break;
				case ReferAxis.XZ:
					zoom.x *= v;
					zoom.z *= v;
					break;
				case ReferAxis.YZ:
					zoom.y *= v;
					zoom.z *= v;
					break;
				}
			}
			transParam.zoom = zoom;
			if (UpdateDrag != null) {
				UpdateDrag(target, transMode, transParam, rawTrans);
			}
		}
		
		/// <summary>
		/// angle is the total turn since the grab: the unsigned angle between the start and current
		/// radii, negated when the current radius is more than 90 degrees from the start tangent,
		/// so it stays within [-180, 180]. rotAngle instead adds up frame-to-frame steps, so it can
		/// follow full turns: three quarter turns gives angle -90 but rotAngle 270.
		/// </summary>
		void DragRotateTarget()
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			Vector3 curDragPos = PlaneRayIntersection(dragPlane, ray);
			float ang = 1f;
			if(Vector3.Angle(rotDir,curDragPos-rawTrans.position) > 90)
			{
				ang = -1f;
			}
			float angle = Vector3.Angle(startPos-rawTrans.position, curDragPos-rawTrans.position) * ang;
			// Free has no axis of its own and keeps up as the axis.
			Vector3 dir = Vector3.up;
			switch (referAxis) {
			case ReferAxis.X:
				dir = rawTrans.right;
				break;
			case ReferAxis.Y:
				dir = rawTrans.up;
				break;
			case ReferAxis.Z:
				dir = rawTrans.forward;
				break;
			case ReferAxis.Free:

				break;
			}
			transParam.point = rawTrans.position;
			transParam.axis = dir;
			transParam.angle = angle;
			if (UpdateDrag != null) {
				UpdateDrag(target, transMode, transParam, rawTrans);
			}
			
			ang = 1f;
			if(Vector3.Angle(rotDir2,curDragPos-rawTrans.position) > 90)
			{
				ang = -1f;
			}
			float angle2 = Vector3.Angle(startPos2-rawTrans.position, curDragPos-rawTrans.position) * ang;
			
			transParam.rotAngle += angle2;
			// Wraps whole turns off so rotAngle stays strictly between -360 and 360.
			while(transParam.rotAngle >= 360f)
			{
				transParam.rotAngle -= 360f;
			}
			while(transParam.rotAngle <= -360f)
			{
				transParam.rotAngle += 360f;
			}
			
			// Moves the step reference to this frame's point so the next step measures only new
			// motion.
			startPos2 = curDragPos;
			rotDir2 = Vector3.Cross(dragPlane.normal, startPos2-rawTrans.position);
		}
		
		void DragMoveAnchor()
		{
		
		}

		void DragRotateAnchor()
		{
		
		}
		
		/// <summary>
		/// Sets the cursor for the handle's family and highlights it; a rotate handle also shows
		/// its matching orbit plane. Anchor and unknown names do nothing.
		/// </summary>
		void HighLightHandle(string handleName, Transform transform)
		{
			switch (handleName) {
			case "X":
			case "Y":
			case "Z":
			case "XY":
			case "YZ":
			case "XZ":
			case "MoveX":
			case "MoveY":
			case "MoveZ":
			case "MoveXY":
			case "MoveYZ":
			case "MoveXZ":
				SetCursor(CtrlHandle.TransMode.Move);
				HighLightHandle (transform.gameObject);
				break;
			case "ZoomX":
			case "ZoomY":
			case "ZoomZ":
			case "ZoomXY":
			case "ZoomYZ":
			case "ZoomXZ":
			case "ZoomXYZ":
				SetCursor(CtrlHandle.TransMode.Zoom);
				HighLightHandle (transform.gameObject);
				break;
			case "RotX":
				SetCursor(CtrlHandle.TransMode.Rot);
				HighLightHandle (transform.gameObject);
				xOrbit.SetActive (true);
				break;
			case "RotY":
				SetCursor(CtrlHandle.TransMode.Rot);
				HighLightHandle (transform.gameObject);
				yOrbit.SetActive (true);
				break;
			case "RotZ":
				SetCursor(CtrlHandle.TransMode.Rot);
				HighLightHandle (transform.gameObject);
				zOrbit.SetActive (true);
				break;
			case "Anchor":
				break;

			default:
				return;
			}
		}
		
		/// <summary>
		/// Acts only on a different object: it first restores the old highlight, saves the new
		/// handle's colour, then tints it yellow and tweens it to 1.4 times its size over 0.05 s.
		/// The handle needs a Renderer.
		/// </summary>
		void HighLightHandle(GameObject go)
		{
			if(highLightObj != go)
			{
				LostLightHandle();
				highLightObj = go;
				Renderer renderer = highLightObj.GetComponent<Renderer>();
				restoreColor = renderer.material.color;
				renderer.material.color = Color.yellow;
				iTween.ScaleTo(highLightObj, iTween.Hash( "scale", Vector3.one*1.4f, "time", 0.05, "delay", 0, "looptype",iTween.LoopType.none, "easetype",iTween.EaseType.easeInOutQuad));
			}
		}
		
		/// <summary>
		/// With nothing highlighted it still hides all three orbit planes and resets the cursor,
		/// which UpdateProcess relies on whenever the mouse is off the handles and no drag is
		/// active.
		/// </summary>
		void LostLightHandle()
		{
			if(highLightObj!=null){
				iTween.ScaleTo(highLightObj, iTween.Hash( "scale", Vector3.one, "time", 0.05, "delay", 0, "looptype",iTween.LoopType.none, "easetype",iTween.EaseType.easeInOutQuad));
				Renderer renderer = highLightObj.GetComponent<Renderer>();
				renderer.material.color = restoreColor;
				highLightObj = null;
				
			}
			xOrbit.SetActive (false);
			yOrbit.SetActive (false);
			zOrbit.SetActive (false);
			SetCursor(CtrlHandle.TransMode.None);
		}
		
		void DrawOffsetLine(Vector3 from, Vector3 to)
		{
		}
		
		/// <summary>
		/// Axis lines show for either move or zoom; orbit planes are left to the highlight code.
		/// </summary>
		private void ShowParts(bool move, bool zoom, bool rot)
		{
			xAxis.SetActive(move||zoom);
			yAxis.SetActive(move||zoom);
			zAxis.SetActive(move||zoom);
			xMove.SetActive(move);
			yMove.SetActive(move);
			zMove.SetActive(move);
			xZoom.SetActive(zoom);
			yZoom.SetActive(zoom);
			zZoom.SetActive(zoom);
			xyzZoom.SetActive(zoom);
			xRot.SetActive(rot);
			yRot.SetActive(rot);
			zRot.SetActive(rot);
		}
		
		/// <summary>
		/// Paths are relative to handles; a missing child makes FindChild return null, and reading
		/// gameObject from it then throws. Orbit planes start hidden and appear only on hover.
		/// </summary>
		private void CreateParts()
		{
			xAxis = handles.transform.FindChild ("Axis/X").gameObject;
			yAxis = handles.transform.FindChild ("Axis/Y").gameObject;
			zAxis = handles.transform.FindChild ("Axis/Z").gameObject;
			xMove = handles.transform.FindChild ("Move/MoveX").gameObject;
			yMove = handles.transform.FindChild ("Move/MoveY").gameObject;
			zMove = handles.transform.FindChild ("Move/MoveZ").gameObject;
			xZoom = handles.transform.FindChild ("Zoom/ZoomX").gameObject;
			yZoom = handles.transform.FindChild ("Zoom/ZoomY").gameObject;
			zZoom = handles.transform.FindChild ("Zoom/ZoomZ").gameObject;
			xyzZoom = handles.transform.FindChild ("Zoom/ZoomXYZ").gameObject;

			xOrbit = handles.transform.FindChild ("Plane/PlaneX").gameObject;
			yOrbit = handles.transform.FindChild ("Plane/PlaneY").gameObject;
			zOrbit = handles.transform.FindChild ("Plane/PlaneZ").gameObject;

			xRot = handles.transform.FindChild ("Rot/RotX").gameObject;
			yRot = handles.transform.FindChild ("Rot/RotY").gameObject;
			zRot = handles.transform.FindChild ("Rot/RotZ").gameObject;
			xOrbit.SetActive (false);
			yOrbit.SetActive (false);
			zOrbit.SetActive (false);
		}
		
		/// <summary>
		/// Does nothing on the OSX web player platform; any mode other than Move, Zoom or Rot
		/// restores the default cursor.
		/// </summary>
		private void SetCursor(CtrlHandle.TransMode transMode)
		{
			if(Application.platform != RuntimePlatform.OSXWebPlayer)
			{
				switch (transMode) {
				case CtrlHandle.TransMode.Move:
					Cursor.SetCursor (moveCursorIcon, cursorHotSpot,  CursorMode.Auto);
					break;
				case CtrlHandle.TransMode.Zoom:
					Cursor.SetCursor (zoomCursorIcon, cursorHotSpot, CursorMode.Auto);
					break;
				case CtrlHandle.TransMode.Rot:
					Cursor.SetCursor (rotCursorIcon, cursorHotSpot, CursorMode.Auto);
					break;
				default:
					Cursor.SetCursor (null, Vector2.zero, CursorMode.Auto);
					break;
				}
			}
		}
		
		/// <summary>
		/// Returns the hit point, or Vector3.zero when the ray is parallel to the plane or points
		/// away from it, so callers get the origin in those cases.
		/// </summary>
		public static Vector3 PlaneRayIntersection(Plane plane, Ray ray)
		{
			Vector3 position = Vector3.zero;
			
			//Intersection with plane, leaving out distance of ray.
			float distance;
			if (plane.Raycast(ray, out distance))
			{
				position = ray.GetPoint(distance);
			}
			else if(distance == 0)
			{
				Debug.Log("ray parallel to plane");
			}
			else
			{
				Debug.Log("ray is pointing in the opposite direction than the plane");
			}
			return position;
		}
		
		/// <summary>
		/// Both bounds are inclusive.
		/// </summary>
		private static bool Between(float value, float min, float max)
		{
			return value >= min && value <= max;
		}

		/// <summary>
		/// Arithmetic mean of the positions: (0,0,0) and (2,0,4) give (1,0,2); an empty list gives
		/// zero.
		/// </summary>
		private static Vector3 GetObjectsCenter(List<GameObject> objs)
		{
			Vector3 vec = Vector3.zero;
			if(objs.Count == 0)
			{
				return vec;
			}
			for(int i=0; i<objs.Count;++i)
			{
				vec += objs[i].transform.position;
			}
			
			return vec/objs.Count;
		}

		
		/// <summary>
		/// Returns the centre from the last SetAnchor call, without any offset.
		/// </summary>
		public Vector3 GetAnchorPosition()
		{
			return anchorPos;
		}
	}
}
