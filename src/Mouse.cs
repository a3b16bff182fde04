// The mouse in the world: where its ray meets a plane, and which object its ray hits on some layers.
using UnityEngine;

namespace Dranonor
{
    public static class Mouse
    {
        /// <summary>
        /// Uses Global.mainCamera when it is set and Camera.main otherwise.
        /// </summary>
        private static Ray MouseRay()
        {
            Camera cam = Global.mainCamera != null ? Global.mainCamera : Camera.main;
            Vector3 mp = Input.mousePosition;
            mp.z = 0f;
            return cam.ScreenPointToRay(mp);
        }

        // the point of the plane under the mouse, or the fallback when the ray misses the plane
        public static Vector3 PickupPoint(Plane plane, Vector3 fallback)
        {
            Ray ray = MouseRay();
            float enter;
            // Plane.Raycast is false when the ray is parallel to the plane or meets it behind the
            // camera; the fallback is returned in those cases.
            return plane.Raycast(ray, out enter) ? ray.GetPoint(enter) : fallback;
        }

        // the object of the collider that the ray through the screen point hits first, or null
        public static GameObject PickupObject(Vector3 screenPos, float maxDistance, int layerMask)
        {
            Camera cam = Global.mainCamera != null ? Global.mainCamera : Camera.main;
            screenPos.z = 0f;
            RaycastHit hit;
            // Only colliders on layerMask within maxDistance count.
            if (Physics.Raycast(cam.ScreenPointToRay(screenPos), out hit, maxDistance, layerMask))
            {
                return hit.collider.gameObject;
            }
            return null;
        }
    }
}
