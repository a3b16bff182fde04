/********************************************************************
	purpose:	系统设置面板
*********************************************************************/

using UnityEngine;
using System.IO;

namespace Dranonor
{
    /// <summary>
    /// Draws the top toolbar. In edit mode it shows image buttons. Otherwise it shows four toggles
    /// anchored to the right edge of the screen.
    /// </summary>
    public class SettingPanel : GUIPanel
    {
        public static SettingPanel Instance { get; private set; }

        private void Awake()
        {
            // Each Awake overwrites Instance, so the most recently awakened panel is the one
            // others reach.
            Instance = this;
            string postfix = string.Empty;            

            // Only some button textures have an "_en" variant. Read and sign-out always load the
            // same texture.
            if (Language.language.Equals("en"))
            {
                postfix = "_en";
            }
            saveBtnStyle = new GUIStyle();
            saveBtnStyle.normal.background = Resources.Load<Texture2D>("GUI/MainPanel/MainMenuTop_Save_01" + postfix);
            saveBtnStyle.active.background = Resources.Load<Texture2D>("GUI/MainPanel/MainMenuTop_Save_Hover_01" + postfix);
            // Hover reuses the active texture, so pointing at a button looks the same as pressing
            // it.
            saveBtnStyle.hover.background = saveBtnStyle.active.background;

            readBtnStyle = new GUIStyle();
            readBtnStyle.normal.background = Resources.Load<Texture2D>("GUI/MainPanel/MainMenuTop_Export_01");
            readBtnStyle.active.background = Resources.Load<Texture2D>("GUI/MainPanel/MainMenuTop_Export_Hover_01");
            readBtnStyle.hover.background = readBtnStyle.active.background;

            signOutBtnStyle = new GUIStyle();
            signOutBtnStyle.normal.background = Resources.Load<Texture2D>("GUI/MainPanel/MainMenuTop_Close_01");
            signOutBtnStyle.active.background = Resources.Load<Texture2D>("GUI/MainPanel/MainMenuTop_Close_Hover_01");
            signOutBtnStyle.hover.background = signOutBtnStyle.active.background;

            printScreenBtnStyle = new GUIStyle();
            printScreenBtnStyle.normal.background = Resources.Load<Texture2D>("GUI/MainPanel/MainMenuTop_Screenshots_01" + postfix);
            printScreenBtnStyle.active.background = Resources.Load<Texture2D>("GUI/MainPanel/MainMenuTop_Screenshots_Hover_01" + postfix);
            printScreenBtnStyle.hover.background = printScreenBtnStyle.active.background;

            settingBtnStyle = new GUIStyle();
            settingBtnStyle.normal.background = Resources.Load<Texture2D>("GUI/MainPanel/MainMenuTop_Pic_01" + postfix);
            settingBtnStyle.active.background = Resources.Load<Texture2D>("GUI/MainPanel/MainMenuTop_Pic_02" + postfix);
            settingBtnStyle.hover.background = settingBtnStyle.active.background;

            effectsBtnStyle = new GUIStyle();
            effectsBtnStyle.normal.background = Resources.Load<Texture2D>("GUI/MainPanel/MainMenuTop_Effects_01" + postfix);
            effectsBtnStyle.active.background = Resources.Load<Texture2D>("GUI/MainPanel/MainMenuTop_Effects_Hover01" + postfix);
            effectsBtnStyle.hover.background = effectsBtnStyle.active.background;

            shareBtnStyle = new GUIStyle();
            shareBtnStyle.normal.background = Resources.Load<Texture2D>("GUI/MainPanel/MainMenuTop_Share_01" + postfix);
            shareBtnStyle.active.background = Resources.Load<Texture2D>("GUI/MainPanel/MainMenuTop_Share_Hover_01" + postfix);
            shareBtnStyle.hover.background = shareBtnStyle.active.background;

            // Buttons
            Texture2D[] btnTexs = Resources.LoadAll<Texture2D>("GUI/MainPanel/Buttons");
            // The folder must hold normal/hover textures in pairs, each normal texture directly
            // before its hover one, in the order LoadAll returns them. OnDraw reads pairs 1, 2, 5
            // and 7, so at least 16 textures are needed.
            ButtonStyles = new GUIStyle[btnTexs.Length/2];
            ButtonHoverStyles = new GUIStyle[btnTexs.Length/2];
            int i = 0;
            // Pair i is built from textures 2i and 2i+1. For example, pair 5 uses textures 10 and
            // 11.
            for (int index = 0; index < btnTexs.Length;index+=2 )
            {
                GUIStyle FromStyle = new GUIStyle();
                FromStyle.normal.background = btnTexs[index];
                ButtonStyles[i] = FromStyle;

                GUIStyle FromStyleHover = new GUIStyle();
                FromStyleHover.normal.background = btnTexs[index + 1];
                ButtonHoverStyles[i] = FromStyleHover;

                ++i;
            }

            // 分割线
            sceneSplitStyle.normal.background = Resources.Load<Texture2D>("GUI/MainMenu/scene_split");

            panelWidth = 770;
            panelHeight = 50;
        }

        public override void CalculateRect()
        {
            rcPanel = new Rect(170, 24, panelWidth, panelHeight);
        }

        public override void OnDraw()
        {
            int x = 0;
            int y = 0;
            int h = 23;
            int spacing = 45;

            bool isEditing = BaseApp.Instance.IsEditing;
            if (isEditing)
            {
                // Button width comes from its normal texture, while height is fixed at 23.
                if (GUI.Button(new Rect(x, y, saveBtnStyle.normal.background.width, h), new GUIContent(string.Empty, Language.get("保存当前场景到服务器")),
                    saveBtnStyle))
                {
                    string sceneData = SceneLoader.Instance.SaveJson();
                    // Every save overwrites the same scene.json.
                    File.WriteAllText(Application.streamingAssetsPath + "/Scenes/scene.json", sceneData);
                    InfoPushPanel.Instance.ShowInfo("保存完成", 2.0f);
                }
                // Each button starts 45 px after the previous texture's width. For example, a 60
                // px save texture puts the next button at x = 105.
                x += saveBtnStyle.normal.background.width + spacing;

                if (GUI.Button(new Rect(x, y, printScreenBtnStyle.normal.background.width, h), new GUIContent(string.Empty,Language.get("场景截图")), printScreenBtnStyle))
                {
                    WebWork.Instance.ShowPrintScreenPanel();
                }
                x += printScreenBtnStyle.normal.background.width + spacing;

                if (GUI.Button(new Rect(x, y, effectsBtnStyle.normal.background.width, h), new GUIContent(string.Empty, Language.get("设置特效")), effectsBtnStyle))
                {
                    EffectPanel.Instance.enabled = !EffectPanel.Instance.enabled;
                    // UndoPanel may be absent. When it exists, its rect is recalculated after the
                    // effect panel is shown or hidden.
                    if (UndoPanel.Instance)
                    {
                        UndoPanel.Instance.CalculateRect();
                    }
                }
                x += effectsBtnStyle.normal.background.width + spacing;

                if (GUI.Button(new Rect(x, y, shareBtnStyle.normal.background.width, h), new GUIContent(string.Empty, Language.get("进入分享页面")), shareBtnStyle))
                {
                    // Sharing is passed to the page only when sceneID is non-empty. Otherwise the
                    // user is asked to save first.
                    if (!UserInfo.sceneID.Equals(string.Empty))
                    {
                        Application.ExternalCall("uModel.externalInterface", new object[] { "分享", UserInfo.sceneID, string.Empty });
                    }
                    else
                    {
                        InfoPushPanel.Instance.ShowInfo( Language.get("请保存后进行分享操作!"), 3.0f);
                    }
                }
                x += shareBtnStyle.normal.background.width + spacing;

                if (GUI.Button(new Rect(x, y, settingBtnStyle.normal.background.width, h), new GUIContent(string.Empty, Language.get("参考图管理")), settingBtnStyle))
                {
                    BaseMapPanel.Instance.Show();
                }

                x += settingBtnStyle.normal.background.width + spacing;
                if (GUI.Button(new Rect(x, y, signOutBtnStyle.normal.background.width, h), new GUIContent(string.Empty, "退出程序"), signOutBtnStyle))
                {
                    Application.Quit();
                }
            }
            else
            {
                // Browse mode shrinks the panel width to 200.
                panelWidth = 200;
                int Size = 22;
                y = 7;

                GUIStyle FromStyle;
                // 浏览筛选
                if (toggleLayer)
                {
                    FromStyle = ButtonHoverStyles[5];
                }
                else
                {
                    FromStyle = ButtonStyles[5];
                }
                // The toggles sit 50 px apart from the right edge. At a width of 1920 they land at
                // x = 1720, 1770, 1820 and 1870.
                x = Screen.width - 200;
                toggleLayer = GUI.Toggle(new Rect(x, y, Size, Size), toggleLayer, string.Empty, FromStyle);
                
                // 天气地势
                if (toggleWp)
                {
                    FromStyle = ButtonHoverStyles[1];
                }
                else
                {
                    FromStyle = ButtonStyles[1];
                }
                x = Screen.width - 150;
                // The divider is drawn 5 px left of the toggle and runs from y = -8 for 63 px.
                GUI.Label(new Rect(x - 5, -8, 3, 63), string.Empty, sceneSplitStyle);
                toggleWp = GUI.Toggle(new Rect(x, y, Size, Size), toggleWp, string.Empty, FromStyle);
                
                // 警报
                if (toggleAlarm)
                {
                    FromStyle = ButtonHoverStyles[7];
                }
                else
                {
                    FromStyle = ButtonStyles[7];
                }
                x = Screen.width - 100;
                GUI.Label(new Rect(x - 5, -8, 3, 63), string.Empty, sceneSplitStyle);
                toggleAlarm = GUI.Toggle(new Rect(x, y, Size, Size), toggleAlarm, string.Empty, FromStyle);


                // 退出场景浏览模式
                if (toggleReturn)
                {
                    FromStyle = ButtonHoverStyles[2];
                }
                else
                {
                    FromStyle = ButtonStyles[2];
                }
                x = Screen.width - 50;
                GUI.Label(new Rect(x - 5, -8, 3, 63), string.Empty, sceneSplitStyle);
                toggleReturn = GUI.Toggle(new Rect(x, y, Size, Size), toggleReturn, string.Empty, FromStyle);

                // The service is called only when the state changes, not on every OnDraw pass. The
                // last* fields keep the previous state.
                if(toggleAlarm != lastToggleAlarm)
                {
                    if(toggleAlarm)
                        WebService.Instance.StartAlarm();
                    else
                    WebService.Instance.StopMAlarm();

                    lastToggleAlarm = toggleAlarm;

                }
                if (toggleWp != lastToggleWp)
                {
                    if(toggleWp)
                        WebService.Instance.StartWP();
                    else
                    WebService.Instance.StopWP();

                    lastToggleWp = toggleWp;

                }
                if (toggleReturn != lastToggleReturn)
                {
                    // Turning this toggle on quits the application.
                    if (toggleReturn)
                        Application.Quit();

                    lastToggleReturn = toggleReturn;

                }
            }

            // This runs after all controls are drawn, so the tooltip reflects whichever control in
            // this pass is under the pointer.
            TooltipPanel.Instance.ToolTip = GUI.tooltip.ToString();
        }

        GUIStyle saveBtnStyle;
        GUIStyle readBtnStyle;
        GUIStyle settingBtnStyle;
        GUIStyle infoBtnStyle;
        GUIStyle userBtnStyle;
        GUIStyle printScreenBtnStyle;
        GUIStyle effectsBtnStyle;
        GUIStyle shareBtnStyle;
        GUIStyle signOutBtnStyle;
        GUIStyle buttonNormalStyle;
        GUIStyle buttonActiveStyle;
        GUIStyle[] ButtonStyles;
        GUIStyle[] ButtonHoverStyles;

        //场景
        bool toggleAlarm;
        bool toggleWp;
        bool toggleLayer;
        bool toggleReturn;

        private bool lastToggleAlarm;
        private bool lastToggleWp;
        private bool lastToggleLayer;
        private bool lastToggleReturn;

        GUIStyle sceneSplitStyle = new GUIStyle();
    }
}
