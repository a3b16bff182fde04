/*
 * Context menu for a selected Placement object. It offers three toggle-driven side panels
 * (parameters, monitored data points and custom properties) and action buttons for edit, batch,
 * copy, mirror and delete. Init picks the Chinese or English panel set by Language.language, finds
 * the input fields inside it and wires their end-of-edit events. Show then caches the Placement
 * component of the shown object, and every later handler reads or writes that cached reference.
 * Parameter edits go straight onto the Placement; a snapshot taken when the panel opens lets
 * AcceptModify turn the net change into commands when it closes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Dranonor
{
    public class PlacementMenu : BaseMenu
    {
        /// <summary>
        /// Chinese and English variants of each panel. Init copies one set into panelParam,
        /// panelDataPoint and panelProperty, and the other methods use only those three.
        /// </summary>
        public GameObject panelParam_cn;
        public GameObject panelDataPoint_cn;
        public GameObject panelProperty_cn;

        public GameObject panelParam_en;
        public GameObject panelDataPoint_en;
        public GameObject panelProperty_en;

        /// <summary>
        /// Public, but Init overwrites all three in either language branch, so values assigned here
        /// in the inspector are replaced.
        /// </summary>
        public GameObject panelParam;
        public GameObject panelDataPoint;
        public GameObject panelProperty;

        /// <summary>
        /// The Close*Panel methods close a panel by switching its toggle off rather than
        /// deactivating the panel themselves.
        /// </summary>
        public Toggle toggleParam;
        public Toggle toggleDataPoint;
        public Toggle toggleProperty;

        /// <summary>
        /// Toggles created by OnDataPoint, one per monitor setting, kept so that the next opening
        /// can destroy them.
        /// </summary>
        List<Toggle> dataPointList = new List<Toggle>();

        /// <summary>
        /// Set by Show and cleared on hide or by OnDelete; the panel and field handlers dereference
        /// it and assume a Placement is shown.
        /// </summary>
        protected Placement placement;

        protected InputField txtDesc;
        protected InputField txtL;
        protected InputField txtW;
        protected InputField txtH;
        protected InputField txtAbove;
        protected InputField txtRot;
        protected InputField txtName;
        protected InputField txtBundleID;
        protected InputField txtUserID;
        protected InputField txtSceneID;
        protected Text dataPointGuide;
        protected GridLayoutGroup dpLayoutGroup;

        /// <summary>
        /// Values recorded by OnParam when the parameter panel opens; AcceptModify compares the
        /// live Placement against oldBodySize, oldAboveHeight and oldRotYAngle.
        /// </summary>
        string oldDescrip;
        string oldUserID;
        string oldSceneID;
        Vector3 oldBodySize;
        float oldAboveHeight;
        float oldRotYAngle;

        Transform dataPointItemTrans;
        GameObject togglePrefab;
        public GameObject propertyButtonPrefab;
        Transform propertyItemTrans;

        protected override void Init()
        {
            base.Init();

            menuTag = "Placement";
            // The row toggle prefab is loaded from Resources here and instantiated by OnDataPoint
            // for each setting.
            togglePrefab = Resources.Load<GameObject>("uGUI/MiniMenu/Prefabs/Toggle");

            if (Language.language == "cn")
            {
                panelParam = panelParam_cn;
                panelDataPoint = panelDataPoint_cn;
                panelProperty = panelProperty_cn;
            }
            else
            {
                panelParam = panelParam_en;
                panelDataPoint = panelDataPoint_en;
                panelProperty = panelProperty_en;
            }

            // Every lookup below is by child path inside the chosen panel, so the cn and en panel
            // objects must share the same child names.
            dataPointItemTrans = panelDataPoint.transform.FindChild("items");
            propertyItemTrans = panelProperty.transform.FindChild("items");
            
            txtName = panelParam.transform.FindChild("txt_name/input").GetComponent<InputField>();
            txtBundleID = panelParam.transform.FindChild("txt_bundleID/input").GetComponent<InputField>();
            txtUserID = panelParam.transform.FindChild("txt_userID/input").GetComponent<InputField>();
            txtSceneID = panelParam.transform.FindChild("txt_sceneID/input").GetComponent<InputField>();
            txtDesc = panelParam.transform.FindChild("txt_descrip/input").GetComponent<InputField>();
            txtL = panelParam.transform.FindChild("txt_length/input").GetComponent<InputField>();
            txtW = panelParam.transform.FindChild("txt_width/input").GetComponent<InputField>();
            txtH = panelParam.transform.FindChild("txt_height/input").GetComponent<InputField>();
            txtAbove = panelParam.transform.FindChild("txt_above/input").GetComponent<InputField>();
            txtRot = panelParam.transform.FindChild("txt_rot/input").GetComponent<InputField>();
            dataPointGuide = panelDataPoint.transform.FindChild("guide").GetComponent<Text>();
            dpLayoutGroup = panelDataPoint.transform.FindChild("items").GetComponent<GridLayoutGroup>();

            // onEndEdit fires when editing finishes, so each field is applied once per edit rather
            // than on every keystroke.
            txtUserID.onEndEdit.AddListener(OnUserIDChange);
            txtSceneID.onEndEdit.AddListener(OnSceneIDChange);
            txtName.onEndEdit.AddListener(OnNameChange);
            txtBundleID.onEndEdit.AddListener(OnBundleIDChange);
            txtDesc.onEndEdit.AddListener(OnParamDescriptionChange);
            txtL.onEndEdit.AddListener(OnParamLengthChange);
            txtW.onEndEdit.AddListener(OnParamWidthChange);
            txtH.onEndEdit.AddListener(OnParamHeightChange);
            txtAbove.onEndEdit.AddListener(OnParamAboveChange);
            txtRot.onEndEdit.AddListener(OnParamRotationChange);
        }

        void Start()
        {
            // All panels start hidden, with the data-point guide visible and the larger grid
            // padding.
            panelParam.SetActive(false);
            panelDataPoint.SetActive(false);
            panelProperty.SetActive(false);
            ShowDataPointGuide(true);
        }

        public override bool CheckType(BaseObject bo)
        {
            // The menu matches only objects whose tag string equals menuTag ("Placement") and
            // whose class ID is BOT_Placement.
            return menuTag == bo.TagString && bo.ClsID == BaseObjectType.BOT_Placement;
        }

        public override bool Show(bool show, GameObject obj)
        {
            base.Show(show, obj);

            // Closing all panels on every show or hide means a newly shown object never inherits
            // an open panel. This runs before placement is replaced, so any close handling still
            // sees the previously shown object.
            CloseOthersPanel(null);

            this.show = show;
            if (show)
            {
                placement = obj.GetComponent<Placement>();
                if (placement == null)
                {
                    // A missing component is only logged; placement is left null.
                    Debug.LogError("placement == null");
                }
            }
            else
            {
                placement = null;
            }

            return show;
        }

        protected void ShowDataPointGuide(bool show)
        {
            if (show)
            {
                // The guide text sits above the grid, so the top padding is 30 while the guide is
                // visible and 10 once data-point rows replace it.
                dpLayoutGroup.padding.top = 30;
                dataPointGuide.enabled = true;
            }
            else
            {
                dataPointGuide.enabled = false;
                dpLayoutGroup.padding.top = 10;
            }
        }

        #region button operation
        /// <summary>
        /// Each close helper acts only if its panel is active, and does so by turning the toggle
        /// off so that the toggle's value-changed listeners run.
        /// </summary>
        protected void CloseParamPanel()
        {
            if (panelParam.activeSelf)
            {
                toggleParam.isOn = false;
            }
        }
        protected void CloseDataPointPanel()
        {
            if (panelDataPoint.activeSelf)
            {
                toggleDataPoint.isOn = false;
            }
        }
        protected void ClosePropertyPanel()
        {
            if (panelProperty.activeSelf)
            {
                toggleProperty.isOn = false;
            }
        }

        /// <summary>
        /// A null showPanel closes everything. Otherwise the other two panels are closed and
        /// showPanel is activated.
        /// </summary>
        protected virtual void CloseOthersPanel(GameObject showPanel)
        {
            if (panelParam != showPanel)
            {
                CloseParamPanel();
            }

            if (panelDataPoint != showPanel)
            {
                CloseDataPointPanel();
            }

            if (panelProperty != showPanel)
            {
                ClosePropertyPanel();
            }

            if (showPanel != null)
            {
                showPanel.SetActive(true);
            }
        }

        /// <summary>
        /// Turns the difference between the live Placement and the OnParam snapshot into commands
        /// grouped under "ItemParam". Height becomes a Y move by the delta and rotation a Y
        /// rotation by the angle delta. Size becomes a per-axis ratio: an old size of (1,2,1) and a
        /// new size of (2,2,0.5) give a scale of (2,1,0.5). Nothing is committed when all three
        /// values are unchanged.
        /// </summary>
        protected virtual void AcceptModify()
        {
            if (placement == null)
                return;

            List<BaseCommand> cmdList = new List<BaseCommand>();

            if (placement.AboveFloor != oldAboveHeight)
            {
                // For example, AboveFloor 1.5 against a snapshot of 1.0 pushes a move of (0, 0.5,
                // 0).
                cmdList.Add(new CmdMovePositon(placement.gameObject, new Vector3(0, (placement.AboveFloor - oldAboveHeight), 0)));
            }

            if (placement.RotYAngle != oldRotYAngle)
            {
                cmdList.Add(new CmdRotation(placement.gameObject, Quaternion.Euler(0, placement.RotYAngle - oldRotYAngle, 0)));
            }

            if (placement.BodySize != oldBodySize)
            {
                Vector3 scale = new Vector3(placement.BodySize.x / oldBodySize.x,
                    placement.BodySize.y / oldBodySize.y,
                    placement.BodySize.z / oldBodySize.z);
                cmdList.Add(new CmdScale(placement.gameObject, Vector3.zero, scale));
            }

            // commit cmd
            if (cmdList.Count > 0)
            {
                // All collected commands go between one Begin and Commit, so they form a single
                // group in CommandManager.
                CommandManager.Instance.Begin("ItemParam");

                for (int i = 0; i < cmdList.Count; i++)
                {
                    CommandManager.Instance.Push(cmdList[i]);
                }

                CommandManager.Instance.Commit();
            }
        }

        #region parampanel
        /// <summary>
        /// Opening fills the fields from the Placement and records the snapshot that AcceptModify
        /// uses. Closing runs AcceptModify first and then closes the panel through a coroutine at
        /// the end of the frame.
        /// </summary>
        public void OnParam(Toggle toggle)
        {
            if (toggle.isOn)
            {
                CloseOthersPanel(panelParam);
                        
                txtName.text = placement.name;
                txtBundleID.text = placement.GetBundleObj().id;
                txtUserID.text = string.IsNullOrEmpty(placement.UserID) ? string.Empty : placement.UserID;
                oldUserID = placement.UserID;
                txtSceneID.text = string.IsNullOrEmpty(placement.SceneID) ? string.Empty : placement.SceneID;
                oldSceneID = placement.SceneID;
                txtDesc.text = string.IsNullOrEmpty(placement.Description) ? string.Empty : placement.Description;
                Vector3 size = placement.BodySize;
                // Length shows x, width z and height y, the same axes the matching change handlers
                // write. Values are shown with two decimals.
                txtL.text = size.x.ToString("F2");
                txtW.text = size.z.ToString("F2");
                txtH.text = size.y.ToString("F2");
                txtAbove.text = placement.AboveFloor.ToString("F2");
                txtRot.text = placement.RotYAngle.ToString("F2");

                // After opening, edits write straight to placement, so these fields are the only
                // record of the values the panel opened with.
                oldDescrip = placement.Description;
                oldBodySize = placement.BodySize;
                oldAboveHeight = placement.AboveFloor;
                oldRotYAngle = placement.RotYAngle;
            }
            else
            {
                AcceptModify();
                StartCoroutine(ClosePanelOnEndFrame(panelParam));
            }
        }
        #endregion

        #region datapanel
        /// <summary>
        /// Opening rebuilds the list. Old toggles and any children of the items container are
        /// destroyed. Then one toggle is created per MonitorManager setting, named after the
        /// setting and checked if the placement's monitor data already lists it.
        /// </summary>
        public void OnDataPoint(Toggle toggle)
        {
            if (toggle.isOn)
            {
                CloseOthersPanel(panelDataPoint);
                
                // destroy current child
                for (int i = 0; i < dataPointList.Count; i++)
                {
                    Destroy(dataPointList[i]);
                }
                dataPointList.Clear();

                // Destroy is deferred to the end of the frame, so this loop over childCount still
                // sees every old child, and until then new rows are appended after them.
                for (int i = 0; i < dataPointItemTrans.childCount; i++)
                {
                    Destroy(dataPointItemTrans.GetChild(i).gameObject);
                }

                // create new child
                for (int i = 0; i < MonitorManager.Instance.settingList.Count; i++)
                {
                    // Items may be null when nothing has been chosen yet; in that case every row
                    // starts unchecked.
                    MonitorData md = placement.GetOrCreateMonitorData();
                    Toggle tgl = Instantiate(togglePrefab).GetComponent<Toggle>();
                    string name = MonitorManager.Instance.settingList[i];
                    tgl.name = name;
                    tgl.transform.FindChild("Label").GetComponent<Text>().text = name;
                    if (md.Items != null)
                    {
                        tgl.isOn = md.Items.Contains(name);
                    }
                    else
                    {
                        tgl.isOn = false;
                    }

                    // The toggle's name carries the setting string, which OnChangeDataPointType
                    // matches back against settingList.
                    tgl.onValueChanged.AddListener((bool a) => { OnChangeDataPointType(tgl); });
                    tgl.transform.SetParent(dataPointItemTrans);
                    dataPointList.Add(tgl);
                }

                // The guide is shown only when there are no settings to list.
                if (MonitorManager.Instance.settingList.Count > 0)
                {
                    ShowDataPointGuide(false);
                }
                else
                {
                    ShowDataPointGuide(true);
                }
            }
            else
            {
                StartCoroutine(ClosePanelOnEndFrame(panelDataPoint));
            }
        }
        #endregion

        #region propertypanel
        /// <summary>
        /// Opening rebuilds the rows from the placement's propertyDict, one row per entry.
        /// </summary>
        public void OnProperty(Toggle toggle)
        {
            if (toggle.isOn)
            {
                CloseOthersPanel(panelProperty);
                ResetPropertyButtons();
            }
            else
            {
                StartCoroutine(ClosePanelOnEndFrame(panelProperty));
            }
        }
        #endregion
        #endregion


        #region button operation
        /// <summary>
        /// Hands the selection to the transform handle. Panels close, a video probe's frustum
        /// display is turned off, and the simple handle and the mini menu are hidden.
        /// </summary>
        public void OnEdit()
        {
            CloseParamPanel();
            CloseDataPointPanel();
            ClosePropertyPanel();

            // video
            if (placement != null && placement.ClsID == BaseObjectType.BOT_VideoProbe)
            {
                VideoProbe videoProbe = placement as VideoProbe;
                videoProbe.ShowFrustumBody(false);
            }

            SelectState.Instance.showHandle = true;
            CtrlHandle.Instance.SetTargets(Selector.Instance.SelectedList);
            SimpleHandle.Instance.Hide();
            MiniMenu.Instance.Show(false);
        }
        /// <summary>
        /// Only a single selection enters batch mode, passing the selected object's ID to the state
        /// change. With several objects selected, only the panels close.
        /// </summary>
        public void OnBatch()
        {
            CloseParamPanel();
            CloseDataPointPanel();
            ClosePropertyPanel();

            if (Selector.Instance.IsSingleSelected())
            {
                GameObject go = Selector.Instance.SelectedList[0];
                BaseObject bo = go.GetComponent<BaseObject>();

                // enter batch mode.
                StateManager.Instance.ChangeState(typeof(BatchObjectState).Name, bo.ID);
            }
        }

        /// <summary>
        /// Clone, selection switch and move all run inside one "Clone Selection" group. The bounds
        /// are measured after the selection has switched to the clones, which then shift by half
        /// those extents along +x and -z. For example, extents of (2, 1, 4) give an offset of (1,
        /// 0, -2).
        /// </summary>
        public void OnCopy()
        {
            CloseParamPanel();
            CloseDataPointPanel();
            ClosePropertyPanel();

            CommandManager.Instance.Begin("Clone Selection");

            CmdCloneSelection cmd = new CmdCloneSelection();
            CommandManager.Instance.Execute(cmd);

            List<BaseObject> messList = cmd.GetResultList();
            CommandManager.Instance.Execute(new CmdChangeSelection(Selector.Instance.SelectedList, messList));

            Bounds oldBounds = Selector.Instance.CalculateSelectedBounds();
            Vector3 offset = Vector3.zero;
            offset.x = oldBounds.extents.x * 0.5f;
            offset.z = -oldBounds.extents.z * 0.5f;
            CommandManager.Instance.Execute(new CmdMoveObjects(messList, offset));

            CommandManager.Instance.Commit();
        }

        /// <summary>
        /// Turns the placement by adding 180 degrees to RotYAngle directly, without creating a
        /// command.
        /// </summary>
        public void OnMirror()
        {
            CloseParamPanel();
            CloseDataPointPanel();
            ClosePropertyPanel();

            placement.RotYAngle += 180;
        }

        public void OnDelete()
        {
            CloseParamPanel();
            CloseDataPointPanel();
            ClosePropertyPanel();

            // placement is cleared after the destroy command so that later handlers do not keep
            // the reference.
            CommandManager.Instance.Execute(new CmdDestroySelection());
            placement = null;
        }

        #region parampanel
        /// <summary>
        /// Renames the Placement's GameObject to the entered text.
        /// </summary>
        public void OnNameChange(string input)
        {
            if (input != placement.name)
            {
                placement.name = input;
            }
        }

        /// <summary>
        /// The bundle ID is display-only: any edit is overwritten with the bundle object's ID.
        /// </summary>
        public void OnBundleIDChange(string newID)
        {
            if (newID != placement.GetBundleObj().id)
            {
                txtBundleID.text = placement.GetBundleObj().id;
            }
        }

        /// <summary>
        /// User IDs are trimmed and must be unique. Empty text clears the ID and an unused ID is
        /// assigned. A match with this same placement changes nothing. A match with another object
        /// restores the previous text, posts a notice naming the ID and adds a ColorFlash, tagged
        /// with its ID, to that other object.
        /// </summary>
        public void OnUserIDChange(string newID)
        {
            string trimmedId = newID.Trim();
            if (string.IsNullOrEmpty(trimmedId))
            {
                placement.UserID = string.Empty;
                return; 
            }
            BaseObject obj = UserObjectManager.Instance.FindObject(trimmedId);
            if (obj == null)
            {
                placement.UserID = trimmedId;
            }
            else if (obj != placement)
            {
                txtUserID.text = string.IsNullOrEmpty(placement.UserID) ? string.Empty : placement.UserID;

                InfoPushPanel.Instance.ShowInfo("存在同名的UserID : " + trimmedId, 3);

                ColorFlash cf = obj.gameObject.AddComponent<ColorFlash>();
                cf.id = obj.ID;
            }
        }

        /// <summary>
        /// The scene ID is stored as entered, without the trimming or uniqueness check applied to
        /// user IDs.
        /// </summary>
        void OnSceneIDChange(string newID)
        {
            placement.SceneID = newID;
        }

        public void OnParamDescriptionChange(string input)
        {
            placement.Description = input;
        }

        /// <summary>
        /// Empty text is ignored. BodySize is a Vector3 value, so it is copied, changed in x and
        /// assigned back, leaving the other two dimensions unchanged.
        /// </summary>
        public void OnParamLengthChange(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return;
            }

            Vector3 v = placement.BodySize;
            v.x = float.Parse(input);
            placement.BodySize = v;
        }

        /// <summary>
        /// Width maps to z, matching the z value OnParam shows in txtW.
        /// </summary>
        public void OnParamWidthChange(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return;
            }

            Vector3 v = placement.BodySize;
            v.z = float.Parse(input);
            placement.BodySize = v;
        }

        /// <summary>
        /// Height maps to y, matching the y value OnParam shows in txtH.
        /// </summary>
        public void OnParamHeightChange(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return;
            }

            Vector3 v = placement.BodySize;
            v.y = float.Parse(input);
            placement.BodySize = v;
        }

        /// <summary>
        /// Written immediately; AcceptModify later turns the difference from the snapshot into a
        /// move command.
        /// </summary>
        public void OnParamAboveChange(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return;
            }

            placement.AboveFloor = float.Parse(input);
        }

        /// <summary>
        /// Written immediately; AcceptModify later turns the angle difference from the snapshot
        /// into a rotation command.
        /// </summary>
        public void OnParamRotationChange(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return;
            }

            placement.RotYAngle = float.Parse(input);
        }
        #endregion

        #region datapanel
        /// <summary>
        /// Finds the setting whose string equals the toggle's name, then adds it to or removes it
        /// from the monitor data's Items, creating the set on first use. Because Items is a
        /// HashSet, checking an already listed setting still leaves a single entry.
        /// </summary>
        void OnChangeDataPointType(Toggle toggle)
        {
            for (int i = 0; i < MonitorManager.Instance.settingList.Count; i++)
            {
                if (MonitorManager.Instance.settingList[i] == toggle.name)
                {
                    MonitorData md = placement.GetOrCreateMonitorData();
                    if (md.Items == null)
                    {
                        md.Items = new HashSet<string>();
                    }
                    if (toggle.isOn)
                    {
                        md.Items.Add(toggle.name);
                    }
                    else
                    {
                        md.Items.Remove(toggle.name);
                    }
                }
            }
        }
        #endregion

        #region propertypanel
        /// <summary>
        /// Adds a row with fixed default key and value text. propertyDict is not changed here; the
        /// row's PropertyButton writes the entry once its key or value is edited.
        /// </summary>
        public void OnClickAddPorpertyButton()
        {
            AddPropertyButton("属性", "属性值", placement);
        }

        /// <summary>
        /// Only the first selected row is removed. If its key was in propertyDict, the list is
        /// rebuilt so the row numbers close the gap; otherwise the row is just destroyed. With no
        /// row selected, a message is logged.
        /// </summary>
        public void OnClickSubPorpertyButton()
        {
            bool found = false;
            for (int i = 0; i < propertyItemTrans.childCount; i++)
            {
                PropertyButton pb = propertyItemTrans.GetChild(i).GetComponent<PropertyButton>();
                if (pb != null && pb.isSelected)
                {
                    bool resetIndex = false;
                    if (pb.RemoveProperty())
                    {
                        resetIndex = true;
                    }
                    Destroy(pb.gameObject);
                    found = true;

                    if (resetIndex)
                    {
                        ResetPropertyButtons();
                    }
                    break;
                }
            }

            if (!found)
            {
                Debug.Log("请先选择需要移除的属性!");
            }
        }

        private void AddPropertyButton(string k, string v, Placement p)
        {
            // The row is parented before ResetIndex, so the number it shows is its position at the
            // end of the list; the third row added shows 2.
            GameObject go = Instantiate(propertyButtonPrefab);
            go.transform.SetParent(propertyItemTrans);

            PropertyButton pb = go.GetComponent<PropertyButton>();
            if (pb == null)
            {
                pb = go.AddComponent<PropertyButton>();
            }
            pb.ResetIndex();
            pb.SetKeyValue(k, v, p);
        }

        /// <summary>
        /// DetachChildren is needed because Destroy is deferred. Without it, the old rows would
        /// still count as siblings and the new rows would be numbered after them, starting at 3
        /// after three old rows.
        /// </summary>
        private void ResetPropertyButtons()
        {
            for (int i = 0; i < propertyItemTrans.GetChildCount(); i++)
            {
                Destroy(propertyItemTrans.GetChild(i).gameObject);
            }
            propertyItemTrans.DetachChildren();

            foreach (var item in placement.propertyDict)
            {
                AddPropertyButton(item.Key, item.Value, placement);
            }
        }
        #endregion
        #endregion
    }
}
