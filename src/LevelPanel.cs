/*
 * Draws the level bar at the top left. Its layout depends on whether FloorPlan.current is an inner
 * (indoor) plan. Indoors it shows a building button that leaves the floor plan, a label "F<n>
 * name" for the current floor, and hit areas that open or close PlanPanel. In editing mode it also
 * shows clone, new-floor, ceiling, settings and delete buttons, which group their commands with
 * CommandManager Begin/Commit. Outdoors it closes PlanPanel and shows a building icon, which is
 * clickable only when a building is current. Each frame it also turns InteriorPanel on or off, and
 * a timer advanced in Update throttles the clone and new-floor actions.
 */
using UnityEngine;
using System;

namespace Dranonor
{
    public class LevelPanel : GUIPanel
    {
        /// <summary>
        /// Singleton set in Awake.
        /// </summary>
        public static LevelPanel Instance { get; private set; }


        private GUIStyle backgroundStyle = new GUIStyle();
        private GUIStyle buttonsBackgroundStyle = new GUIStyle();
        private GUIStyle textButtonStyle = new GUIStyle();
        /// <summary>
        /// Filled in Start. Index 0 is the up arrow and 1 the down arrow, picked by whether
        /// PlanPanel is open. Then 2 is copy, 3 is add floor, 4 and 5 are the ceiling button off
        /// and on, 6 is delete and 7 is settings.
        /// </summary>
        private GUIStyle[] buttonsStyle;
        private GUIStyle buildingButtonStyle = new GUIStyle();
        private GUIStyle selectFlowTouchBtnStyle = new GUIStyle();
        /// <summary>
        /// Index 0 is the outdoor background and 1 the indoor one. Indices 2 to 4 are the building
        /// icon (stand, normal, hover), and 5 to 7 are the "_en" variants used when
        /// Language.language is "en". Start later replaces 0 to 4 with mobile textures but keeps 5
        /// to 7.
        /// </summary>
        private Texture2D[] images;
        private Color textColor;
        private bool isFloorOpen = false;
        private bool isOpenFloor;

        /// <summary>
        /// Ceiling toggle; it picks the tooltip key and chooses between style 4 and style 5.
        /// </summary>
        public bool tempShowToggle = false;


        /// <summary>
        /// Seconds since the last clone or new floor. Both actions need it to exceed
        /// delayClonePlanMax (0.5 s), and both reset it to 0. Because it starts at 0, neither
        /// action works in the first half second.
        /// </summary>
        private float delayClonePlan = 0f;
        private float delayClonePlanMax = 0.5f;

        /// <summary>
        /// True after the rect was last computed for the indoor layout. Each switch between indoor
        /// and outdoor recalculates the rect once and flips this flag.
        /// </summary>
        private bool exeWidth;

        void Awake()
        {
            LevelPanel.Instance = this;
            panelHeight = 40;

            // The final height is 80.
            panelHeight = panelHeight * 2;
        }

        void Start()
        {
            textButtonStyle.fontSize = 14;

            // The final font size is 28: dark grey text clipped to the label rect.
            textButtonStyle.fontSize = 28;
            textColor = new Color(0.19921875f, 0.19921875f, 0.19921875f);
            textButtonStyle.normal.textColor = textColor;
            textButtonStyle.clipping = TextClipping.Clip;

            buttonsStyle = new GUIStyle[8];
            int idx = 0;
            buttonsStyle[idx] = new GUIStyle();
            // For buttons 0 to 6 the "_Freeze" texture is the idle look and the plain texture
            // appears on hover; the settings button at index 7 uses the reverse order.
            buttonsStyle[idx].hover.background = Resources.Load<Texture2D>("GUI/LevelPanel/Upward");
            buttonsStyle[idx].normal.background = Resources.Load<Texture2D>("GUI/LevelPanel/Upward_Freeze");
            buttonsStyle[idx].active.background = Resources.Load<Texture2D>("GUI/LevelPanel/Upward_Down");
            idx++;
            buttonsStyle[idx] = new GUIStyle();
            buttonsStyle[idx].hover.background = Resources.Load<Texture2D>("GUI/LevelPanel/Down");
            buttonsStyle[idx].normal.background = Resources.Load<Texture2D>("GUI/LevelPanel/Down_Freeze");
            buttonsStyle[idx].active.background = Resources.Load<Texture2D>("GUI/LevelPanel/Down_Down");
            idx++;
            buttonsStyle[idx] = new GUIStyle();
            buttonsStyle[idx].hover.background = Resources.Load<Texture2D>("GUI/LevelPanel/Copy");
            buttonsStyle[idx].normal.background = Resources.Load<Texture2D>("GUI/LevelPanel/Copy_Freeze");
            buttonsStyle[idx].active.background = Resources.Load<Texture2D>("GUI/LevelPanel/Copy_Down");
            idx++;
            buttonsStyle[idx] = new GUIStyle();
            buttonsStyle[idx].hover.background = Resources.Load<Texture2D>("GUI/LevelPanel/AddLayer");
            buttonsStyle[idx].normal.background = Resources.Load<Texture2D>("GUI/LevelPanel/AddLayer_Freeze");
            buttonsStyle[idx].active.background = Resources.Load<Texture2D>("GUI/LevelPanel/AddLayer_Down");
            idx++;
            buttonsStyle[idx] = new GUIStyle();
            buttonsStyle[idx].hover.background = Resources.Load<Texture2D>("GUI/LevelPanel/TopFloor");
            buttonsStyle[idx].normal.background = Resources.Load<Texture2D>("GUI/LevelPanel/TopFloor_Freeze");
            buttonsStyle[idx].active.background = Resources.Load<Texture2D>("GUI/LevelPanel/TopFloor_Down");
            idx++;
            buttonsStyle[idx] = new GUIStyle();
            // The "ceiling shown" style uses the same pressed texture in every state, so it stays
            // visibly latched.
            buttonsStyle[idx].hover.background = Resources.Load<Texture2D>("GUI/LevelPanel/TopFloor_Down");
            buttonsStyle[idx].normal.background = Resources.Load<Texture2D>("GUI/LevelPanel/TopFloor_Down");
            buttonsStyle[idx].active.background = Resources.Load<Texture2D>("GUI/LevelPanel/TopFloor_Down");
            idx++;
            buttonsStyle[idx] = new GUIStyle();
            buttonsStyle[idx].hover.background = Resources.Load<Texture2D>("GUI/LevelPanel/Delete");
            buttonsStyle[idx].normal.background = Resources.Load<Texture2D>("GUI/LevelPanel/Delete_Freeze");
            buttonsStyle[idx].active.background = Resources.Load<Texture2D>("GUI/LevelPanel/Delete_Down");
            idx++;
            buttonsStyle[idx] = new GUIStyle();
            buttonsStyle[idx].normal.background = Resources.Load<Texture2D>("GUI/LevelPanel/Setting");
            buttonsStyle[idx].hover.background = Resources.Load<Texture2D>("GUI/LevelPanel/Setting_Down");
            buttonsStyle[idx].active.background = Resources.Load<Texture2D>("GUI/LevelPanel/Setting");
            

            images = new Texture2D[8];

            images[0] = Resources.Load<Texture2D>("GUI/LevelPanel/BackGround");
            images[1] = Resources.Load<Texture2D>("GUI/LevelPanel/BackGround_Open");
            images[2] = Resources.Load<Texture2D>("GUI/LevelPanel/BuildingIcon_Stand");
            images[3] = Resources.Load<Texture2D>("GUI/LevelPanel/BuildingIcon");
            images[4] = Resources.Load<Texture2D>("GUI/LevelPanel/BuildingIcon_Freeze");

            
            images[5] = Resources.Load<Texture2D>("GUI/LevelPanel/BuildingIcon_Stand_en");
            images[6] = Resources.Load<Texture2D>("GUI/LevelPanel/BuildingIcon_en");
            images[7] = Resources.Load<Texture2D>("GUI/LevelPanel/BuildingIcon_Freeze_en");

            // The final width is that of the mobile outdoor background. OnDraw overwrites
            // panelWidth each frame with the width of whichever background it draws.
            panelWidth = images[0].width;

            images[0] = Resources.Load<Texture2D>("GUI/LevelPanel/BackGround_Mobile");
            images[1] = Resources.Load<Texture2D>("GUI/LevelPanel/BackGround_Open_Mobile");
            images[2] = Resources.Load<Texture2D>("GUI/LevelPanel/BuildingIcon_Stand_Mobile");
            images[3] = Resources.Load<Texture2D>("GUI/LevelPanel/BuildingIcon_Mobile");
            images[4] = Resources.Load<Texture2D>("GUI/LevelPanel/BuildingIcon_Freeze_Mobile");

            panelWidth = images[0].width;

            // Only when the screen is exactly 640 pixels wide is another indoor background loaded.
            if (Screen.width == 640)
            {
                images[1] = Resources.Load<Texture2D>("GUI/LevelPanel/BackGround_Open_MobileI5");
            }
        }

        
        public override void CalculateRect()
        {
            // In the end y is 50, or 80 when the screen is at least 1080 pixels wide, and x is
            // fixed at 100. The width is whatever panelWidth holds at call time.
            int y = MainPanel.Instance ? MainPanel.Instance.PanelHeight + 5 : panelHeight / 2;

            y = 50;

            if (Screen.width >= 1080)
            {
                y = 80;
            }

            rcPanel = new Rect(100, y, 
                this.panelWidth,
                this.panelHeight);



        }

        void Update()
        {
            // Counting stops near 5 seconds (0.5 × 10), which keeps the value bounded; anything
            // above 0.5 already passes the checks.
            if (delayClonePlan < delayClonePlanMax * 10)
            {
                delayClonePlan += Time.deltaTime;
            }
        }

        public override void OnDraw()
        {
            bool bEditMode = BaseApp.Instance.IsEditing;

            int x = 0;


            // ------------------------
            // 室内
            // ------------------------
            if (FloorPlan.current && FloorPlan.current.IsInner)
            {
                // While indoors, InteriorPanel is shown only in editing mode.
                if (bEditMode)
                {
                    if (InteriorPanel.Instance)
                    {
                        InteriorPanel.Instance.enabled = true;
                    }
                }
                else
                {
                    if (InteriorPanel.Instance)
                    {
                        InteriorPanel.Instance.enabled = false;
                    }
                }


                backgroundStyle.normal.background = images[1];
                // Storing the indoor width here lets the CalculateRect call below size the panel
                // for the wider background.
                this.panelWidth = images[1].width;
                GUI.Box(new Rect(x, 0, backgroundStyle.normal.background.width, backgroundStyle.normal.background.height), string.Empty, backgroundStyle);

                if (Language.language.Equals("en"))
                {
                    buildingButtonStyle.normal.background = images[6];
                    buildingButtonStyle.hover.background = images[7];
                }
                else
                {
                    buildingButtonStyle.normal.background = images[3];
                    buildingButtonStyle.hover.background = images[4];
                }

                // Recalculates only on the first indoor frame after an outdoor one.
                if (!exeWidth)
                {
                    this.CalculateRect();
                    exeWidth = true;
                }


                // The building button starts 34 pixels in and is centred vertically against the
                // indoor background.
                x += 17;
                x += 17;

                if (GUI.Button(new Rect(x, images[1].height / 2 - buildingButtonStyle.normal.background.height / 2,
                    buildingButtonStyle.normal.background.width, buildingButtonStyle.normal.background.height),
                        new GUIContent(string.Empty, Language.get("返回室外")), buildingButtonStyle))
                {
                    // Leaving the floor plan: when BuildingState is enabled, the current state's
                    // LeaveFloorPlan is called. Otherwise editing mode runs the undoable
                    // CmdLevelFromInsideToOutside, and viewing mode calls LevelController
                    // directly. Only viewing mode resets InteriorPanel.
                    if (bEditMode)
                    {
                        if (BuildingState.Enabled)
                        {
                            BuildingState s = StateManager.Instance.CurState.GetComponent<BuildingState>();
                            if (s != null)
                            {
                                s.LeaveFloorPlan();
                            }
                        }
                        else
                        {
                            CommandManager.Instance.Execute(new CmdLevelFromInsideToOutside());
                        }
                    }
                    else
                    {
                        if (BuildingState.Enabled)
                        {
                            BuildingState s = StateManager.Instance.CurState.GetComponent<BuildingState>();
                            if (s != null)
                            {
                                s.LeaveFloorPlan();
                            }
                        }
                        else
                        {
                            LevelController.Instance.FromInsideToOutside();
                        }
                        InteriorPanel.Instance.Reset();
                    }
                }

                // The floor label starts 130 pixels after the building button.
                x += 65;
                x += 65;


                if (Building.current && FloorPlan.current)
                {
                    // The index is looked up only when the plan ID changed since the last lookup.
                    // It becomes the plan's position in Building.current.planList and stays
                    // unchanged if no ID matches. Example: IDs [a, b, c] with c current give index
                    // 2 and the label "F3 name".
                    if (lastFloorId != FloorPlan.current.ID)
                    {
                        for (int i = 0; i < Building.current.planList.Count; i++)
                        {
                            if (FloorPlan.current.ID.Equals(Building.current.planList[i].ID))
                            {
                                curFloorPlanIdx = i;
                            }
                        }

                        lastFloorId = FloorPlan.current.ID;
                    }
                }

                if (FloorPlan.current)
                {
                    GUI.Label(new Rect(x, 26, bEditMode ? 120 : 290, 30), 
                        "F" + (curFloorPlanIdx + 1) + "  " + FloorPlan.current.name, textButtonStyle);
                }

                // An invisible button over the label area toggles PlanPanel; it is 90 pixels wide
                // in editing mode and 290 otherwise.
                if (GUI.Button(new Rect(x, 10, bEditMode ? 90 : 290, 30), new GUIContent(string.Empty, Language.get("显示/隐藏楼层列表")), buttonsBackgroundStyle))
                {
                    PlanPanel.Instance.enabled = !PlanPanel.Instance.enabled;
                }

                // In viewing mode a second hit area stretches from the label to the panel's right
                // edge, 10 pixels in from the top and bottom.
                if (!bEditMode && GUI.Button(new Rect(x, 10, panelWidth - x, backgroundStyle.normal.background.height - 20), string.Empty, selectFlowTouchBtnStyle))
                {
                    PlanPanel.Instance.enabled = !PlanPanel.Instance.enabled;
                }

                

                // In editing mode the arrow sits 210 pixels past the label start; in viewing mode
                // it sits 60 pixels from the panel's right edge.
                if (bEditMode)
                {
                    x += 90;
                    x += 120;
                }
                else
                {
                    x = panelWidth - 30;
                    x = panelWidth - 60;
                }

                // Shows the up arrow (style 0) while the floor list is open and the down arrow
                // (style 1) while it is closed.
                if (GUI.Button(new Rect(x, images[1].height / 2 - buttonsStyle[0].normal.background.height / 2,
                        buttonsStyle[0].normal.background.width, buttonsStyle[0].normal.background.height),
                        new GUIContent(string.Empty, Language.get("显示/隐藏楼层列表")),
                        PlanPanel.Instance.enabled ? buttonsStyle[0] : buttonsStyle[1]))
                {
                    PlanPanel.Instance.enabled = !PlanPanel.Instance.enabled;
                }

                if (bEditMode)
                {
                    x += 30;

                    if (GUI.Button(new Rect(x, images[1].height / 2 - buttonsStyle[2].normal.background.height / 2,
                       buttonsStyle[2].normal.background.width, buttonsStyle[2].normal.background.height), new GUIContent(string.Empty, Language.get("复制当前楼层")), buttonsStyle[2]))
                    {
                        // Nothing happens while a command group is still open. The return leaves
                        // OnDraw, so the remaining buttons and the tooltip update are skipped this
                        // frame.
                        if (!CommandManager.Instance.IsCommitted())
                            return;

                        // 复制当前楼层
                        FloorPlan flrPlan = FloorPlan.current;
                        // An empty floor is not cloned; a notice shows for one second instead.
                        if (!flrPlan.IsEmpty())
                        {
                            if (delayClonePlan > delayClonePlanMax)
                            {
                                CommandManager.Instance.Begin("Clone FloorPlan");

                                Building bd = Building.current;

                                // The clone is stacked on top: the offset of the highest plan plus
                                // the height of the top plan. Example: offset 6 and height 3 give
                                // 9.
                                float f = bd.GetHeightestOffset() + bd.GetTopPlan().Height;
                                CmdCloneFloorPlan cl = new CmdCloneFloorPlan(Building.current, f, FloorPlan.current);
                                // The clone runs directly so its result can be read, and is then
                                // pushed, so the clone and the floor switch undo as one group.
                                cl.Execute();
                                FloorPlan clPlan = cl.GetResult();

                                CommandManager.Instance.Push(cl);
                                CommandManager.Instance.Execute(new CmdLevelChangeFloorPlan(clPlan));

                                CommandManager.Instance.Commit();

                                delayClonePlan = 0;
                            }
                        }
                        else
                        {
                            PromptPanel.Instance.ShowInfo(Language.get("本层无对象可以复制"), 1f);
                            // 弹出提示
                        }
                    }

                    x += 30;
                    x += 30;

                    if (GUI.Button(new Rect(x, images[1].height / 2 - buttonsStyle[3].normal.background.height / 2,
                        buttonsStyle[3].normal.background.width, buttonsStyle[3].normal.background.height), new GUIContent(string.Empty, Language.get("新建楼层")), buttonsStyle[3]))
                    {
                        if (!CommandManager.Instance.IsCommitted())
                            return;
                        if (delayClonePlan > delayClonePlanMax)
                        {
                            // 新建楼层
                            Building bd = Building.current;

                            // In an empty building the first floor sits at 0; otherwise the new
                            // floor stacks on top the same way a clone does.
                            float f = 0;
                            if (bd.planList.Count > 0)
                                f = bd.GetHeightestOffset() + bd.GetTopPlan().Height;

                            CommandManager.Instance.Begin("New FloorPlan");

                            CmdCreateFloorPlan cmd = new CmdCreateFloorPlan(Language.get("新楼层"),
                                f,
                                bd);
                            CommandManager.Instance.Execute(cmd);

                            FloorPlan plan = cmd.GetResult();
                            CommandManager.Instance.Execute(new CmdLevelChangeFloorPlan(plan));

                            CommandManager.Instance.Commit();

                            delayClonePlan = 0;
                        }
                    }

                    x += 30;
                    x += 30;

                    if (GUI.Button(new Rect(x, images[1].height / 2 - buttonsStyle[4].normal.background.height / 2,
                        buttonsStyle[4].normal.background.width, buttonsStyle[4].normal.background.height),
                        new GUIContent(string.Empty, Language.get(tempShowToggle ? "隐藏天花板" : "显示天花板")), tempShowToggle ? buttonsStyle[5] : buttonsStyle[4]))
                    {
                        tempShowToggle = !tempShowToggle;
                        // ShowAllRoomsItems is called whatever the new flag value is; the tool
                        // then returns to the selection state.
                        FloorPlan.current.ShowAllRoomsItems();

                        // 选择状态
                        StateManager.Instance.ChangeState("SelectState");
                    }

                    x += 30;

                    if (GUI.Button(new Rect(x, images[1].height / 2 - buttonsStyle[4].normal.background.height / 2,
                        buttonsStyle[4].normal.background.width, buttonsStyle[4].normal.background.height),
                        new GUIContent(string.Empty, Language.get("属性设置")), buttonsStyle[7]))
                    {
                        // Opens the settings panel for the current floor.
                        PlanSettingPanel.Instance.SetFloorPlan(FloorPlan.current);
                    }

                    x += 30;
                    x += 30;

                    if (GUI.Button(new Rect(x, images[1].height / 2 - buttonsStyle[5].normal.background.height / 2,
                        buttonsStyle[5].normal.background.width, buttonsStyle[5].normal.background.height), new GUIContent(string.Empty, Language.get("删除当前楼层")), buttonsStyle[6]))
                    {
                        if (!CommandManager.Instance.IsCommitted())
                            return;

                        // Acts only when the floor's parent carries the tag named after the
                        // Building type.
                        if (FloorPlan.current.ParentObject.CompareTag(typeof(Building).Name))
                        {
                            Building bd = FloorPlan.current.ParentObject as Building;

                            FloorPlan curFloor = FloorPlan.current;

                            int count = bd.planList.Count;
                            FloorPlan tempTopPlan = bd.GetTopPlan();
                            // Only the top floor of a building with more than one floor is
                            // destroyed. The switch to the floor below runs first, in the same
                            // group, so the current plan never points at the removed one. Any
                            // other floor, or a lone floor, is cleared instead, as a single
                            // command outside a Begin/Commit group.
                            if (curFloor.ID == tempTopPlan.ID && count > 1)
                            {
                                FloorPlan prevPlan = bd.FindPrevPlan(curFloor);

                                CommandManager.Instance.Begin("Destroy Plan");

                                // 切换楼层
                                CommandManager.Instance.Execute(new CmdLevelChangeFloorPlan(prevPlan));

                                // 删除楼层
                                CommandManager.Instance.Execute(new CmdDestroyObject(curFloor));
                                
                                CommandManager.Instance.Commit();
                            }
                            else
                            {
                                CommandManager.Instance.Execute(new CmdClearFloorPlan(curFloor));
                            }
                        }
                    }
                }
            }
            else
            // ------------------------
            // 室外
            // ------------------------
            {
                // Outdoors the floor list is always closed.
                if (InteriorPanel.Instance)
                {
                    InteriorPanel.Instance.enabled = false;
                }

                PlanPanel.Instance.enabled = false;

                backgroundStyle.normal.background = images[0];
                this.panelWidth = images[0].width;
                GUI.Box(new Rect(x, 0, backgroundStyle.normal.background.width, backgroundStyle.normal.background.height), string.Empty, backgroundStyle);

                // In editing mode, or with no current building, the stand icon is used; otherwise
                // the normal icon is used. The hover texture set here is cleared just below, so
                // the outdoor icon never changes on hover.
                if (bEditMode || Building.current == null)
                {
                    if (Language.language.Equals("en"))
                    {
                        buildingButtonStyle.normal.background = images[5];
                    }
                    else
                    {
                        buildingButtonStyle.normal.background = images[2];
                    }
                }
                else
                {
                    if (Language.language.Equals("en"))
                    {
                        buildingButtonStyle.normal.background = images[6];
                        buildingButtonStyle.hover.background = images[7];
                    }
                    else
                    {
                        buildingButtonStyle.normal.background = images[3];
                        buildingButtonStyle.hover.background = images[4];
                    }
                }

                buildingButtonStyle.hover.background = null;

                // Recalculates once after leaving indoors, and asks UndoPanel to recalculate as
                // well.
                if (exeWidth)
                {
                    this.CalculateRect();

                    if (UndoPanel.Instance)
                    {
                        UndoPanel.Instance.CalculateRect();
                    }
                    exeWidth = false;
                }

                x += 20;
                x += 20;

                // With no current building the icon is drawn as a box that cannot be clicked.
                if (Building.current == null)
                {
                    GUI.Box(new Rect(x, images[1].height / 2 - buildingButtonStyle.normal.background.height / 2, 
                        buildingButtonStyle.normal.background.width, buildingButtonStyle.normal.background.height),
                        string.Empty, buildingButtonStyle);
                }
                else
                {
                    // When a building is current, this enables InteriorPanel again in the same
                    // frame it was disabled above.
                    if (InteriorPanel.Instance)
                    {
                        InteriorPanel.Instance.enabled = true;
                    }

                    if (GUI.Button(new Rect(x, images[1].height / 2 - buildingButtonStyle.normal.background.height / 2, 
                        buildingButtonStyle.normal.background.width, buildingButtonStyle.normal.background.height),
                        new GUIContent(string.Empty, Language.get("返回室外")), buildingButtonStyle))
                    {
                        // When BuildingState is enabled, changing to an empty state name leaves
                        // it; otherwise LevelController makes the move. InteriorPanel is reset in
                        // both cases.
                        if (BuildingState.Enabled)
                        {
                            StateManager.Instance.ChangeState(string.Empty);
                        }
                        else
                        {
                            LevelController.Instance.FromInsideToOutside();
                        }
                        InteriorPanel.Instance.Reset();
                    }
                }
            }

            // Passes this frame's tooltip to the shared TooltipPanel.
            TooltipPanel.Instance.ToolTip = GUI.tooltip.ToString();
        }

        /// <summary>
        /// ID of the plan whose index was last looked up. It starts empty, so the first indoor
        /// frame with a current plan does a lookup.
        /// </summary>
        private string lastFloorId = string.Empty;
        /// <summary>
        /// Zero-based position of the current floor in the building's plan list; the label shows it
        /// plus one.
        /// </summary>
        private int curFloorPlanIdx = 0;
        private int curFloorId = 0;

        // Scrolling
        private Vector2 scrollViewVector = Vector2.zero;
        private string innerText = "I am inside the ScrollView";
    }
}
