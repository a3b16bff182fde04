using System.Collections;
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Dranonor
{
    /// <summary>
    /// Singleton component that links the editor with the host page and the server: it checks
    /// login, saves or updates the scene with a cover image, takes screenshots and runs a timed
    /// auto-save.
    /// </summary>
    public class WebWork : MonoBehaviour
    {
        /// <summary>
        /// Filled in Start from Camera.main. HideUI, ShowUI and both capture coroutines change its
        /// viewport rect or target texture, so calling them before Start reaches a null camera.
        /// </summary>
        Camera mainCam;
        /// <summary>
        /// PrintScreenToPNG fills this and UploadPrintScreenToService encodes and destroys it, so a
        /// capture has to finish before PrintScreenToService runs.
        /// </summary>
        public Texture2D printScreenTexture;
        public int printScreenTextureType;//0:自定义 1:4K 2:8K
        /// <summary>
        /// Set in Awake; if another instance wakes later, the reference points to that one instead.
        /// </summary>
        public static WebWork Instance { get; private set; }
        /// <summary>
        /// Tells LoginCallback what to do once the login check resolves. It is kept between calls,
        /// so a LoginCallback that arrives on its own uses the last type passed to checkLogin.
        /// </summary>
        string loginType = "save";//save;screen
        void Awake()
        {
            Instance = this;
        }
        void Start()
        {
            mainCam = Camera.main;
        }
        /// <summary>
        /// PrintScreenToSave captures this cover, and UploadJsonToService encodes and then destroys
        /// it. saveModel and uploadModel therefore need a fresh save capture before each call.
        /// </summary>
        public Texture2D printScreenSaveTexture;

        public void loadModel(string json)
        {
        }

        /// <summary>
        /// 判断用户是否登录
        /// </summary>
        public void checkLogin(string type)
        {
            // Stored before the coroutine starts because the type is read only after the request
            // returns, through LoginCallback.
            loginType = type;
            StartCoroutine(checkLoginIE());
        }
        /// <summary>
        /// 判断用户是否登录
        /// </summary>
        IEnumerator checkLoginIE()
        {
            WWW w = new WWW(BaseApp.Instance.hostUrl + "/rest/web/user/current/");
            yield return w;
            Debug.Log("登录检测:" + w.text);
            // The reply is parsed before the iframe test, so every path needs the server to answer
            // with JSON.
            JsonData json = JsonMapper.ToObject(w.text);
            // Embedded sessions go straight to the callback without reading the server answer.
            if (UserInfo.iframe.Equals("true"))
                LoginCallback();
            else
            {
                // Any content other than this exact string counts as logged in.
                if (!json["content"].ToString().Equals("请先登录"))
                    LoginCallback();
                else
                {
                    // Hands control to the page's login function. Nothing here waits for it; the
                    // flow goes on only if LoginCallback is called later.
                    UnityEngine.Application.ExternalCall("uModel.login", string.Empty);
                }
            }
        }
        /// <summary>
        /// 登录后回调
        /// </summary>
        public void LoginCallback()
        {

            // Dispatch on loginType. "save" captures a cover and opens the save panel, "screen"
            // enters screenshot mode, and the two texture types ask the page to open its texture
            // interface. Any other value does nothing in this chain.
            if (loginType.Equals("save"))
            {
                OpenSavePanel();
            }
            else if (loginType.Equals("screen"))
            {
                WebWork.Instance.ShowPrintScreenPanel();
            }
            else if (loginType.Equals("CustomTexture"))
            {
                UnityEngine.Application.ExternalCall("uModel.externalInterface", "texture", "CustomTexture", string.Empty);
            }
            else if (loginType.Equals("BaseMap"))
            {
                UnityEngine.Application.ExternalCall("uModel.externalInterface", "texture", "BaseMap", string.Empty);
            }
            // Runs after the branch for every loginType, including "save" and "screen".
            WebCall.Instance.NotifyMessage("CustomTexture");
        }
        /// <summary>
        /// Builds a compact JSON object and posts it with the cover image. When sceneID is null or
        /// empty, no "id" property is written.
        /// </summary>
        public void saveModel(string sceneID, string sceneName, string sceneTags, string sceneDesc)//sceneTags-标签
        {
            string gcSceneJson = "";
            string url = BaseApp.Instance.hostUrl + "/rest/web/model/save/string";
            JsonWriter w = new JsonWriter();
            w.PrettyPrint = false;
            w.WriteObjectStart();
            if (!string.IsNullOrEmpty(sceneID))
            {
                w.WritePropertyName("id"); w.Write(sceneID);
            }
            w.WritePropertyName("name"); w.Write(sceneName);
            w.WritePropertyName("tags"); w.Write(sceneTags);
            w.WritePropertyName("resourcetype"); w.Write("uBuilder");
            w.WritePropertyName("descr"); w.Write(sceneDesc);
            w.WritePropertyName("stype");
            // stype and iframe come from UserInfo static state.
            w.Write(UserInfo.stype);
            w.WritePropertyName("iframe");
            w.Write(UserInfo.iframe);

            w.WritePropertyName("resource");
            // The scene JSON is written as a string value, so the server receives it as escaped
            // text inside the outer object, not as a nested object.
            gcSceneJson = SceneLoader.Instance.SaveJson();
            w.Write(gcSceneJson);
            w.WriteObjectEnd();
            // The request starts at once and reads printScreenSaveTexture immediately, so the
            // cover must already exist.
            StartCoroutine(UploadJsonToService(url, w.ToString(), true));
        }
        /// <summary>
        /// Same payload as saveModel, but it always writes "id", posts to the update endpoint and
        /// passes false for newScene.
        /// </summary>
        public void uploadModel(string sceneID, string sceneName, string sceneTags, string sceneDesc)//sceneTags-标签
        {
            string gcSceneJson = "";
            string url = BaseApp.Instance.hostUrl + "/rest/web/model/update/string";
            JsonWriter w = new JsonWriter();
            w.PrettyPrint = false;
            w.WriteObjectStart();
            w.WritePropertyName("id"); w.Write(sceneID);
            w.WritePropertyName("name"); w.Write(sceneName);
            w.WritePropertyName("tags"); w.Write(sceneTags);
            w.WritePropertyName("resourcetype"); w.Write("uBuilder");
            w.WritePropertyName("descr"); w.Write(sceneDesc);
            w.WritePropertyName("stype");
            w.Write(UserInfo.stype);
            w.WritePropertyName("iframe");
            w.Write(UserInfo.iframe);

            w.WritePropertyName("resource");
            gcSceneJson = SceneLoader.Instance.SaveJson();
            w.Write(gcSceneJson);
            w.WriteObjectEnd();
            StartCoroutine(UploadJsonToService(url, w.ToString(), false));
        }
        /// <summary>
        /// Prepares a clean frame for capture. It makes the camera full-screen, disables the panel
        /// components and deactivates the listed uGUI objects, remembering them in restoreObj.
        /// </summary>
        public void HideUI()
        {
            // The viewport rect is normalized to 0..1, so this covers the whole screen at any
            // resolution.
            Rect rect = new Rect(0, 0, 1, 1);
            mainCam.rect = rect;
            if (SettingPanel.Instance)
                SettingPanel.Instance.enabled = false;
            if (MainPanel.Instance)
                MainPanel.Instance.enabled = false;
            if (SnapPanel.Instance)
                SnapPanel.Instance.enabled = false;
            if (Switch3DPanel.Instance)
                Switch3DPanel.Instance.enabled = false;
            if (CatalogPanel.Instance)
                CatalogPanel.Instance.enabled = false;
            if (ToolBoxPanel.Instance)
                ToolBoxPanel.Instance.enabled = false;
            if (Compass.Instance)
                Compass.Instance.enabled = false;
            if (PromptPanel.Instance)
                PromptPanel.Instance.enabled = false;
            if (InfoPushPanel.Instance)
                InfoPushPanel.Instance.Show(false);
            if (LevelPanel.Instance)
                LevelPanel.Instance.enabled = false;
            if (UndoPanel.Instance)
                UndoPanel.Instance.enabled = false;
            if (MiniMenu.Instance)
                MiniMenu.Instance.Show(false);
            if (SimpleHandle.Instance)
                SimpleHandle.Instance.enabled = false;
            // ShowUI does not turn SavePanel back on; PrintScreenToSave enables it after
            // capturing.
            if (SavePanel.Instance && SavePanel.Instance.enabled == true)
                SavePanel.Instance.enabled = false;
            // InteriorPanel is touched only when the current floor plan is inner, the same test
            // ShowUI uses.
            if (InteriorPanel.Instance && FloorPlan.current && FloorPlan.current.IsInner)
                InteriorPanel.Instance.enabled = false;
            if (EffectPanel.Instance)
                EffectPanel.Instance.enabled = false;

            // GameObject.Find returns only active objects, and only active ones are stored, so
            // ShowUI reactivates exactly what was hidden here. A second HideUI before ShowUI finds
            // these already inactive and adds no duplicates.
            string[] names = { "uGUI/MiniMenuPanel", "uGUI/CmdConsolePanel", "uGUI/ViewPointMenu", "uGUI/ViewPointPanel", "uGUI/ViewPointAnimPanel" };
            for (int i = 0; i < names.Length; i++)
            {
                GameObject go = GameObject.Find(names[i]);
                if (go != null && go.activeSelf)
                {
                    restoreObj.Add(go);
                    go.SetActive(false);
                }
            }
        }
        /// <summary>
        /// Objects deactivated by HideUI; ShowUI reactivates them and empties the list.
        /// </summary>
        List<GameObject> restoreObj = new List<GameObject>();
        /// <summary>
        /// Reverses HideUI, except that EffectPanel, InfoPushPanel and SavePanel are not re-enabled
        /// here.
        /// </summary>
        public void ShowUI()
        {
            // In edit mode the viewport leaves room for the catalog and main panel. For example,
            // at 1920 wide with PanelWidth 300, width = (1920-300-1)/1920 ≈ 0.843. Outside edit
            // mode the rect stays full-screen as HideUI set it.
            if (BaseApp.Instance.IsEditing)
            {
                // Unlike the guarded calls below, CatalogPanel and MainPanel are read directly, so
                // both must exist in edit mode.
                float width = (float)(Screen.width - CatalogPanel.Instance.PanelWidth - 1) / (float)Screen.width;
                float height = (float)(Screen.height - MainPanel.Instance.PanelHeight - 1) / (float)Screen.height;
                Rect rect = new Rect(0, 0, width, height);
                mainCam.rect = rect;
            }
            if (SettingPanel.Instance)
                SettingPanel.Instance.enabled = true;
            if (MainPanel.Instance)
                MainPanel.Instance.enabled = true;
            if (SnapPanel.Instance)
                SnapPanel.Instance.enabled = true;
            if (Switch3DPanel.Instance)
                Switch3DPanel.Instance.enabled = true;
            if (CatalogPanel.Instance)
                CatalogPanel.Instance.enabled = true;
            if (ToolBoxPanel.Instance)
                ToolBoxPanel.Instance.enabled = true;
            if (Compass.Instance)
                Compass.Instance.enabled = true;
            if (PromptPanel.Instance)
                PromptPanel.Instance.enabled = true;
            if (LevelPanel.Instance)
                LevelPanel.Instance.enabled = true;
            if (UndoPanel.Instance)
                UndoPanel.Instance.enabled = true;
            if (MiniMenu.Instance)
                MiniMenu.Instance.Show(true);
            if (SimpleHandle.Instance)
                SimpleHandle.Instance.enabled = true;
            if (InteriorPanel.Instance && FloorPlan.current && FloorPlan.current.IsInner)
                InteriorPanel.Instance.enabled = true;

            for (int i = 0; i < restoreObj.Count; i++)
                restoreObj[i].SetActive(true);
            restoreObj.Clear();
        }

        /// <summary>
        /// Stops every coroutine on this component, including captures and uploads. Stopping one
        /// after HideUI has run leaves the UI hidden.
        /// </summary>
        public void StopCoroutines()
        {
            this.StopAllCoroutines();
        }


        public void OpenSavePanel()
        {
            // Started by name, so StopCoroutine with the same string can stop it.
            StartCoroutine("PrintScreenToSave");
        }
        /// <summary>
        /// Captures a fixed 1100x656 cover off-screen, then opens the save panel over the
        /// still-hidden UI.
        /// </summary>
        IEnumerator PrintScreenToSave()
        {
            HideUI();
            // Waits for the end of the frame so the hidden state has taken effect before rendering
            // and reading pixels.
            yield return new WaitForEndOfFrame();
            int width = 1100;
            int height = 656;

            RenderTexture rt = new RenderTexture(width, height, 24);
            // Saved so the camera aspect can be put back after it is detached from the render
            // texture.
            float oldAspect = mainCam.aspect;
            mainCam.targetTexture = rt;

            printScreenSaveTexture = new Texture2D(width, height, TextureFormat.RGB24, false);
            mainCam.Render();
            // ReadPixels copies from the active render texture, so rt must be made active before
            // the read.
            RenderTexture.active = rt;
            Debug.Log("PrintScreenJPG___ReadPixels:" + width + "_" + height);
            printScreenSaveTexture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            printScreenSaveTexture.Apply();

            // The camera and the active slot are released before rt is destroyed.
            mainCam.targetTexture = null;
            RenderTexture.active = null;
            mainCam.aspect = oldAspect;
            Destroy(rt);
            SavePanel.Instance.enabled = true;
        }
        /// <summary>
        /// Posts a multipart form with the JSON in "param" and the JPEG cover in "file".
        /// </summary>
        IEnumerator UploadJsonToService(string url, string param, bool newScene)
        {
            // Encoded first because the texture is destroyed right after the request starts.
            byte[] bytes = printScreenSaveTexture.EncodeToJPG();
            LoadPanel.Instance.showLoadPanel(Language.get("保存场景中"));
            WWWForm form = new WWWForm();
            form.AddField("param", param);
            form.AddBinaryData("file", bytes, "cover.jpg", "multipart/form-data");
            WWW w = new WWW(url, form);
            Destroy(printScreenSaveTexture);
            yield return w;
            if (w.error != null)
            {
                PromptPanel.Instance.ShowInfo(w.error);
                UnityEngine.Application.ExternalCall("console.debug",param);
                LoadPanel.Instance.hideLoadPanel();
            }
            else if (w.isDone)
            {
                JsonData json = JsonMapper.ToObject(w.text);
                // The cast requires "state" to be a JSON boolean.
                bool successful = (bool)json["state"];
                if (successful)
                {
                    LoadPanel.Instance.showSuccess(Language.get("保存成功!现在可以截图分享给好友啦!"));
                    // On success the auto-save timer restarts from zero, then the returned content
                    // is passed to UserInfo as JSON text.
                    RestCache();
                    UserInfo.UpdateParam(json["content"].ToJson());
                }
                else
                {
                    LoadPanel.Instance.hideLoadPanel();
                    InfoPushPanel.Instance.ShowInfo(Language.get("保存失败!"), 3f);
                    Debug.Log("________保存失败_________" + (string)json["content"]);
                    Debug.Log("________保存失败_________" + param);
                }
            }
        }
        /// <summary>
        /// 截图
        /// </summary>
        public void ShowPrintScreenPanel()
        {
            // While the panel is open, repeated calls do nothing.
            if (PrintScreenPanel.Instance.enabled == false)
            {
                StateManager.Instance.ChangeState("PrintScreenState");
                HideUI();
                PrintScreenPanel.Instance.enabled = true;
            }
        }
        /// <summary>
        /// Undoes ShowPrintScreenPanel: the state goes back to selection, the panel is turned off
        /// and the UI is shown.
        /// </summary>
        public void HidePrintScreenPanel()
        {
            StateManager.Instance.ChangeState("SelectState");
            PrintScreenPanel.Instance.enabled = false;
            ShowUI();
        }
        public void PrintScreen()
        {
            StartCoroutine(PrintScreenToPNG());
        }
        /// <summary>
        /// Captures the frame at a size chosen by printScreenTextureType. For type 0 on a 2560x1440
        /// screen, the ratio is 640/2560 = 0.25, giving 1920x1080 with the aspect kept. Screens
        /// 1920 wide or narrower keep their own size.
        /// </summary>
        IEnumerator PrintScreenToPNG()
        {
            HideUI();

            yield return new WaitForEndOfFrame();


            float width = Screen.width;
            float height = Screen.height;
            if (printScreenTextureType == 0 && width > 1920)
            {
                float shrinkRatio = (width - 1920) / width;
                width = 1920;
                height = height - (height * shrinkRatio);
            }
            // Types 1 and 2 use fixed 16:9 sizes whatever the screen shape.
            if (printScreenTextureType == 1)
            {
                width = 3072;
                height = 1728;
            }
            if (printScreenTextureType == 2)
            {
                width = 4096;
                height = 2304;
            }
            // Non-integer heights from the type 0 scaling are floored to whole pixels.
            RenderTexture rt = new RenderTexture(Mathf.FloorToInt(width), Mathf.FloorToInt(height), 24);
            float oldAspect = mainCam.aspect;
            mainCam.targetTexture = rt;

            printScreenTexture = new Texture2D(Mathf.FloorToInt(width), Mathf.FloorToInt(height), TextureFormat.RGB24, false);
            mainCam.Render();
            RenderTexture.active = rt;
            Debug.Log("PrintScreenJPG___ReadPixels:" + width + "_" + height);
            printScreenTexture.ReadPixels(new Rect(0, 0, Mathf.FloorToInt(width), Mathf.FloorToInt(height)), 0, 0);
            printScreenTexture.Apply();

            mainCam.targetTexture = null;
            RenderTexture.active = null;
            mainCam.aspect = oldAspect;
            // The UI stays hidden afterwards. It returns only after the upload or through
            // HidePrintScreenPanel.
            Destroy(rt);
        }
        public void PrintScreenToService()
        {
            StartCoroutine("UploadPrintScreenToService");
        }
        /// <summary>
        /// Uploads printScreenTexture as a JPEG to the file endpoint, keyed by UserInfo.sceneID.
        /// </summary>
        IEnumerator UploadPrintScreenToService()
        {
            PrintScreenPanel.Instance.enabled = false;
            LoadPanel.Instance.showLoadPanel(Language.get("截屏保存中"));
            WWWForm form = new WWWForm();
            form.AddBinaryData("file", printScreenTexture.EncodeToJPG(), "screenShot.jpg", "image/jpg");
            string url = BaseApp.Instance.hostUrl + "/rest/web/file/save/" + UserInfo.sceneID;
            WWW w = new WWW(url, form);
            yield return w;
            // The UI is restored and the texture destroyed after the request, whether it failed or
            // succeeded.
            ShowUI();
            Destroy(printScreenTexture);
            if (w.error != null)
            {
                Debug.Log(w.error);
                PromptPanel.Instance.ShowInfo("截图保存出错:" + w.error, 2f);
                LoadPanel.Instance.hideLoadPanel();
            }
            else
            {
                Debug.Log(w.text);
                LoadPanel.Instance.showSuccess("截图保存成功,可以开始分享了!", "分享");
            }

        }



        /// <summary>
        /// Seconds since the last auto-save. Once isStart is set, nothing here clears it, so the
        /// timer keeps running.
        /// </summary>
        float SleepTime;
        float waitingTime;
        bool isStart;
        /// <summary>
        /// Posts the scene JSON form-encoded to the cache endpoint; the outcome is only logged.
        /// </summary>
        IEnumerator AutoSaveToService(string data)
        {
            WWWForm form = new WWWForm();
            // The headers dictionary is edited and passed together with the raw form.data, so the
            // content type set here goes out with the request.
            Dictionary<string, string> postHeader = form.headers;
            postHeader["Content-Type"] = "application/x-www-form-urlencoded; charset=UTF-8";//编码方式
            form.AddField("data", data);
            WWW w = new WWW(BaseApp.Instance.hostUrl + "/cache.jsp?action=save", form.data, postHeader);
            yield return w;
            if (w.error == null)
            {
                Debug.Log("自动保存缓存完成");
            }
            else
            {
                Debug.Log("cacheError__save__:" + w.error);
            }
        }
        /// <summary>
        /// Takes effect only in edit mode and sets a 300-second interval.
        /// </summary>
        public void StartAutoSave()
        {
            if (BaseApp.Instance.IsEditing)
            {
                 isStart = true;

                waitingTime = 300f;
            }
        }
        /// <summary>
        /// At 60 fps, deltaTime is about 0.0167 s, so roughly 18000 frames pass before an auto-save
        /// fires. The timer then resets to zero, dropping any overshoot.
        /// </summary>
        void Update()
        {
            if (isStart)
            {
                SleepTime += Time.deltaTime;
                if (SleepTime >= waitingTime)
                {
                    string data = SceneLoader.Instance.SaveJson();
                    StartCoroutine(AutoSaveToService(data));
                    SleepTime = 0f;
                }

            }
        }
        /// <summary>
        /// Runs after a successful save, so the next auto-save comes a full interval later.
        /// </summary>
        void RestCache()
        {
            if (BaseApp.Instance.IsEditing)
            {
                SleepTime = 0f;
                StartAutoSave();
            }
        }
    }
}
