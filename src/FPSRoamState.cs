/*
 * Lets the user drop a first-person controller onto the floor or ground. Awake loads the
 * controller prefab, hides it, and loads an aim cursor. While not in first person, Update raycasts
 * the pointer against the Floor and Ground layers, and OnGUI shows the aim cursor whenever a spot
 * is found. A left click on such a spot activates the controller yOffset above it and hides the
 * main camera and cursor. Releasing the right button returns to the previous state, and OnDisable
 * restores the camera and cursor.
 */
using UnityEngine;

namespace Dranonor
{

public class FPSRoamState : MonoBehaviour {
    private GameObject fpsObject;
    private Texture2D camTex;
    Vector2 hotPos = Vector3.zero;
	Camera mainCam;
	public float yOffset = 2f;
	bool isFPS = false;
	bool canPutCam = false;
    private void Awake()
    {
        GameObject loadObject = Resources.Load<GameObject>("Prefabs/FPSController");
        if (loadObject == null)
        {
            Debug.Log(" Load FPSController failed!");
            // If the prefab fails to load, fpsObject stays null, and StartFPS and EndFPS skip the
            // camera swap.
            return;
        }
        camTex = Resources.Load<Texture2D>("Cursors/aim");

        if (camTex == null) {
            Debug.Log("fps cam icon load failed");
        } else {
            // The cursor hotspot is the texture centre; a 32x32 texture gives (16,16).
            hotPos = new Vector2((float)camTex.width / 2, (float)camTex.height / 2);
        }
        fpsObject = Instantiate(loadObject) as GameObject;
        fpsObject.SetActive(false);
        mainCam = Camera.main;
    }
    void OnEnable()
    {
        Selector.Instance.enabled = false;
        CtrlHandle.Instance.Show(false);
        Switch3DPanel.Instance.enabled = false;
        isFPS = false;
    }

    void OnDisable()
    {
		Selector.Instance.enabled = true;
        Switch3DPanel.Instance.enabled = true;
        EndFPS();
    }
    private void Update()
    {
        if (!isFPS)
        {
            Vector3 putPos;
            canPutCam =  PickPutPos(out putPos);
            if (Input.GetMouseButtonDown(0))
            {
                if (canPutCam)
                {
                    isFPS = true;
                    StartFPS(putPos);
                }
                else
                {
                    // Logs that no FPS camera can be placed at this position.
                    Debug.Log("此位置无可放置FPS摄像机！");
                }
            }
        }
        if (Input.GetMouseButtonUp(1))
        {
            StateManager.Instance.ChangePrevState();
        }
    }
    void OnGUI()
    {
        if (!isFPS && canPutCam)
        {
            Cursor.SetCursor(camTex, hotPos, CursorMode.Auto);
        }
    }

    /// <summary>
    /// 鼠标点击放置FPS的位置
    /// </summary>
    bool PickPutPos(out Vector3 pos)
    {
        pos = Vector3.zero;
        Ray ray = mainCam.ScreenPointToRay(Input.mousePosition);
        RaycastHit hitinfo;
        if (Physics.Raycast(ray, out hitinfo,Mathf.Infinity, LayerMask.GetMask("Floor","Ground")))
        {
            pos = hitinfo.point;
            return true;
        }
        return false;
    }

    void StartFPS(Vector3 pos)
    {
        if (fpsObject != null)
        {
            fpsObject.SetActive(true);
            mainCam.gameObject.SetActive(false);
            // The controller is lifted yOffset above the hit point (2 by default).
            fpsObject.transform.position = pos + new Vector3(0, yOffset, 0);
            Cursor.visible = false; 
        }
        
    }

    void EndFPS()
    {
        // The cameras are swapped back only if first person was started; the cursor is restored in
        // every case. isFPS is reset in OnEnable, not here.
        if (fpsObject != null && isFPS)
        {
            fpsObject.SetActive(false);
            mainCam.gameObject.SetActive(true);
        }
        Cursor.visible = true;
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
    }
}
}
