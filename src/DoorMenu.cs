/*
 * Context menu for a selected door or window that edits its height above the floor (Suspend), its
 * opening direction and its open or closed state, and offers clone and delete. Init wires the
 * language-specific panel's height field, type button and open toggle to handlers that change the
 * door immediately. When the panel opens, OnParam takes a snapshot of the door's decorate
 * parameters. When it closes, AcceptModify takes a fresh snapshot and, if the two differ, pushes
 * one CmdChangeDoorOrWinParam holding both.
 */
using UnityEngine;

using UnityEngine.UI;

using UnityEngine.EventSystems;



namespace Dranonor

{
    public class DoorMenu : BaseMenu
    {
        
        public GameObject panelParam_cn;
        public GameObject panelParam_en;
        public GameObject panelParam;
        public Toggle toggleParam;
        public InputField txtAbove;
        public Button btnType;
        public Toggle tglOpen;
        
        private DoorOrWindow door = null;
        /// <summary>
        /// Snapshot taken when the panel opens; only meaningful after OnParam has run.
        /// </summary>
        private DoorOrWinDecorateParam oldParam;


        protected override void Init()
        {
            base.Init();

            menuTag = "DoorOrWindow";
            // pannel param
            if (Language.language == "cn")
            {
                panelParam = panelParam_cn;
            }
            else
            {
                panelParam = panelParam_en;
            }
            txtAbove = panelParam.transform.Find("txt_above/input").GetComponent<InputField>();
            btnType = panelParam.transform.Find("txt_type/btn").GetComponent<Button>();
            tglOpen = panelParam.transform.Find("txt_open/onoff").GetComponent<Toggle>();
            txtAbove.onValueChange.AddListener(OnChangeAbove);
            btnType.onClick.AddListener(OnClickType);
            tglOpen.onValueChanged.AddListener(OnChangeOpen);
        }

        // Use this for initialization
        void Start()
        {
            panelParam.SetActive(false);
        }
        
        /// <summary>
        /// Closes the panel before replacing the target. Returns the requested flag even if the
        /// object has no DoorOrWindow.
        /// </summary>
        public override bool Show(bool show, GameObject obj)
        {
            base.Show(show, obj);
            CloseParamPanel();
            if (show)
            {
                door = obj.GetComponent<DoorOrWindow>();
                if (door == null)
                {
                    Debug.Log("door == null");
                }
            }
            else
            {
                door = null;
            }
            return show;
        }

        private void CloseParamPanel()
        {
            if (panelParam.activeSelf)
            {
                toggleParam.isOn = false;
            }
        }
        private void AcceptModify()
        {
            if (door == null)
                return;

            // A fresh snapshot taken after the live edits becomes the command's new state, with
            // oldParam as the state to restore.
            DoorOrWinDecorateParam param = door.GetDecorateParam();
            if (NeedUpdate(oldParam, param))
            {
                CommandManager.Instance.Push(new CmdChangeDoorOrWinParam(door, oldParam, param));
            }
                
        }

        /// <summary>
        /// True when any of the five fields differs; SuspendPercent is compared as an exact float.
        /// </summary>
        private bool NeedUpdate(DoorOrWinDecorateParam d1, DoorOrWinDecorateParam d2)
        {
            return !(d1.IsClosed == d2.IsClosed
                && d1.OpenDirIndex == d2.OpenDirIndex
                && d1.BundleID == d2.BundleID
                && d1.SuspendPercent == d2.SuspendPercent
                && d1.IsWindow == d2.IsWindow);
        }

        #region listener
        public void OnParam(Toggle toggle)
        {
            
            if (toggle.isOn)
            {
                panelParam.SetActive(true);
                oldParam = door.GetDecorateParam();
                // The field shows Suspend with two decimals, while the snapshot compared later
                // holds SuspendPercent.
                txtAbove.text = door.Suspend.ToString("F2");
                // Shows "open" as on, the inverse of IsClosed. If setting it raises OnChangeOpen,
                // nothing happens, because the state already matches.
                tglOpen.isOn = !oldParam.IsClosed;
            }
            else
            {
                AcceptModify();
                StartCoroutine(ClosePanelOnEndFrame(panelParam));
            }
        }

        /// <summary>
        /// Clones inside one group, builds the clone, then moves the selection to it and switches
        /// to EditDoorOrWinState, so the copy is the object being edited.
        /// </summary>
        public void OnCopy()
        {
            CloseParamPanel();
            if (door != null)
            {
                CommandManager.Instance.Begin("Clone doorOrWin");
                var cmd = new CmdCloneDoorOrWin(door);
                CommandManager.Instance.Execute(cmd);
                var doorClone = cmd.GetResult();
                doorClone.Build();
                Selector.Instance.Unselect(door.gameObject);
                Selector.Instance.Select(doorClone.gameObject);
                StateManager.Instance.ChangeState("EditDoorOrWinState");
                CommandManager.Instance.Commit();
            }
        }

        public void OnDelete()
        {
            CloseParamPanel();
            if (door != null)
            {
                CommandManager.Instance.Execute(new CmdDestroyDoorOrWin(door));
            }
            // Cleared so later handlers find no target.
            door = null;
        }
        #endregion

        //=============================================
        #region input

        private void OnChangeAbove(string input)
        {
            if (string.IsNullOrEmpty(input))
                return;
            float suspend;
            if(float.TryParse(input, out suspend))
            {
                // Rejects a height that would put the top of the opening outside the wall. With
                // wall.Height 2.8 and Size.y 2.1, suspend 0.8 gives 2.9 and shows the ExceedHeight
                // prompt, while 0.5 gives 2.6 and is applied. A total below zero is also rejected.
                var wall = door.ParentObject as Wall;
                float pos = suspend + door.Size.y;
                if(pos > wall.Height || pos < 0)
                {
                    PromptPanel.Instance.ShowInfo(Language.get(PromptPanelMesg.ExceedHeight));
                    return;
                }
                // Clears a previous out-of-range prompt once a value is accepted.
                PromptPanel.Instance.ShowInfo(string.Empty);
                door.Suspend = suspend;
                door.Build();
                // The wall rebuilds its opening data after the door moves.
                wall.BuildAboutDoorOrWinsInfo();
            }
        }

        private void OnClickType()
        {
            door.ChangeOpenDir();
        }

        private void OnChangeOpen(bool toggle)
        {
            // Acts only when the toggle disagrees with the door's current state.
            if(toggle && door.IsClosed)
                door.Open();
            else if(!toggle && !door.IsClosed)
            {
                door.Close();
            }
        }

        #endregion
    }
}
