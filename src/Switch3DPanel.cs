/*
 * Switches the main camera between a perspective 3D view and an orthographic top-down view, and
 * frames the camera on the current selection or scene object. The toggle can come from the panel's
 * button, from the Space key in Update, or from the Toggle3D setter. All three paths end in
 * ChangeToggle, which changes the projection, refits the camera, shows or hides floor plans, and
 * raises OnChanged. FitCamera uses the same framing rules on demand, from the second button or the
 * F key, without changing the projection.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dranonor {
	public class Switch3DPanel : GUIPanel {
	
		public delegate void Change3DDelegate ( bool d );
		private GUIStyle[] buttons = new GUIStyle[2];//切换
	
		public event Change3DDelegate OnChanged;
		
		public static Switch3DPanel Instance { get; private set; }
		
		private GUIStyle fitButtonStyle = new GUIStyle();

		private string[] buttonNames;
		private Rect changeView;
		private Rect fitView;
		
		void Awake () {
			// Three tooltip texts in order: switch to 3D, switch to 2D, and focus; OnDraw passes
			// them through Language.get again.
			buttonNames = new string[] { Language.get("看三维(空格键)"), Language.get("看二维(空格键)"), Language.get("聚焦物体(快捷键F)") };
			Instance = this;
	        buttons [0] = new GUIStyle();       
	        buttons [1] = new GUIStyle();
			
			fitButtonStyle.normal.background = Resources.Load<Texture2D>("GUI/Buttons/MainMenuTop_TheAdaptive_01");
			fitButtonStyle.hover.background = Resources.Load<Texture2D>("GUI/Buttons/MainMenuTop_TheAdaptive_Hover_01");
			fitButtonStyle.active.background = fitButtonStyle.normal.background;

			int w = fitButtonStyle.normal.background.width;
			int h = fitButtonStyle.normal.background.height;

			panelWidth = 110; //default width
			panelHeight = 110+h; //default height

			// Main toggle button, a 70 px square (panelWidth minus 40) placed 30 px from the left
			// and 10 px from the top.
			changeView = new Rect(30,10,panelWidth-40,panelWidth-40);
			// Fit button sits just below the square at y 100, centred using the texture width;
			// e.g. w 30 gives x (110-30+10)/2+8 = 53.
			fitView = new Rect((panelWidth-w+10)/2f+8,panelWidth-10,w,h);
		}
		
		void Start () {
			ChangeToggle ();
		}

		public override void CalculateRect () {
			// Y sits just below MainPanel when it exists, otherwise at 80.
			var posy = 80;
			if(MainPanel.Instance){
				posy = MainPanel.Instance.PanelHeight;
			}

			// Right-anchored: the panel leaves room for CatalogPanel's width while that panel is
			// active, else a 5 px margin; e.g. screen width 1920 with no catalog gives x
			// 1920-5-110 = 1805.
			var posx = CatalogPanel.Instance == null || !CatalogPanel.Instance.gameObject.activeSelf ? 5 : CatalogPanel.Instance.PanelWidth;
			posx = Screen.width - posx-panelWidth;
			rcPanel = new Rect ( posx, posy, panelWidth, panelHeight );
		}

		public bool Toggle3D {
			get { 
				return toggle3D;
			}
			set {
				// ChangeToggle runs only on a real change, so setting the current value again does
				// not refit the camera.
				if ( toggle3D != value ) {
					toggle3D = value;
					ChangeToggle ();
				}
			}
		}
		
		private bool toggle3D = true;
		
        public override bool isPointOver(Vector2 point) {
        	// A fully faded panel never captures the mouse, and only the two button rects count as
        	// hits, so clicks elsewhere in the panel rect pass through.
        	if(fadeValue <= 0){
        		return false;
        	}
        	Vector2 pos = GuiToPanelPoint(point);
            return changeView.Contains( pos ) || fitView.Contains( pos );
        }

		public override void OnDraw () {
			
			// Hint text names the mode the button will switch to, not the current one.
			string message = toggle3D ? Language.get ( buttonNames[1] ) : Language.get ( buttonNames[0] );
			var lastToggle = toggle3D;
	        if ( GUI.Button ( changeView, new GUIContent ( string.Empty, message ), toggle3D ? buttons [0] : buttons [1] ) ) {
	            toggle3D = !toggle3D;
	        }
	        
	        // Comparing with the value from before the button call makes ChangeToggle run once,
	        // and only on the frame of the click.
	        if ( toggle3D != lastToggle ) {
	        	ChangeToggle ();
	        }
	        
	        
	        if ( GUI.Button ( fitView, new GUIContent ( string.Empty, Language.get ( buttonNames[2] ) ), fitButtonStyle ) ) {
				FitCamera ();
		    }
//			Tooltip
			TooltipPanel.Instance.ToolTip = GUI.tooltip.ToString ();
		}
		
		//聚焦 （F）
		public void FitCamera () {
			FitCamera (2.5f);
		}
		/// <summary>
		/// punch is passed to PunchDistance after framing; the parameterless overload uses 2.5.
		/// </summary>
		public void FitCamera (float punch) {
			OrbitCamera cameraOrbit = OrbitCamera.Instance;
			if ( toggle3D ) {
				cameraOrbit.defaultRadius = 10;
				// A non-empty selection is framed by its bounds; otherwise the object from
				// FindCurrentObject is framed.
				if(Selector.Instance.SelectedList.Count > 0){
					cameraOrbit.FitBestView(Selector.Instance.CalculateSelectedBounds(), new Vector3(-0.6f,1.2f,-0.8f));
				}else{
					cameraOrbit.FitBestView ( FindCurrentObject (), new Vector3(-0.6f,1.2f,-0.8f) );
				}
			}
			else {
				cameraOrbit.defaultRadius = 10;
				if(Selector.Instance.SelectedList.Count > 0){
					cameraOrbit.FitBestView(Selector.Instance.CalculateSelectedBounds(), new Vector3(0,1,0));
				}else{
					BaseObject baseObject = FindCurrentObject().GetComponent<BaseObject>();
					// A World target in 2D is framed on the building root when any Building
					// exists, else on a radius of 20 around the origin.
					if(baseObject.CompareTag("World")){
						List<Building> buildList = ObjectManager.Instance.FindAllObjectByType<Building> ();
						if(buildList.Count > 0){
							cameraOrbit.FitBestView ( World.current.buildingRoot, Vector3.up );
						}else{
							cameraOrbit.FitBestView (Vector3.zero,20,Vector3.up);
						}
					}else{
						cameraOrbit.FitBestView ( FindCurrentObject (), new Vector3(0,1,0) );
					}
				}
				
			}
			cameraOrbit.PunchDistance(punch);
		}
		
		void Update () {
			// Hotkeys are ignored while the mouse is over any GUI panel.
			if(!GUIManager.Instance.isMouseOverAny()){
				if (Input.GetKeyDown(KeyCode.F)) {
					FitCamera ();
				}
				if ( Input.GetKeyDown (KeyCode.Space) ) {
					toggle3D = !toggle3D;
					ChangeToggle ();
				}
			}
		}
		
		GameObject FindCurrentObject () {
			// An inner floor plan is framed itself; a floor plan that is not inner falls back to
			// the world; with no floor plan, the current building is used if there is one, else
			// the world.
			if (FloorPlan.current != null) {
				if (FloorPlan.current.IsInner) {
					return FloorPlan.current.gameObject;
				}
				else {
					return World.current.gameObject;
				}
			}
			else if ( Building.current != null ) {
				return Building.current.gameObject;
			}
			else {
				return World.current.gameObject;
			}
		}
		
		
		public void ChangeToggle () {
			
			OrbitCamera cameraOrbit = Camera.main.GetComponent<OrbitCamera>();
			if ( cameraOrbit ) {
				// Each branch acts only when the camera projection disagrees with toggle3D, so a
				// repeated call leaves the camera alone but still raises OnChanged.
				if ( toggle3D && cameraOrbit.cam.orthographic ) {
					cameraOrbit.cam.orthographic = false;
					cameraOrbit.pitchLimit = new Vector2(2,65);
					
					if(Selector.Instance.SelectedList.Count > 0){
						cameraOrbit.FitBestView(Selector.Instance.CalculateSelectedBounds(), new Vector3(-1,1.5f,-1.5f));
					}else{
						cameraOrbit.FitBestView ( FindCurrentObject (), new Vector3(-1,1.5f,-1.5f) );
					}
					cameraOrbit.PunchDistance(2.5f);
					if( FloorPlan.current && FloorPlan.current.IsInner ){
						FloorPlan fp = FloorPlan.current;
						Building parent = fp.ParentObject as Building;
						// In 3D, the parent building hides the storeys above the current inner
						// floor plan and keeps the ones below it.
						parent.HideAboveAndKeepBelowFloorPlan(fp);
					}
				}
				
				
				
				if ( !toggle3D && !cameraOrbit.cam.orthographic ) {
					cameraOrbit.cam.orthographic = true;
					cameraOrbit.defaultRadius = 10;
					
					if(Selector.Instance.SelectedList.Count > 0){
						cameraOrbit.FitBestView(Selector.Instance.CalculateSelectedBounds(),new Vector3(0,1,0));
					}else{
						cameraOrbit.FitBestView ( FindCurrentObject (), new Vector3(0,1,0) );
					}
					cameraOrbit.PunchDistance(5.5f);
					// Orthographic size is half the distance after the punch; e.g. distance 20
					// gives size 10, which is half the visible height.
					cameraOrbit.cam.orthographicSize = cameraOrbit.distance / 2.0f;
					
					if( FloorPlan.current && FloorPlan.current.IsInner ){
						FloorPlan fp = FloorPlan.current;
						Building parent = fp.ParentObject as Building;
						FloorPlan prevPlan = parent.FindPrevPlan(fp);
						// In 2D, every plan of the building except the current one and the one
						// before it is hidden, and that previous plan is shown as a reference.
						for(int i = 0; i < parent.planList.Count; i++){
							FloorPlan cur = parent.planList[i];
							if(cur.ID == fp.ID){
								continue;
							}
							if(prevPlan != null && cur.ID == prevPlan.ID){
								continue;
							}
							cur.SetShowMode(FloorPlan.ShowMode.Hide);
						}
						if(prevPlan!=null){
							prevPlan.SetShowMode(FloorPlan.ShowMode.Reference);	
						}
					}
				}

			}
			
			if ( OnChanged != null ) {
				OnChanged ( toggle3D );
			}
			
		}
	
	}
	
}
