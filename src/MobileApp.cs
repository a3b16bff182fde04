/*
 * Configures the app for a remotely hosted scene and a limited, view-only interface. SetupUrl
 * builds every download address from the language setting and the current user and scene ids.
 * SetupGUI adds the panels with most of them switched off, and SetupScene loads the scene JSON,
 * builds it and waits for completion while it steps the progress display through initSteps.
 * OnComplete then fetches the user config and runs it as commands, hides the loading background,
 * and turns the selector and camera back on with camera rotation, movement, panning and zoom all
 * disabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Dranonor;
using LitJson;
namespace Dranonor
{

    public class MobileApp : BaseApp
    {

        /// <summary>
        /// Shown only by checkLaunch.
        /// </summary>
        public Canvas helpView;
        /// <summary>
        /// Covers the screen while loading and is hidden near the end of OnComplete.
        /// </summary>
        public Canvas loadingBgView;

        /// <summary>
        /// A language value of "cn" selects the base bundle list, and any other value selects the
        /// _EN list. The texture list address embeds SceneData.sceneUserId and the config address
        /// embeds UserInfo.sceneID, so both ids must be set before this runs.
        /// </summary>
        protected override void SetupUrl()
        {

            this.hostUrl ="http://www.model-host.example/AssetBundles/Android_U5";

            this.bundleLibUrl = (Language.language == "cn") ? "http://www.model-host.example/AssetBundles/BundleLib.json" : "http://www.model-host.example/AssetBundles/BundleLib_EN.json";

            this.customTexUrl = "http://www.model-host.example/rest/web/image/list/" + SceneData.sceneUserId + "/CustomTexture";

            Debug.Log("customerTexUrl is ==========");

            Debug.Log(this.customTexUrl);

            this.customBaseMapUrl = "http://www.model-host.example/rest/web/image/list/current/BaseMap";

            this.monitorSettingUrl = "http://www.model-host.example/AssetBundles/Setting.json";

            this.userConfigUrl = "http://www.model-host.example/models/" + UserInfo.sceneID + ".config";

            // BundleLibrary resolves bundle downloads against this root, so it has to match
            // hostUrl.
            BundleLibrary.Instance.HostUrl = this.hostUrl;


        }

        void backToWelcome(string sceneString)
        {

            // The string is kept in a static field because the Welcome level that loads next reads
            // it from there.
            SceneData.jsonString = sceneString;

            Application.LoadLevel("Welcome");
        }


        void checkLaunch()
        {

            this.helpView.gameObject.SetActive(true);
        }



        /// <summary>
        /// PromptPanel and TooltipPanel stay enabled, and the others are disabled until something
        /// turns them on.
        /// </summary>
        protected override void SetupGUI()
        {
            // 切换2d/3d  
            Switch3DPanel switch3DPanel = this.guiPanelRoot.AddComponent<Switch3DPanel>();
            switch3DPanel.enabled = false;

            LevelPanel levelPanel = this.guiPanelRoot.AddComponent<LevelPanel>();
            levelPanel.enabled = false;

            // 信息发布
            PlanPanel planPanel = this.guiPanelRoot.AddComponent<PlanPanel>();
            planPanel.enabled = false;

            PromptPanel promptPanel = this.guiPanelRoot.AddComponent<PromptPanel>();

            TooltipPanel tooltipPanel = this.guiPanelRoot.AddComponent<TooltipPanel>();

            PreviewEffectPanel previewEffectPanel = this.guiPanelRoot.AddComponent<PreviewEffectPanel>();
            previewEffectPanel.enabled = false;

            EffectPanel effectPanel = this.guiPanelRoot.AddComponent<EffectPanel>();
            effectPanel.enabled = false;

            // GameObject.Find returns null when no object is named "uGUI", and the parenting step
            // on the next line would then throw.
            GameObject root = GameObject.Find("uGUI");
            GameObject panel = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UGUI/Prefabs/FunctionPanel")) as GameObject;
            panel.transform.parent = root.transform;

            //注册面板已关闭
            GUIManager.Instance.RegisterPanelSelf();

            Compass.Instance.Show(false);


        }



        protected override void SetupSingleton()
        {
            base.SetupSingleton();
            // Stays off while the scene loads, and OnComplete enables it again.
            OrbitCamera.Instance.enabled = false;
        }

        protected override void RegisterStates()
        {
            StateManager.Instance.RegisterState<MobileState>();

        }



        /// <summary>
        /// Each step pre-increments curStepIdx, so the three steps read the next three entries of
        /// initSteps, which must exist. The progress counters are reset first so the display does
        /// not start from values left by an earlier load.
        /// </summary>
        protected override IEnumerator SetupScene()
        {
            //step1 load scene

            SceneLoader.LoadProg = 0.0f;
            SceneLoader.BuildProg = 0.0f;

            StepInfo info = this.initSteps[++this.curStepIdx];
            this.ShowProgress(info.descript, info.basePercent);

            yield return StartCoroutine(SceneLoader.Instance.DelayLoadJson());

            info = this.initSteps[++this.curStepIdx];
            this.ShowProgress(info.descript, info.basePercent);



            yield return StartCoroutine(SceneLoader.Instance.DelayBuild());

            info = this.initSteps[++this.curStepIdx];
            this.ShowProgress(info.descript, info.basePercent);

            yield return StartCoroutine(this.WaitingComplete());

        }

        void Update()
        {
            // Does nothing before initialisation is complete.
            if (!this.inited) return;

            this.CheckGUIPanel();
        }



        private void HidePanelForMobile()
        {
            PromptPanel.Instance.HidePanel();

        }



        void CheckGUIPanel()
        {
            // Input.anyKey is also true while a mouse button is held, so a click that lands
            // outside every GUI panel closes the plan panel.
            if (Input.anyKey && !GUIManager.Instance.isMouseOverAny())
            {
                // 手机版 点击空白隐藏 发布面板
                PlanPanel.Instance.enabled = false;
            }
        }



        protected override IEnumerator OnComplete()
        {
            ObjectManager.Instance.enableFireEvent = true;

            Debug.Log("userConfigUrl_____:" + this.userConfigUrl);

            // The config is fetched only when an address exists. On a download error or an empty
            // body the failure is logged and loading still finishes, just without the user config.
            if (!string.IsNullOrEmpty(this.userConfigUrl))
            {
                WWW www = new WWW(this.userConfigUrl);
                yield return www;

                if (string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text))
                {

                    this.userConfigString = www.text;

                    Debug.Log("ParseUserConfig_____");

                    CommandManager.Instance.RunJson(this.userConfigString);

                }
                else
                {

                    Debug.Log("ParseUserConfig__ERROR____:" + www.error);
                }
            }

            // Uses the last step's text whatever curStepIdx has reached, and forces the bar to
            // 100%.
            StepInfo info = this.initSteps[this.initSteps.Length - 1];
            this.ShowProgress(info.descript, 1.0f);
            this.loadingBgView.gameObject.SetActive(false);

            LevelController.Instance.FirstTime();

            // Selection stays on but rectangle selection is off, and the camera is enabled with
            // every input kind disabled, so the user cannot move the view.
            Selector.Instance.enabled = true;
            Selector.Instance.EnableRectangle = false;
            OrbitCamera.Instance.enabled = true;
            OrbitCamera.Instance.enableRot = false;
            OrbitCamera.Instance.enableMove = false;
            OrbitCamera.Instance.enablePan = false;
            OrbitCamera.Instance.enableZoom = false;

            // The guide appears only when SceneData.showMobileGuide is set.
            if (SceneData.showMobileGuide) {
                SceneUseGuid.Instance.showGuide1();
                SceneUseGuid.Instance.setBtnVisable(true);
            }

            yield return new WaitForEndOfFrame();
        }


    }

}
