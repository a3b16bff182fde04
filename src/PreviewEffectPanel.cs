/*
 * Draws a small bar to the right of LevelPanel, sized to its background texture, holding one
 * button that shows or hides EffectPanel. The button textures take an _en suffix when the language
 * is English. On each draw it checks LevelPanel's width and, when that width has changed,
 * repositions both this bar and EffectPanel so they stay attached.
 */
using UnityEngine;

namespace Dranonor
{
    /// <summary>
    /// 预览模式面板按钮
    /// </summary>
    public class PreviewEffectPanel : GUIPanel
    {
        #region 变量

        /// <summary>
        /// 单例面板对象
        /// </summary>
        public static PreviewEffectPanel Instance { get; private set; }

        /// <summary>
        /// 按钮的背景
        /// </summary>
        private GUIStyle backgroundStyle = new GUIStyle();

        /// <summary>
        /// 按钮的Style
        /// </summary>
        private GUIStyle effectsBtnStyle = new GUIStyle();

        /// <summary>
        /// LevelPanel width at the last reposition; because it starts at 0, the first draw with a
        /// nonzero width repositions.
        /// </summary>
        private int lastWidth;
        #endregion

        /// <summary>
        /// Awake
        /// </summary>
        private void Awake()
        {
            Instance = this;

            //若语言是英文，语言文件名的设置
            string langFileName = string.Empty;
            if (Language.language.Equals("en"))
            {
                langFileName = "_en";
            }

            // 各按钮的资源加载
            effectsBtnStyle.normal.background = Resources.Load<Texture2D>("GUI/MainPanel/MainMenuTop_Effects_01" + langFileName);
            effectsBtnStyle.active.background = Resources.Load<Texture2D>("GUI/MainPanel/MainMenuTop_Effects_Hover01" + langFileName);
            // Hover reuses the pressed texture.
            effectsBtnStyle.hover.background = effectsBtnStyle.active.background;

            //背景色
            backgroundStyle.normal.background = Resources.Load<Texture2D>("GUI/LevelPanel/BackGround");

            // Panel size equals the size of the background texture.
            panelWidth = backgroundStyle.normal.background.width;
            panelHeight = backgroundStyle.normal.background.height;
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
            // Placed flush against LevelPanel's right edge and aligned with its top.
            rcPanel = new Rect(LevelPanel.Instance.PanelRect.x + LevelPanel.Instance.PanelWidth, LevelPanel.Instance.PanelRect.y, panelWidth, panelHeight);
        }

        /// <summary>
        /// 绘制事件
        /// </summary>
        public override void OnDraw()
        {
            // 绘制背景
            GUI.Box(new Rect(0, 0, backgroundStyle.normal.background.width, backgroundStyle.normal.background.height), string.Empty, backgroundStyle);
            // Fixed x offset of the button. The y offset centres the button using integer
            // division: a height of 40 and a button 30 tall give 20 - 15 = 5.
            int width = 20;
            //特效按钮
            if (GUI.Button(new Rect(width, panelHeight / 2 - effectsBtnStyle.normal.background.height / 2, effectsBtnStyle.normal.background.width, effectsBtnStyle.normal.background.height), new GUIContent(string.Empty, Language.get("设置特效")), effectsBtnStyle))
            {
                // Toggles EffectPanel, then lets UndoPanel, if it exists, recompute its rect.
                EffectPanel.Instance.enabled = !EffectPanel.Instance.enabled;
                if (UndoPanel.Instance)
                {
                    UndoPanel.Instance.CalculateRect();
                }
            }
            TooltipPanel.Instance.ToolTip = GUI.tooltip.ToString();
            // A change in LevelPanel's width moves this bar and EffectPanel together.
            if (lastWidth != LevelPanel.Instance.PanelWidth)
            {
                CalculateRect();
                EffectPanel.Instance.CalculateRect();
                lastWidth = LevelPanel.Instance.PanelWidth;
            }
        }
    }
}
