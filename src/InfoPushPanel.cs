/*
 * Shows a timed text message. ShowInfo fills and shows the canvas and starts a countdown that
 * Update advances each frame, clearing and hiding the message when it runs out. While SavePanel is
 * enabled the message is moved above it and moved back afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dranonor
{
    public class InfoPushPanel : MonoBehaviour
    {
        public Canvas InfoPushCanvas;
        public RectTransform root;
        public Text info;
        /// <summary>
        /// Countdown length in seconds; 0 means no countdown is running.
        /// </summary>
        float endTime;
        float deltaTime;

        public static InfoPushPanel Instance { get; private set; }

        void Awake()
        {
            Instance = this;
            Show(false);
        }

        public void Show(bool b)
        {
            InfoPushCanvas.gameObject.SetActive(b);
        }

        public void ShowInfo(string text, float time)
        {
            info.text = text;
            if (SavePanel.Instance && SavePanel.Instance.enabled)
            {
                // Places it half the save panel's height plus its own height plus 5 up, e.g. 200
                // and 40 give 145.
                root.localPosition = new Vector3(0, SavePanel.Instance.PanelHeight / 2 + root.sizeDelta.y + 5, 0);
            }
            Show(true);
            StartTimer(time);
        }

        void TimeOutCallback()
        {
            info.text = string.Empty;
            Show(false);
            if (SavePanel.Instance && SavePanel.Instance.enabled)
            {
                root.localPosition = new Vector3(-144, 0, 0);
            }
        }

        void StartTimer(float time)
        {
            endTime = time;
            deltaTime = 0;
        }
        // Update is called once per frame
        void Update()
        {
            // A time of 0 leaves the message shown until another call hides it.
            if (endTime != 0)
            {
                if (deltaTime < endTime)
                {
                    deltaTime += Time.deltaTime;
                }
                else
                {
                    endTime = 0;
                    deltaTime = 0;
                    TimeOutCallback();
                }
            }
        }
    }
}
