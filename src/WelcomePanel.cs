// Dranonor: the editor's start panel (uGUI/Prefabs/WelcomePanel[_en]) shown by WebCall.EditScene with no scene: a new outdoor scene,
// a new scene inside a default building, and, once WebCall finds an auto-saved cache (ShowButtonCount(3)), that cache.
using UnityEngine;
using UnityEngine.UI;

namespace Dranonor
{
    public class WelcomePanel : MonoBehaviour
    {
        public static WelcomePanel Instance { get; private set; }

        // in order: new outdoor scene, new building scene, open the auto-saved cache
        public Button[] buttons;

        void Awake()
        {
            // Set first so WebCall can reach the panel to call ShowButtonCount(3).
            Instance = this;
            buttons[0].onClick.AddListener(() => OpenEditScene(string.Empty, false));
            buttons[1].onClick.AddListener(() => OpenEditScene(string.Empty, true));
            // CacheJson is read on click, so a cache found after Awake is still used.
            buttons[2].onClick.AddListener(() => OpenEditScene(WebCall.Instance.CacheJson, false));
            // The cache button stays hidden until a cache is found.
            ShowButtonCount(2);
        }

        public void ShowButtonCount(int count)
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].gameObject.SetActive(i < count);
            }
        }

        void OpenEditScene(string json, bool inside)
        {
            SceneLoader.FirstInside = inside;
            SceneData.jsonString = json;
            Application.LoadLevel("EditScene");
        }
    }
}
