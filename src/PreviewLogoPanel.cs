/*
 * Draws a fixed 128 by 40 logo image near the bottom-right corner of the screen and never reports
 * the pointer as over it.
 */
using UnityEngine;

namespace Dranonor
{
    /// <summary>
    /// 预览模式面板按钮
    /// </summary>
    public class PreviewLogoPanel : GUIPanel
    {
        #region 变量

        /// <summary>
        /// 单例面板对象
        /// </summary>
        public static PreviewLogoPanel Instance { get; private set; }

        /// <summary>
        /// 按钮的Style
        /// </summary>
        private GUIStyle logoStyle = new GUIStyle();
        #endregion

        /// <summary>
        /// Awake
        /// </summary>
        private void Awake()
        {
            Instance = this;

            panelWidth = 128;
            panelHeight = 40;

            // 各按钮的资源加载
            logoStyle.normal.background = Resources.Load<Texture2D>("GUI/MainPanel/MainMenuTop_Logo_02");
        }

        /// <summary>
        /// 占位
        /// </summary>
        public override bool isPointOver(Vector2 point)
        {
            return false;
        }

        /// <summary>
        /// 计算坐标和长宽
        /// </summary>
        public override void CalculateRect()
        {
            // The margin from the right and bottom edges is half the panel size: on a 1920 by 1080
            // screen, x = 1920 - 128 - 64 = 1728 and y = 1080 - 40 - 20 = 1020.
            rcPanel = new Rect(Screen.width - panelWidth - panelWidth / 2, Screen.height - panelHeight - panelHeight / 2, panelWidth, panelHeight);
        }

        /// <summary>
        /// 绘制事件
        /// </summary>
        public override void OnDraw()
        {
            // 绘制背景
            GUI.Box(new Rect(0, 0, panelWidth, panelHeight), string.Empty, logoStyle);
        }
    }
}
