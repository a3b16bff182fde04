/*
 * Measures a stretch of the base map picked with two mouse clicks, then passes
 * BaseMapPanel.ResizeBaseMap the ratio of a typed length in millimetres to that distance. Awake
 * builds the LineRenderer and a hidden marker. Show turns on the on-screen panel. Update collects
 * the picks and keeps the line drawn, and OnGUI reads the length. pickCount, pick1, pick2 and
 * distance are shared by Update, OnGUI and reDrw, and reDrw is the one reset point that restarts
 * picking.
 */
using System.Text.RegularExpressions;
using UnityEngine;

namespace Dranonor
{
    public class BaseMapDistance : MonoBehaviour
    {
        /// <summary>
        /// 底图测距脚本的实例
        /// </summary>
        /// <value>The instance.</value>
        public static BaseMapDistance Instance { get; private set; }

        /// <summary>
        /// 线的顶点数
        /// </summary>
        private int lengthOfLineRenderer = 2;
        private LineRenderer lineRenderer;
        /// <summary>
        /// 画线的预制体
        /// </summary>
        public GameObject prefab = null;

        private bool isDrwGUi = false;
        private string param = string.Empty;
        /// <summary>
        /// 拾取到的第一个点
        /// </summary>
        private Vector3 pick1 = Vector3.zero;
        /// <summary>
        /// 拾取到的第二个点
        /// </summary>
        private Vector3 pick2 = Vector3.zero;
        /// <summary>
        /// 拾取到的第一个点的屏幕坐标
        /// </summary>
        private Vector3 pos1 = Vector3.zero;
        /// <summary>
        /// 拾取到的第二个点的屏幕坐标
        /// </summary>
        private Vector3 pos2 = Vector3.zero;
        /// <summary>
        /// 两点距离
        /// </summary>
        private float distance = 0;
        /// <summary>
        /// 拾取次数
        /// </summary>
        private int pickCount = 0;

        void Awake()
        {
            Instance = this;
            lineRenderer = gameObject.AddComponent<LineRenderer>();
            lineRenderer.material = new Material(Shader.Find("Custom/TexAlpha"));
            lineRenderer.SetWidth(0.1f, 0.1f);
            // 线的起点和终点
            lineRenderer.SetVertexCount(lengthOfLineRenderer);

            lineRenderer.material.SetColor("_PureColor", Color.red);
            // A prefab assigned in the Inspector is used as it is; BuildProxy loads and clones one
            // only when none is assigned.
            if (!prefab)
            {
                BuildProxy();
            }
            reDrw();
        }
        /// <summary>
        /// 画线的预制体实例化 并将其父级物体设置在ProductLibMap;
        /// </summary>
        void BuildProxy()
        {
            prefab = Resources.Load<GameObject>("Prefabs/DataPoint0");
            // The field now holds the scene clone, so Update shows and moves the clone rather than
            // the loaded asset.
            prefab = Instantiate(prefab);
            prefab.transform.parent = BaseMapPanel.Instance.BaseMapObject.transform;
            prefab.transform.localPosition = Vector3.zero;
            prefab.SetActive(false);
        }
        void OnGUI()
        {
            if (!isDrwGUi)
            {
                return;
            }

            int winWidth = Screen.width / 2;
            int winHight = Screen.height;

            GUI.Label(new Rect(winWidth - 50, winHight - 130, 250, 30), "拾取2点画线,填写线段长度(单位毫米)");
            param = GUI.TextField(new Rect(winWidth - 50, winHight - 100, 100, 30), param);
            // Every non-digit is stripped on each GUI pass, so the text only holds whole
            // millimetres and float.Parse below sees digits alone.
            param = Regex.Replace(param, "[^0-9]", string.Empty);

            if (GUI.Button(new Rect(winWidth + 50, winHight - 100, 100, 30), "确认"))
            {
                if (param.Equals(string.Empty))
                {
                    print("名称不能为空!");
                }
                else if (distance > 0)
                {
                    // The ratio is metres over measured distance: typing 5000 with distance 2.5
                    // gives 5000 / 1000 / 2.5 = 2. The distance > 0 check skips this, and a
                    // division by zero, until a second pick has produced a non-zero distance.
                    BaseMapPanel.Instance.ResizeBaseMap(float.Parse(param) / 1000 / distance);
                    reDrw();
                }
            }
            if (GUI.Button(new Rect(winWidth + 50, winHight - 70, 100, 30), "重新画线"))
            {
                reDrw();
                GUI.FocusWindow(0);
            }
            if (GUI.Button(new Rect(winWidth + 150, winHight - 100, 100, 30), "返回"))
            {
                isDrwGUi = false;
                BaseMapPanel.Instance.enabled = true;
                reDrw();
            }
        }
        public void Show()
        {
            isDrwGUi = true;
            // Scale 1 is passed before any picking starts, so each measuring session begins from
            // the same value.
            BaseMapPanel.Instance.ResizeBaseMap(1);
            reDrw();
        }
        void OnEnable()
        {
            // Unity runs Awake before the first OnEnable, so lineRenderer already exists here.
            // Enabling passes an empty state name to StateManager and turns Selector off, and
            // OnDisable reverses both.
            lineRenderer.enabled = true;
            StateManager.Instance.ChangeState(string.Empty);
            Selector.Instance.enabled = false;
        }
        void OnDisable()
        {
            lineRenderer.enabled = false;
            StateManager.Instance.ChangePrevState();
            Selector.Instance.enabled = true;
        }

        /// <summary>
        /// Only the line ends and pickCount are reset; pick1, pick2 and distance keep their old
        /// values.
        /// </summary>
        private void reDrw()
        {
            lineRenderer.SetPosition(0, Vector3.zero);
            lineRenderer.SetPosition(1, Vector3.zero);

            pickCount = 0;
        }
        void Update()
        {
            if (!isDrwGUi)
            {
                return;
            }
            if (Input.GetKey(KeyCode.LeftShift))
            {
                if (!prefab.activeSelf)
                {
                    prefab.SetActive(true);
                }
                Vector3 mousePos = Input.mousePosition;
                Vector3 worldPos = Camera.main.ScreenToWorldPoint(mousePos);
                worldPos.y = BaseMapPanel.Instance.transform.position.y;
                prefab.transform.position = worldPos;
            }
            else
            {
                if (prefab.activeSelf)
                {
                    prefab.SetActive(false);
                }
            }
            // The first click stores pick1, and the second stores pick2 and distance. Later clicks
            // only raise pickCount, so the line stays fixed until reDrw sets the count back to 0.
            if (Input.GetMouseButtonDown(0))
            {
                if (pickCount == 1)
                {
                    pos2 = Input.mousePosition;
                    pick2 = Camera.main.ScreenToWorldPoint(pos2);
                    // Both picks get the same y, so distance covers only x and z: picks at (0, y,
                    // 0) and (3, y, 4) give 5.
                    pick2.y = FloorPlan.current.transform.position.y + 5;
                    distance = Vector3.Distance(pick1, pick2);
                }
                else if (pickCount == 0)
                {
                    pos1 = Input.mousePosition;
                    pick1 = Camera.main.ScreenToWorldPoint(pos1);
                    pick1.y = FloorPlan.current.transform.position.y + 5;
                }
                pickCount++;
            }
            // With one pick made, pick2 follows the cursor each frame so the line stretches from
            // pick1. This already happens in the frame of the first click, because pickCount was
            // raised above.
            if (pickCount == 1)
            {
                Vector3 mousePos = Input.mousePosition;
                pick2 = Camera.main.ScreenToWorldPoint(mousePos);
                pick2.y = FloorPlan.current.transform.position.y + 5;
                lineRenderer.SetPosition(0, pick1);
                lineRenderer.SetPosition(1, pick2);
            }
            else if (pickCount == 2)
            {
                lineRenderer.SetPosition(0, pick1);
                lineRenderer.SetPosition(1, pick2);
            }
        }
    }
}
