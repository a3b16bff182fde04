/*
 * Places a small secondary camera in a fixed-size square near the top right of the screen, or just
 * left of CatalogPanel while that panel is active. The camera copies the main camera's rotation
 * each frame, so the axis model it sees shows the current view direction. Only one of two axis
 * models is active at a time, chosen from Switch3DPanel's toggle, and it is kept at the centre of
 * the small view, distance units ahead. Disabling the component also deactivates that camera.
 */
using UnityEngine;
namespace  Dranonor
{
public class Compass : MonoBehaviour {

    public Camera cam;
    public Camera mainCam;
    public Transform axis;
    public Transform _2D;
    public Transform _3D;
    public float distance = 30;
    /// <summary>
    /// Side of the square viewport, in pixels.
    /// </summary>
    int width = 110;
    public int posY = 170;

    public static Compass Instance
    { 
        get; private set; 
    }
    void Awake()
    {
        mainCam = Camera.main;
        Instance = this;
    }
	// Use this for initialization
	void Start () {
        // The offset is 215 while editing and 180 otherwise, measured down from the top because
        // pixelRect y counts from the bottom.
        posY = 215;
        axis = _2D;
        _2D.gameObject.SetActive(true);
        _3D.gameObject.SetActive(false);
        if (!BaseApp.Instance.IsEditing)
        {
            posY = 180;
        }
        // Example: on 1920x1080 with posY 215, x = 1920 - 110 + 10 = 1820 and y = 865, so the
        // 110-pixel square runs 10 pixels past the right edge.
        cam.pixelRect = new Rect((Screen.width - width + 10), (Screen.height - posY), width, width);
        Show(false);
    }

    public void Show(bool show)
    { 
        // Changing enabled triggers OnEnable or OnDisable, which switch the camera object on or
        // off.
        enabled = show;
        if (enabled)
        {
            ResetViewport();
        }
    }
    void OnEnable()
    {
        ResetViewport();

        cam.gameObject.SetActive(true);
    }
    void OnDisable()
    {
        cam.gameObject.SetActive(false);
    }
    void ResetViewport()
    {
        Rect rc;
        if (CatalogPanel.Instance != null && CatalogPanel.Instance.gameObject.activeSelf)
        {
            rc = new Rect(CatalogPanel.Instance.PanelRect.x - width + 10 , (Screen.height - posY), width, width);
        }
        else
        {
            rc = new Rect((Screen.width - width + 10), (Screen.height - posY), width, width);
        }
        cam.pixelRect = rc;
    }
    void Update()
    {
        // Recomputed every frame so the viewport follows screen resizes and the catalog panel
        // opening or closing.
        this.ResetViewport();
    }
	void LateUpdate () {
        // Done in LateUpdate so the rotation copied is the main camera's rotation for this frame.
        cam.transform.rotation = mainCam.transform.rotation;
        Vector3 pos = cam.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, distance));

        // The models are swapped only when the wanted one is not current, so SetActive runs once
        // per switch.
        if (Switch3DPanel.Instance.Toggle3D && axis != _2D)
        {
            axis = _2D;
            _2D.gameObject.SetActive(true);
            _3D.gameObject.SetActive(false);

        }
        else if (!Switch3DPanel.Instance.Toggle3D && axis != _3D)
        {
            axis = _3D;
            _3D.gameObject.SetActive(true);
            _2D.gameObject.SetActive(false);
        }
        axis.transform.position = pos;

	}
}
}
