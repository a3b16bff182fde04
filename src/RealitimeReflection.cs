/*
 * Keeps the attached reflection probe on the main camera's position with a fixed 300-unit box and
 * re-renders it every frame.
 */
using UnityEngine;

public class RealtimeReflection:MonoBehaviour
{
    private ReflectionProbe probe;
    private Camera cam;
    void Awake()
    {
        probe = gameObject.GetComponent<ReflectionProbe>();
        probe.size = new Vector3(300.0f, 300.0f, 300.0f);

        cam = Camera.main;
    }

    void Update()
    {
        probe.transform.position = cam.transform.position;
        probe.RenderProbe();
    }
}
