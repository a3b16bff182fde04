/*
 * Builds a UGUI bubble panel from a JSON description and keeps it attached to a scene object or a
 * fixed point, either as a world-space canvas or a screen-space overlay. Callers set it up through
 * the setters (type, parent, track target, preset position, host, JSON) and then call Build. Build
 * starts a coroutine that instantiates the prefab and creates image, text, progress, button and
 * property-list widgets in sortOrder order, registering each in a keyed dictionary and in a
 * matching list. Every frame, Update repositions the root, shows or hides the canvas and, in world
 * mode, turns it toward the tracked object. Once built, Update also calls the overridable _Update
 * about once a second. The getters look widgets up by their JSON key, and isPointOver tests
 * raycast hits against the created widgets.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Xml.Serialization;
using System;
using System.IO;
using System.Collections.Generic;
using LitJson;
using UnityEngine.EventSystems;

namespace Dranonor
{
    /// <summary>
    /// 气泡框控件
    /// </summary>
    public class Placemark : MonoBehaviour
    {
        #region -----参数------

        /// <summary>
        /// 初始化结束标志
        /// </summary>
        private bool isBuild = false;
        /// <summary>
        /// 宿主对象
        /// </summary>
        private Placement hostObj = null;
        /// <summary>
        /// 父物体对象
        /// </summary>
        private Placement parentObj = null;
        /// <summary>
        /// 父物体对象的gameobject
        /// </summary>
        private GameObject parentGameObject = null;

        /// <summary>
        /// 跟踪物体对象
        /// </summary>
        private Placement trackObj = null;
        /// <summary>
        /// 跟踪物体对象的gameobject
        /// </summary>
        private GameObject trackGameObject = null;

        private string placemarkId = string.Empty;
        public string PlacemarkId
        {
            get { return placemarkId; }
            set { placemarkId = value; }
        }

        /// <summary>
        /// Filled from the JSON "des" value during the build, so a value set through ExternalDes
        /// before Build is overwritten.
        /// </summary>
        private string des = string.Empty;
        public string ExternalDes
        {
            get { return des; }
            set { des = value; }
        }

        //墙面朝向，默认为up 就是地板
        private Vector3 axis = Vector3.up;
        /// <summary>
        /// Used when no parent is set. With trackPos2d it is a screen coordinate (a fraction of the
        /// screen when 1 or less, pixels otherwise). Otherwise it is a world point, which screen
        /// mode projects through the camera and world mode uses directly.
        /// </summary>
        private Vector3 presetPos = Vector3.zero;

        /// <summary>
        /// Set by SetPresetPos2d. In screen mode it switches Update to anchored 2D placement and
        /// skips the behind-camera visibility test and the distance sorting.
        /// </summary>
        private bool trackPos2d = false;

        /// <summary>
        /// 跟踪坐标
        /// </summary>
        private Vector3 trackPos = Vector3.zero;

        /// <summary>
        /// 画布大小
        /// </summary>
        private Vector2 placemarkSize = new Vector2(1.0F, 1.0F);

        /// <summary>
        /// 气泡框类型：世界空间，屏幕空间
        /// </summary>
        private PlacemarkType pmkType = PlacemarkType.Screen;
        /// <summary>
        /// 跟踪类型：相机，固定，物体
        /// </summary>
        private TrackType trackType = TrackType.ORIENTED_NOT;

        /// <summary>
        /// 主相机
        /// </summary>
        private Camera mainCamera = null;

        /// <summary>
        /// Only affects 2D preset positions: a negative coordinate is then measured back from the
        /// right or bottom edge instead of being multiplied by the screen size.
        /// </summary>
        private bool turnWhenNegative = false;

        /// <summary>
        /// 气泡框 root
        /// </summary>
        private GameObject placemarkRoot = null;
        /// <summary>
        /// 气泡框 RectTransform
        /// </summary>
        private RectTransform placemarkRootRectTransform = null;
        /// <summary>
        /// 气泡框的画布
        /// </summary>
        private Canvas PlacemarkObject = null;

        /// <summary>
        /// 文本
        /// </summary>
        private Dictionary<string, WidgetText> TextDict = new Dictionary<string, WidgetText>();
        /// <summary>
        /// 图片
        /// </summary>
        private Dictionary<string, WidgetImage> ImageDict = new Dictionary<string, WidgetImage>();
        /// <summary>
        /// 按钮
        /// </summary>
        private Dictionary<string, WidgetButton> ButtonDict = new Dictionary<string, WidgetButton>();
        /// <summary>
        /// 进度条
        /// </summary>
        private Dictionary<string, WidgetProgress> ProgressDict = new Dictionary<string, WidgetProgress>();
        /// <summary>
        /// 属性列表
        /// </summary>
        private Dictionary<string, WidgetPropList> WidgetPropListDict = new Dictionary<string, WidgetPropList>();

        //UGUI控件数组
        private List<WidgetText> TextDictList = new List<WidgetText>();
        /// <summary>
        /// Lists parallel to the dictionaries above, used by isPointOver. TextDictList also
        /// receives the item texts of every property list.
        /// </summary>
        private List<WidgetImage> ImageDictList = new List<WidgetImage>();
        private List<WidgetButton> ButtonDictList = new List<WidgetButton>();
        private List<WidgetProgress> ProgressDictList = new List<WidgetProgress>();
        private List<WidgetPropList> WidgetPropListDictList = new List<WidgetPropList>();

        /// <summary>
        /// json对象
        /// </summary>
        public JsonData jsonDataRoot = null;
        #endregion

        #region  -----Unity-----
        //刷新ui间隔
        private float deltaTime = 1f;

        void Start()
        {
            // Cached once here; Update needs it for every screen projection and for the distance
            // sort.
            mainCamera = Camera.main;
        }

        /// <summary>
        /// 显示 隐藏
        /// </summary>
        /// <param name="bo"></param>
        public void Show(bool bo)
        {
            // PlacemarkObject exists only after the build coroutine has started, so calling this
            // earlier throws.
            PlacemarkObject.gameObject.SetActive(bo);
        }
        public GameObject GetMarkObject()
        {
            // In screen mode the root is the prefab's "Root" child, so this returns the
            // instantiated prefab. In world mode the root is the prefab itself, so after the build
            // this returns the Billboards object it was parented to.
            return placemarkRoot.transform.parent.gameObject;
        }
        public GameObject GetMarkObjectRoot()
        {
            return placemarkRoot;
        }
        public Placement GetParent()
        {
            return this.parentObj;
        }

        /// <summary>
        /// Must be set before Build: the coroutine chooses the prefab and the parenting from it,
        /// and Update branches on it every frame.
        /// </summary>
        public void SetBillboardType(PlacemarkType t)
        {
            pmkType = t;
        }

        /// <summary>
        /// 设置宿主对象
        /// </summary>
        /// <param name="pm"></param>
        public void SetHost(Placement pm)
        {
            this.hostObj = pm;
        }
        /// <summary>
        /// 获取宿主对象
        /// </summary>
        /// <returns></returns>
        public Placement GetHost()
        {
            return this.hostObj;
        }
        public void SetAxis(Vector3 v)
        {
            // Normalized because AXIS tracking uses it, rotated by the tracked object, as the up
            // direction for LookAt.
            v.Normalize();
            this.axis = v;
        }

        public void SetTrackType(TrackType t)
        {
            trackType = t;
        }
        public void SetParent(Placement p)
        {
            this.parentObj = p;
            // Once a parent is set, Update places the bubble at the top centre of the parent's
            // collider bounds and follows the parent's IsShown flag, ignoring the preset position.
            this.parentGameObject = p.gameObject;
        }

        public void SetPresetPos(Vector3 p)
        {
            this.presetPos = p;
            // A 3D preset is a world point: it is projected to screen pixels in screen mode and
            // used as is in world mode.
            this.trackPos2d = false;
        }
        public void SetPresetPos2d(Vector2 p)
        {
            this.presetPos = p;
            // The Vector2 widens to a Vector3 with z = 0, and screen mode then reads x and y as
            // screen fractions or pixels.
            this.trackPos2d = true;
        }

        /// <summary>
        /// 设置跟随 placement对象
        /// </summary>
        /// <param name="go"></param>
        public void SetTrackObject(Placement go)
        {
            this.trackObj = go;
            // Update reads only trackGameObject, which world mode needs for its bounds centre and
            // rotation.
            this.trackGameObject = trackObj.gameObject;
        }
        /// <summary>
        /// 设置跟随 gameobject对象
        /// </summary>
        /// <param name="go"></param>
        public void SetTrackObject(GameObject go)
        {
            this.trackGameObject = go;
        }

        /// <summary>
        /// 设置跟随点的世界坐标
        /// </summary>
        /// <param name="v3"></param>
        public void SetTrackPos(Vector3 v3)
        {
            // Used only in screen mode when there is no parent and no 2D preset. It decides
            // visibility and draw order, while the displayed position still comes from presetPos.
            this.trackPos = v3;
        }

        /// <summary>
        /// 设置Sort
        /// </summary>
        /// <param name="idx"></param>
        public void SetSort(int idx)
        {
            if (PlacemarkObject)
            {
                // Negated so a larger index draws lower. Update passes the camera distance, so a
                // bubble 12 units away gets order -12 and renders over one 30 units away at -30.
                PlacemarkObject.sortingOrder = -idx;
            }
        }
        public int GetSort()
        {
            if (PlacemarkObject)
            {
                return PlacemarkObject.sortingOrder;
            }
            // Returned when the canvas does not exist yet.
            return 50;
        }

        /// <summary>
        /// 设置Scale
        /// </summary>
        /// <param name="scale"></param>
        public void SetScale(float scale)
        {
            SetScale(new Vector3(scale, scale, scale));
        }
        public void SetScale(Vector3 scale)
        {
            // Before the build there is no root, so the call does nothing and the scale is not
            // remembered for later.
            if (placemarkRoot)
            {
                placemarkRoot.transform.localScale = scale;
            }
        }

        /// <summary>
        /// 设置json内容
        /// </summary>
        /// <param name="json"></param>
        public void SetJson(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                // A null or empty string keeps whatever JSON was set before.
                return;
            }
            // Must happen before Build, which reads jsonDataRoot as soon as the coroutine starts.
            jsonDataRoot = JsonMapper.ToObject(json);
        }
        public void SetJson(JsonData json)
        {
            this.jsonDataRoot = json;
        }

        /// <summary>
        /// 相机的世界坐标转换为ugui座标的时候，是否根据屏幕范围将负数反转到正数。默认为不反转
        /// </summary>
        /// <param name="b"></param>
        public void SetTurnWhenNegative(bool b)
        {
            turnWhenNegative = b;
        }

        /// <summary>
        /// Build气泡框
        /// </summary>
        public void Build()
        {
            // StartCoroutine runs the coroutine synchronously up to its first yield. Without
            // remote images, every widget therefore exists when Build returns; a "url@" image
            // defers the rest until its download finishes.
            StartCoroutine(IECreatePlacemark());
        }

        private void CreatePlane()
        {
            GameObject prefabUI = Resources.Load<GameObject>("uGUI/Prefabs/BillboardWorld");
            GameObject UI = GameObject.Instantiate(prefabUI) as GameObject;

            GameObject imageObj = new GameObject("Image");
            Image bgImg = imageObj.AddComponent<Image>();

            //动态创建Sprite对象
            bgImg.overrideSprite = Resources.Load<Sprite>("GUI/Background/DuringA");
            imageObj.transform.SetParent(UI.transform);

            RectTransform rt = imageObj.GetComponent<RectTransform>();

            rt.sizeDelta = placemarkSize;
        }

        /// <summary>
        /// Hook for subclasses. Update calls it on the first frame after the build completes and
        /// then each time about one second has accumulated.
        /// </summary>
        public virtual void _Update()
        {

        }
        /// <summary>
        /// Each frame runs in this order: the optional _Update tick, then placement (from parent
        /// bounds or the preset position), then per-mode orientation or visibility.
        /// </summary>
        void Update()
        {
            // Nothing happens until the coroutine has assigned the root. That can happen before
            // isBuild is set, while images are still downloading, so placement starts before
            // _Update does.
            if (placemarkRoot != null)
            {
                if (isBuild)
                {
                    // deltaTime starts at 1, so the first built frame fires the hook immediately.
                    // The counter then restarts from zero and accumulates frame times.
                    if (deltaTime >= 1)
                    {
                        deltaTime = 0f;
                        _Update();
                    }

                    deltaTime = deltaTime + Time.deltaTime;
                }
                #region set position
                if (parentGameObject != null)
                {
                    Vector3 v3 = Vector3.zero;
                    // The anchor is the bounds centre raised to the top of the bounds. Together
                    // with the bottom-centre pivot set in the build, this keeps the bubble sitting
                    // on top of the parent.
                    Bounds b = parentGameObject.transform.CalculateColliderBounds();

                    v3 = b.center;
                    v3.y = b.max.y;

                    if (pmkType == PlacemarkType.Screen)
                    {
                        // Screen-space canvases take pixel positions, so the world point is
                        // projected; world mode keeps world coordinates.
                        v3 = mainCamera.WorldToScreenPoint(v3);
                    }
                    this.placemarkRoot.transform.position = v3;

                    // While the parent is hidden the canvas stays off, and the rest of Update,
                    // including orientation and the behind-camera test, is skipped.
                    if (!this.parentObj.IsShown)
                    {
                        if (this.PlacemarkObject.gameObject.activeSelf)
                        {
                            Show(false);
                        }

                        return;
                    }
                    else
                    {
                        if (!this.PlacemarkObject.gameObject.activeSelf)
                        {
                            Show(true);
                        }
                    }
                }
                else
                {
                    // Without a parent the preset position is used. World mode ignores trackPos2d
                    // and places the root at presetPos as a world point.
                    Vector3 v3 = Vector3.zero;
                    if (pmkType == PlacemarkType.Screen)
                    {
                        if (trackPos2d)
                        {
                            float sw = Screen.width;
                            float sh = Screen.height;
                            float px = 0;
                            float py = 0;
                            // Values of 1 or less are fractions of the screen and larger ones are
                            // pixels: on a 1920 × 1080 screen, (0.5, 200) gives (960, 200).
                            if (this.presetPos.x <= 1)
                            {
                                px = sw * presetPos.x;
                            }
                            else
                            {
                                px = this.presetPos.x;
                            }
                            if (this.presetPos.y <= 1)
                            {
                                py = sh * presetPos.y;
                            }
                            else
                            {
                                py = this.presetPos.y;
                            }

                            //如果是负数，从右往左翻过来
                            if (turnWhenNegative)
                            {
                                // Negative values also pass the "1 or less" test, so without
                                // turning, x = -50 becomes 1920 × -50. With turning it becomes
                                // 1920 - 50 = 1870, counted back from the right edge.
                                if (presetPos.x < 0)
                                {
                                    px = sw + presetPos.x;
                                }
                                if (presetPos.y < 0)
                                {
                                    py = sh + presetPos.y;
                                }
                            }

                            v3.x = px;
                            // y is negated so that increasing values move the root downward from
                            // its anchor.
                            v3.y = -py;
                            // Uses anchoredPosition, so the result is relative to the root's
                            // anchors inside the prefab canvas, not absolute screen pixels.
                            this.placemarkRootRectTransform.anchoredPosition = v3;
                        }
                        else
                        {
                            v3 = mainCamera.WorldToScreenPoint(presetPos);
                            this.placemarkRoot.transform.position = v3;
                        }
                    }
                    else
                    {
                        this.placemarkRoot.transform.position = this.presetPos;
                    }
                }
                #endregion

                #region tracktype

                // Rotations in this block act on this component's own transform, not on
                // placemarkRoot. World mode requires a track object, set through SetTrackObject.
                if (pmkType == PlacemarkType.World)
                {
                    Bounds b = trackGameObject.transform.CalculateColliderBounds();

                    Vector3 v = b.center;

                    if (trackType == TrackType.ORIENTED_NOT)
                    {//水平翻转
                        // Zeroing x and z keeps only the height difference, so v - o is the target
                        // at this object's own height and the turn is purely about the vertical
                        // axis. From (0,0,0) toward (3,5,4), o = (0,5,0) and the look point is
                        // (3,0,4).
                        Vector3 o = v - transform.position;
                        o.x = 0;
                        o.z = 0;
                        transform.LookAt(v - o);
                    }
                    else if (trackType == TrackType.ORIENTED_ALL)
                    {//全3维翻转    
                        Vector3 o = v - this.transform.position;
                        // position + o equals the target centre, so the canvas faces it directly,
                        // pitch included.
                        this.transform.LookAt(this.transform.position + o);
                    }
                    else if (trackType == TrackType.AXIS)
                    {
                        // Copies the tracked object's orientation: its forward becomes the look
                        // direction, and axis, rotated the same way, becomes the up vector. With
                        // the default Vector3.up the canvas stays level with the object.
                        Vector3 lookTarget = this.transform.position + trackGameObject.transform.rotation * Vector3.forward;
                        Vector3 upAxis = trackGameObject.transform.rotation * axis;
                        transform.LookAt(lookTarget, upAxis);
                    }
                    else if (trackType == TrackType.ORIENTED_X)
                    {

                    }
                }
                else if (pmkType == PlacemarkType.Screen)
                {
                    // 2D presets are fixed on screen, so they skip the depth test and the sorting.
                    if (!trackPos2d)
                    {
                        Vector3 v;
                        if (parentGameObject != null)
                        {
                            // Here the bounds centre, not the top, is the reference point for
                            // depth and distance.
                            Bounds b = parentGameObject.transform.CalculateColliderBounds();
                            v = b.center;
                        }
                        else
                        {
                            v = trackPos;
                        }
                        Vector3 cp = mainCamera.WorldToScreenPoint(v);
                        bool visiable = false;
                        // A negative z from WorldToScreenPoint means the point is behind the
                        // camera, where the projected position would be mirrored, so the canvas is
                        // hidden.
                        if (cp.z < 0)
                        {
                            visiable = false;
                        }
                        else
                        {
                            visiable = true;
                        }

                        float distance = Vector3.Distance(mainCamera.transform.position, v);
                        // The distance is truncated to whole units: at 12.7 units this sets order
                        // -12.
                        SetSort((int)distance);

                        // SetActive is called only when the state actually changes.
                        if (PlacemarkObject.gameObject.activeSelf != visiable)
                        {
                            PlacemarkObject.gameObject.SetActive(visiable);
                        }
                    }
                }

                #endregion
            }
        }

        #endregion

        #region  获取

        /// <summary>
        /// 点击是否在UGUI上
        /// </summary>
        /// <param name="results"></param>
        /// <returns></returns>
        public bool isPointOver(List<RaycastResult> results)
        {
            // Returns true when any raycast hit is the GameObject of a created image, text,
            // progress bar or button. Property-list items count through their texts in
            // TextDictList, but the property lists themselves are not checked. An empty results
            // list returns false.
            bool flag = false;
            for (int i = 0; i < results.Count; i++)
            {
                if (!flag)
                {
                    for (int j = 0; j < ImageDictList.Count; j++)
                    {
                        if (results[i].gameObject == ImageDictList[j].gameObject)
                        {
                            flag = true;
                            break;
                        }
                    }
                }

                // This loop runs without the flag guard, but it can only set flag to true, so the
                // result is the same.
                for (int j = 0; j < TextDictList.Count; j++)
                {
                    if (results[i].gameObject == TextDictList[j].gameObject)
                    {
                        flag = true;
                        break;
                    }
                }

                if (!flag)
                {
                    for (int j = 0; j < ProgressDictList.Count; j++)
                    {
                        if (results[i].gameObject == ProgressDictList[j].gameObject)
                        {
                            flag = true;
                            break;
                        }
                    }
                }

                if (!flag)
                {
                    for (int j = 0; j < ButtonDictList.Count; j++)
                    {
                        if (results[i].gameObject == ButtonDictList[j].gameObject)
                        {
                            flag = true;
                            break;
                        }
                    }
                }
            }

            return flag;
        }

        /// <summary>
        /// 获取image控件
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public WidgetImage GetImage(string key)
        {
            // Returns null for an unknown key, or before the build has created the widget, as do
            // the other getters below.
            if (ImageDict.ContainsKey(key))
            {
                return ImageDict[key];
            }

            return null;
        }

        /// <summary>
        /// 获取text控件
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public WidgetText GetText(string key)
        {
            if (TextDict.ContainsKey(key))
            {
                return TextDict[key];
            }

            return null;
        }

        /// <summary>
        /// 获取进度条控件
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public WidgetProgress GetProgress(string key)
        {
            if (ProgressDict.ContainsKey(key))
            {
                return ProgressDict[key];
            }

            return null;
        }

        /// <summary>
        /// 获取按钮控件
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public WidgetButton GetButton(string key)
        {
            if (ButtonDict.ContainsKey(key))
            {
                return ButtonDict[key];
            }

            return null;
        }

        /// <summary>
        /// 获取属性列表控件
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public WidgetPropList GetPropList(string key)
        {
            if (WidgetPropListDict.ContainsKey(key))
            {
                return WidgetPropListDict[key];
            }

            return null;
        }
        #endregion

        #region 其他

        /// <summary>
        /// 初始化UI
        /// </summary>
        /// <returns></returns>
        IEnumerator IECreatePlacemark()
        {
            //气泡名称
            string panelName = jsonDataRoot["name"].ToString();

            // name, caption and des are read without a ContainsKey check, so the JSON must supply
            // all three. caption also names the instantiated GameObject.
            string caption = jsonDataRoot["caption"].ToString();
            des = jsonDataRoot["des"].ToString();

            // The background size defaults to 100 × 100 when absent; float.Parse uses the current
            // culture's number format.
            float bgWidth = jsonDataRoot.ContainsKey("bgWidth") ? float.Parse(jsonDataRoot["bgWidth"].ToString()) : 100.0f;
            float bgHeight = jsonDataRoot.ContainsKey("bgHeight") ? float.Parse(jsonDataRoot["bgHeight"].ToString()) : 100.0f;

            // World mode uses the whole prefab instance as both root and canvas. Screen mode keeps
            // the canvas on the prefab but puts widgets under its "Root" child, which is why the
            // parenting at the end differs.
            if (pmkType == PlacemarkType.World)
            {
                GameObject prefabUI = Resources.Load<GameObject>("uGUI/Prefabs/BillboardWorld");
                GameObject BillboardScreenObject = GameObject.Instantiate(prefabUI) as GameObject;
                BillboardScreenObject.name = caption;
                placemarkRoot = BillboardScreenObject;
                PlacemarkObject = BillboardScreenObject.GetComponent<Canvas>();

            }
            else if (pmkType == PlacemarkType.Screen)
            {
                GameObject prefabUI = Resources.Load<GameObject>("uGUI/Prefabs/BillboardScreen");
                GameObject BillboardScreenObject = GameObject.Instantiate(prefabUI) as GameObject;
                BillboardScreenObject.name = caption;

                placemarkRoot = BillboardScreenObject.transform.FindChild("Root").gameObject;
                PlacemarkObject = BillboardScreenObject.GetComponent<Canvas>();
                PlacemarkObject.pixelPerfect = true;
            }

            //设定气泡框的根节点中心点为底边的中心
            placemarkRootRectTransform = placemarkRoot.GetComponent<RectTransform>();
            // The bottom-centre pivot makes the position set in Update the bubble's bottom edge,
            // so the bubble extends upward from the anchor point.
            placemarkRootRectTransform.pivot = new Vector2(0.5f, 0.0f);

            placemarkSize = new Vector2(bgWidth, bgHeight);
            //把背景的大小 附带给气泡框根节点
            placemarkRootRectTransform.sizeDelta = placemarkSize;

            //创建UI元素
            if (jsonDataRoot.ContainsKey("showMapping"))
            {
                // showMapping must be a JSON object whose entries are objects; its entries are
                // created in ascending sortOrder.
                List<KeyValuePair<string, JsonData>> mappingList = SortJsonData(jsonDataRoot["showMapping"]);
                for (int i = 0; i < mappingList.Count; i++)
                {
                    KeyValuePair<string, JsonData> mapping = mappingList[i];

                    string key = mapping.Key.ToString();
                    JsonData values = mapping.Value;

                    // type is required. The matches below are case-sensitive, and an unrecognised
                    // type creates nothing.
                    string elementType = values["type"].ToString();//获取ui元素类型
                    Vector2 dSize = placemarkSize;

                    // Only x decides whether drawSize applies: a missing drawSize, or one with x =
                    // 0, gets the full background size even if y is set.
                    Vector2 initSize = Vector2.zero;
                    if (values.ContainsKey("drawSize"))
                    {
                        JsonData drawSize = values["drawSize"];
                        initSize = new Vector2(float.Parse(drawSize[0].ToString()), float.Parse(drawSize[1].ToString()));
                    }
                    //存在drawSize
                    if (initSize.x != 0)
                    {
                        // Each dimension of 1 or less is a fraction of the background and larger
                        // ones are pixels: with a 200 × 100 background, drawSize [0.5, 30] becomes
                        // [100, 30].
                        if (initSize.x <= 1)
                        {//带百分比%的尺寸
                            dSize.x = placemarkSize.x * initSize.x;
                        }
                        else
                        {
                            dSize.x = initSize.x;
                        }

                        if (initSize.y <= 1)
                        {//带百分比%的尺寸
                            dSize.y = placemarkSize.y * initSize.y;
                        }
                        else
                        {
                            dSize.y = initSize.y;
                        }

                        JsonData drawObj = new JsonData();
                        drawObj.SetJsonType(JsonType.Array);
                        drawObj.Add(dSize.x);
                        drawObj.Add(dSize.y);

                        // drawSize in the JSON is replaced by absolute values, so the widget
                        // factories always receive pixel sizes and jsonDataRoot is changed in
                        // place.
                        values["drawSize"] = drawObj;
                    }
                    else
                    {
                        JsonData drawObj = new JsonData();
                        drawObj.SetJsonType(JsonType.Array);
                        drawObj.Add(placemarkSize.x);
                        drawObj.Add(placemarkSize.y);

                        values["drawSize"] = drawObj;
                    }

                    // "url@address" downloads a texture, and "color@r,g,b[,a]" gives an empty
                    // sprite plus a tint. Any other "@" prefix, or no image key, gives an empty
                    // sprite, and a plain string is a Resources path.
                    if (elementType.Equals("image"))
                    {

                        Sprite sprite = null;
                        Color imageColor = Color.black;
                        string imgType = string.Empty;
                        if (values.ContainsKey("image"))
                        {//有图片
                            string imgUrl = values["image"].ToString();

                            if (imgUrl.IndexOf("@") != -1)
                            {//在线图片
                                string[] stringSplit = imgUrl.Split('@');
                                if (stringSplit[0].ToLower() == "url")
                                {//图片 有wwww协议
                                    WWW www = new WWW(stringSplit[1]);
                                    // Suspends the coroutine until the download completes; the
                                    // widgets after this one, the parenting and isBuild all wait
                                    // for it.
                                    yield return www;

                                    Texture2D tex = www.texture;
                                    //WWW获取的数据
                                    sprite = Sprite.Create(tex, new Rect(0f, 0f, (float)tex.width, (float)tex.height), new Vector2(0.5f, 0.5f));
                                }
                                else if (stringSplit[0].ToLower() == "color")
                                {//颜色值
                                    imgType = "color";
                                    sprite = new Sprite();
                                    string[] colos = stringSplit[1].Split(',');
                                    if (colos.Length == 4)
                                    {
                                        // Components go straight into Color, which uses a 0–1
                                        // scale, so "color@1,0,0" is opaque red. Alpha defaults to
                                        // 1 when only three components are given, and fewer than
                                        // three throw.
                                        imageColor = new Color(float.Parse(colos[0].ToString()), float.Parse(colos[1].ToString()), float.Parse(colos[2].ToString()), float.Parse(colos[3].ToString()));
                                    }
                                    else
                                    {
                                        imageColor = new Color(float.Parse(colos[0].ToString()), float.Parse(colos[1].ToString()), float.Parse(colos[2].ToString()), 1.0F);
                                    }
                                }
                                else
                                {
                                    //添加空图片
                                    sprite = new Sprite();
                                }
                            }
                            else
                            {//本地图片
                                // Resources.Load returns null for a missing path, and that null is
                                // passed on to CreateImage.
                                sprite = Resources.Load<Sprite>(imgUrl);
                            }
                        }
                        else
                        {
                            //添加空图片
                            sprite = new Sprite();
                        }

                        WidgetImage pbImage = JsonToUGUI.CreateImage(key, sprite, values, placemarkRoot.transform);

                        if (imgType == "color")
                        {
                            // The tint is applied after creation through ExternalColor; the other
                            // image kinds keep whatever colour CreateImage sets.
                            pbImage.ExternalColor = imageColor;
                        }

                        // Each widget goes into its keyed dictionary for the getters and into its
                        // list for isPointOver.
                        ImageDict.Add(key, pbImage);
                        ImageDictList.Add(pbImage);
                    }

                    if (elementType.Equals("text"))
                    {
                        WidgetText text = JsonToUGUI.CreateText(key, values, placemarkRoot.transform);

                        TextDict.Add(key, text);
                        TextDictList.Add(text);
                    }

                    if (elementType.Equals("progressBar"))
                    {
                        WidgetProgress progress = JsonToUGUI.CreateProgress(key, values, placemarkRoot.transform);

                        ProgressDict.Add(key, progress);
                        ProgressDictList.Add(progress);
                    }

                    if (elementType.Equals("button"))
                    {
                        List<Sprite> sprites = new List<Sprite>();
                        if (values.ContainsKey("images"))
                        {//有按钮图片
                            JsonData images = values["images"];

                            for (int btnIdx = 0; btnIdx < images.Count; btnIdx++)
                            {
                                Sprite sprite = null;
                                string imgUrl = images[btnIdx].ToString();

                                // Button images accept only "url@" or plain Resources paths. Other
                                // "@" prefixes and failed loads are dropped, and an empty list is
                                // passed as null.
                                if (imgUrl.IndexOf("@") != -1)
                                {//在线图片
                                    string[] stringSplit = imgUrl.Split('@');
                                    if (stringSplit[0].ToLower() == "url")
                                    {//图片 有wwww协议
                                        WWW www = new WWW(stringSplit[1]);
                                        yield return www;

                                        Texture2D tex = www.texture;

                                        //WWW获取的数据
                                        sprite = Sprite.Create(tex, new Rect(0f, 0f, (float)tex.width, (float)tex.height), new Vector2(0.5f, 0.5f));
                                    }
                                }
                                else
                                {//本地图片
                                    sprite = Resources.Load<Sprite>(imgUrl);
                                }

                                if (sprite != null)
                                {
                                    sprites.Add(sprite);
                                }
                            }
                        }

                        // hostObj is handed to the button, so SetHost must come before Build for
                        // buttons to receive it.
                        WidgetButton wButton = JsonToUGUI.CreateButton(key, sprites.Count == 0 ? null : sprites, values, placemarkRoot.transform, hostObj);

                        ButtonDict.Add(key, wButton);
                        ButtonDictList.Add(wButton);
                    }

                    if (elementType.Equals("PropList"))
                    {
                        WidgetPropList wPropList = JsonToUGUI.CreatePropList(key, values, placemarkRoot.transform);
                        // The list's item texts join TextDictList so clicks on them count in
                        // isPointOver. They are not added to TextDict, so GetText cannot find
                        // them.
                        TextDictList.AddRange(wPropList.GetItems());
                        WidgetPropListDict.Add(key, wPropList);
                        WidgetPropListDictList.Add(wPropList);
                    }
                }
            }

            //世界空间模式，画布
            GameObject Billboards = GameObject.Find("Billboards");
            //气泡框设置父节点
            if (pmkType == PlacemarkType.Screen)
            {
                // A GameObject named Billboards must exist in the scene. Screen mode moves the
                // prefab instance (the root's parent) under it; world mode moves the root itself.
                placemarkRoot.transform.parent.SetParent(Billboards.transform);
            }
            else if (pmkType == PlacemarkType.World)
            {
                placemarkRoot.transform.SetParent(Billboards.transform);
            }

            //气泡框初始化 结束
            isBuild = true;
            // Reaching this point means every widget exists; isBuild, set just above, is what lets
            // Update start calling _Update.
            yield return null;
        }

        /// <summary>
        /// Returns the object's entries ordered by ascending integer sortOrder, with missing values
        /// counted as 0. The bubble sort swaps only on strictly greater, so equal entries keep
        /// their JSON order: a(2), b(no sortOrder), c(1) becomes b, c, a.
        /// </summary>
        public List<KeyValuePair<string, JsonData>> SortJsonData(JsonData obj)
        {
            List<KeyValuePair<string, JsonData>> keyList = new List<KeyValuePair<string, JsonData>>();

            // obj must be a JSON object, and each of its values is read below as an object too.
            foreach (var valud in obj.Inst_Object)
            {
                keyList.Add(valud);
            }

            for (int i = 0; i < keyList.Count; i++)
            {
                for (int j = 0; j < keyList.Count - 1 - i; j++)
                {
                    IDictionary<string, JsonData> jd = keyList[j].Value.Inst_Object;
                    int jSort = 0;
                    if (jd.ContainsKey("sortOrder"))
                    {
                        // TryParse leaves 0 on failure, the same as a missing sortOrder.
                        int.TryParse(jd["sortOrder"].ToString(), out jSort);
                    }

                    IDictionary<string, JsonData> jnext = keyList[j + 1].Value.Inst_Object;
                    int nextSort = 0;
                    if (jnext.ContainsKey("sortOrder"))
                    {
                        int.TryParse(jnext["sortOrder"].ToString(), out nextSort);
                    }

                    if (jSort > nextSort)
                    {
                        var tmp = keyList[j];
                        keyList[j] = keyList[j + 1];
                        keyList[j + 1] = tmp;
                    }
                }
            }

            return keyList;
        }

        #endregion
    }
}
