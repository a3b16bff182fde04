/*
 * Drives a Unity app's start-up as one coroutine chain, showing its progress on a shared progress
 * bar. It fetches the model library, custom textures and monitor settings over HTTP and fills the
 * BundleLibrary and MonitorManager singletons from them. It then builds the managers on the
 * "Singleton" object, creates a GUI root, raises SetupOver, and waits until the bundle download
 * queue is empty. Every stage reads and advances the shared curStepIdx into initSteps, so stages
 * must run in the order ReceiveServer, Setup, SetupScene. Subclasses hook in through the virtual
 * SetupUrl, SetupSingleton, RegisterStates, SetupGUI, SetupScene and OnComplete methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace Dranonor
{
    public class BaseApp : MonoBehaviour
    {
        /// <summary>
        /// Raised once from Setup, after the GUI root and the fixed custom model exist but before
        /// SetupScene starts waiting on downloads; handlers that are added later miss it.
        /// </summary>
        public event Action SetupOver;

        /// <summary>
        /// Set in SetupUrl to the page URL minus its last path segment; every other URL below is
        /// built from it.
        /// </summary>
        [HideInInspector]
        public string hostUrl = string.Empty;
        protected string bundleLibUrl = string.Empty;// 模型库地址
        public string bundleLibString = string.Empty;  // 模型库json
        protected string customTexUrl = string.Empty;//自定义贴图的地址
        protected string customTexString = string.Empty;//自定义贴图的json
        protected string customBaseMapUrl = string.Empty;//基础贴图的地址
        protected string monitorSettingUrl = string.Empty;//告警信息地址
        protected string monitorSettingString = string.Empty;//告警信息
        protected string userConfigUrl = string.Empty;//用户配置
        protected string userConfigString = string.Empty;//用户配置内容

        protected bool inited = false;
        public bool IsInited
        {
            get { return this.inited; }
        }

        /// <summary>
        /// True only when the scene loaded at Awake is named "EditScene".
        /// </summary>
        protected bool isEditing = false;
        public bool IsEditing
        {
            get { return this.isEditing; }
        }

        protected GameObject guiPanelRoot;

        public GameObject GetGUIPanelRoot()
        {
            return this.guiPanelRoot;
        }

        /// <summary>
        /// Length in seconds of each FPS sampling window used by UpdateFPS; timeleft counts down
        /// from it.
        /// </summary>
        public float updateInterval = 0.5F;
        private ReflectionProbe probeComponent;
        private float accum = 0; // FPS accumulated over the interval
        private int frames = 0; // Frames drawn over the interval
        private float timeleft; // Left time for current interval
        private float fps = 0;

        public float FPS
        {
            get { return fps; }
            set { fps = value; }
        }

        /// <summary>
        /// Ordered progress steps; each basePercent is where the bar starts for that step, and
        /// spacingPercent is the span up to the next step.
        /// </summary>
        public StepInfo[] initSteps;
        /// <summary>
        /// Index of the step now shown; ReceiveServer and Setup pre-increment it, so it must start
        /// at 0.
        /// </summary>
        public int curStepIdx = 0;

        /// <summary>
        /// Assigned in Awake, so with several BaseApp components the one whose Awake ran last is
        /// the one returned.
        /// </summary>
        public static BaseApp Instance { get; private set; }

        private void Awake()
        {
            // Base percents must rise from 0 to 1 in order, because spacing is derived from
            // neighbours below and ShowProgress hides the bar at exactly 1.
            this.initSteps = new StepInfo[] {
                new StepInfo(Language.get("解析模型库"),0),
                new StepInfo(Language.get("自定义贴图"),0.1f), 
                new StepInfo(Language.get("获取设置"),0.12f),
                new StepInfo(Language.get("初始化全局资源"),0.13f), 
                new StepInfo(Language.get("初始化界面"),0.14f),
                new StepInfo(Language.get("初始化场景"), 0.15f), 
                new StepInfo(Language.get("加载场景"),0.2f),
                new StepInfo(Language.get("等待资源下载"),0.75f), 
                new StepInfo(Language.get("完成"),1) };
            BaseApp.Instance = this;
            this.isEditing = (Application.loadedLevelName.CompareTo("EditScene") == 0);

            this.timeleft = this.updateInterval;

            // Each step's spacing is the next base minus its own, e.g. "加载场景" 0.2 to 0.75 gives
            // 0.55; the final step keeps the default 0.
            for (int i = 0; i < this.initSteps.Length; i++)
            {
                if (i != this.initSteps.Length - 1)
                {
                    this.initSteps[i].spacingPercent = this.initSteps[i + 1].basePercent - this.initSteps[i].basePercent;

                }
            }
            // Keeps the player running while the window is unfocused, so the download coroutines
            // keep progressing.
            Application.runInBackground = true;
        }

        private void Start()
        {
            // Global.init runs before the URLs are built and before any request is started.
            Global.init();
            SetupUrl();

            StartCoroutine(ReceiveServer());
        }

        //设置模型库等url
        protected virtual void SetupUrl()
        {
            // The "mmd" type maps to an empty suffix, so its paths use plain "/AssetBundles" while
            // other types use "/AssetBundles" plus the type name.
            string type = UserInfo.stype == "mmd" ? string.Empty : UserInfo.stype;
            // A local timestamp appended as a query string, so each run requests a distinct URL
            // for the JSON and config files.
            string dtTicks = DateTime.Now.ToString("yyyyMMddHHmmss");//本地日期

            // Everything before the last "/" of the page URL becomes the host; Remove throws if
            // the URL holds no slash at all.
            int pos = Application.absoluteURL.LastIndexOf("/");
            this.hostUrl = Application.absoluteURL.Remove(pos);//模型库地址

            // Language "cn" picks BundleLib.json and any other language picks BundleLib_EN.json.
            if (UserInfo.stype.Equals("mmd"))
                this.bundleLibUrl = this.hostUrl + (Language.language == "cn" ? "/AssetBundles/BundleLib.json?" : "/AssetBundles/BundleLib_EN.json?") + dtTicks;
            else
                this.bundleLibUrl = this.hostUrl + (Language.language == "cn" ? "/AssetBundles" + type + "/BundleLib.json?" : "/AssetBundles" + type + "/BundleLib_EN.json?") + dtTicks;

            // With no user ID, the literal "current" is placed in the custom texture path.
            string curUserId = string.IsNullOrEmpty(UserInfo.userID) ? "current" : UserInfo.userID;
            this.customTexUrl = this.hostUrl + "/rest/web/image/list/" + curUserId + "/CustomTexture";
            this.customBaseMapUrl = this.hostUrl + "/rest/web/image/list/current/BaseMap";
            this.userConfigUrl = this.hostUrl + "/models/" + UserInfo.sceneID + ".config?" + dtTicks;
            this.monitorSettingUrl = this.hostUrl + "/AssetBundles" + type + "/Setting.json?" + dtTicks;
            // BundleLibrary later builds its bundle URLs from this same type-specific folder.
            BundleLibrary.Instance.HostUrl = this.hostUrl + "/AssetBundles" + type;
            Debug.Log("UserInfo.stype =" + UserInfo.stype + ";BundleLibrary.Instance.HostUrl =" + BundleLibrary.Instance.HostUrl);

        }

        /// <summary>
        /// 处理网络请求
        /// </summary>
        IEnumerator ReceiveServer()
        {
            // Step 0 is shown before the model library request, and ParseBundleLibrary advances
            // the bar within that step's span.
            this.ShowProgress(this.initSteps[this.curStepIdx]);

            WWW w = new WWW(this.bundleLibUrl);
            yield return w;
            // The text is stored even when the request failed; ParseBundleLibrary stops early if
            // it is empty.
            this.bundleLibString = w.text;

            yield return StartCoroutine(ParseBundleLibrary());

            yield return new WaitForFixedUpdate();

            // Moves to step 1; each later request follows the same pattern of advancing the step,
            // fetching, and then parsing only when the request has no error and a non-empty body.
            this.ShowProgress(initSteps[++this.curStepIdx]);
            w = new WWW(this.customTexUrl);
            yield return w;

            if (string.IsNullOrEmpty(w.error) && !string.IsNullOrEmpty(w.text))
            {
                // A response containing "登录" is not parsed as a texture list and is dropped
                // without any log line.
                if (w.text.IndexOf("登录") == -1)
                {
                    ParseCustomTex(w.text);
                }
            }
            else
            {
                Debug.Log("ParseCustomTex__ERROR____:" + w.error);
            }

            yield return new WaitForFixedUpdate();
            this.ShowProgress(initSteps[++this.curStepIdx]);
            w = new WWW(this.monitorSettingUrl);
            yield return w;
            if (string.IsNullOrEmpty(w.error) && !string.IsNullOrEmpty(w.text))
            {
                this.monitorSettingString = w.text;
                ParseSetting();
            }
            else
            {
                Debug.Log("ParseSetting__ERROR____:" + w.error);
            }

            yield return new WaitForFixedUpdate();


            //  setup
            yield return StartCoroutine(Setup());
        }

        IEnumerator ParseBundleLibrary()
        {
            // An empty body or a root without a "state" key leaves the library empty and lets
            // start-up continue.
            if (string.IsNullOrEmpty(this.bundleLibString))
            {
                Debug.Log("bundleLibString is null!");
                yield break;
            }
            JsonData jsonDataRoot = JsonMapper.ToObject(this.bundleLibString);

            if (!jsonDataRoot.Inst_Object.ContainsKey("state"))
            {
                Debug.Log("json didnt contain state: " + this.bundleLibString);
                yield break;
            }

            //加进度条
            StepInfo stepInfo = this.initSteps[this.curStepIdx];
            // The expected shape is content[i].children[j].children[k], where each innermost node
            // needs an "id" and is registered whole under that id.
            JsonData jsonContent = jsonDataRoot["content"];
            int contentNum = jsonContent.Count;

            for (int i = 0; i < contentNum; ++i)
            {
                JsonData rootData = jsonContent[i];

                JsonData genusArray = rootData["children"];
                for (int j = 0; j < genusArray.Count; ++j)
                {
                    JsonData genusData = genusArray[j];

                    JsonData speciesArray = genusData["children"];
                    for (int k = 0; k < speciesArray.Count; ++k)
                    {
                        JsonData speciesData = speciesArray[k];
                        string id = speciesData["id"].ToString();
                        BundleLibrary.Instance.AddJsonData(id, speciesData);
                    }
                    // Yields once per second-level node to spread parsing over frames instead of
                    // blocking one frame.
                    yield return new WaitForFixedUpdate();
                }

                // Progress uses i before the entry is counted, so with 4 entries and spacing 0.1
                // the bar reads 0, 0.025, 0.05, 0.075 and never reaches the next step here.
                float per = (float)i / (float)contentNum;

                float percent = stepInfo.basePercent + per * stepInfo.spacingPercent;
                this.ShowProgress(stepInfo.descript, percent);
            }
        }

        /// <summary>
        /// 解析自定义贴图
        /// </summary>
        /// <param name="customString"></param>
        private void ParseCustomTex(string customString)
        {
            this.customTexString = customString;

            JsonData jsonDataRoot =
                JsonMapper.ToObject(this.customTexString);

            // Nothing is registered if the root lacks "state", or if "content" is not an array,
            // which is only logged.
            if (!jsonDataRoot.Inst_Object.ContainsKey("state"))
            {
                Debug.Log("json didnt contain state");
                return;
            }

            JsonData jsonContent = jsonDataRoot["content"];
            if (jsonContent.IsArray)
            {
                for (int i = 0; i < jsonContent.Count; ++i)
                {
                    JsonData rootData = jsonContent[i];
                    string url = rootData["url"].ToString();
                    if (!string.IsNullOrEmpty(url))
                    {
                        BundleObj customTextureBundleObj = new BundleObj();
                        // The texture URL is its id, and its title is the text after the last "/",
                        // or the whole URL if it has no slash.
                        customTextureBundleObj.id = url;
                        customTextureBundleObj.title = url.Substring(url.LastIndexOf("/") + 1);
                        customTextureBundleObj.icon = null;
                        customTextureBundleObj.texture = null;
                        customTextureBundleObj.type = BundleType.Custom;
                        // ready and request are both false, so the texture is registered as an
                        // entry only and nothing is downloaded here.
                        customTextureBundleObj.ready = false;
                        customTextureBundleObj.request = false;
                        customTextureBundleObj.contentType = BundleContentType.tex_2d;
                        BundleLibrary.Instance.AddBundleObj(customTextureBundleObj);
                    }

                }
            }
            else
            {
                Debug.Log("ParseCustomTex__:" + jsonContent.ToString());
            }
        }


        /// <summary>
        /// 解析设置
        /// </summary>
        private void ParseSetting()
        {
            // Settings are dropped when no MonitorManager exists yet, because they are not kept
            // anywhere else.
            if (MonitorManager.Instance == null) return;

            if (string.IsNullOrEmpty(monitorSettingString)) return;

            JsonData jsonDataRoot =
                JsonMapper.ToObject(monitorSettingString);

            if (jsonDataRoot.Inst_Object == null || (jsonDataRoot.Inst_Object != null && !jsonDataRoot.Inst_Object.ContainsKey("state")))
            {
                Debug.Log("json didnt contain state");
                return;
            }

            foreach (KeyValuePair<string, JsonData> kvp in jsonDataRoot["content"].Inst_Object)
            {
                string key = kvp.Key;
                JsonData jsonData = kvp.Value;

                // Only the "监控" group under content is read; each of its child keys and values
                // goes to MonitorManager, and other groups are ignored.
                if (key == "监控")
                {
                    foreach (KeyValuePair<string, JsonData> kvp2 in jsonData.Inst_Object)
                    {
                        string subKey = kvp2.Key;
                        JsonData subJsonData = kvp2.Value;

                        MonitorManager.Instance.AddJsonData(subKey, subJsonData);
                    }
                }

            }

        }

        IEnumerator Setup()
        {
            // Steps 3 and 4 are shown here; resources, managers and states are set up before the
            // GUI root so that SetupGUI in subclasses can use them.
            this.ShowProgress(this.initSteps[++this.curStepIdx]);
            DefaultResources.initialiseResources();

            SetupSingleton();

            RegisterStates();

            yield return new WaitForFixedUpdate();

            //Init States’s GUI,Such as Panels
            this.ShowProgress(this.initSteps[++this.curStepIdx]);
            this.guiPanelRoot = new GameObject("Panels");
            // GUIManager.Instance must already exist at this point, because the new "Panels" root
            // is parented under it.
            this.guiPanelRoot.transform.parent = GUIManager.Instance.transform;
            SetupGUI();

            SetupRmk();

            SetupItemInfoPush();

            // Subscribers are invoked only when at least one is attached.
            if (this.SetupOver != null)
            {
                SetupOver();
            }

            yield return new WaitForFixedUpdate();
            // The scene stage starts one fixed update after SetupOver fires.
            yield return StartCoroutine(SetupScene());

        }

        /// <summary>
        /// Registers a built-in prefab entry with a fixed id: an inactive holder under "Singleton"
        /// with a transparent cube child named "Body", marked ready so it never needs downloading.
        /// </summary>
        private void SetupRmk()
        {
            BundleObj obj = new BundleObj();
           
            obj.id = "AAAF8EFE155F474B824AB939F9DAA4F5";

            obj.size = new Vector3(1,1,1);

            GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cube);
            go.name = "Body";

            // The empty holder carries the prefab, so the cube can be positioned or scaled inside
            // it without changing the holder's own transform.
            GameObject body = new GameObject();


            // Requires a scene object named "Singleton"; Find returns null without it and the next
            // line throws.
            GameObject father = GameObject.Find("Singleton");
            body.transform.parent = father.transform;
            go.transform.parent = body.transform;
            Renderer render = go.GetComponent<Renderer>();
            render.material = new Material(Shader.Find("Transparent/Diffuse"));
            // Kept inactive so the template itself is never visible; copies made from it are what
            // appear.
            body.SetActive(false);
            obj.prefab = body;

            obj.contentType = BundleContentType.Prefab;
            obj.title = "自定义模型";
            obj.prefabName = "自定义模型";

            obj.ready = true;
            BundleLibrary.Instance.AddBundleObj(obj);


        }
        protected virtual void SetupSingleton()
        {
            GameObject singleton = GameObject.Find("Singleton");
            // Adds the scene managers as components on the shared "Singleton" object; Clear later
            // destroys most of them by type.
            singleton.AddComponent<SceneLoader>();

            singleton.AddComponent<PlacemarkManager>();
            singleton.AddComponent<PickManager>();
            singleton.AddComponent<WidgetManager>();

            // Registers the orbit camera's snapshot, recover and completion-check callbacks under
            // the "OrbitCamera" key.
            SnapshotDelegateInput orbit = new SnapshotDelegateInput(OrbitCamera.Instance.Snapshot,
            OrbitCamera.Instance.Recover, OrbitCamera.Instance.IsRecoverOk, null, null);
            SnapshotManager.Instance.RegSnapshotModule("OrbitCamera", orbit, 90);

            GameObject go = new GameObject("Modifiers");
            go.transform.parent = singleton.transform;
            go.AddComponent<ModifierManager>();
            DefaultModifier.InitModifiers();
            singleton.AddComponent<UserObjectManager>();
            // Subscribing here depends on UserObjectManager.Instance being available right after
            // the AddComponent call above.
            ObjectManager.Instance.OnDestroyObject +=
            UserObjectManager.Instance.OnDestroyObject;

        }
        protected virtual void RegisterStates()
        {
        }
        protected virtual void SetupGUI()
        {
        }

        /// <summary>
        /// Asks ObjectManager for a new id, creates and builds a World under it, and makes it and
        /// its floor plan the current ones.
        /// </summary>
        public void CreateEmptyWorld()
        {
            string wdid = ObjectManager.Instance.GenObjectID();
            World wd =
            ObjectManager.Instance.
                CreateObject<World>(wdid, null);
            wd.Build();
            World.current = wd;
            FloorPlan.current = wd.plan;
        }
        protected virtual IEnumerator SetupScene()
        {
            // The default scene stage only waits for downloads; overrides can load a scene before
            // or instead of this.
            yield return StartCoroutine(WaitingComplete());
        }
        protected virtual void Test()
        {

        }
        protected void DebugLogSceneJson()
        {
            // Holding left Control while releasing the backquote key logs the scene JSON; if
            // UpdateConsole also runs that frame, the console toggles too.
            if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyUp(KeyCode.BackQuote))
            {
                Debug.Log(SceneLoader.Instance.SaveJson());
            }
        }
        protected void UpdateConsole()
        {
            if (Input.GetKeyUp(KeyCode.BackQuote))
            {
                if (CmdConsolePanel.Instance != null)
                {
                    CmdConsolePanel.Instance.Show =
                        !CmdConsolePanel.Instance.Show;
                }
            }
        }

        /// <summary>
        /// Maps a 0 to 1 download fraction into the current step's span; for example base 0.14 with
        /// spacing 0.01 and per 0.5 gives 0.145.
        /// </summary>
        protected void BundleDownloadCallback(float per)
        {
            StepInfo stepInfo = this.initSteps[this.curStepIdx];

            float percent = stepInfo.basePercent + per * stepInfo.spacingPercent;
            this.ShowProgress(stepInfo.descript, percent);
        }

        /// <summary>
        /// Polls the pending request count on each fixed update; with 20 pending at start and 5
        /// now, the bar gets 1 - 5/20 = 0.75 of the step's span.
        /// </summary>
        protected IEnumerator WaitingComplete()
        {
            int countAtBegin = BundleLibrary.Instance.CurrentRequestAndWaitListCount();
            bool bComplete = false;
            while (true)
            {
                int countAtNow = BundleLibrary.Instance.CurrentRequestAndWaitListCount();
                if (countAtNow > 0)
                {
                    float percent =
                        1 - (float)countAtNow / (float)countAtBegin;
                    BundleDownloadCallback(percent);
                }
                else
                {
                    // Once the count reaches zero, OnComplete is awaited and the loop ends; if the
                    // queue was already empty on entry, this happens on the first pass.
                    bComplete = true;
                }

                if (bComplete)
                {
                    yield return StartCoroutine(OnComplete());
                    break;
                }
                yield return new WaitForFixedUpdate();

            }
        }

        /// <summary>
        /// Default completion waits one end of frame; overrides supply what happens after downloads
        /// finish.
        /// </summary>
        protected virtual IEnumerator OnComplete()
        {

            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// Averages per-frame FPS over each window; 30 frames of 1/60 s at timeScale 1 use up 0.5 s
        /// and give 1800 / 30 = 60.
        /// </summary>
        protected void UpdateFPS()
        {
            timeleft -= Time.deltaTime;
            // Dividing timeScale by deltaTime makes slowed or paused game time lower the reported
            // FPS.
            accum += Time.timeScale / Time.deltaTime;
            ++frames;
            if (timeleft <= 0)
            {
                this.fps = accum / frames;
                this.timeleft = updateInterval;
                this.accum = 0;
                this.frames = 0;
            }
        }

        protected void AdjustCameraClipPlane()
        {
        }

        /// <summary>
        /// Shows the start of a step, i.e. its base percent.
        /// </summary>
        public void ShowProgress(StepInfo info)
        {
            this.ShowProgress(info.descript, info.basePercent);
        }

        public void ShowProgress(string stepName, float percent)
        {
            MobileProgressBar.Instance.setProgress(percent);
            // The bar hides only when the percent reaches exactly 100, which in the shown steps is
            // only the last step's base of 1.
            if (percent * 100F == 100F)
            {
                MobileProgressBar.Instance.HidePanel();
            }
        }

        public void SetupItemInfoPush()
        {
            // Selection pushing is enabled only when the user config contains "NeedItemInfo" and a
            // Selector already exists.
            if (UserInfo.config.Contains("NeedItemInfo") && Selector.Instance != null)
            {
                Selector.Instance.OnChangeSelection += this.PushSelectedObjectsInfo;
                Debug.Log("Bind PushSelectedObjectsInfo");
            }
        }

        /// <summary>
        /// Sends the first selected object's placement data to the hosting page as JSON, or a
        /// prompt text when nothing is selected or the object is not tagged "Placement".
        /// </summary>
        private void PushSelectedObjectsInfo()
        {
            JsonData json = new JsonData();
            if (Selector.Instance.SelectedList.Count == 0)
            {
                json["提示"] = "请先选择物体！";
            }
            else
            {
                GameObject go = Selector.Instance.SelectedList[0];
                if (go.CompareTag("Placement"))
                {
                    Placement placement = go.GetComponent<Placement>();
                    json["ID"] = placement.ID;
                    json["BundleID"] = placement.BundleId;
                    json["UserID"] = placement.UserID;
                    // Position, scale and rotation are converted to strings by StringConverter
                    // before being written into the JSON.
                    json["Position"] = StringConverter.ToString(placement.transform.position);
                    json["Scale"] = StringConverter.ToString(placement.transform.localScale);
                    json["Rotation"] = StringConverter.ToString(placement.transform.rotation);
                    GetAnimsInfo(go, json);
                }
                else
                {
                    json["提示"] = "所选的物体里没有 placement！";
                }
            }
            Debug.Log("GetInfo: " + json.ToJson());
            //调用js函数 需要在浏览器所在父容器下定义uModel对象
            Application.ExternalCall("uModel.externalInterface", "objectsInfo", json.ToJson());
        }

        //获取动画信息  多个animations name可能同名 所以需要记录其父对象名如果父对象名为空则记录本名
        private void GetAnimsInfo(GameObject target, JsonData jsonData)
        {
            if (target == null)
            {
                Debug.Log("target is null");
                return;
            }

            // Keys are name paths to each Animator and values are the names of its controller's
            // clips.
            Dictionary<string, List<string>> animsNameDic = new Dictionary<string, List<string>>();
            //获取所有animation
            Animator[] animators = target.GetComponentsInChildren<Animator>(true);
            //遍历所有animation
            for (int i = 0; i < animators.Length; i++)
            {
                string currName = animators[i].name;
                // An Animator on the target itself is keyed "self" before any parent names are
                // prepended.
                if (currName == target.name)
                    currName = "self";

                // Prepends ancestor names up to the first tagged ancestor; under a "Placement"
                // root, child "Hinge" holding "Leaf" gives "Hinge/Leaf".
                for (Transform parent = animators[i].transform.parent; parent != null && parent.CompareTag("Untagged"); parent = parent.parent)
                    currName = parent.name + "/" + currName;

                RuntimeAnimatorController controller = animators[i].runtimeAnimatorController;
                // Animators without a runtime controller add no entry.
                if (controller == null)
                    continue;

                List<string> animNames = new List<string>();
                foreach (AnimationClip clip in controller.animationClips)
                {
                    animNames.Add(clip.name);
                }

                animsNameDic.Add(currName, animNames);
            }


            // The "anims" field is written only when at least one Animator had a controller.
            bool hasAnims = false;
            //将动画信息写入JSON
            JsonData animJson = new JsonData();
            foreach (var item in animsNameDic)
            {
                JsonData animNames = new JsonData();
                for (int i = 0; i < item.Value.Count; i++)
                {
                    animNames.Add(item.Value[i]);
                }

                animJson[item.Key] = animNames;

                hasAnims = true;
            }
            if (hasAnims)
                jsonData["anims"] = animJson;

        }

        /// <summary>
        /// Destroys by type the manager components on "Singleton", plus GUIManager; the
        /// ModifierManager on the "Modifiers" child is not touched here.
        /// </summary>
        public virtual void Clear()
        {
            GameObject singleton = GameObject.Find("Singleton");

            Destroy(singleton.GetComponent<SceneLoader>());
            Destroy(singleton.GetComponent<PlacemarkManager>());
            Destroy(singleton.GetComponent<PickManager>());
            Destroy(singleton.GetComponent<WidgetManager>());
            Destroy(singleton.GetComponent<UserObjectManager>());
            Destroy(singleton.GetComponent<GUIManager>());

        }

        protected bool paused = false;
        private GUIStyle pauseGUIStyle;
        private Texture pausePlayIcon;
        protected virtual void DrawGUI()
        {
            // The icon and style are loaded on the first draw and reused after that.
            if (this.pausePlayIcon == null)
            {
                this.pausePlayIcon = Resources.Load<Texture2D>("GUI/Buttons/PausePlay");
                this.pauseGUIStyle = new GUIStyle();
            }

            //暂停
            if (this.paused)
            {
                Color oColor = GUI.color;
                Color color = Color.black;
                color.a = 0.95f;
                GUI.color = color;
                GUI.backgroundColor = Color.red;
                // Draws a nearly opaque black box running 5 pixels past every screen edge, then
                // restores GUI.color so the centred 256 pixel icon is drawn without the tint.
                GUI.Box(new Rect(-5, -5, Screen.width + 10, Screen.height + 10), string.Empty);
                GUI.color = oColor;
                GUI.Box(new Rect(Screen.width * 0.5f - 128, Screen.height * 0.5f - 128, 256, 256), this.pausePlayIcon, this.pauseGUIStyle);
            }

        }

        private void OnApplicationFocus(bool focusStatus)
        {
        }

        /// <summary>
        /// One progress stage: a localized label, where its part of the bar starts, and its span up
        /// to the next stage.
        /// </summary>
        public class StepInfo
        {
            public StepInfo(string d, float b)
            {
                this.descript = d;
                this.basePercent = b;
            }
            public string descript;
            public float basePercent;
            /// <summary>
            /// Filled in by Awake from the next step's base; 0 for the last step, so progress
            /// callbacks there cannot move the bar.
            /// </summary>
            public float spacingPercent;//与下一个的差值 百分比
        }
    }
}
