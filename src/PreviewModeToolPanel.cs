/*
 * Draws one toggle labelled 模拟 near the top-left corner, below MainPanel when it exists, and
 * copies its value into WebService.Instance.Simulated whenever it changes.
 */
using UnityEngine;

namespace Dranonor
{
    public class PreviewModeToolPanel : GUIPanel
    {
        /// <summary>
        /// 单例面板对象
        /// </summary>
        public static PreviewModeToolPanel Instance { get; private set; }

        private bool toggleSimulated = true;
        /// <summary>
        /// This starts false while the toggle starts true, so the first DrawGUI pushes true to
        /// WebService.
        /// </summary>
        private bool lastToggleSimulated;

        /// <summary>
        /// Awake
        /// </summary>
        private void Awake()
        {
            Instance = this;

            panelWidth = 100;
            panelHeight = 30;
        }

        private void Start()
        {

        }

        private void Update()
        {

        }

        /// <summary>
        /// 计算坐标和长宽
        /// </summary>
        public override void CalculateRect()
        {
            // 10 pixels from the left edge, and 10 pixels below MainPanel, or from the top of the
            // screen when there is no MainPanel.
            rcPanel = new Rect(10, MainPanel.Instance == null ? 10 : MainPanel.Instance.PanelHeight + 10, panelWidth, panelHeight);
        }

        /// <summary>
        /// 绘制面板事件函数
        /// </summary>
        public override void DrawGUI()
        {
            GUI.depth = TopDepth + 1;
            toggleSimulated = GUI.Toggle(new Rect(0, 0, 100, 30), toggleSimulated, "模拟");
            // WebService is written only when the value differs from the last one sent.
            if (toggleSimulated != lastToggleSimulated)
            {
                WebService.Instance.Simulated = toggleSimulated;
                lastToggleSimulated = toggleSimulated;
            }
        }
    }
}
