// Snapping of the editing states: the wall or wall corner of the current floor plan near a point.
using UnityEngine;

namespace Dranonor
{
    public static class AdsorbManager_Ex
    {
        private const float AdsorbPixels = 12f;

        // The snap distance in world units: some pixels of an orthographic view, 0.3 m in perspective.
        public static float AdsorbDistance
        {
            get
            {
                Camera cam = Global.mainCamera != null ? Global.mainCamera : Camera.main;
                if (cam != null && cam.orthographic)
                {
                    // Converts a fixed on-screen radius into world units. For example, an
                    // orthographic size of 5 on a 1000-pixel-high screen gives 10 / 1000 * 12 =
                    // 0.12. Mathf.Max keeps a zero screen height from dividing by zero.
                    return cam.orthographicSize * 2f / Mathf.Max(1, Screen.height) * AdsorbPixels;
                }
                return 0.3f;
            }
        }

        public static T GetAdsorbObj<T>(Vector3 pos) where T : BaseObject
        {
            return GetAdsorbObj<T>(pos, null);
        }

        // T is Wall or WallCorner: the nearest pickable, shown one within the snap distance; the current one
        // stays while the point is still within one and a half of that distance.
        public static T GetAdsorbObj<T>(Vector3 pos, T current) where T : BaseObject
        {
            FloorPlan plan = FloorPlan.current;
            if (plan == null)
            {
                return null;
            }
            float limit = AdsorbDistance;
            // The current object is kept within 1.5 times the snap distance, so a point near the
            // edge does not switch back and forth between two neighbours.
            if (current != null && Usable(current) && DistanceTo(current, pos) <= limit * 1.5f)
            {
                return current;
            }
            T best = null;
            // Starting bestDist at the limit means nothing beyond the snap distance is ever
            // picked.
            float bestDist = limit;
            if (typeof(T) == typeof(WallCorner))
            {
                foreach (WallCorner c in plan.cornerList)
                {
                    Consider(c, pos, ref best, ref bestDist);
                }
            }
            else if (typeof(Wall).IsAssignableFrom(typeof(T)))
            {
                foreach (Wall w in plan.wallList)
                {
                    Consider(w, pos, ref best, ref bestDist);
                }
            }
            return best;
        }

        private static void Consider<T>(BaseObject obj, Vector3 pos, ref T best, ref float bestDist) where T : BaseObject
        {
            T t = obj as T;
            if (t == null || !Usable(t))
            {
                return;
            }
            float d = DistanceTo(t, pos);
            // The test is <=, so on equal distances the later object in the list wins.
            if (d <= bestDist)
            {
                best = t;
                bestDist = d;
            }
        }

        private static bool Usable(BaseObject obj)
        {
            return obj != null && obj.PickEnabled && obj.IsShown && obj.gameObject.activeInHierarchy;
        }

        // distance on the floor plane: to a corner's point, or to a wall's side (its centre line less half its thickness)
        private static float DistanceTo(BaseObject obj, Vector3 pos)
        {
            Wall wall = obj as Wall;
            // Anything that is not a Wall is cast to WallCorner, so other types throw here.
            Vector3 p = wall != null ? wall.Project(pos) : ((WallCorner)obj).Position;
            Vector2 d = new Vector2(p.x - pos.x, p.z - pos.z);
            // The result is clamped at 0, so any point inside the wall's thickness counts as
            // distance 0. For example, thickness 0.2 and 0.25 from the centre line gives 0.15.
            return wall != null ? Mathf.Max(0f, d.magnitude - wall.Thick * 0.5f) : d.magnitude;
        }
    }
}
