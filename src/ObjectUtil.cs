/*
 * Helpers for groups of GameObjects. They compute world bounds by merging the bounds of renderers
 * or colliders, take the mean position of a list, shift a list by an offset, and build a flat unit
 * quad mesh. Each bounds method merges through Encapsulate, which takes the first bounds as it is
 * and grows from there. The collider version falls back to the renderer version, and that one
 * falls back to the object's position with zero size.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor
{
    public static class ObjectUtil
    {
        public static void SetLayerRecursively(this GameObject go, string layer)
        {
            GameObjectUtil.SetLayerRecursively(go, layer);
        }

        /// <summary>
        /// The first bounds replaces total instead of being merged into it, so the seed is left
        /// out: with a pivot at x 5 and renderers spanning x 10 to 12, the result spans 10 to 12,
        /// not 5 to 12.
        /// </summary>
        private static void Encapsulate(ref Bounds total, ref bool has, Bounds b)
        {
            if (has)
            {
                total.Encapsulate(b);
            }
            else
            {
                total = b;
                has = true;
            }
        }

        // World bounds of the renderers under the object (all of a loaded prefab's, which sits outside the scene, inactive);
        // its position with no size when it has none.
        public static Bounds CalculateBounds(this GameObject go)
        {
            // A null object gives a default Bounds at the origin with zero size.
            return go == null ? new Bounds() : CalculateBounds(go.transform);
        }

        public static Bounds CalculateBounds(this Transform t)
        {
            if (t == null)
            {
                return new Bounds();
            }
            Bounds total = new Bounds(t.position, Vector3.zero);
            bool has = false;
            // Inactive children are included only when the object itself is inactive in the
            // hierarchy; for an active object, renderers under inactive children are skipped.
            foreach (Renderer r in t.GetComponentsInChildren<Renderer>(!t.gameObject.activeInHierarchy))
            {
                Encapsulate(ref total, ref has, r.bounds);
            }
            return total;
        }

        public static Bounds CalculateBounds(List<GameObject> list)
        {
            // The list must not be null; with no non-null items the result is a zero-size Bounds
            // at the origin.
            Bounds total = new Bounds();
            bool has = false;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] != null)
                {
                    // An item with no renderers still adds its own position as a point, so it
                    // widens the union.
                    Encapsulate(ref total, ref has, CalculateBounds(list[i]));
                }
            }
            return total;
        }

        // World bounds of the colliders under the transform, else of its renderers.
        public static Bounds CalculateColliderBounds(this Transform t)
        {
            // Unlike CalculateBounds, this needs a non-null transform.
            Bounds total = new Bounds(t.position, Vector3.zero);
            bool has = false;
            foreach (Collider c in t.GetComponentsInChildren<Collider>())
            {
                Encapsulate(ref total, ref has, c.bounds);
            }
            // With no colliders under the transform, renderer bounds are used, and with no
            // renderers the result is the transform's position.
            return has ? total : CalculateBounds(t);
        }

        // The mean position of the objects.
        public static Vector3 CalculateObjectsCenter(List<GameObject> list)
        {
            Vector3 sum = Vector3.zero;
            int n = 0;
            for (int i = 0; list != null && i < list.Count; i++)
            {
                if (list[i] != null)
                {
                    sum += list[i].transform.position;
                    n++;
                }
            }
            // For example, positions (0,0,0) and (2,0,4) give (1,0,2); a null or empty list, or
            // one with only nulls, gives Vector3.zero.
            return n > 0 ? sum / n : Vector3.zero;
        }

        public static Vector3 CalculateObjectsCenter(List<BaseObject> list)
        {
            List<GameObject> gos = new List<GameObject>();
            for (int i = 0; list != null && i < list.Count; i++)
            {
                if (list[i] != null)
                {
                    gos.Add(list[i].gameObject);
                }
            }
            return CalculateObjectsCenter(gos);
        }

        public static void MoveObjects(List<GameObject> list, Vector3 move)
        {
            // Each transform moves separately, so a list that holds both a parent and its child
            // moves the child twice.
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] != null)
                {
                    list[i].transform.position += move;
                }
            }
        }

        // A unit quad on XZ (the floor plan's placing plane), with a MeshRenderer and no collider.
        public static GameObject CreateWirePlane()
        {
            Mesh mesh = new Mesh();
            mesh.name = "WirePlane";
            // Corners at plus or minus 0.5 on X and Z with y 0 make a 1 by 1 quad centred on the
            // pivot; scale the transform to size it.
            mesh.vertices = new Vector3[]
            {
                new Vector3(-0.5f, 0, -0.5f), new Vector3(-0.5f, 0, 0.5f), new Vector3(0.5f, 0, 0.5f), new Vector3(0.5f, 0, -0.5f)
            };
            mesh.uv = new Vector2[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };
            // Seen from +Y these triangles wind clockwise, so the front face and the recalculated
            // normals point up.
            mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            GameObject go = new GameObject("WirePlane");
            go.AddComponent<MeshFilter>().mesh = mesh;
            // No material is assigned here.
            go.AddComponent<MeshRenderer>();
            return go;
        }
    }
}
