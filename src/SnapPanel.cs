/*
 * Draws a small slider panel that sets the grid step used to snap positions on the floor plane,
 * and keeps the step between sessions. Awake registers the single Instance and the default size,
 * and Start loads saved values and textures. On each GUI pass, DrawGUI reads the slider value
 * (0–60), shows it as a filled bar and a number, and turns it into blockSnap. SnapPosition then
 * rounds x and z down to multiples of blockSnap, and OnApplicationQuit writes the values back to
 * PlayerPrefs.
 */
using UnityEngine;

namespace Dranonor {
	public class SnapPanel : GUIPanel {
		public static SnapPanel Instance { get; private set; }

		private GUIStyle[] imageGui4Style;
		
		private GUIStyle sliderStyle = new GUIStyle ();
		private GUIStyle thumbStyle = new GUIStyle ();
		private GUIStyle greedStyle = new GUIStyle ();
		private GUIStyle labelStyle;
		private GUIStyle labelImageStyle;

		private float blockSnap;
		/// <summary>
		/// Slider value in the range 0–60; blockSnap is always recomputed from it as blockSnapGUI *
		/// 0.01.
		/// </summary>
		private float blockSnapGUI;
		private float angleSnap = 5.0f;
		/// <summary>
		/// When false, DrawGUI draws nothing and blockSnap stops being updated from the slider.
		/// </summary>
		private bool activateSnapPanel = true;
		void Awake () {
			Instance = this;
			panelWidth = 115;//default width
			panelHeight = 45;//default height
		}
		
		void Start () {
			
			// Each saved value is read only if its key exists, so the field defaults stay in place
			// on first run.
			if(PlayerPrefs.HasKey("SnapPnael_blockSnap")){
				blockSnap = PlayerPrefs.GetFloat("SnapPnael_blockSnap");
			}
			
			if(PlayerPrefs.HasKey("SnapPnael_blockSnapGUI")){
				blockSnapGUI = PlayerPrefs.GetFloat("SnapPnael_blockSnapGUI");
			}

			if(PlayerPrefs.HasKey("SnapPnael_angleSnap")){
				angleSnap = PlayerPrefs.GetFloat("SnapPnael_angleSnap");
			}

			greedStyle.normal.background = Resources.Load<Texture2D> ("GUI/SnapPanel/TheAdsorptionGreen");
			sliderStyle.normal.background = Resources.Load<Texture2D> ("GUI/SnapPanel/TheAdsorptionWhite");
			thumbStyle.normal.background = Resources.Load<Texture2D> ("GUI/SnapPanel/TheAdsorptionPoint_01");
			thumbStyle.hover.background = Resources.Load<Texture2D> ("GUI/SnapPanel/TheAdsorptionPoint_Hover_01");
			thumbStyle.fixedWidth = 8;
			thumbStyle.fixedHeight = 15;

			labelImageStyle = new GUIStyle();
			if (Language.language.Equals ("en")) {
				labelImageStyle.normal.background = Resources.Load<Texture2D> ("GUI/SnapPanel/TheAdsorptionTex_en");
			} else {
				labelImageStyle.normal.background = Resources.Load<Texture2D> ("GUI/SnapPanel/TheAdsorptionTex");
			}

			labelStyle = new GUIStyle();
			labelStyle.normal.textColor = Color.green;

		}

		void OnApplicationQuit(){
			PlayerPrefs.SetFloat("SnapPnael_blockSnap",blockSnap);
			PlayerPrefs.SetFloat("SnapPnael_angleSnap",angleSnap);
			PlayerPrefs.SetFloat("SnapPnael_blockSnapGUI",blockSnapGUI);
		}
		
		public float BlockSnap { get { return blockSnap; } }
		
		public void SetBlocknabled(bool bl){
				activateSnapPanel = bl;

		}
		public override void CalculateRect () {
			// Rect
			rcPanel = new Rect ( 30, Screen.height - panelHeight - 10, panelWidth, panelHeight );
		}
		
		public override void DrawGUI ( ) {
			if(activateSnapPanel){
				float posX = 20;
				float posY = 20;

				GUIStyle styleNone = new GUIStyle();
				styleNone.normal.background = null;

				Rect sliderRect = new Rect(posX,posY+8,93,20);
				Rect labelRect = new Rect(0,posY+6,50,20);

				GUI.Label(new Rect(1,7,labelImageStyle.normal.background.width,17), string.Empty, labelImageStyle);
				GUI.Box (new Rect (posX,posY+15,93,3), string.Empty, sliderStyle);
				float w = 93;
				// Green fill length scales with the slider, e.g. blockSnapGUI 30 gives 93 * 0.5 =
				// 46.5 px of the 93 px track.
				w = float.Parse((93*(blockSnapGUI/60)).ToString());
				GUI.Box (new Rect (posX,posY+15,w,3), string.Empty, greedStyle);
				blockSnapGUI = GUI.HorizontalSlider(sliderRect,blockSnapGUI,0,60,styleNone,thumbStyle);
				
				// The same number is drawn twice: a green copy shifted by (1,2) first, then the
				// default label on top of it.
				GUI.Label(new Rect(labelRect.x+1,labelRect.y+2,labelRect.width,labelRect.height), ((int)blockSnapGUI).ToString(),labelStyle);
				GUI.Label(labelRect,((int)blockSnapGUI).ToString());
				
				// Slider 25 becomes a grid step of 0.25 world units.
				blockSnap = blockSnapGUI*0.01f;
//				Tooltip
				TooltipPanel.Instance.ToolTip = GUI.tooltip.ToString ();
			}
		}
		
		void ChangeToggle () {
			
		}
		
		public Vector3 SnapPosition ( Vector3 pos ) {
			// A step below 0.001, which includes the slider at 0, turns snapping off and returns
			// the input unchanged.
			if (blockSnap < 0.001f) return pos;
			
			// Floor rounds toward negative infinity, not to the nearest cell: with step 0.25, x
			// 1.3 gives floor(5.2) = 5, so 1.25, and x -0.1 gives -1, so -0.25.
			float x = Mathf.Floor( pos.x / blockSnap );
			float y = pos.y;
			float z = Mathf.Floor( pos.z / blockSnap );
			return new Vector3( x * blockSnap, y, z * blockSnap );
		}
		
	}
	
}
