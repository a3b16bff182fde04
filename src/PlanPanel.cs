/*
 * Draws a scrollable list of the current building's floor plans, one 50-pixel row per plan
 * labelled F1, F2 and so on, placed just below LevelPanel and sized to the plan count up to 600
 * pixels. Clicking a row switches to that plan: through CommandManager while editing, or straight
 * through LevelController otherwise. In editing mode each row also gets a rename button, which
 * swaps the row for an inline 36-pixel text field with a confirm button, and up and down buttons
 * that swap the plan with its neighbour inside one Begin/Commit block. Awake loads every style and
 * texture that OnDraw indexes into, so it must run before the first draw.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dranonor
{
    public class PlanPanel : GUIPanel
    {
        #region 变量

        /// <summary>
        /// 单例面板对象
        /// </summary>
        public static PlanPanel Instance { get; private set; }

        /// <summary>
        /// 按钮的Style
        /// </summary>
        private GUIStyle[] buttonsStyle;

        /// <summary>
        /// 单行背景
        /// </summary>
        private GUIStyle backgroundStyle = new GUIStyle();

        /// <summary>
        /// 分割线Style
        /// </summary>
        private GUIStyle lineSpacingStyle = new GUIStyle();

        /// <summary>
        /// 按钮着色风格
        /// </summary>
        private GUIStyle textButtonStyle = new GUIStyle();

        /// <summary>
        /// 输入文本框Style
        /// </summary>
        private GUIStyle inputTextStyle = new GUIStyle();

        /// <summary>
        /// 标签Style
        /// </summary>
        private GUIStyle labelStyle = new GUIStyle();

        /// <summary>
        /// ScrollView的Vector
        /// </summary>
        private Vector2 scrollViewVector = Vector2.zero;

        /// <summary>
        /// 需要改名的户型ID
        /// </summary>
        private string renameFloorPlanID = string.Empty;

        /// <summary>
        /// 需要改的用户名称
        /// </summary>
        private string newName = string.Empty;

        /// <summary>
        /// 包含资源图片的数组
        /// </summary>
        private Texture2D[] images;

        /// <summary>
        /// Skin loaded in Awake and made the active GUI.skin before the scroll view and its rows
        /// are drawn.
        /// </summary>
        private GUISkin guiSkin;

        /// <summary>
        /// Panel width minus 10, recomputed on every draw; rows, separators and button offsets are
        /// measured from it, while the scroll view itself is panelWidth minus 3.
        /// </summary>
        private int practicalPanelWidth;

        /// <summary>
        /// Works with renameFloorPlanID to pick the row that shows the edit field; confirming
        /// clears only this flag.
        /// </summary>
        private bool isShowRenamePanel;

        /// <summary>
        /// Holds GUI.skin while the rename row is drawn so it can be put back at the end of that
        /// row.
        /// </summary>
        private GUISkin curSkin;
        #endregion

        /// <summary>
        /// Awake
        /// </summary>
        private void Awake()
        {
            Instance = this;

            // Only the last assignments count: the panel ends 438 wide, or 368 when the screen is
            // exactly 640 pixels wide, and 624 tall until OnDraw resizes the height to the plan
            // count.
            panelWidth = 282;
            inputTextStyle.fontSize = 20;
	   panelWidth = 438;
            if (Screen.width == 640)
            {
                panelWidth = 368;
            }
            panelHeight = 312;

	    panelHeight = 624;
            // 各按钮的资源加载
            buttonsStyle = new GUIStyle[4];
            // The order of buttonsStyle is fixed and OnDraw indexes it directly: 0 rename, 1 move
            // up, 2 move down, 3 confirm rename.
            int i = 0;

            // 重命名
            buttonsStyle[i] = new GUIStyle();
            buttonsStyle[i].normal.background = Resources.Load<Texture2D>("GUI/LevelPanel/Rename_Freeze");
            buttonsStyle[i].hover.background = Resources.Load<Texture2D>("GUI/LevelPanel/Rename_Stand");
            // Each button's pressed state reuses its hover texture.
            buttonsStyle[i].active.background = buttonsStyle[i].hover.background;

            // 向上移动
            ++i;
            buttonsStyle[i] = new GUIStyle();
            buttonsStyle[i].normal.background = Resources.Load<Texture2D>("GUI/LevelPanel/UpwardMoveGray");
            buttonsStyle[i].hover.background = Resources.Load<Texture2D>("GUI/LevelPanel/UpwardMoveDown");
            buttonsStyle[i].active.background = buttonsStyle[i].hover.background;

            // 向下移动
            ++i;
            buttonsStyle[i] = new GUIStyle();
            buttonsStyle[i].normal.background = Resources.Load<Texture2D>("GUI/LevelPanel/DownMoveGray");
            buttonsStyle[i].hover.background = Resources.Load<Texture2D>("GUI/LevelPanel/DownMoveDown");
            buttonsStyle[i].active.background = buttonsStyle[i].hover.background;

            // 修改
            ++i;
            buttonsStyle[i] = new GUIStyle();
            buttonsStyle[i].normal.background = Resources.Load<Texture2D>("GUI/LevelPanel/CheckTheNumber");
            buttonsStyle[i].hover.background = Resources.Load<Texture2D>("GUI/LevelPanel/CheckTheNumber_Stand");
            buttonsStyle[i].active.background = buttonsStyle[i].hover.background;

            // 图片和背景资源加载
            images = new Texture2D[3];
            // OnDraw uses these by index: 0 separator line, 1 highlight for the current plan, 2
            // panel background.
            images[0] = Resources.Load<Texture2D>("GUI/LevelPanel/LineSpacing");
            images[1] = Resources.Load<Texture2D>("GUI/LevelPanel/TheSlider_Down");
            images[2] = Resources.Load<Texture2D>("GUI/LevelPanel/RectangularBackGround_01");

            // 设置着色器风格
            backgroundStyle.normal.background = images[2];
            lineSpacingStyle.normal.background = images[0];
            // Hover shows the highlight on any row; the normal background is set per row in OnDraw
            // to mark the current plan.
            textButtonStyle.hover.background = images[1];

            // 设置输入框Style
            inputTextStyle.alignment = TextAnchor.MiddleLeft;
            inputTextStyle.imagePosition = ImagePosition.ImageAbove;
            inputTextStyle.normal.textColor = Color.white;
            inputTextStyle.clipping = TextClipping.Ellipsis;

           
            guiSkin = Resources.Load<GUISkin>("GUI/CatalogTable/GUISkin");
        }

        /// <summary>
        /// 计算坐标和长宽
        /// </summary>
        public override void CalculateRect()
        {
            // The second assignment is the one used: x is LevelPanel's left edge plus 156, so with
            // LevelPanel at x 20 the panel starts at 176. y is LevelPanel's bottom edge minus 4,
            // overlapping it by 4 pixels. Without a LevelPanel both fall back to half of the
            // panel's own size.
            float x = LevelPanel.Instance ? LevelPanel.Instance.PanelRect.x + 78 : panelWidth / 2;
		x = LevelPanel.Instance ? LevelPanel.Instance.PanelRect.x + 156 : panelWidth / 2;
            float y = LevelPanel.Instance ? LevelPanel.Instance.PanelRect.y + LevelPanel.Instance.PanelHeight - 4 : panelHeight / 2;

            rcPanel = new Rect(x, y, panelWidth, panelHeight);
        }

        /// <summary>
        /// 绘制事件
        /// </summary>
        public override void OnDraw()
        {
            // Nothing is drawn unless there is a current building with a plan root and a current
            // floor plan.
            if (Building.current && Building.current.planRoot && FloorPlan.current)
            {
		// Height follows the list at 50 per plan, capped at 600: 5 plans give 250, while 14 plans
		// give 700, which is cut to 600 so the view scrolls over the 700-pixel content.
		// CalculateRect runs after this on every draw so the rect uses the new height.
		panelHeight = (Building.current.planList.Count * 50);
		if (panelHeight > 600)
                {
                    panelHeight = 600;
                }
                CalculateRect();

                bool isEditing = BaseApp.Instance.IsEditing;
                practicalPanelWidth = panelWidth - 10;

                // 绘制背景
                backgroundStyle.normal.background = images[2];
                // backgroundStyle is reused below, with the separator image for the rename row and
                // with no texture for the invisible row buttons, so the panel texture is restored
                // just before this box.
                GUI.Box(new Rect(0, 0, practicalPanelWidth, panelHeight), string.Empty, backgroundStyle);
                GUI.skin = guiSkin;
                // The content rect is practicalPanelWidth wide and plan count times 50 tall; both
                // scrollbars are turned off.
                scrollViewVector = GUI.BeginScrollView(new Rect(0, 0, panelWidth-3, panelHeight), scrollViewVector, new Rect(0, 0, practicalPanelWidth, Building.current.planList.Count * 50), false, false);

                // Running y offset of the next row inside the scroll view; a row adds 36 when it
                // is being renamed and 50 otherwise, and each row is followed by a 1-pixel
                // separator at the new offset.
                int h = 0;

                for (int i = 0; i < Building.current.planList.Count; ++i)
                {
                    FloorPlan plan = Building.current.planList[i];
                    string planID = plan.ID;

                    // 如果是需要改名字的户型那么就显示改名界面
                    if (renameFloorPlanID.Equals(planID) && isShowRenamePanel)
                    {
                        // The skin is saved here and restored at the end of the row; the cursor
                        // colour of the active skin is set to black to suit the dark text.
                        curSkin = GUI.skin;
                        GUI.skin.settings.cursorColor = Color.black;
                        // 绘制背景
                        backgroundStyle.normal.background = images[0];
                        GUI.Box(new Rect(0, h, practicalPanelWidth, 36), string.Empty, backgroundStyle);

                        inputTextStyle.normal.textColor = Color.black;
                        // 绘制楼层名
                        GUI.Label(new Rect(6, h, 30, 36), "F" + (i + 1) + "  ", inputTextStyle);
                        // 绘制输入框
                        newName = GUI.TextField(new Rect(36, h, practicalPanelWidth - 72, 36), newName, inputTextStyle);
                        // 绘制确定按钮
                        if (GUI.Button(new Rect(practicalPanelWidth - 19-5, h + 10, 19, 18), new GUIContent(string.Empty, Language.get("确认修改")), buttonsStyle[3]))
                        {
                            // Confirming writes the edited text to both name and UserID.
                            // renameFloorPlanID keeps its value, but the row turns back to normal
                            // because the flag is cleared.
                            isShowRenamePanel = false;
                            // 更新户型名
                            plan.name = newName;

                            plan.UserID = newName;
                        }
                        h += 36;
                        GUI.Box(new Rect(0, h, practicalPanelWidth, 1), string.Empty, lineSpacingStyle);
                        GUI.skin = curSkin;
                    }
                    else
                    {
                        inputTextStyle.normal.textColor = Color.black;
                        // 如果是选中的那么着色
                        if (FloorPlan.current.ID.Equals(planID))
                        {
                            textButtonStyle.normal.background = images[1];
                        }
                        else
                        {
                            textButtonStyle.normal.background = null;
                        }
                        // The highlight box spans the whole row. While editing, the invisible
                        // button drawn over it is 40 pixels narrower (18 for the move buttons plus
                        // 22 for rename) so it does not cover those buttons.
                        GUI.Box(new Rect(0, h, practicalPanelWidth, 50), string.Empty, textButtonStyle);

                        // 按钮资源的置为空
                        backgroundStyle.normal.background = null;
                        // 编辑状态下为右侧的按钮留出宽度
                        int realPractice = isEditing ? practicalPanelWidth - 18 - 22 : practicalPanelWidth;

                        // 户型切换事件
                        if (GUI.Button(new Rect(0, h, realPractice, 50), string.Empty, backgroundStyle))
                        {
                            // A row click first turns the 3D view on. While editing, it resets the
                            // interior panel and runs a CmdLevelChangeFloorPlan through
                            // CommandManager; otherwise LevelController changes the plan directly.
                            Switch3DPanel.Instance.Toggle3D = true;

                            if (isEditing)
                            {
                                InteriorPanel.Instance.Reset();
                                CommandManager.Instance.Execute(new CmdLevelChangeFloorPlan(plan));
                            }
                            else
                            {
                                LevelController.Instance.ChangeFloorPlan(plan);
                            }
                        }
                        // 设置标签的内容
                        GUI.Label(new Rect(6, h, practicalPanelWidth - 36-6, 50), "F" + (i + 1) + "  " + plan.name, inputTextStyle);
							
                        // Editing mode adds controls at the row's right edge: a 22-pixel rename
                        // button 36 pixels from the edge, and a stacked pair of 18-pixel move
                        // buttons, up at the row's top and down 18 pixels below it.
                        if (isEditing)
                        {
                            // 设置按钮
                            if (GUI.Button(new Rect(practicalPanelWidth - 36, h + 8, 22, 22), new GUIContent(string.Empty, Language.get("修改楼层名称")), buttonsStyle[0]))
                            {
                                // Remembers which plan to rename and copies its name into the edit
                                // buffer; the row shows the text field from the next draw on.
                                renameFloorPlanID = planID;
                                isShowRenamePanel = true;
                                newName = plan.name;
                            }

                            // 向上移动
                            if (GUI.Button(new Rect(practicalPanelWidth - 18, h, 18, 18), new GUIContent(string.Empty, Language.get("向上移动楼层")), buttonsStyle[1]))
                            {
                                Building parentBulidingBlock = plan.ParentObject as Building;
                                // The neighbour comes from the parent Building; when GetUpperPlan
                                // returns none, the click does nothing.
                                FloorPlan upperPlan = parentBulidingBlock.GetUpperPlan(plan);

                                if (upperPlan)
                                {
                                    // PrevPlan is set to the neighbour, then the swap and the plan
                                    // change are issued between Begin and Commit under the name
                                    // SwitchFloorPlan. CmdSwitchFloorPlan takes the lower plan
                                    // first: here that is the clicked plan, with the upper plan
                                    // second.
                                    LevelController.Instance.PrevPlan = upperPlan;
                                    CommandManager.Instance.Begin("SwitchFloorPlan");
                                    CommandManager.Instance.Execute(new CmdSwitchFloorPlan(plan, upperPlan));
                                    CommandManager.Instance.Execute(new CmdLevelChangeFloorPlan(plan));                                    
                                    CommandManager.Instance.Commit();
                                    // The panel turns its own component off after a successful
                                    // move.
                                    this.enabled = false;
                                }
                            }
                            
                            // 向下移动
                            if (GUI.Button(new Rect(practicalPanelWidth - 18, h + 18, 18, 18), new GUIContent(string.Empty, Language.get("向下移动楼层")), buttonsStyle[2]))
                            {
                                Building parentBulidingBlock = plan.ParentObject as Building;
                                FloorPlan lowerPlan = parentBulidingBlock.GetLowerPlan(plan);

                                if (lowerPlan)
                                {
                                    LevelController.Instance.PrevPlan = lowerPlan;
                                    CommandManager.Instance.Begin("SwitchFloorPlan");
                                    // The arguments mirror the move-up case: the lower neighbour
                                    // comes first and the clicked plan second.
                                    CommandManager.Instance.Execute(new CmdSwitchFloorPlan(lowerPlan, plan));
                                    CommandManager.Instance.Execute(new CmdLevelChangeFloorPlan(plan));                                                                        
                                    CommandManager.Instance.Commit();
                                    this.enabled = false;                                
                                }
                            }
                        }

                        h += 50;
                        // Separator drawn at the offset just after the row.
                        GUI.Box(new Rect(0, h, practicalPanelWidth, 1), string.Empty, lineSpacingStyle);
                    }
                }

                GUI.EndScrollView();
                // After the scroll view ends, the tooltip of the hovered button, which is one of
                // the localized strings given to the GUIContents, is passed to TooltipPanel.
                TooltipPanel.Instance.ToolTip = GUI.tooltip.ToString();
            }
        }
    }
}
