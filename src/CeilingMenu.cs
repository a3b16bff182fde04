/*
 * Context menu for a selected ceiling that edits its texture tiling (block size, offset, rotation)
 * and its height through a parameter panel. Init picks the Chinese or English panel from
 * Language.language, finds that panel's input fields and wires each one to a handler that writes
 * the parsed number straight onto the ceiling, rebuilding the room when size or height changes.
 * Show and OnParam take a snapshot of the ceiling's values. When the panel toggle is turned off,
 * AcceptModify compares the live values with that snapshot and, if any differ, records one
 * undoable CmdFloorParam holding the old values. The snapshot therefore has to be taken before
 * editing starts, which OnParam does as the panel opens.
 */
using UnityEngine;

using UnityEngine.UI;

using UnityEngine.EventSystems;



namespace Dranonor

{
    public class CeilingMenu : BaseMenu
    {
        
        public GameObject panelParam_cn;
        public GameObject panelParam_en;
        /// <summary>
        /// Set in Init to whichever language panel applies; every lookup and listener below works
        /// on this one.
        /// </summary>
        public GameObject panelParam;
        public Toggle toggleParam;
        /// <summary>
        /// Reassigned in Init from the children of panelParam, so any inspector value is replaced.
        /// </summary>
        public InputField txtTexW;
        public InputField txtTexH;
        public InputField txtOffX;
        public InputField txtOffY;
        public InputField txtAbove;
        public InputField txtRot;

        /// <summary>
        /// Ceiling being edited; set by Show when the menu opens and cleared when it closes.
        /// </summary>
        private Ceiling ceiling = null;

        /// <summary>
        /// Values captured before editing. AcceptModify compares them with the ceiling's live state
        /// and hands them to the undo command.
        /// </summary>
        private Vector2 oldGridSize;
        private Vector2 oldGridOffset;
        private float oldAboveHeight;
        private float oldRotAngle;
        /// <summary>
        /// Captured with the rest and passed to the command, but NeedUpdate does not compare it.
        /// </summary>
        private bool oldShow = false;

        protected override void Init()
        {
            base.Init();

            menuTag = "Ceiling";
            // pannel param
            if (Language.language == "cn")
            {
                panelParam = panelParam_cn;
            }
            else
            {
                panelParam = panelParam_en;
            }
            // Each path such as "txt_texW/input" must match the panel hierarchy; if Find returns
            // null, the GetComponent call throws.
            txtTexW = panelParam.transform.Find("txt_texW/input").GetComponent<InputField>();
            txtTexH = panelParam.transform.Find("txt_texH/input").GetComponent<InputField>();
            txtOffX = panelParam.transform.Find("txt_offX/input").GetComponent<InputField>();
            txtOffY = panelParam.transform.Find("txt_offY/input").GetComponent<InputField>();
            txtAbove = panelParam.transform.Find("txt_above/input").GetComponent<InputField>();
            txtRot = panelParam.transform.Find("txt_rot/input").GetComponent<InputField>();
            // onValueChange fires on every keystroke, so the ceiling follows the typing live. Text
            // that does not parse, such as a lone "-", is ignored by the handlers.
            txtTexH.onValueChange.AddListener(OnChangeTextureHeight);
            txtTexW.onValueChange.AddListener(OnChangeTextureWidth);
            txtOffX.onValueChange.AddListener(OnChangeOffsetX);
            txtOffY.onValueChange.AddListener(OnChangeOffsetY);
            txtAbove.onValueChange.AddListener(OnChangeAbove);
            txtRot.onValueChange.AddListener(OnChangeRotation);
        }

        // Use this for initialization
        void Start()
        {
            panelParam.SetActive(false);
        }

        /// <summary>
        /// Closes any open parameter panel before the target changes. Returns the requested flag as
        /// given, whether or not a Ceiling was found.
        /// </summary>
        public override bool Show(bool show, GameObject obj)
        {
            base.Show(show, obj);
            CloseParamPanel();
            if (show)
            {
                ceiling = obj.GetComponent<Ceiling>();
                if (ceiling == null)
                {
                    Debug.Log("ceiling == null");
                }

                // store old Param
                oldGridSize = ceiling.BlockSize;
                // This baseline also covers edits made before the panel is first opened; OnParam
                // refreshes it.
                oldGridOffset = ceiling.BlockOffset;
                oldAboveHeight = ceiling.Height;
                oldRotAngle = ceiling.BlockAngle;
                oldShow = ceiling.StateShow;
            }
            else
            {
                ceiling = null;
            }
            return show;
        }

        /// <summary>
        /// Places the menu where the mouse ray meets a horizontal plane at ceiling height above the
        /// room centre. Example: centre y 0 and Height 2.8 give a plane at y = 2.8. If the ray is
        /// parallel to the plane or points away from it, Raycast fails and the raised centre is
        /// returned.
        /// </summary>
        public override Vector3 GetWorldPos()
        {
            if (ceiling == null)
                return base.GetWorldPos();

            Vector3 pos = ceiling.GetRoom().Center;
            pos.y += ceiling.Height;
            Plane p = new Plane(Vector3.up, pos);
            Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
            float enter;
            var worldPos = pos;
            if (p.Raycast(r, out enter))
            {
                worldPos = r.GetPoint(enter);
            }
            return worldPos;
        }

        /// <summary>
        /// Turns the toggle off rather than hiding the panel, so the panel and the toggle state
        /// stay in step.
        /// </summary>
        private void CloseParamPanel()
        {
            if (panelParam.activeSelf)
            {
                toggleParam.isOn = false;
            }
        }
        /// <summary>
        /// Groups the change as one undo step. The edits are already on the ceiling, so the command
        /// receives only the old values.
        /// </summary>
        private void AcceptModify()
        {
            if (ceiling == null)
                return;

            if (NeedUpdate())
            {
                // Uses the same group name and command class as FloorMenu.
                CommandManager.Instance.Begin("floorParam");
                CommandManager.Instance.Push(new CmdFloorParam(ceiling, oldGridSize, oldGridOffset, oldAboveHeight, oldRotAngle, oldShow));
                CommandManager.Instance.Commit();
            }
                
        }

        private bool NeedUpdate()
        {
            // Exact float comparison, so any difference counts. Toggling visibility alone records
            // nothing here.
            if (oldGridSize != ceiling.BlockSize
                || oldGridOffset != ceiling.BlockOffset
                || oldAboveHeight != ceiling.Height
				|| oldRotAngle != ceiling.BlockAngle
				)
                return true;

            return false;
        }

        #region listener
        public void OnParam(Toggle toggle)
        {
            
            // Setting each field's text can raise its value-change handler, which writes the
            // parsed two-decimal value back to the ceiling.
            if (toggle.isOn)
            {
                panelParam.SetActive(true);
				oldGridSize = ceiling.BlockSize;
				txtTexW.text = oldGridSize.x.ToString("F2");
				txtTexH.text = oldGridSize.y.ToString("F2");
                oldGridOffset = ceiling.BlockOffset;
                txtOffX.text = oldGridOffset.x.ToString("F2");
                txtOffY.text = oldGridOffset.y.ToString("F2");
                oldAboveHeight = ceiling.Height;
                txtAbove.text = oldAboveHeight.ToString("F2");
				oldRotAngle = ceiling.BlockAngle;
				txtRot.text = oldRotAngle.ToString("F2");
            }
            else
            {
                // Commits before the panel is hidden; the hiding is deferred to the end of the
                // frame.
                AcceptModify();
                StartCoroutine(ClosePanelOnEndFrame(panelParam));
            }
        }

        public void OnHide()
        {
            CloseParamPanel();

            // Flips visibility directly, outside the command history.
            ceiling.StateShow = !ceiling.StateShow;
        }
        #endregion

        //=============================================
        #region input

        private void OnChangeTextureWidth(string input)
        {
            // Skipping empty text lets the user clear a field before typing without changing the
            // ceiling.
            if (string.IsNullOrEmpty(input))
                return;
            float width;
            if(float.TryParse(input, out width))
            {
                // Vector2 is a struct, so the copy is changed and assigned back; only x is
                // replaced.
                Vector2 oldSize = ceiling.BlockSize;
                oldSize.x = width;
                ceiling.BlockSize = oldSize;
                // Size and height changes rebuild the room; the offset and rotation handlers do
                // not call Build.
                ceiling.GetRoom().Build();
            }
        }
        private void OnChangeTextureHeight(string input)
        {
            if (string.IsNullOrEmpty(input))
                return;
            float height;
            if(float.TryParse(input, out height))
            {
                Vector2 oldSize = ceiling.BlockSize;
                oldSize.y = height;
                ceiling.BlockSize = oldSize;
                ceiling.GetRoom().Build();
            }
        }
        private void OnChangeOffsetX(string input)
        {
            if (string.IsNullOrEmpty(input))
                return;
            float offX;
            if (float.TryParse(input, out offX))
            {
                Vector2 oldOffset = ceiling.BlockOffset;
                oldOffset.x = offX;
                ceiling.BlockOffset = oldOffset;
            }
        }
        private void OnChangeOffsetY(string input)
        {
            if (string.IsNullOrEmpty(input))
                return;
            float offY;
            if (float.TryParse(input, out offY))
            {
                Vector2 oldOffset = ceiling.BlockOffset;
                oldOffset.y = offY;
                ceiling.BlockOffset = oldOffset;
            }
        }
        private void OnChangeAbove(string input)
        {
            if (string.IsNullOrEmpty(input))
                return;
            float height;
            if(float.TryParse(input, out height))
            {
                ceiling.Height = height;
                ceiling.GetRoom().Build();
            }
        }
        private void OnChangeRotation(string input)
        {
            if (string.IsNullOrEmpty(input))
                return;
            float angle;
            if(float.TryParse(input, out angle))
            {
                ceiling.BlockAngle = angle;
            }
        }
        #endregion
    }
}
