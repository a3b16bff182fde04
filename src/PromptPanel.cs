/*
 * Draws a bottom-centred hint bar that shows either a text message or a tip image, plus an
 * optional button that opens a link. It keeps two layers of state: the values shown now (info,
 * url, curImagerIndex) and persistent "always show" values. Untimed ShowInfo/ShowImage overloads
 * set both layers. Timed overloads set only the current layer and start a timer whose Callback
 * clears it and reapplies the persistent layer. HidePanel clears both layers, and OnDraw reads the
 * current layer on every GUI pass and records in isShow whether anything was drawn.
 */
using System;
using UnityEngine;
using System.Timers;

namespace Dranonor
{
    public class PromptPanel : GUIPanel
    {
        /// <summary>
        /// Written by OnDraw on each pass: true when the last pass drew the bar.
        /// </summary>
        public bool isShow;

        private GUIStyle lBgStyle = new GUIStyle();
        private GUIStyle rBgStyle = new GUIStyle();
        private GUIStyle cBgStyle = new GUIStyle();
        private GUIStyle iBgStyle = new GUIStyle();
        private GUIStyle urlBgStyle = new GUIStyle();
        private GUIStyle infoStyle = new GUIStyle();
        /// <summary>
        /// Indexed by curImagerIndex; Start fills a single entry, index 0.
        /// </summary>
        private GUIStyle[] tipsStyle;
        private string info = string.Empty;
        /// <summary>
        /// Persistent layer restored by Callback when a timed message ends; empty strings or Hide
        /// mean there is nothing to restore.
        /// </summary>
        private string AlwaysShowInfo = string.Empty;
        private string url = string.Empty;
        private string AlwaysShowUrl = string.Empty;
        private PromptImageType AlwaysShowImager = PromptImageType.Hide;
        /// <summary>
        /// -1 means no image.
        /// </summary>
        private int curImagerIndex = -1;

        private System.Timers.Timer timer;

        public static PromptPanel Instance { get; private set; }

        /// <summary>
        /// Setting both layers makes this text come back after any later timed message expires.
        /// </summary>
        public void ShowInfo(string text)
        {
            info = text;
            AlwaysShowInfo = text;
        }

        public void ShowInfo(string text, string httpUrl)
        {
            info = text;
            AlwaysShowInfo = text;
            url = httpUrl;
            AlwaysShowUrl = httpUrl;
        }

        /// <summary>
        /// Only the current layer changes, so when the timer fires Callback reverts to the
        /// persistent text, or to nothing.
        /// </summary>
        public void ShowInfo(string text, float time)
        {
            info = text;
            StartTimer(time);
        }

        public void ShowInfo(string text, string httpUrl, float time)
        {
            info = text;
            url = httpUrl;
            StartTimer(time);
        }

        public void ShowImage(PromptImageType imageType)
        {
            changeImage(imageType);
            AlwaysShowImager = imageType;
        }

        public void ShowImage(PromptImageType imageType, string httpUrl)
        {
            changeImage(imageType);
            AlwaysShowImager = imageType;
            url = httpUrl;
            AlwaysShowUrl = httpUrl;
        }

        public void ShowImage(PromptImageType imageType, float time)
        {
            changeImage(imageType);
            StartTimer(time);
        }

        public void ShowImage(PromptImageType imageType, string httpUrl, float time)
        {
            changeImage(imageType);
            url = httpUrl;
            StartTimer(time);
        }

        /// <summary>
        /// Any running timer is stopped and replaced, so only the newest duration counts; time is
        /// in seconds, e.g. 2.5 becomes a 2500 ms interval.
        /// </summary>
        private void StartTimer(float time)
        {
            if (timer != null)
            {
                timer.Stop();
                timer = null;
            }

            timer = new System.Timers.Timer(time * 1000);           //实例化Timer类，间隔时间为time秒；   
            timer.Elapsed += new ElapsedEventHandler(Callback);   //到达时间的时候执行事件；   
            timer.Start();                               //启动定时器    
        }

        /// <summary>
        /// Clears the current layer, then reapplies the persistent values. Example: ShowInfo("A")
        /// then ShowInfo("B", 3f) shows "B", and after 3 s info is "A" again; an image comes back
        /// only if one was set untimed, since Hide resets curImagerIndex to -1.
        /// </summary>
        public void Callback(object source, System.Timers.ElapsedEventArgs e)
        {
            Hide();

            if (!AlwaysShowInfo.Equals(string.Empty))
            {
                info = AlwaysShowInfo;
            }

            if (!AlwaysShowUrl.Equals(string.Empty))
            {
                url = AlwaysShowUrl;
            }

            if (AlwaysShowImager != PromptImageType.Hide)
            {
                changeImage(AlwaysShowImager);
            }

            // A System.Timers.Timer repeats every interval by default, so stopping it here ends it
            // after one firing.
            if (timer != null)
            {
                timer.Stop();
                timer = null;
            }
        }

        /// <summary>
        /// Unlike Hide, this also clears the persistent layer, so nothing reappears when a pending
        /// timer fires.
        /// </summary>
        public void HidePanel()
        {
            Hide();
            AlwaysShowInfo = string.Empty;
            AlwaysShowUrl = string.Empty;
            AlwaysShowImager = PromptImageType.Hide;
        }

        private void Hide()
        {
            curImagerIndex = -1;
            info = string.Empty;
            url = string.Empty;
        }

        /// <summary>
        /// Maps the enum to a tipsStyle index by subtracting one, e.g. an enum value of 1 gives
        /// index 0; Hide gives -1.
        /// </summary>
        private void changeImage(PromptImageType imageType)
        {
            if (imageType != PromptImageType.Hide)
            {
                curImagerIndex = (int)imageType - 1;
            }
            else
            {
                curImagerIndex = -1;
            }
        }

        /// <summary>
        /// The 600x60 size is used for placement in CalculateRect and for centring content in
        /// OnDraw.
        /// </summary>
        void Awake()
        {
            Instance = this;
            panelWidth = 600;
            panelHeight = 60;
        }

        // Use this for initialization
        void Start()
        {
            lBgStyle.normal.background = Resources.Load<Texture2D>("GUI/PromptPanel/HelpfulTipsBackGround_Left_01");
            rBgStyle.normal.background = Resources.Load<Texture2D>("GUI/PromptPanel/HelpfulTipsBackGround_Right_01");
            cBgStyle.normal.background = Resources.Load<Texture2D>("GUI/PromptPanel/HelpfulTipsBackGround_01");
            iBgStyle.normal.background = Resources.Load<Texture2D>("GUI/PromptPanel/State_01");
            urlBgStyle.normal.background = Resources.Load<Texture2D>("GUI/PromptPanel/MoreHelpful_01");
            urlBgStyle.hover.background = Resources.Load<Texture2D>("GUI/PromptPanel/MoreHelpful_Hover_01");
            urlBgStyle.active.background = urlBgStyle.normal.background;

            tipsStyle = new GUIStyle[1];
            tipsStyle[0] = new GUIStyle();

            if (Language.language.Equals("en"))
            {
                tipsStyle[0].normal.background = Resources.Load<Texture2D>("GUI/PromptPanel/Mouse_01_en");
            }
            else
            {
                tipsStyle[0].normal.background = Resources.Load<Texture2D>("GUI/PromptPanel/Mouse_01");
            }

            infoStyle.normal.textColor = Color.black;
            infoStyle.fontSize = 16;
        }

        public override void CalculateRect()
        {
            // Centres the bar in the screen width left of the catalog panel, e.g. screen 1920 and
            // catalog 300 give x = 1620/2 - 300 = 510; y sits 10 px above the bottom edge.
            int currentPanelWidth = CatalogPanel.Instance == null ? Screen.width : (Screen.width - CatalogPanel.Instance.PanelWidth);
            rcPanel = new Rect(
                (currentPanelWidth / 2) - this.panelWidth / 2,
                Screen.height - this.panelHeight - 10,
                this.panelWidth,
                this.panelHeight);
        }

        /// <summary>
        /// Always reporting false means the bar never claims the pointer.
        /// </summary>
        public override bool isPointOver(Vector2 point)
        {
            return false;
        }

        public override void OnDraw()
        {
            bool info_flag = false;
            bool img_flag = false;
            bool url_flag = false;

            // Text takes precedence: the image is considered only when info is empty, while the
            // link button is independent of both.
            if (!string.IsNullOrEmpty(info))
            {
                info_flag = !info_flag;
            }
            else
            {
                if (curImagerIndex != -1)
                {
                    img_flag = !img_flag;
                }
            }

            if (!string.IsNullOrEmpty(url))
            {
                url_flag = !url_flag;
            }

            if (info_flag || img_flag || url_flag)
            {
                // Fixed layout: left cap at 0–6, middle strip 540 wide at 6–546, right cap at
                // 546–552, and a status icon at (16, 18).
                GUI.Box(new Rect(0, 0, 6, 60), string.Empty, lBgStyle);
                GUI.Box(new Rect(6, 0, 600 - 6 - 54, 60), string.Empty, cBgStyle);
                GUI.Box(new Rect(16, 18, 12, 22), string.Empty, iBgStyle);

                if (info_flag)
                {
                    Vector2 textSize = infoStyle.CalcSize(new GUIContent(info));
                    int with = Mathf.FloorToInt(textSize.x);
                    // Pads the measured width by 20 % before centring, e.g. text measuring 200 px
                    // gets width 240 and x = 300 - 120 = 180.
                    with = with + Mathf.FloorToInt((with * 0.2f));
                    GUI.Label(new Rect(((panelWidth / 2) - (with / 2)), 22, with, this.panelHeight), info, infoStyle);
                }
                else
                {
                    if (img_flag)
                    {
                        int width = tipsStyle[curImagerIndex].normal.background.width;
                        int height = tipsStyle[curImagerIndex].normal.background.height;
                        // Centres the tip image horizontally with its bottom 2 px above the bar's
                        // bottom.
                        GUI.Box(new Rect((panelWidth / 2) - (width / 2), panelHeight - height - 2, width, height), string.Empty, tipsStyle[curImagerIndex]);
                    }
                }

                if (url_flag)
                {
                    int width = urlBgStyle.normal.background.width;
                    int height = urlBgStyle.normal.background.height;

                    // Places the button from the right edge using twice its texture size, e.g. a
                    // 40x20 texture lands at (520, 20); a click opens the current url.
                    if (GUI.Button(new Rect(this.panelWidth - (width * 2), panelHeight - (height * 2), width, height), string.Empty, urlBgStyle))
                    {
                        Application.OpenURL(url);
                    }
                }

                GUI.Box(new Rect(600 - 54, 0, 6, 60), string.Empty, rBgStyle);

                isShow = true;
            }
            else
            {
                isShow = false;
            }
        }
    }
}
