/*
 * Menu for a multi-selection. Each Show(true) copies the BaseObject components of the Selector's
 * current selection into selObjs, which the group, property and user-ID actions then use. Copy,
 * mirror and delete act on the live selection through commands instead. Two toggles open a batch
 * user-ID panel and a shared property panel, and opening either one closes the other. User IDs are
 * built as a prefix plus a counter, and are written only if none of them is held by an object
 * outside the selection.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Text.RegularExpressions;

namespace Dranonor
{
    /// <summary>
    /// 复选菜单
    /// </summary>
    public class MuiltObjMenu : BaseMenu
    {
        /// <summary>
        /// 参数编辑面板
        /// </summary>
        public GameObject panelParam;

        /// <summary>
        /// 通用属性编辑面板
        /// </summary>
        public GameObject panelProperty;

        /// <summary>
        /// The Close methods only switch these toggles off. Each panel is deactivated only in the
        /// off branch of OnParam or OnProperty.
        /// </summary>
        public Toggle toggleParam;
        public Toggle toggleProperty;

        /// <summary>
        /// UserID编辑输入框
        /// </summary>
        protected InputField txtUserID;

        /// <summary>
        /// UserID初始偏移编辑输入框
        /// </summary>
        protected InputField txtUIDIdx;

        /// <summary>
        /// A snapshot taken at Show(true). Selected objects without a BaseObject are left out, and
        /// the list is cleared on hide.
        /// </summary>
        private List<BaseObject> selObjs = new List<BaseObject>();

        private PropertyPanel callbackPanel;

        protected override void Init()
        {
            base.Init();
            // This is the tag MiniMenu asks for when more than one object is selected.
            menuTag = "MuiltItem";
            callbackPanel = panelProperty.GetComponent<PropertyPanel>();

            // Both input fields are looked up by child path under panelParam, so renaming those
            // children breaks Init.
            txtUserID = panelParam.transform.FindChild("txt_userID/input").GetComponent<InputField>();
            txtUIDIdx = panelParam.transform.FindChild("txt_userIDStart/input").GetComponent<InputField>();
        }

        private void Start()
        {
            panelParam.SetActive(false);
        }

        /// <summary>
        /// Both panels are closed whether showing or hiding. The argument is returned as is, so
        /// MiniMenu activates this menu whenever show is true.
        /// </summary>
        public override bool Show(bool show, GameObject obj)
        {
            base.Show(show, obj);
            CloseParamPanel();
            ClosePropertyPanel();

            if (show)
            {
                selObjs.Clear();
                for (int i = 0; i < Selector.Instance.SelectedList.Count; i++)
                {
                    BaseObject bo = Selector.Instance.SelectedList[i].GetComponent<BaseObject>();
                    if (bo != null)
                    {
                        selObjs.Add(bo);
                    }
                }
            }
            else
            {
                selObjs.Clear();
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

        private void ClosePropertyPanel()
        {
            if (panelProperty.activeSelf)
            {
                toggleProperty.isOn = false;
            }
        }

        void AcceptModify()
        {

        }

        public void OnParam(Toggle toggle)
        {
            if (toggle.isOn)
            {
                ClosePropertyPanel();
                panelParam.SetActive(true);
                // Each opening starts from an empty ID and a start index of "0" rather than from
                // the previous values.
                txtUserID.text = string.Empty;
                txtUIDIdx.text = "0";
            }
            else
            {
                AcceptModify();
                StartCoroutine(ClosePanelOnEndFrame(panelParam));
            }
        }

        public void OnProperty(Toggle toggle)
        {
            if (toggle.isOn)
            {
                CloseParamPanel();
                // The property panel receives the selObjs snapshot before it is activated.
                callbackPanel.SetTarget(selObjs);
                panelProperty.SetActive(true);
            }
            else
            {
                StartCoroutine(ClosePanelOnEndFrame(panelProperty));
            }
        }

        public void OnGroup()
        {
            List<GameObject> objs = new List<GameObject>();
            for (int i = 0; i < selObjs.Count; i++)
            {
                BaseObject bo = selObjs[i];
                // Only placements, video probes and placement groups are grouped. Other selected
                // objects are left out, and no command runs when none qualify.
                if (bo.ClsID == ObjectFactory.CLSID_PLACEMENT || bo.ClsID == ObjectFactory.CLSID_VIDEOPROBE || bo.ClsID == ObjectFactory.CLSID_PLACEMENTGROUP)
                {
                    objs.Add(bo.gameObject);
                }
            }
            if (objs.Count > 0)
            {
                CommandManager.Instance.Execute(new CmdGroup(objs));
            }
        }

        public void OnCopy()
        {
            // Begin and Commit wrap the clone, reselect and move commands into one named step.
            CommandManager.Instance.Begin("Clone Selection(Muilt Objects)");
            // Clone the selection.
            CmdCloneSelection cmd = new CmdCloneSelection();
            CommandManager.Instance.Execute(cmd);
            // Select the clones.
            List<BaseObject> clones = cmd.GetResultList();
            CommandManager.Instance.Execute(new CmdChangeSelection(Selector.Instance.SelectedList, clones));
            // Translate the clones.
            Bounds selBounds = Selector.Instance.CalculateSelectedBounds();
            Vector3 translation = Vector3.zero;
            translation.x = selBounds.extents.x * 0.5f;
            translation.z = -selBounds.extents.z * 0.5f;
            CommandManager.Instance.Execute(new CmdMoveObjects(clones, translation));
            CommandManager.Instance.Commit();
        }

        public void OnMirror()
        {
            CommandManager.Instance.Execute(new CmdMirrorSelection());
        }

        public void OnDelete()
        {
            CommandManager.Instance.Execute(new CmdDestroySelection());
        }

        public void OnUserIDChange(string newID)
        {
            // Whitespace-only input is ignored. The current start-index text supplies the counter.
            string trimmedId = newID.Trim();
            if (string.IsNullOrEmpty(trimmedId))
            {
                return;
            }

            ChangeSelectedUserID(trimmedId, txtUIDIdx.text);
        }

        private void OnUIDIdxChange(string idx)
        {
            if (string.IsNullOrEmpty(idx))
            {
                // An emptied index field falls back to "0", and the IDs are then recomputed only
                // if a base ID has been entered.
                txtUIDIdx.text = "0";
            }
            if (string.IsNullOrEmpty(txtUserID.text))
            {
                return;
            }
            ChangeSelectedUserID(txtUserID.text, txtUIDIdx.text);
        }

        public void OnOKClick()
        {
            // Nothing happens without a base ID. A blank start index becomes "0" before the IDs
            // are applied.
            if (string.IsNullOrEmpty(txtUserID.text))
            {
                return;
            }
            if (string.IsNullOrEmpty(txtUIDIdx.text))
            {
                txtUIDIdx.text = "0";
            }
            string newId = txtUserID.text.Trim();
            string startIdx = txtUIDIdx.text.Trim();
            ChangeSelectedUserID(newId, startIdx);
            CloseParamPanel();
        }

        private void ChangeSelectedUserID(string newID, string startIdx)
        {
            newID = newID.Trim();
            startIdx = startIdx.Trim();

            // Captures the leading zeros of the start index: "007" gives "00", "000" gives "000",
            // and "12" gives an empty string.
            string prefixZero = System.Text.RegularExpressions.Regex.Match(startIdx, "^00*").ToString();

            // int.Parse throws on text that is not an integer. groupNum is the digit count of the
            // counter, used to notice when it grows.
            int num = int.Parse(startIdx);
            int groupNum = num.ToString().Length;
            // For zero, the number's own "0" is part of the matched zeros, so one is dropped.
            // "000" gives prefix "00" and first ID newID + "000", while "0" gives no prefix.
            if (num == 0)
            {
                if (prefixZero.Length <= 1)
                {
                    prefixZero = string.Empty;
                }
                else
                {
                    prefixZero = prefixZero.Substring(0, prefixZero.Length - 1);
                }
            }

            bool haveSameName = false;
            Dictionary<string, BaseObject> tempList = new Dictionary<string, BaseObject>();
            for (int i = 0; i < selObjs.Count; i++)
            {
                // With "A" and "007", the IDs run A007, A008, A009, then A010 once the check below
                // trims the prefix to "0".
                string userID = string.Format("{0}{1}{2}", newID, prefixZero, num.ToString());
                BaseObject bo = UserObjectManager.Instance.FindObject(userID);
                // An ID that already belongs to a selected object is accepted, because that object
                // is about to be renamed as well.
                if (bo == null || (bo != null && selObjs.Contains(bo)))
                {
                    tempList.Add(userID, selObjs[i]);
                }
                else
                {
                    // The first ID held by an unselected object stops the loop. That object is
                    // made to flash, and no ID is written.
                    InfoPushPanel.Instance.ShowInfo("存在同名的UserID : " + userID, 3.0f);
                    ColorFlash cf = bo.gameObject.AddComponent<ColorFlash>();
                    cf.id = bo.ID;
                    haveSameName = true;
                    break;
                }
                num++;

                // When the counter gains a digit, one zero is removed so the total width stays the
                // same, for example A009 followed by A010.
                if (num.ToString().Length > groupNum)
                {
                    if (prefixZero.Length <= 1)
                    {
                        prefixZero = string.Empty;
                    }
                    else
                    {
                        prefixZero = prefixZero.Substring(0, prefixZero.Length - 1);
                    }
                    groupNum = num.ToString().Length;
                }
            }

            if (!haveSameName)
            {
                foreach (KeyValuePair<string, BaseObject> ot in tempList)
                {
                    //先从UserObjectManager中移除，否则程序会自动给BaseObject添加不重复的UserID
                    UserObjectManager.Instance.RemoveObject(ot.Value);
                }
                // IDs are written only after every object has been removed. An ID freed by one
                // selected object can then go to another selected object in the same batch.
                foreach (KeyValuePair<string, BaseObject> ot in tempList)
                {
                    ot.Value.UserID = ot.Key;
                }
            }
        }
    }

}
