/*
 * Shows a progress value on a slider with a caption. Awake publishes the static Instance and
 * disables this component. SetProgressBar writes both values, and Hide deactivates the whole
 * object two seconds later.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Dranonor
{
    /// <summary>
    /// 进度条
    /// </summary>
    public class ProgressBar : MonoBehaviour
    {
        public static ProgressBar Instance { get; private set; }
        public Slider Progress;
        public Text Text;

        void Awake()
        {
            Instance = this;
            enabled = false;
        }
        /// <summary>
        /// 设置进度条与显示文本
        /// </summary>
        /// <param name="prog">进度条值</param>
        /// <param name="info">显示文本内容</param>
        public void SetProgressBar(float prog, string info)
        {
            Progress.value = prog;
            Text.text = info;
        }

        public void Hide()
        {
            // Invoke finds the method by its string name after a 2-second delay, so renaming
            // HidePanel would make this call silently do nothing.
            Invoke("HidePanel",  2);
        }

        void HidePanel()
        {
            gameObject.SetActive(false);
        }
    }
}
