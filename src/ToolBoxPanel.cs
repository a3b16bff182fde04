/*
 * Draws the vertical toolbar on the left that chooses the editing state: select, or one of the
 * wall drawing and editing tools. curButton holds the highlighted tool: -1 for select and 0, 2, 3
 * or 4 for the wall buttons. OnDraw restyles one shared GUIStyle before each button so the active
 * tool stays in its pressed look. Clicking a button stores its index and either changes state
 * directly (select) or goes through buttonAction, which can first pick a default wall bundle and
 * then maps the index to a StateManager state name. Undo and Redo are passed on to CommandManager.
 */
using UnityEngine;

namespace Dranonor {
	public class ToolBoxPanel : GUIPanel {
		
		public static ToolBoxPanel Instance { get; private set; }

		private GUIStyle tBgStyle = new GUIStyle ();
		private GUIStyle dBgStyle = new GUIStyle ();
		private GUIStyle cBgStyle = new GUIStyle ();
		/// <summary>
		/// The three texture arrays are filled in parallel in Start, so index i in each belongs to
		/// the same button; index 5 is the select button.
		/// </summary>
		private GUIStyle[] buttonsStyle;
		/// <summary>
		/// A single style reused for every button; each GUI.Button call draws with its current
		/// textures before the next block changes them.
		/// </summary>
		private GUIStyle curButtonStyle = new GUIStyle();

		private Texture2D[] ButtonTextures;
		private Texture2D[] ButtonHoverTextures;
		private Texture2D[] ButtonDownTextures;
		private Texture2D[] images = new Texture2D[6];
		/// <summary>
		/// -1 means the select tool is active; 0, 2, 3 and 4 match the wall buttons.
		/// </summary>
		private int curButton = 0;
		void Awake () {
			Instance = this;
			panelWidth = 49; //default width
			panelHeight = 249; //default height
		}
		
		void Start () {
			tBgStyle.normal.background = Resources.Load<Texture2D>("GUI/ToolBoxPanel/LeftPanelBackTop_01");
			dBgStyle.normal.background = Resources.Load<Texture2D>("GUI/ToolBoxPanel/LeftPanelBackDown_01");
			cBgStyle.normal.background = Resources.Load<Texture2D>("GUI/ToolBoxPanel/LeftPanelBackBackGround_01");

			ButtonTextures = new Texture2D[6];
			ButtonDownTextures = new Texture2D[6];
			ButtonHoverTextures = new Texture2D[6];
			int n = 0;
			ButtonTextures[n] = Resources.Load<Texture2D>("GUI/ToolBoxPanel/PaintWallA_01");
			ButtonDownTextures[n] = Resources.Load<Texture2D>("GUI/ToolBoxPanel/PaintWallA_Down_01");
			ButtonHoverTextures[n] = Resources.Load<Texture2D>("GUI/ToolBoxPanel/PaintWallA_Hover_01");
			n++;
			ButtonTextures[n] = Resources.Load<Texture2D>("GUI/ToolBoxPanel/PaintWallD_01");
			ButtonDownTextures[n] = Resources.Load<Texture2D>("GUI/ToolBoxPanel/PaintWallD_Down_01");
			ButtonHoverTextures[n] = Resources.Load<Texture2D>("GUI/ToolBoxPanel/PaintWallD_Hover_01");
			n++;
			ButtonTextures[n] = Resources.Load<Texture2D>("GUI/ToolBoxPanel/PaintWallC_01");
			ButtonDownTextures[n] = Resources.Load<Texture2D>("GUI/ToolBoxPanel/PaintWallC_Down_01");
			ButtonHoverTextures[n] = Resources.Load<Texture2D>("GUI/ToolBoxPanel/PaintWallC_Hover_01");
			n++;
			ButtonTextures[n] = Resources.Load<Texture2D>("GUI/ToolBoxPanel/PaintAddStand_01");
			ButtonDownTextures[n] = Resources.Load<Texture2D>("GUI/ToolBoxPanel/PaintAddDown_01");
			ButtonHoverTextures[n] = Resources.Load<Texture2D>("GUI/ToolBoxPanel/PaintAddHover_01");
			n++;
			ButtonTextures[n] = Resources.Load<Texture2D>("GUI/ToolBoxPanel/PaintWallB_01");
			ButtonDownTextures[n] = Resources.Load<Texture2D>("GUI/ToolBoxPanel/PaintWallB_Down_01");
			ButtonHoverTextures[n] = Resources.Load<Texture2D>("GUI/ToolBoxPanel/PaintWallB_Hover_01");
			n++;
			ButtonTextures[n] = Resources.Load<Texture2D>("GUI/ToolBoxPanel/SelectFreeze_01");
			ButtonDownTextures[n] = Resources.Load<Texture2D>("GUI/ToolBoxPanel/SelectDown_01");
			ButtonHoverTextures[n] = Resources.Load<Texture2D>("GUI/ToolBoxPanel/SelectHover_01");


			images[0] = Resources.Load<Texture2D>("GUI/ToolBoxPanel/ForwardFreze_01");
			images[1] = Resources.Load<Texture2D>("GUI/ToolBoxPanel/ForwardStand_01");
			images[2] = Resources.Load<Texture2D>("GUI/ToolBoxPanel/ForwardHover_01");

			images[3] = Resources.Load<Texture2D>("GUI/ToolBoxPanel/BackFreze_01");
			images[4] = Resources.Load<Texture2D>("GUI/ToolBoxPanel/BackStand_01");
			images[5] = Resources.Load<Texture2D>("GUI/ToolBoxPanel/BackHover_01");
		}
		
		public override void CalculateRect () {
			// Rect
			rcPanel = new Rect ( 10, Screen.height / 2 - panelHeight / 2, panelWidth, panelHeight );
		}
		
		
		/// <summary>
		/// Changes only the highlight; no state change is made.
		/// </summary>
		public int CurrentStage {
			get { return curButton; }
			set { curButton = value; }
		}

		/// <summary>
		/// Changes the highlight and also switches state through buttonAction, just as a click on
		/// that button does.
		/// </summary>
		public int CurrentStageAndAction {
			get { return curButton; }
			set { 
				curButton = value;
				buttonAction(curButton);
			}
		}

	
		public override void OnDraw () {
			// Background height is 5 buttons on a 39 px pitch, 195 px, between the 6 px top and
			// bottom caps.
			int n = 5;
			int y = 0;
			GUI.Box (new Rect (0, y, 49, 6), string.Empty,tBgStyle);
			y+=6;
			int h = 39 * n;
			GUI.Box (new Rect (0, y, 49, h),string.Empty,cBgStyle);
			// The first button starts at y 15; the next ones are at 54, 93, 132 and 171, and the
			// bottom cap at 201.
			y+=9;

			// The active button uses its pressed texture for both normal and hover, so the pressed
			// look stays while the mouse is over it.
			if(curButton==-1){
				curButtonStyle.normal.background = ButtonDownTextures[5];
				curButtonStyle.hover.background = ButtonDownTextures[5];
			}else{
				curButtonStyle.normal.background = ButtonTextures[5];
				curButtonStyle.hover.background = ButtonHoverTextures[5];
			}
			
			curButtonStyle.active.background = ButtonDownTextures[5];
			if ( GUI.Button (new Rect (12, y, 25, 25), new GUIContent(string.Empty,Language.get("选择状态")), curButtonStyle)) {
				// Select changes state directly instead of going through buttonAction, whose
				// switch has no case for -1.
				curButton = -1;
				StateManager.Instance.ChangeState("SelectState");
	        }

			y+=39;
			if(curButton==0){
				curButtonStyle.normal.background = ButtonDownTextures[0];
				curButtonStyle.hover.background = ButtonDownTextures[0];
			}else{
				curButtonStyle.normal.background = ButtonTextures[0];
				curButtonStyle.hover.background = ButtonHoverTextures[0];
			}
			
			curButtonStyle.active.background = ButtonDownTextures[0];
			if ( GUI.Button (new Rect (12, y, 25, 25), new GUIContent(string.Empty,Language.get("画直线墙")), curButtonStyle)) {
				curButton = 0;
				buttonAction(curButton);
	        }
			
			y+=39;
			if(curButton==2){
				curButtonStyle.normal.background = ButtonDownTextures[2];
				curButtonStyle.hover.background = ButtonDownTextures[2];
			}else{
				curButtonStyle.normal.background = ButtonTextures[2];
				curButtonStyle.hover.background = ButtonHoverTextures[2];
			}
			
			curButtonStyle.active.background = ButtonDownTextures[2];
			if ( GUI.Button (new Rect (12, y, 25, 25), new GUIContent(string.Empty,Language.get("画矩形的墙")),curButtonStyle)) {
				curButton = 2;
				buttonAction(curButton);
	        }
			
			y+=39;
			if(curButton==3){
				curButtonStyle.normal.background = ButtonDownTextures[3];
				curButtonStyle.hover.background = ButtonDownTextures[3];
			}else{
				curButtonStyle.normal.background = ButtonTextures[3];
				curButtonStyle.hover.background = ButtonHoverTextures[3];
			}
			
			curButtonStyle.active.background = ButtonDownTextures[3];
			if ( GUI.Button (new Rect (12, y, 25, 25), new GUIContent(string.Empty,Language.get("给墙加点")),curButtonStyle)) {
				curButton = 3;
				buttonAction(curButton);
	        }
			
			y+=39;
			if(curButton==4){
				curButtonStyle.normal.background = ButtonDownTextures[4];
				curButtonStyle.hover.background = ButtonDownTextures[4];
			}else{
				curButtonStyle.normal.background = ButtonTextures[4];
				curButtonStyle.hover.background = ButtonHoverTextures[4];
			}
			
			curButtonStyle.active.background = ButtonDownTextures[4];
			if ( GUI.Button (new Rect (12, y, 25, 25), new GUIContent(string.Empty,Language.get("删除墙或点")),curButtonStyle)) {
				curButton = 4;
				buttonAction(curButton);
	        }

			y+=30;


			GUI.Box (new Rect (0, y, 49, 6), string.Empty, dBgStyle);
//			Tooltip

			TooltipPanel.Instance.ToolTip = GUI.tooltip.ToString ();
		}


		private void buttonAction(int curButton){
			// On a floor plan whose parent is the World, with neither wall bundle ID set on Brush,
			// the default prefab wall bundle is chosen, but only if BundleLibrary can find it.
			if((FloorPlan.current.ParentObject is World) && string.IsNullOrEmpty(Brush.WALL_PREFAB_BUNDLEID) && string.IsNullOrEmpty(Brush.WALL_MAT_BUNDLEID)){
				if(BundleLibrary.Instance.FindBundleObj(PrefabWall.DefaultPrefabWallBundleID)!=null){
					Brush.WALL_PREFAB_BUNDLEID = PrefabWall.DefaultPrefabWallBundleID;
				}
			}
			// Any index without a case, such as -1, leaves the state unchanged.
			switch(curButton){
			case 0:
				StateManager.Instance.ChangeState("DrawNormalWallState");
				break;
			case 1:
				StateManager.Instance.ChangeState("DrawClosedWallState");
				break;
			case 2:
				StateManager.Instance.ChangeState("DrawRectWallState");
				break;
			case 3:
				StateManager.Instance.ChangeState("InsertCornerState");
				break;
			case 4:
				StateManager.Instance.ChangeState("DelWallState");
				break;
			}
		}
		
		
		public void Undo () {
			CommandManager.Instance.Undo();
		}
		
		
		public void Redo () {
			CommandManager.Instance.Redo();
		}
		
	}
	
}
