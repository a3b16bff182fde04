// The way points of the scene (a scene object): their body and preview prefabs, the list of all way points and their names.
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor
{
    public class WayPointManager : MonoBehaviour
    {
        public static WayPointManager Instance { get; private set; }

        // the body each WayPoint instantiates (its collider on layer "WayPoint")
        public GameObject wayPointPrefab;
        // the point that follows the mouse in EditWayPointState (a WayPoint with a LineRenderer)
        public GameObject wayPointPreviewPrefab;

        public List<WayPoint> wayPoints = new List<WayPoint>();

        void Awake()
        {
            // The last WayPointManager to wake becomes Instance.
            Instance = this;
            // Prefabs assigned in the inspector take precedence over the Resources fallback.
            if (wayPointPrefab == null)
            {
                wayPointPrefab = Resources.Load<GameObject>("Prefabs/WayPoint");
            }
            if (wayPointPreviewPrefab == null)
            {
                wayPointPreviewPrefab = Resources.Load<GameObject>("Prefabs/WayPointPreview");
            }
        }

        // "路径点" and the first number no way point has yet
        public string DefWayPointName
        {
            get
            {
                string prefix = Language.get("路径点");
                // Starts at count + 1 and climbs until the name is unused. With three points named
                // prefix1, prefix2 and prefix4, it tries 4, which is taken, then returns prefix5.
                int n = wayPoints.Count + 1;
                while (CheckSameName(prefix + n))
                {
                    n++;
                }
                return prefix + n;
            }
        }

        public void ShowWayPoint(bool show)
        {
            for (int i = 0; i < wayPoints.Count; i++)
            {
                // Destroyed entries compare equal to null in Unity and are skipped.
                if (wayPoints[i] != null)
                {
                    wayPoints[i].Show(show);
                }
            }
        }

        public bool CheckSameName(string name)
        {
            for (int i = 0; i < wayPoints.Count; i++)
            {
                if (wayPoints[i] != null && wayPoints[i].name == name)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
