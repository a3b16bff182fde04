/*
 * Counts frames and, once more than a second of real time has passed, shows the average frame time
 * and frame rate in a GUIText it creates on first use, then restarts the count. The display object
 * is hidden and not saved, and it is destroyed when the component is disabled.
 */
using UnityEngine;

public class ShowFPS : MonoBehaviour
{
    double updateInterval = 1.0F;
    double lastInterval;
    int frames = 0;
    private GUIText gui = null;

    void Start()
    {
        lastInterval = Time.realtimeSinceStartup;
        frames = 0;
    }

    void OnDisable()
    {
        if (gui)
        {
            Object.DestroyImmediate(gui.gameObject);
        }
    }

    void Update()
    {
        ++frames;
        double timeNow = Time.realtimeSinceStartup;
        if (timeNow > lastInterval + updateInterval)
        {
            if (!gui)
            {
                GameObject go = new GameObject("FPS Display");
                go.AddComponent<GUIText>();
                go.hideFlags = HideFlags.HideAndDontSave;
                go.transform.position = new Vector3(0f, 0f, 0f);
                gui = go.GetComponent<GUIText>();
                gui.pixelOffset = new Vector2(5f, 55f);
            }

            // 75 frames over 1.25 s give 60 FPS and 16.7 ms. The Max keeps a 0 fps reading from
            // dividing by zero.
            float fps = (float)(frames / (timeNow - lastInterval));
            float ms = 1000f / Mathf.Max(fps, 0.00001f);
            gui.text = ms.ToString("f1") + "ms " + fps.ToString("f2") + "FPS";
            frames = 0;
            lastInterval = timeNow;
        }
    }
}
