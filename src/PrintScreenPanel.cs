/*
 * Covers the whole screen with a two-step screenshot interface switched by isShowPreviewPicture.
 * In capture mode it draws four corner marks 40 pixels in from the edges and a centre mark, three
 * buttons that set WebWork.Instance.printScreenTextureType to 0, 1 or 2, a shutter button that
 * calls PrintScreen and switches to preview, and a cancel button that asks WebWork to hide the
 * panel. In preview mode it frames WebWork's printScreenTexture in the middle of the screen, with
 * buttons to go back to capture mode or to send the picture through PrintScreenToService. All
 * boxes share printScreenStyle, so each box sets its background just before it is drawn.
 */
using System;
using UnityEngine;

namespace Dranonor
{
    /// <summary>
    /// 截图功能面板
    /// </summary>
    public class PrintScreenPanel : GUIPanel
    {
        #region 变量

        /// <summary>
        /// 单例面板对象
        /// </summary>
        public static PrintScreenPanel Instance { get; private set; }

        /// <summary>
        /// 能否显示状态标识
        /// </summary>
        public bool state = true;

        /// <summary>
        /// 保存按钮
        /// </summary>
        private GUIStyle btnSaveStyle;

        /// <summary>
        /// 取消按钮
        /// </summary>
        private GUIStyle btnCancelStyle;

        /// <summary>
        /// 打印界面样式
        /// </summary>
        private GUIStyle printScreenStyle;

        /// <summary>
        /// 按钮1样式
        /// </summary>
        private GUIStyle btn1Style;

        /// <summary>
        /// 按钮2样式
        /// </summary>
        private GUIStyle btn2Style;

        /// <summary>
        /// 截图UI界面资源
        /// </summary>
        private Texture2D[] printScreenTextures;

        /// <summary>
        /// 是否显示截得的图片
        /// </summary>
        private bool isShowPreviewPicture;
        #endregion

        /// <summary>
        /// Awake
        /// </summary>
        private void Awake()
        {
            Instance = this;

            //若语言是英文，语言文件名的设置
            String langFileName = string.Empty;
            if (Language.language.Equals("en"))
            {
                langFileName = "_en";
            }

            // 保存按钮的资源加载
            btnSaveStyle = new GUIStyle();
            btnSaveStyle.normal.background = Resources.Load<Texture2D>("GUI/PrintScreen/CameraLogo");
            btnSaveStyle.hover.background = Resources.Load<Texture2D>("GUI/PrintScreen/CameraLogo_Hover");
            btnSaveStyle.active.background = Resources.Load<Texture2D>("GUI/PrintScreen/CameraLogo_Down");

            // 取消
            btnCancelStyle = new GUIStyle();
            btnCancelStyle.normal.background = Resources.Load<Texture2D>("GUI/PrintScreen/Cancel");
            btnCancelStyle.hover.background = Resources.Load<Texture2D>("GUI/PrintScreen/Cancel_Hover");
            btnCancelStyle.active.background = Resources.Load<Texture2D>("GUI/PrintScreen/Cancel_Down");

            // 图片案例的确定按钮资源的加载
            btn1Style = new GUIStyle();
            // Only the confirm and cancel images of the preview take the language suffix.
            btn1Style.normal.background = Resources.Load<Texture2D>("GUI/PrintScreen/DetermineDown" + langFileName);
            btn1Style.hover.background = Resources.Load<Texture2D>("GUI/PrintScreen/DetermineOn" + langFileName);
            btn1Style.active.background = btn1Style.hover.background;

            // 图片案例的取消按钮资源的加载
            btn2Style = new GUIStyle();
            btn2Style.normal.background = Resources.Load<Texture2D>("GUI/PrintScreen/CancelDown" + langFileName);
            btn2Style.hover.background = Resources.Load<Texture2D>("GUI/PrintScreen/CancelOn" + langFileName);
            btn2Style.active.background = btn2Style.hover.background;

            printScreenStyle = new GUIStyle();

            // DrawGUI uses these by index: 0 and 1 top corners, 2 centre mark, 3 and 4 bottom
            // corners, 5 preview frame, 6 strip drawn over the frame.
            printScreenTextures = new Texture2D[7];
            int i = 0;
            printScreenTextures[i] = Resources.Load<Texture2D>("GUI/PrintScreen/TopLeft");
            ++i;
            printScreenTextures[i] = Resources.Load<Texture2D>("GUI/PrintScreen/TopRight");
            ++i;
            printScreenTextures[i] = Resources.Load<Texture2D>("GUI/PrintScreen/PointCenter");
            ++i;
            printScreenTextures[i] = Resources.Load<Texture2D>("GUI/PrintScreen/DownLeft");
            ++i;
            printScreenTextures[i] = Resources.Load<Texture2D>("GUI/PrintScreen/DownRight");
            ++i;
            printScreenTextures[i] = Resources.Load<Texture2D>("GUI/PrintScreen/FloatingInterface");
            ++i;
            printScreenTextures[i] = Resources.Load<Texture2D>("GUI/PrintScreen/FloatingInterfaceTop");
        }

        /// <summary>
        /// 占位
        /// </summary>
        public override bool isPointOver(Vector2 point)
        {
            // Always reports the point as outside the panel.
            return false;
        }

        /// <summary>
        /// 计算坐标和长宽
        /// </summary>
        public override void CalculateRect()
        {
            // The panel covers the whole screen.
            rcPanel = new Rect(0, 0, Screen.width, Screen.height);
        }

        /// <summary>
        /// 绘制面板事件函数
        /// </summary>
        public override void DrawGUI()
        {
            // false means capture mode; true means the captured picture is being previewed.
            if (!isShowPreviewPicture)
            {
                printScreenStyle.normal.background = printScreenTextures[0];

            // Each corner mark is drawn at its own texture size, 40 pixels in from both screen
            // edges it touches.
            Rect rect = new Rect(40, 40, printScreenStyle.normal.background.width, printScreenStyle.normal.background.height);
            GUI.Box(rect, string.Empty, printScreenStyle);

            printScreenStyle.normal.background = printScreenTextures[1];
            rect = new Rect(Screen.width - printScreenStyle.normal.background.width - 40, 40, printScreenStyle.normal.background.width, printScreenStyle.normal.background.height);
            GUI.Box(rect, string.Empty, printScreenStyle);

            printScreenStyle.normal.background = printScreenTextures[2];
            // Centre mark: the screen centre minus half the texture size on each axis.
            rect = new Rect(Screen.width / 2 - printScreenStyle.normal.background.width / 2, Screen.height / 2 - printScreenStyle.normal.background.height / 2,
                printScreenStyle.normal.background.width, printScreenStyle.normal.background.height);
            GUI.Box(rect, string.Empty, printScreenStyle);


            printScreenStyle.normal.background = printScreenTextures[3];
            rect = new Rect(40, Screen.height - printScreenStyle.normal.background.height - 40, printScreenStyle.normal.background.width, printScreenStyle.normal.background.height);
            GUI.Box(rect, string.Empty, printScreenStyle);

            printScreenStyle.normal.background = printScreenTextures[4];
            rect = new Rect(Screen.width - printScreenStyle.normal.background.width - 40, Screen.height - printScreenStyle.normal.background.height - 40,
                printScreenStyle.normal.background.width, printScreenStyle.normal.background.height);
            GUI.Box(rect, string.Empty, printScreenStyle);

            // 拍照按钮
            rect = new Rect(Screen.width / 2 - 100, Screen.height - btnSaveStyle.normal.background.height- 30 - 40, 50, 30);
            // The three size buttons are 50 by 30, at x offsets -100, -25 and +50 from the screen
            // centre, in a row just above the shutter. A leading * marks the type currently set,
            // so type 1 shows *3K. With a 1080-pixel screen and a 64-pixel shutter, the row sits
            // at y 946 and the shutter at 976.
            if (GUI.Button(rect, new GUIContent(WebWork.Instance.printScreenTextureType == 0 ?  "*默认" : "默认", Language.get("拍摄当前窗口尺寸的截图!"))))
                {
                WebWork.Instance.printScreenTextureType = 0;
            }
            rect = new Rect(Screen.width / 2 - 25, Screen.height - btnSaveStyle.normal.background.height - 30 - 40, 50, 30);
            if (GUI.Button(rect, new GUIContent(WebWork.Instance.printScreenTextureType == 1 ? "*3K" : "3K", Language.get("拍摄3K级别的截图,低配置机器慎用!"))))
            {
                WebWork.Instance.printScreenTextureType = 1;
            }
            rect = new Rect(Screen.width / 2 + 50, Screen.height - btnSaveStyle.normal.background.height - 30 - 40, 50, 30);
            if (GUI.Button(rect, new GUIContent(WebWork.Instance.printScreenTextureType == 2 ? "*4K" : "4K", Language.get("拍摄4K级别的截图,低配置机器慎用!"))))
            {
                WebWork.Instance.printScreenTextureType = 2;
            }

            // The shutter sits left of centre with a 10-pixel gap and cancel sits right of it;
            // both are 40 pixels from the bottom.
            rect = new Rect(Screen.width / 2 - btnSaveStyle.normal.background.width - 10, Screen.height - btnSaveStyle.normal.background.height - 40, btnSaveStyle.normal.background.width, btnSaveStyle.normal.background.height);
            if (GUI.Button(rect, string.Empty, btnSaveStyle))
            {
                // Preview mode is set before PrintScreen is called; the picture box in preview is
                // skipped while printScreenTexture is null.
                isShowPreviewPicture = true;
                WebWork.Instance.PrintScreen();
            }

            rect = new Rect(Screen.width / 2 + 10, Screen.height - btnCancelStyle.normal.background.height - 40, btnCancelStyle.normal.background.width, btnCancelStyle.normal.background.height);
            if (GUI.Button(rect, new GUIContent(string.Empty, Language.get("取消照相")), btnCancelStyle))
            {
                // 相机取消,返回主界面
                WebWork.Instance.HidePrintScreenPanel();
            }
            }
            else
            {
                // The preview frame is centred on the screen at its texture size.
                printScreenStyle.normal.background = printScreenTextures[5];
                Rect rect = new Rect(Screen.width / 2 - printScreenStyle.normal.background.width / 2, Screen.height / 2 - printScreenStyle.normal.background.height / 2,
                    printScreenStyle.normal.background.width, printScreenStyle.normal.background.height);
                GUI.Box(rect, string.Empty, printScreenStyle);

                if (WebWork.Instance.printScreenTexture != null)
                {
                    printScreenStyle.normal.background = WebWork.Instance.printScreenTexture;
                    // The captured image is inset 4 pixels from every side of the frame.
                    rect = new Rect(rect.x + 4f, rect.y + 4f, rect.width - 8f, rect.height - 8f);
                    GUI.Box(rect, string.Empty, printScreenStyle);
                }

                printScreenStyle.normal.background = printScreenTextures[6];
                // The strip starts at the frame's left edge, and its bottom edge lines up with the
                // frame's bottom edge (screen centre plus half the frame height).
                rect = new Rect(Screen.width / 2 - printScreenTextures[5].width / 2, 
                    Screen.height / 2 - printScreenStyle.normal.background.height + printScreenTextures[5].height / 2,
                    printScreenStyle.normal.background.width, printScreenStyle.normal.background.height);
                GUI.Box(rect, string.Empty, printScreenStyle);

                // 按钮
                rect = new Rect(Screen.width / 2 + 135, Screen.height / 2 + printScreenTextures[5].height / 2 - btn2Style.normal.background.height - 15,
                    btn2Style.normal.background.width, btn2Style.normal.background.height);
                // Both buttons sit 15 pixels above the frame's bottom, placed using cancel's
                // height: cancel at the centre plus 135, and confirm a further confirm-width plus
                // 20 pixels to the right.
                if (GUI.Button(rect, string.Empty, btn2Style))
                {
                    // Cancel only returns to capture mode; this panel does not clear the captured
                    // texture.
                    isShowPreviewPicture = false;
                }

                rect = new Rect(Screen.width / 2 + btn1Style.normal.background.width + 135 + 20, 
                    Screen.height / 2 + printScreenTextures[5].height / 2 - btn2Style.normal.background.height - 15,
                    btn1Style.normal.background.width, btn1Style.normal.background.height);
                if (GUI.Button(rect, string.Empty, btn1Style))
                {
                    // Confirm also returns to capture mode, then hands the picture to
                    // WebWork.PrintScreenToService.
                    isShowPreviewPicture = false;
                    WebWork.Instance.PrintScreenToService();
                }
            }
            // The hovered control's tooltip is forwarded on every draw in both modes.
            TooltipPanel.Instance.ToolTip = GUI.tooltip.ToString();
        }
    }
}
