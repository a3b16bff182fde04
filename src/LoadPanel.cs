/*
 * Shows a full-screen modal dialog in two layouts: a wait view with a slowly filling progress bar
 * and a cancel button, or a result view with a confirm button and, when sharing is offered, a
 * share button. Callers open it with showLoadPanel or a showSuccess overload, which set
 * loadingContext, IsGuiShow and isShowSuccess. DrawGUI then opens the modal window on each GUI
 * pass while IsGuiShow is true, and DoMyWindow picks the layout from isShowSuccess and shareType.
 * Every button that closes the dialog goes through hideLoadPanel, which resets that state.
 * Separately, Start schedules a recurring reminder to save the scene.
 */
using System;
using UnityEngine;

namespace Dranonor
{
    public class LoadPanel : GUIPanel
    {
        /// <summary>
        /// Assigned in Awake so other code reaches the panel through this single reference.
        /// </summary>
        public static LoadPanel Instance { get; private set; }

        // label 按钮样式
        GUIStyle LoadLabelStyle;

        // 图片的样式
        private GUIStyle image1GuiStyle;
        /// <summary>
        /// image1GuiStyle is the dialog background, image2 the empty progress track, image3 the
        /// fill drawn over it, and image2BGStyle the backdrop of the whole modal window.
        /// </summary>
        private GUIStyle image2GuiStyle;
        private GUIStyle image3GuiStyle;
        private GUIStyle image2BGStyle;

        /// <summary>
        /// button1 is confirm, button2 cancel and button3 share; their textures get the language
        /// suffix chosen in Awake.
        /// </summary>
        private GUIStyle button1Style;
        private GUIStyle button2Style;
        private GUIStyle button3Style;

        // 是否显示载入图片
        private bool IsGuiShow;

        // 是否显示成功提示框
        private bool isShowSuccess = false;

        /// <summary>
        /// Passed through Language.get again every time it is drawn, not only when it is set.
        /// </summary>
        private string loadingContext = string.Empty;

        /// <summary>
        /// Size of the dialog background texture, read once in Awake; every rect in DoMyWindow is
        /// offset from a box of this size centred on the screen.
        /// </summary>
        private float bgWidth;
        private float bgHeight;

        private Vector2 pivotPoint;

        /// <summary>
        /// Current width in pixels of the progress fill; reset to 0 on show and hide, and grown
        /// each GUI pass in DoMyWindow.
        /// </summary>
        private float progress = 0;

        // 确认分享还是只提示成功信息
        private string shareType = string.Empty;

        /// <summary>
        /// Loads every texture once; Resources.Load returns null for a missing asset, so a missing
        /// Upload_BackGround makes the bgWidth line throw.
        /// </summary>
        void Awake()
        {
            Instance = this;

            panelWidth = Screen.width;
            panelHeight = Screen.height;

            loadingContext = Language.get("上传中请等待");

            // 判断是否出现英文版
            string uiSuffix = string.Empty;
            // Only "en" gets the "_en" suffix; every other language uses the base texture names.
            if (Language.language.Equals("en"))
            {
                uiSuffix = "_en";
            }

            LoadLabelStyle = new GUIStyle();
            LoadLabelStyle.alignment = TextAnchor.MiddleCenter;
            LoadLabelStyle.normal.textColor = Color.black;
            LoadLabelStyle.fontSize = 18;

            image1GuiStyle = new GUIStyle();
            image1GuiStyle.normal.background = Resources.Load<Texture2D>("GUI/Upload/Upload_BackGround");
            bgWidth = image1GuiStyle.normal.background.width;
            bgHeight = image1GuiStyle.normal.background.height;

            image2GuiStyle = new GUIStyle();
            image2GuiStyle.normal.background = Resources.Load<Texture2D>("GUI/Upload/LoadBackGround");

            image3GuiStyle = new GUIStyle();
            image3GuiStyle.normal.background = Resources.Load<Texture2D>("GUI/Upload/LoadTopEffect");

            image2BGStyle = new GUIStyle();
            image2BGStyle.normal.background = Resources.Load<Texture2D>("GUI/Upload/BackGround_02");

            button1Style = new GUIStyle();
            button1Style.normal.background = Resources.Load<Texture2D>("GUI/Upload/Confirm_Stand" + uiSuffix);
            button1Style.hover.background = Resources.Load<Texture2D>("GUI/Upload/Confirm_Stand_on" + uiSuffix);
            // Pressed reuses the hover texture, so a held button looks the same as a hovered one.
            button1Style.active.background = button1Style.hover.background;

            button2Style = new GUIStyle();
            button2Style.normal.background = Resources.Load<Texture2D>("GUI/Upload/Cancel_Stand" + uiSuffix);
            button2Style.hover.background = Resources.Load<Texture2D>("GUI/Upload/Cancel_Stand_on" + uiSuffix);
            button2Style.active.background = button2Style.hover.background;

            button3Style = new GUIStyle();
            // The English share style gets only a normal texture, and DoMyWindow draws it as a
            // plain box in English, so no hover or pressed state is set.
            if (uiSuffix.Equals("_en"))
            {
                button3Style.normal.background = Resources.Load<Texture2D>("GUI/Upload/Share_en");
            }
            else
            {
                button3Style.normal.background = Resources.Load<Texture2D>("GUI/Upload/Confirm_share" + uiSuffix);
                button3Style.hover.background = Resources.Load<Texture2D>("GUI/Upload/Confirm_share_on" + uiSuffix);
                button3Style.active.background = button3Style.hover.background;
            }
        }

        void Start()
        {
            // Invoked by method name, so the string must match userTip: first call after 300
            // seconds, then every 900 seconds.
            InvokeRepeating("userTip", 300, 900);
        }

        public override bool isPointOver(Vector2 point)
        {
            // Always false, so the pointer is never reported as over this panel, even while the
            // dialog is open.
            return false;
        }

        public override void CalculateRect()
        {
            panelWidth = Screen.width;
            panelHeight = Screen.height;
            // Covers the whole screen and reads the current size, so a resolution change is picked
            // up.
            rcPanel = new Rect(0, 0, panelWidth, panelHeight);
        }

        // 显示panel
        public void showLoadPanel(string msg)
        {
            // isShowSuccess is left alone here, so the wait layout appears only if it is already
            // false, as hideLoadPanel leaves it.
            this.IsGuiShow = true;
            this.loadingContext = msg;
            progress = 0;
        }

        public void hideLoadPanel()
        {
            this.IsGuiShow = false;
            this.isShowSuccess = false;
            this.loadingContext = string.Empty;
            progress = 0;
            // Closing also hides WebWork's print-screen panel, so WebWork.Instance must exist
            // whenever this runs.
            WebWork.Instance.HidePrintScreenPanel();
            shareType = string.Empty;
        }

        public void showSuccess(string info)
        {
            // shareType is left unchanged, so only the single confirm button shows unless an
            // earlier call left it set to "分享".
            this.loadingContext = info;
            IsGuiShow = true;
            isShowSuccess = true;
        }

        public void showSuccess(string info, string url)
        {
            this.loadingContext = info;
            IsGuiShow = true;
            isShowSuccess = true;
            // The second argument becomes shareType; only the exact value "分享" switches DoMyWindow
            // to the share layout.
            shareType = url;
        }

        // 弹窗提示保存场景
        private void userTip()
        {
            // The reminder only appears while the app is editing and stays up for 6 seconds.
            if (BaseApp.Instance.IsEditing)
            {
                PromptPanel.Instance.ShowInfo(Language.get("建议您及时保存场景，避免由于意外问题导致的内容丢失!"), 6.0f);
            }
        }

        /// <summary>
        /// Window callback: the window spans the whole screen from (0,0), so screen-based
        /// coordinates line up. Example: on a 1280×720 screen with a 400×200 background, the box
        /// sits at (440,260), the track at y 340 and the cancel button at y 380.
        /// </summary>
        private void DoMyWindow(int windowID)
        {
            GUI.depth = 52;
            GUI.Box(new Rect(Screen.width / 2 - bgWidth / 2, Screen.height / 2 - bgHeight / 2, bgWidth, bgHeight), string.Empty, image1GuiStyle);
            if (!isShowSuccess)
            {
                // label
                GUI.depth = 50;
                GUI.Label(new Rect(0, Screen.height / 2 - 50, Screen.width, 20), Language.get(loadingContext), LoadLabelStyle);

                GUI.depth = 51;
                GUI.Box(new Rect(Screen.width / 2 - bgWidth / 2, Screen.height / 2 - bgHeight / 2 + 80, bgWidth, 9), string.Empty, image2GuiStyle);

                // Eased fake progress: 40 px/s until bgWidth-60, then 2 px/s until bgWidth-32,
                // then it stops. It never fills by itself. With bgWidth 400, reaching 340 takes
                // 8.5 s and the final 28 px take another 14 s.
                if (progress < bgWidth - 60)
                {
                    // Runs once per GUI event, which can happen more than once in a frame, each
                    // time adding the same deltaTime.
                    progress += Time.deltaTime * 40;
                }
                else if (progress < bgWidth - 24 - 8)
                {
                    progress += Time.deltaTime * 2;
                }
                // The fill starts 12 px inside the track; its maximum width of bgWidth-32 ends it
                // 20 px short of the right edge.
                GUI.Box(new Rect(Screen.width / 2 - bgWidth / 2 + 12, Screen.height / 2 - bgHeight / 2 + 80, progress, 9), string.Empty, image3GuiStyle);
                if (GUI.Button(new Rect(Screen.width / 2 - button2Style.normal.background.width / 2, Screen.height / 2 - bgHeight / 2 + 120, button2Style.normal.background.width, button2Style.normal.background.height), string.Empty, button2Style))
                {
                    // Closes the dialog first, then stops WebWork's coroutines so the running
                    // upload is abandoned.
                    hideLoadPanel();
                    // 停止webwork中所有的协程
                    WebWork.Instance.StopCoroutines();
                }
            }
            else
            {
                // label
                GUI.depth = 50;
                GUI.Label(new Rect(0, Screen.height / 2 - 30, Screen.width, 20), Language.get(loadingContext), LoadLabelStyle);
                
                // Share layout: share button just left of centre and confirm just right, with 10
                // px on each side of the middle.
                if (shareType.Equals("分享"))
                {
                    if (Language.language.Equals("en"))
                    {
                        // In English the share image is drawn as a box, not a button, so it cannot
                        // be clicked.
                        GUI.Box(new Rect(Screen.width / 2 - button3Style.normal.background.width - 10, Screen.height / 2 - bgHeight / 2 + 100, button3Style.normal.background.width, button3Style.normal.background.height), string.Empty, button3Style);
                    }
                    else if (GUI.Button(new Rect(Screen.width / 2 - button3Style.normal.background.width - 10, Screen.height / 2 - bgHeight / 2 + 100, button3Style.normal.background.width, button3Style.normal.background.height), string.Empty, button3Style))
                    {
                        // Calls the hosting page's JavaScript with "分享" and the current scene id,
                        // then closes the dialog.
                        Application.ExternalCall("uModel.externalInterface", "分享", UserInfo.sceneID, string.Empty);
                        hideLoadPanel();
                    }

                    if (GUI.Button(new Rect(Screen.width / 2 + 10, Screen.height / 2 - bgHeight / 2 + 100, button2Style.normal.background.width, button2Style.normal.background.height), string.Empty, button1Style))
                    {
                        hideLoadPanel();
                    }
                }
                else if (GUI.Button(new Rect(Screen.width / 2 - button2Style.normal.background.width / 2, Screen.height / 2 - bgHeight / 2 + 100, button2Style.normal.background.width, button2Style.normal.background.height), string.Empty, button1Style))
                {
                    hideLoadPanel();
                }
            }
        }

        public override void DrawGUI()
        {
            if (IsGuiShow)
            {
                // A modal window blocks GUI input to the other windows while the dialog is shown.
                GUI.ModalWindow(1, new Rect(0, 0, panelWidth, panelHeight), DoMyWindow, string.Empty, image2BGStyle);
            }
        }
    }

}
