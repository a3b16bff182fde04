/*
 * Draws hover tooltips and two persistent text labels next to the mouse, over a panel that covers
 * the whole screen but never takes mouse input. Other panels offer their GUI.tooltip through the
 * ToolTip setter on each GUI pass. The setter keeps only the first non-empty value until DrawGUI
 * shows it and clears it. LockTooltip forces a text that those setters cannot replace until the
 * next DrawGUI. Description and PlacemarkDescription stay on screen until a caller clears them.
 */
using UnityEngine;

namespace Dranonor {

	public class TooltipPanel : GUIPanel {
		
		public static TooltipPanel Instance { get; private set; }
		private GUIStyle tooltipStyle = new GUIStyle ();
		private string tooltip = string.Empty;
		private string description = string.Empty;
		private string placemarkDescription = string.Empty;
		private float x;
		private float y;
		
		/// <summary>
		/// Set by LockTooltip and cleared at the end of each DrawGUI, so a locked tip lasts for a
		/// single draw.
		/// </summary>
		private bool isLock = false;
			
		
		void Awake () {
			Instance = this;
			panelWidth = Screen.width; //default width
			panelHeight = Screen.height; //default height
		}
		
		void Start () {
			//tooltip bg.png
			Texture2D texBg = Resources.Load<Texture2D>("GUI/Background/OutSaveBakGround");
			tooltipStyle.normal.background = texBg;
			tooltipStyle.border.top = 2;
			tooltipStyle.border.bottom = 2;
			tooltipStyle.border.left = 2;
			tooltipStyle.border.right = 2;
			tooltipStyle.alignment = TextAnchor.MiddleCenter;
		}
		
		public override void CalculateRect () {
			// Rect
			panelWidth = Screen.width; //default width
			panelHeight = Screen.height; //default height
			rcPanel = new Rect ( 0, 0, panelWidth, panelHeight );
		}
		
		
		public string ToolTip { 
			get { return tooltip; } 
			set { 
				// Only the first non-empty value accepted after a draw sticks; empty values, and
				// any value sent while locked or while a tip is already waiting, are ignored.
				if ( tooltip.Equals ( string.Empty ) && !value.Equals ( string.Empty ) && !isLock ) {
					tooltip = value;
				}
			} }
			
			public void LockTooltip(string tips){
				if(!tips.Equals(string.Empty)){
					tooltip = tips;
					isLock = true;
				}
			}
			
			public string Description
			{
				get{ return description; }
				set{ description = value; }
			}
			
			public string PlacemarkDescription {
				get{ return placemarkDescription; }
				set{ placemarkDescription = value; }
			}
	        public override bool isPointOver(Vector2 point) {
	            return false;//不捕获鼠标事件
	        }
			
			public override void DrawGUI () {

				// Depth -99 puts these labels in front of GUI drawn at higher depths.
				GUI.depth = -99;
				
				if(!tooltip.Equals(string.Empty))
				{
					Vector2 pos = Event.current.mousePosition;
					
					Vector2 tooltipLabelSize = tooltipStyle.CalcSize ( new GUIContent ( tooltip.ToString () ) );
					
					// Centred horizontally on the mouse and one label height below it; e.g. a size
					// of 80x20 at mouse (500,300) gives a rect at (460,320) of 86x26.
					x = pos.x - tooltipLabelSize.x*0.5f;
					y = pos.y + tooltipLabelSize.y;
					
					GUI.Label ( new Rect ( x, y, tooltipLabelSize.x + 6, tooltipLabelSize.y + 6 ), tooltip, tooltipStyle );
							
					// The tooltip is cleared after drawing, so it shows only while some panel
					// keeps setting it on each pass.
					tooltip = string.Empty;
				}
			
				if(description!=null && !description.Equals(string.Empty))
				{
					Vector2 pos = Event.current.mousePosition;
					
					Vector2 actionLabelSize = tooltipStyle.CalcSize ( new GUIContent ( description.ToString () ) );
					
					x = pos.x - actionLabelSize.x*0.5f;
					y = pos.y + actionLabelSize.y;
					
					GUI.Label ( new Rect ( x, y, actionLabelSize.x + 6, actionLabelSize.y + 6 ), description, tooltipStyle );
				}
				
				if(placemarkDescription != null&&placemarkDescription!=string.Empty)
				{
					Vector2 pos = Event.current.mousePosition;

					Vector2 placemarkLabelSize = tooltipStyle.CalcSize ( new GUIContent ( placemarkDescription.ToString () ) );
					
					x = pos.x -placemarkLabelSize.x*0.5f;
					y = pos.y + placemarkLabelSize.y;

					GUI.Label ( new Rect ( x, y, placemarkLabelSize.x + 6, placemarkLabelSize.y + 6 ), placemarkDescription, tooltipStyle );
				}
				
				isLock = false;
			}
	}

}
