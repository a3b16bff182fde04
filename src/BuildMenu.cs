/*
 * Menu for a single Building. Show binds it to the Building component on the given object, and the
 * buttons enter that building, clone it, delete the selection or open a parameter panel. During
 * Init the panel's input fields are found by child path inside the panel for the current language,
 * then wired to handlers. Those handlers write the name, user id, length, width and sink depth
 * back to the building; sink changes go through the command manager. The parameter handlers
 * dereference building, so they need an earlier Show(true, obj) on an object that has a Building.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dranonor
{
    using UnityEngine.UI;

    public class BuildMenu : BaseMenu
    {
        public GameObject panelParam_cn;
        public GameObject panelParam_en;

        public GameObject panelParam;
        public Toggle toggleParam;
        private Building building = null;

        #region Param
        public InputField txtUserID;
        public InputField txtName;
        public InputField txtL;
        public InputField txtW;
        public InputField txtS;
        #endregion

        /// <summary>
        /// Picks the "cn" panel when Language.language is "cn" and the English one otherwise. The
        /// user-id field listens on end of edit, because each id is checked for uniqueness. The
        /// other fields listen on every value change, so each keystroke updates the building live.
        /// </summary>
        protected override void Init()
        {
            base.Init();

            menuTag = "Building";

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
            txtL = panelParam.transform.Find("txt_length/input").GetComponent<InputField>();
            txtW = panelParam.transform.Find("txt_width/input").GetComponent<InputField>();
            txtS = panelParam.transform.Find("txt_sink/input").GetComponent<InputField>();
            txtUserID.onEndEdit.AddListener(OnUserIDChange);
            txtName.onValueChange.AddListener(OnChangeName);
            txtL.onValueChange.AddListener(OnChangeLength);
            txtW.onValueChange.AddListener(OnChangeWidth);
            txtS.onValueChange.AddListener(OnChangeSink);
        }

        void Start()
        {
            panelParam.SetActive(false);
        }

        /// <summary>
        /// Any open parameter panel is closed before rebinding. When show is true, obj must be
        /// non-null; a missing Building is only logged, and building stays null.
        /// </summary>
        public override bool Show(bool show, GameObject obj)
        {
            base.Show(show, obj);

            CloseParamPanel();

            if (show)
            {
                building = obj.GetComponent<Building>();

                if (building == null)
                {
                    Debug.Log("builing == null");
                }
            }
            else
            {
                building = null;
            }

            return show;
        }

        /// <summary>
        /// Falls back to the selection centre when no building is bound.
        /// </summary>
        public override Vector3 GetWorldPos()
        {
            if (building == null)
            {
                return base.GetWorldPos();
            }

            return building.GetBounds().center;
        }


        /// <summary>
        /// Acts only while the panel is visible, and switches toggleParam off instead of
        /// deactivating panelParam here.
        /// </summary>
        private void CloseParamPanel()
        {
            if (panelParam.activeSelf)
            {
                toggleParam.isOn = false;
            }
        }

        private void AcceptModify()
        {
            if (building == null)
            {
                return;
            }

            if (NeedUpdate())
            {
            }
        }

        private bool NeedUpdate()
        {
            return false;
        }

        #region Button

        /// <summary>
        /// In edit mode the move into the building goes through CommandManager as a command;
        /// otherwise LevelController is called directly.
        /// </summary>
        public void OnEntry()
        {
            CloseParamPanel();

            bool inEdit = BaseApp.Instance.IsEditing;

            if (inEdit)
            {
                CommandManager.Instance.Execute(new CmdLevelFromOutsideToInside(building));
            }
            else
            {
                LevelController.Instance.FromOutsideToInside(building);
            }
        }

        /// <summary>
        /// Opening fills the fields from the building. Length comes from Volume.x and width from
        /// Volume.z.
        /// </summary>
        public void OnParam(Toggle toggle)
        {
            if (toggle.isOn)
            {
                panelParam.SetActive(true);

                txtName.text = building.name;
                txtUserID.text = string.IsNullOrEmpty(building.UserID) ? string.Empty : building.UserID;

                Vector3 bounds = building.Volume;

                txtL.text = bounds.x.ToString();
                txtW.text = bounds.z.ToString();

                // Sink is shown as a positive depth below zero: y = -3.5 shows 3.5, and any y of 0
                // or more shows 0.
                float sink = building.transform.position.y;

                if (sink >= 0)
                {
                    sink = 0;
                }
                else
                {
                    sink = Mathf.Abs(sink);
                }

                // The sink listener is detached while the text is set, so filling the field does
                // not run OnChangeSink and execute a CmdSetPositon.
                txtS.onValueChange.RemoveListener(OnChangeSink);
                txtS.text = sink.ToString();
                txtS.onValueChange.AddListener(OnChangeSink);
            }
            else
            {
                // Closing calls AcceptModify, then deactivates the panel at the end of the frame
                // instead of at once.
                AcceptModify();

                StartCoroutine(ClosePanelOnEndFrame(panelParam));
            }
        }

        public void OnCopy()
        {
            CloseParamPanel();

            if (building != null)
            {
                // Begin and Commit wrap the clone, reselect and move commands in one group with
                // this label.
                CommandManager.Instance.Begin("Clone Selection(Building Objects)");

                CmdCloneSelection cmd = new CmdCloneSelection();

                CommandManager.Instance.Execute(cmd);

                List<BaseObject> clonedObjs = cmd.GetResultList();

                // Selection switches to the clones, so the bounds below belong to the clones.
                CommandManager.Instance.Execute(new CmdChangeSelection(Selector.Instance.SelectedList, clonedObjs));

                Bounds bounds = Selector.Instance.CalculateSelectedBounds();

                Vector3 moveVec = Vector3.zero;

                // The clones shift by half the extents along +x and -z. Extents of (4, 2, 6) give
                // a move of (2, 0, -3).
                moveVec.x = bounds.extents.x * 0.5f;
                moveVec.z = -bounds.extents.z * 0.5f;

                CommandManager.Instance.Execute(new CmdMoveObjects(clonedObjs, moveVec));

                CommandManager.Instance.Commit();
            }
        }

        /// <summary>
        /// Destroys the whole current selection, not only the bound building.
        /// </summary>
        public void OnDelete()
        {
            CloseParamPanel();

            CommandManager.Instance.Execute(new CmdDestroySelection());
        }

        #endregion
        #region Param Control

        /// <summary>
        /// Whitespace is trimmed, and an empty id clears the building's UserID. When no object has
        /// the id, it is assigned. When the id belongs to the same building, nothing changes.
        /// </summary>
        public void OnUserIDChange(string newID)
        {
            string id = newID.Trim();

            if (string.IsNullOrEmpty(id))
            {
                building.UserID = string.Empty;
            }
            else
            {
                var ret = UserObjectManager.Instance.FindObject(id);

                if (ret == null)
                {
                    building.UserID = id;
                }
                else if (ret != building)
                {
                    txtUserID.text = string.IsNullOrEmpty(building.UserID) ? string.Empty : building.UserID;
                    InfoPushPanel.Instance.ShowInfo("存在同名的UserID : " + id, 3);
                    ColorFlash colorFlash = ret.gameObject.AddComponent<ColorFlash>();
                    colorFlash.id = ret.ID;
                }
            }
        }

        /// <summary>
        /// Sets the GameObject name, then calls SetupDumpBody.
        /// </summary>
        private void OnChangeName(string input)
        {
            building.name = input;

            building.SetupDumpBody();
        }

        /// <summary>
        /// Empty or unparsable text is ignored. Volume is read into a local, only x is edited, and
        /// the whole vector is assigned back.
        /// </summary>
        private void OnChangeLength(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return;
            }

            float value = 0;

            if (float.TryParse(input, out value))
            {
                Vector3 volume = building.Volume;
                volume.x = value;
                building.Volume = volume;
            }
        }

        /// <summary>
        /// Same as OnChangeLength, but edits Volume.z.
        /// </summary>
        private void OnChangeWidth(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return;
            }

            float value = 0;

            if (float.TryParse(input, out value))
            {
                Vector3 volume = building.Volume;
                volume.z = value;
                building.Volume = volume;
            }
        }

        /// <summary>
        /// Depth is clamped to 0..50 and stored as negative y. "75" gives y = -50, and "-3" gives y
        /// = 0.
        /// </summary>
        private void OnChangeSink(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return;
            }

            float value = 0;

            if (float.TryParse(input, out value))
            {
                value = Mathf.Clamp(value, 0f, 50f);

                Vector3 newPos = building.transform.position;
                newPos.y = -value;

                CommandManager.Instance.Execute(new CmdSetPositon(building, newPos));
            }
        }

        #endregion
    }
}
