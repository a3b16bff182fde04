/*
 * Context menu for a selected floor that edits its room's name and UserID along with the floor's
 * texture tiling (block size, offset, rotation) and height. Init picks the Chinese or English
 * panel and wires its fields to handlers that change the floor or room immediately; size and
 * height changes rebuild the room. OnParam takes a snapshot of the values and fills the fields as
 * the panel opens. When the panel closes, AcceptModify compares the live values with the snapshot
 * and, on any difference, pushes a CmdRoomParam and a CmdFloorParam in one undo group. A UserID is
 * accepted only when it is blank, unused, or already this room's own.
 */
using UnityEngine;

using UnityEngine.UI;

using UnityEngine.EventSystems;



namespace Dranonor

{
    public class FloorMenu : BaseMenu
    {
        
        public GameObject panelParam_cn;
        public GameObject panelParam_en;
        /// <summary>
        /// Set in Init to the panel matching Language.language; all field lookups use it.
        /// </summary>
        public GameObject panelParam;
        public Toggle toggleParam;
        public InputField txtUserID;
        public InputField txtName;
        public InputField txtTexW;
        public InputField txtTexH;
        public InputField txtOffX;
        public InputField txtOffY;
        public InputField txtAbove;
        public InputField txtRot;
        
        private Floor floor = null;
        
        /// <summary>
        /// Set only in OnParam, from the room's current UserID.
        /// </summary>
        private string oldUserID;
        private string oldName;
        private Vector2 oldGridSize;
        private Vector2 oldGridOffset;
        private float oldAboveHeight;
        private float oldRotAngle;
        /// <summary>
        /// Captured with the other values and passed to CmdFloorParam, but NeedUpdate does not
        /// compare it.
        /// </summary>
        private bool oldShow = false;

        protected override void Init()
        {
            base.Init();

            menuTag = "Floor";
            // pannel param
            if (Language.language == "cn")
            {
                panelParam = panelParam_cn;
            }
            else
            {
                panelParam = panelParam_en;
            }
            txtUserID = panelParam.transform.FindChild("txt_userID/input").GetComponent<InputField>();
            txtName = panelParam.transform.Find("txt_name/input").GetComponent<InputField>();
            txtTexW = panelParam.transform.Find("txt_texW/input").GetComponent<InputField>();
            txtTexH = panelParam.transform.Find("txt_texH/input").GetComponent<InputField>();
            txtOffX = panelParam.transform.Find("txt_offX/input").GetComponent<InputField>();
            txtOffY = panelParam.transform.Find("txt_offY/input").GetComponent<InputField>();
            txtAbove = panelParam.transform.Find("txt_above/input").GetComponent<InputField>();
            txtRot = panelParam.transform.Find("txt_rot/input").GetComponent<InputField>();
            // UserID is checked for duplicates once, when editing ends. The other fields react on
            // every keystroke.
            txtUserID.onEndEdit.AddListener(OnUserIDChange);
            txtName.onValueChange.AddListener(OnChangeName);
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
        /// Closes the panel before the target changes. Returns the requested flag even when no
        /// Floor is found.
        /// </summary>
        public override bool Show(bool show, GameObject obj)
        {
            base.Show(show, obj);
            CloseParamPanel();
            if (show)
            {
                floor = obj.GetComponent<Floor>();
                if (floor == null)
                {
                    Debug.Log("floor == null");
                }

                // store old Param
                oldName = floor.GetRoom().name;
                oldGridSize = floor.BlockSize;
                oldGridOffset = floor.BlockOffset;
                oldAboveHeight = floor.Height;
                oldRotAngle = floor.BlockAngle;
                oldShow = floor.StateShow;
            }
            else
            {
                floor = null;
            }
            return show;
        }

        /// <summary>
        /// Places the menu where the mouse ray crosses a horizontal plane at floor height above the
        /// room centre. If the ray misses, for example because it is parallel to the plane, the
        /// raised centre is used instead.
        /// </summary>
        public override Vector3 GetWorldPos()
        {
            if (floor == null)
                return base.GetWorldPos();

            Vector3 pos = floor.GetRoom().Center;
            pos.y += floor.Height;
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

        private void CloseParamPanel()
        {
            if (panelParam.activeSelf)
            {
                toggleParam.isOn = false;
            }
        }
        /// <summary>
        /// The edits are already applied, so the commands receive only the old values.
        /// </summary>
        private void AcceptModify()
        {
            if (floor == null)
                return;

            if (NeedUpdate())
            {
                CommandManager.Instance.Begin("floorParam");
                // The room command carries the old name and is pushed before the floor command in
                // the same group.
                CommandManager.Instance.Push(new CmdRoomParam(floor.GetRoom(), oldName));
                CommandManager.Instance.Push(new CmdFloorParam(floor, oldGridSize, oldGridOffset, oldAboveHeight, oldRotAngle, oldShow));
                CommandManager.Instance.Commit();
            }
                
        }

        /// <summary>
        /// True when the UserID, name, size, offset, height or angle differs from the snapshot.
        /// Floats and vectors are compared exactly.
        /// </summary>
        private bool NeedUpdate()
        {
            if (oldUserID != floor.GetRoom().UserID
                || oldName != floor.GetRoom().name
                || oldGridSize != floor.BlockSize
                || oldGridOffset != floor.BlockOffset
                || oldAboveHeight != floor.Height
				|| oldRotAngle != floor.BlockAngle
				)
                return true;

            return false;
        }

        #region listener
        public void OnParam(Toggle toggle)
        {
            
            if (toggle.isOn)
            {
                panelParam.SetActive(true);
                var room = floor.GetRoom();
                oldName = room.name;
				oldUserID = room.UserID;
				// A null or empty name or ID is shown as empty text.
				txtName.text = string.IsNullOrEmpty(oldName) ? string.Empty : room.name;
				txtUserID .text = string.IsNullOrEmpty(oldUserID) ? string.Empty : room.UserID;
				oldGridSize = floor.BlockSize;
				// Setting these texts can raise their value-change handlers, which write the
				// two-decimal values back to the floor.
				txtTexW.text = oldGridSize.x.ToString("F2");
				txtTexH.text = oldGridSize.y.ToString("F2");
                oldGridOffset = floor.BlockOffset;
                txtOffX.text = oldGridOffset.x.ToString("F2");
                txtOffY.text = oldGridOffset.y.ToString("F2");
                oldAboveHeight = floor.Height;
                txtAbove.text = oldAboveHeight.ToString("F2");
				oldRotAngle = floor.BlockAngle;
				txtRot.text = oldRotAngle.ToString("F2");
            }
            else
            {
                // Commits before the panel is hidden at the end of the frame.
                AcceptModify();
                StartCoroutine(ClosePanelOnEndFrame(panelParam));
            }
        }

        public void OnHide()
        {
            CloseParamPanel();

            // Flips visibility directly, outside the command history.
            floor.StateShow = !floor.StateShow;
        }

        /// <summary>
        /// Trims the input; if nothing is left, the room's ID is cleared. An ID no object uses is
        /// assigned, and one this room already holds changes nothing. Example: " A1 " becomes "A1"
        /// and is set when no object has it.
        /// </summary>
        public void OnUserIDChange(string newID)
        {
            string transNewID = newID.Trim();
            if(string.IsNullOrEmpty(transNewID))
            {
                floor.GetRoom().UserID = string.Empty;
                return;
            }

            var existObj = UserObjectManager.Instance.FindObject(transNewID);
            if(existObj == null)
            {
                floor.GetRoom().UserID = transNewID;
            }else if(existObj != floor.GetRoom())
            {
                // The ID belongs to another object, so it is refused: the field goes back to the
                // room's current ID and a message naming the ID shows for 3 seconds.
                txtUserID.text = string.IsNullOrEmpty(floor.GetRoom().UserID) ? string.Empty : floor.GetRoom().UserID;
                InfoPushPanel.Instance.ShowInfo("存在同名的UserID : " + transNewID, 3f);  // 3sec
                // Adds a ColorFlash to the object that already holds the ID, tagged with that
                // object's ID.
                var flash = existObj.gameObject.AddComponent<ColorFlash>();
                flash.id = existObj.ID;
            }
        }
        #endregion

        //=============================================
        #region input

        private void OnChangeTextureWidth(string input)
        {
            // Empty text is skipped, so clearing a field leaves the floor unchanged.
            if (string.IsNullOrEmpty(input))
                return;
            float width;
            if(float.TryParse(input, out width))
            {
                // Vector2 is a struct, so the copy is changed and assigned back; only x is
                // replaced.
                Vector2 oldSize = floor.BlockSize;
                oldSize.x = width;
                floor.BlockSize = oldSize;
                // Size changes rebuild the room; the offset and rotation handlers do not call
                // Build.
                floor.GetRoom().Build();
            }
        }
        private void OnChangeTextureHeight(string input)
        {
            if (string.IsNullOrEmpty(input))
                return;
            float height;
            if(float.TryParse(input, out height))
            {
                Vector2 oldSize = floor.BlockSize;
                oldSize.y = height;
                floor.BlockSize = oldSize;
                floor.GetRoom().Build();
            }
        }
        private void OnChangeOffsetX(string input)
        {
            if (string.IsNullOrEmpty(input))
                return;
            float offX;
            if (float.TryParse(input, out offX))
            {
                Vector2 oldOffset = floor.BlockOffset;
                oldOffset.x = offX;
                floor.BlockOffset = oldOffset;
            }
        }
        private void OnChangeOffsetY(string input)
        {
            if (string.IsNullOrEmpty(input))
                return;
            float offY;
            if (float.TryParse(input, out offY))
            {
                Vector2 oldOffset = floor.BlockOffset;
                oldOffset.y = offY;
                floor.BlockOffset = oldOffset;
            }
        }
        private void OnChangeAbove(string input)
        {
            if (string.IsNullOrEmpty(input))
                return;
            float height;
            if(float.TryParse(input, out height))
            {
                // Height changes also rebuild the room.
                floor.Height = height;
                floor.GetRoom().Build();
            }
        }
        private void OnChangeRotation(string input)
        {
            if (string.IsNullOrEmpty(input))
                return;
            float angle;
            if(float.TryParse(input, out angle))
            {
                floor.BlockAngle = angle;
            }
        }
        private void OnChangeName(string input)
        {
            // Unlike the numeric fields, the name is applied on every change, including an empty
            // string.
            floor.GetRoom().name = input;
        }
        #endregion
    }
}
