// Dranonor: the base map (reference floor image) and its panel (prefab uGUI/Prefabs/BaseMapPanel[_en]). The page hands the uploaded
// image to LoadBaseMap (WebCall.SetBaseMap); the map lies flat under the current floor plan, BaseMapObject at its min x/z corner.
// The panel's buttons upload a map, enter SetMapInfoState (scale and alignment), measure with BaseMapDistance, hide it and close.
// The component's enabled state shows the panel's controls (SetMapInfoState and BaseMapDistance turn it off while they work).
// The map is kept on the current floor plan (baseMapUrl, baseMapScale in metres a pixel, baseMapCenter "x,y,z"), which saves it.
using System.Collections;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace Dranonor
{
    /// <summary>
    /// Panel that loads one base map image, keeps its size and position on the current floor plan,
    /// and hands off to the scaling and measuring states.
    /// </summary>
    public class BaseMapPanel : MonoBehaviour
    {
        /// <summary>
        /// Default scale, used when the plan has no saved scale for this url. A 2000 x 1000 pixel
        /// image becomes 100 m x 50 m.
        /// </summary>
        private const float MetersPerPixel = 0.05f;

        public static BaseMapPanel Instance { get; private set; }

        public GameObject Panel;
        public Button UploadButton;
        public Button SetInfoButton;
        public Button DistanceButton;
        public Button HideButton;
        public Button CloseButton;

        private Transform plane;
        private Vector2 size;
        /// <summary>
        /// Starts at one rather than zero because Record divides by pixels.x.
        /// </summary>
        private Vector2 pixels = Vector2.one;
        private bool loaded;

        public GameObject BaseMapObject { get; private set; }

        void Awake()
        {
            Instance = this;
            BaseMapObject = new GameObject("BaseMap");
            GameObject quad = GameObject.CreatePrimitive(PrimitiveType.Cube);
            quad.name = "Image";
            // Without the collider the map takes no physics raycasts.
            Destroy(quad.GetComponent<Collider>());
            quad.GetComponent<Renderer>().material = new Material(Shader.Find("Diffuse"));
            plane = quad.transform;
            plane.SetParent(BaseMapObject.transform, false);
            // Stays hidden until an image has loaded.
            BaseMapObject.SetActive(false);

            UploadButton.onClick.AddListener(() => WebWork.Instance.checkLogin("BaseMap"));
            SetInfoButton.onClick.AddListener(EnterSetMapInfo);
            DistanceButton.onClick.AddListener(MeasureDistance);
            // Before the first load this always leaves the map hidden.
            HideButton.onClick.AddListener(() => BaseMapObject.SetActive(loaded && !BaseMapObject.activeSelf));
            CloseButton.onClick.AddListener(Hide);
        }

        void OnEnable()
        {
            if (Panel)
            {
                Panel.SetActive(true);
            }
        }

        void OnDisable()
        {
            if (Panel)
            {
                Panel.SetActive(false);
            }
        }

        void OnDestroy()
        {
            Destroy(BaseMapObject);
        }

        public void Show()
        {
            gameObject.SetActive(true);
            enabled = true;
            BaseMapObject.SetActive(loaded);
            if (!loaded && FloorPlan.current != null && !string.IsNullOrEmpty(FloorPlan.current.baseMapUrl))
            {
                // Only fetches the plan's saved url while nothing is loaded yet.
                StartCoroutine(Load(FloorPlan.current.baseMapUrl));
            }
        }

        public void Hide()
        {
            BaseMapObject.SetActive(false);
            gameObject.SetActive(false);
        }

        public void LoadBaseMap(string url)
        {
            // Show must run first: it activates the GameObject, and a coroutine cannot start on an
            // inactive one. StopAllCoroutines then cancels any Load that Show started, so the
            // older download cannot overwrite this one.
            Show();
            StopAllCoroutines();
            StartCoroutine(Load(url));
        }

        IEnumerator Load(string url)
        {
            WWW www = new WWW(url);
            yield return www;
            // On error the earlier map, size and position stay as they were.
            if (!string.IsNullOrEmpty(www.error))
            {
                InfoPushPanel.Instance.ShowInfo(Language.get("底图加载失败") + ": " + www.error, 3f);
                yield break;
            }
            Texture2D tex = www.texture;
            plane.GetComponent<Renderer>().material.mainTexture = tex;
            pixels = new Vector2(tex.width, tex.height);
            FloorPlan plan = FloorPlan.current;
            float mpp = MetersPerPixel;
            // The saved scale and centre apply only when the plan already holds this url. A new
            // upload gets the default scale, centred on the plan. TryParse sets mpp to 0 when it
            // fails, which is why the next line only reads mpp when saved is true.
            bool saved = plan != null && plan.baseMapUrl == url && float.TryParse(plan.baseMapScale, NumberStyles.Float, CultureInfo.InvariantCulture, out mpp) && mpp > 0f;
            size = pixels * (saved ? mpp : MetersPerPixel);
            Vector3 center = plan != null ? plan.transform.position : Vector3.zero;
            if (saved)
            {
                center = StringConverter.ParseVector3(plan.baseMapCenter, ',');
            }
            // Moves from centre to corner and lifts the map by 0.01. A centre of (10, 0, 5) with a
            // size of 100 x 50 gives (-40, 0.01, -20). Record removes both offsets again.
            BaseMapObject.transform.position = new Vector3(center.x - size.x / 2, center.y + 0.01f, center.z - size.y / 2);
            if (plan != null)
            {
                plan.baseMapUrl = url;
            }
            // Must come before ResizeBaseMap, whose Record does nothing while loaded is false.
            loaded = true;
            ResizeBaseMap(1f);
            BaseMapObject.SetActive(true);
        }

        // the map's size on the ground in metres (x, z)
        public Vector2 GetSize()
        {
            return size;
        }

        // moves the map so that the point offset from the floor plan's origin comes onto the origin
        public void SetPos(Vector3 offsetFromFloorPlan)
        {
            BaseMapObject.transform.position -= new Vector3(offsetFromFloorPlan.x, 0f, offsetFromFloorPlan.z);
            Record();
        }

        // scales the map by the factor about its corner (1 keeps it)
        public void ResizeBaseMap(float scale)
        {
            // Zero or a negative factor keeps the size but still rebuilds the cube and records.
            if (scale > 0f)
            {
                size *= scale;
            }
            // a thin unit cube about its centre
            plane.localScale = new Vector3(size.x, 0.001f, size.y);
            // Offsets the cube by half its size so the map's min corner sits on BaseMapObject.
            plane.localPosition = new Vector3(size.x / 2, 0f, size.y / 2);
            Record();
        }

        /// <summary>
        /// Writes what Load reads back: metres per pixel from the x axis (100 m over 2000 px gives
        /// "0.05"), and the image centre without the 0.01 lift. Both use invariant culture to match
        /// Load's parsing.
        /// </summary>
        void Record()
        {
            FloorPlan plan = FloorPlan.current;
            if (plan == null || !loaded)
            {
                return;
            }
            Vector3 c = BaseMapObject.transform.position + new Vector3(size.x / 2, -0.01f, size.y / 2);
            plan.baseMapScale = (size.x / pixels.x).ToString(CultureInfo.InvariantCulture);
            plan.baseMapCenter = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", c.x, c.y, c.z);
        }

        void EnterSetMapInfo()
        {
            if (!loaded)
            {
                InfoPushPanel.Instance.ShowInfo(Language.get("请先上传底图"), 2f);
                return;
            }
            BaseMapObject.SetActive(true);
            StateManager.Instance.ChangeState("SetMapInfoState");
        }

        void MeasureDistance()
        {
            BaseMapDistance distance = BaseMapDistance.Instance;
            if (!loaded || distance == null)
            {
                InfoPushPanel.Instance.ShowInfo(Language.get("请先上传底图"), 2f);
                return;
            }
            BaseMapObject.SetActive(true);
            // Disabling the component hides the panel's controls while BaseMapDistance is active.
            enabled = false;
            distance.enabled = true;
            distance.Show();
        }
    }
}
