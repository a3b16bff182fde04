/*
 * Menu for a placement group. Init picks the language panels and wires the parameter inputs, and
 * each Show fetches the PlacementGroup from the shown object. Edits to name, user ID and
 * description go straight onto the group, while the property panel mirrors the group's
 * propertyDict as PropertyButton children. Ungroup, copy, mirror, delete and batch go through
 * commands or StateManager, and OnEdit hands the selection over to CtrlHandle.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Dranonor
{
    /// <summary>
    /// 模型组菜单操作逻辑
    /// </summary>
    public class PlacementGroupMenu : BaseMenu
    {
        /// <summary>
        /// 当前多选对象 PlacementGroup
        /// </summary>
        PlacementGroup group;

        /// <summary>
        /// 参数编辑面板 中文
        /// </summary>
        public GameObject panelParam_cn;

        /// <summary>
        /// 参数编辑面板 英文
        /// </summary>
        public GameObject panelParam_en;

        /// <summary>
        /// 通用属性编辑面板 中文
        /// </summary>
        public GameObject panelProperty_cn;

        /// <summary>
        /// 通用属性编辑面板 英文
        /// </summary>
        public GameObject panelProperty_en;

        /// <summary>
        /// 参数编辑面板
        /// </summary>
        protected GameObject panelParam;

        /// <summary>
        /// 通用属性编辑面板
        /// </summary>
        protected GameObject panelProperty;

        /// <summary>
        /// 参数面板开关
        /// </summary>
        public Toggle toggleParam;

        /// <summary>
        /// 属性面板开关
        /// </summary>
        public Toggle toggleProperty;

        /// <summary>
        /// 对象名称 编辑框
        /// </summary>
        protected InputField txtName;

        /// <summary>
        /// UserID 编辑框
        /// </summary>
        protected InputField txtUserID;

        /// <summary>
        /// 描述 编辑框
        /// </summary>
        protected InputField txtDesc;

        /// <summary>
        /// 描述参数临时变量，OK时使用
        /// </summary>
        private string oldDesc;

        /// <summary>
        /// UserID参数临时变量，OK时使用
        /// </summary>
        private string oldUserID;

        /// <summary>
        /// 名称参数临时变量，OK时使用
        /// </summary>
        private string oldName;

        /// <summary>
        /// 属性编辑项目 预置
        /// </summary>
        public GameObject propertyButtonPrefab;

        /// <summary>
        /// 属性编辑项目 Parent
        /// </summary>
        private Transform propertyItemTrans;

        protected override void Init()
        {
            base.Init();
            // MiniMenu finds this menu through its tag or its CheckType.
            menuTag = "PlacementGroup";
            if (Language.language == "cn")
            {
                panelParam = panelParam_cn;
                panelProperty = panelProperty_cn;
            }
            else
            {
                panelParam = panelParam_en;
                panelProperty = panelProperty_en;
            }
            // All panel children are looked up by path under the language-specific panels chosen
            // just above.
            propertyItemTrans = panelProperty.transform.FindChild("items");

            txtName = panelParam.transform.FindChild("txt_name/input").GetComponent<InputField>();
            txtUserID = panelParam.transform.FindChild("txt_userID/input").GetComponent<InputField>();
            txtDesc = panelParam.transform.FindChild("txt_descrip/input").GetComponent<InputField>();

            txtUserID.onEndEdit.AddListener(OnUserIDChange);
            txtName.onEndEdit.AddListener(OnNameChange);
            txtDesc.onEndEdit.AddListener(OnParamDescriptionChange);
        }

        /// <summary>
        /// The group is read only when the base Show has left this.show true, and cleared
        /// otherwise. A missing PlacementGroup is only logged as an error. The argument is returned
        /// unchanged.
        /// </summary>
        public override bool Show(bool show, GameObject obj)
        {
            base.Show(show, obj);
            CloseParamPanel();
            ClosePropertyPanel();
            if (this.show)
            {
                group = obj.GetComponent<PlacementGroup>();
                if (group == null)
                {
                    Debug.LogError("group == null");
                }
            }
            else
            {
                group = null;
            }
            return show;
        }

        /// <summary>
        /// Both panels start hidden whichever language variant was chosen.
        /// </summary>
        private void Start()
        {
            panelParam.SetActive(false);
            panelProperty.SetActive(false);
        }

        protected void CloseParamPanel()
        {
            if (panelParam.activeSelf)
            {
                toggleParam.isOn = false;
            }
        }

        protected void ClosePropertyPanel()
        {
            if (panelProperty.activeSelf)
            {
                toggleProperty.isOn = false;
            }
        }

        protected virtual void AcceptModify()
        {
            if (group == null)
            {
                return;
            }

            if (group.description != oldDesc)
            {
            }

            if (group.UserID != oldUserID)
            {
            }

            if (group.name != oldName)
            {
            }
        }

        public void OnParam(Toggle toggle)
        {
            if (toggle.isOn)
            {
                // The property panel is deactivated directly here rather than through its toggle.
                panelProperty.SetActive(false);
                panelParam.SetActive(true);

                txtName.text = group.name;
                // The user ID and description are shown as empty when unset. Their current values
                // are kept for AcceptModify.
                txtUserID.text = string.IsNullOrEmpty(group.UserID) ? string.Empty : group.UserID;
                oldUserID = group.UserID;
                txtDesc.text = string.IsNullOrEmpty(group.description) ? string.Empty : group.description;
                oldDesc = group.description;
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
                panelParam.SetActive(false);
                panelProperty.SetActive(true);

                // The item list is rebuilt from the group each time the panel opens.
                ResetPropertyButtons();
            }
            else
            {
                AcceptModify();
                StartCoroutine(ClosePanelOnEndFrame(panelProperty));
            }
        }

        public void OnUngroup()
        {
            CommandManager.Instance.Execute(new CmdUngroup(group));
        }

        public void OnEdit()
        {
            // The selection is switched to the control handle, and this menu and the SimpleHandle
            // are hidden. MiniMenu brings the menu back when the object is selected again while
            // CtrlHandle is showing.
            SelectState.Instance.showHandle = true;
            CtrlHandle.Instance.SetTargets(Selector.Instance.SelectedList);
            SimpleHandle.Instance.Hide();
            MiniMenu.Instance.Show(false);
        }

        public void OnBatch()
        {
            // Batch mode starts only for a single selection. The state is named by the
            // BatchObjectState type name and gets the object's ID.
            if (Selector.Instance.IsSingleSelected())
            {
                GameObject selObj = Selector.Instance.SelectedList[0];
                BaseObject bo = selObj.GetComponent<BaseObject>();
                StateManager.Instance.ChangeState(typeof(BatchObjectState).Name, bo.ID);
            }
        }

        public void OnCopy()
        {
            // Same clone, reselect and offset steps as the multi-selection copy, committed as one
            // step named "Clone Selection".
            CommandManager.Instance.Begin("Clone Selection");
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
            // The group reference is dropped once the delete command has run.
            group = null;
        }

        #region param
        public void OnNameChange(string input)
        {
            // The name is written on end edit only when it differs from the group's current name.
            if (input != group.name)
            {
                group.name = input;
            }
        }

        public void OnUserIDChange(string newID)
        {
            string trimmedId = newID.Trim();
            // A blank or whitespace ID clears the group's UserID. Otherwise the trimmed ID is
            // applied only if no object holds it.
            if (string.IsNullOrEmpty(trimmedId))
            {
                group.UserID = string.Empty;
                return;
            }
            BaseObject bo = UserObjectManager.Instance.FindObject(trimmedId);
            if (bo == null)
            {
                group.UserID = trimmedId;
            }
            else if (bo != group)
            {
                // When another object holds the ID, the field reverts to the group's ID, a message
                // shows for 3 seconds and the other object flashes. Re-entering the group's own ID
                // changes nothing.
                txtUserID.text = string.IsNullOrEmpty(group.UserID) ? string.Empty : group.UserID;
                InfoPushPanel.Instance.ShowInfo("存在同名的UserID : " + trimmedId, 3.0f);
                ColorFlash cf = bo.gameObject.AddComponent<ColorFlash>();
                cf.id = bo.ID;
            }
        }

        public void OnParamDescriptionChange(string input)
        {
            group.description = input;
        }
        #endregion
        #region property
        public void OnClickAddPorpertyButton()
        {
            // A new button gets placeholder key and value texts for the current group.
            AddPropertyButton("属性", "属性值", group);
        }

        public void OnClickSubPorpertyButton()
        {
            bool submited = false;
            // Only the first selected button is removed. A full rebuild follows only if
            // RemoveProperty returns true, and a message is logged when no button is selected.
            for (int i = 0; i < propertyItemTrans.childCount; i++)
            {
                PropertyButton pb = propertyItemTrans.GetChild(i).GetComponent<PropertyButton>();
                if (pb != null && pb.isSelected)
                {
                    bool needReset = false;

                    if (pb.RemoveProperty())
                    {
                        needReset = true;
                    }
                    Destroy(pb.gameObject);

                    submited = true;

                    if (needReset)
                    {
                        ResetPropertyButtons();
                    }
                    break;
                }
            }

            if (!submited)
            {
                Debug.Log("请先选择需要移除的属性!");
            }
        }

        private void AddPropertyButton(string k, string v, PlacementGroup p)
        {
            // The button is created under the items parent. The component is added when the prefab
            // lacks it, and ResetIndex runs before the key and value are set.
            GameObject obj = Instantiate(propertyButtonPrefab);
            obj.transform.SetParent(propertyItemTrans);
            PropertyButton pb = obj.GetComponent<PropertyButton>();
            if (pb == null)
            {
                pb = obj.AddComponent<PropertyButton>();
            }
            pb.ResetIndex();
            pb.SetKeyValue(k, v, p);
        }

        private void ResetPropertyButtons()
        {
            for (int i = 0; i < propertyItemTrans.GetChildCount(); i++)
            {
                // Destroy takes effect only at the end of the frame, so the child count stays
                // stable during this loop.
                Destroy(propertyItemTrans.GetChild(i).gameObject);
            }
            // Detaching at once leaves only the new buttons under items, so later childCount loops
            // never see the buttons being destroyed.
            propertyItemTrans.DetachChildren();

            // One button is added per entry of the group's propertyDict.
            foreach (KeyValuePair<string, string> kv in group.propertyDict)
            {
                AddPropertyButton(kv.Key, kv.Value, group);
            }
        }
        #endregion
    }
}
