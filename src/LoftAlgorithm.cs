/*
 * Builds a Unity mesh by sweeping a 2D cross-section along a 3D path, optionally rounding the
 * path's corners with arcs and closing open ends with triangulated caps. extruder cleans the path
 * and lets AddChamferPoints insert arc points. It then walks the path one point at a time: the
 * first ring is the shape rotated to face the first segment, and each later ring is the previous
 * ring slid along the incoming segment onto a plane at the next path point. Interior points get a
 * second, coincident ring so normals and UVs can differ on each side of a joint. The point helpers
 * wrap or clamp indices for closed and open sequences, and the x-z segment helpers feed the
 * ear-clipping Triangulation used for caps. Results are written straight into the passed mesh as
 * one body submesh, or three when capped.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Dranonor
{
    /// <summary>
    /// 参考网址1:http://wiki.unity3d.com/index.php?title=Triangulator
    /// 参考网址2:http://answers.unity3d.com/questions/1221020/procedurally-generating-a-3d-extrusion-of-a-2d-pol.html
    /// 参考网址3:http://wiki.unity3d.com/index.php?title=Mesh_Extrusion
    /// </summary>
    public class LoftAlgorithm
    {
        #region point
        /// <summary>
        /// Number of segments in a point sequence: n-1 for an open run, n for a closed loop because
        /// the last point links back to the first; e.g. 4 points give 3 or 4.
        /// </summary>
        private static int getSegCount(Vector3[] mPoints, bool isClosed)
        {
            return mPoints.Length - 1 + (isClosed ? 1 : 0);
        }

        /// <summary>
        /// Sums the length of every segment, adding the closing edge from the last point back to
        /// the first when the loop is closed.
        /// </summary>
        private static float getTotalLength(Vector3[] mPoints, bool isClosed)
        {
            float result = 0;

            for (int i = 0; i < (mPoints.Length - 1); i++)
            {
                result += (mPoints[i + 1] - mPoints[i]).magnitude;
            }
            if (isClosed)
            {
                result += (mPoints[mPoints.Length - 1] - mPoints[0]).magnitude;
            }

            return result;
        }
        /// <summary>
        /// Same counting rule as the Vector3 overload, applied to the 2D cross-section.
        /// </summary>
        private static int getSegCount(Vector2[] mPoints, bool isClosed)
        {
            return mPoints.Length - 1 + (isClosed ? 1 : 0);
        }

        /// <summary>
        /// 2D version of the summed segment length.
        /// </summary>
        private static float getTotalLength(Vector2[] mPoints, bool isClosed)
        {
            float result = 0;

            for (int i = 0; i < (mPoints.Length - 1); i++)
            {
                result += (mPoints[i + 1] - mPoints[i]).magnitude;
            }
            if (isClosed)
            {
                result += (mPoints[mPoints.Length - 1] - mPoints[0]).magnitude;
            }

            return result;
        }

        /// <summary>
        /// Index lookup that wraps for closed sequences and clamps to the ends for open ones, so
        /// callers can ask for i-1 or i+1 past either end; e.g. with 5 points, i = 5 gives point 0
        /// when closed and point 4 when open.
        /// </summary>
        private static Vector3 getPoint(Vector3[] mPoints, int i, bool isClosed)
        {
            if (isClosed)
            {
                return mPoints[modulo(i, mPoints.Length)];
            }
            else
            {
                return mPoints[cap(i, 0, mPoints.Length - 1)];
            }
        }

        private static Vector2 getPoint(Vector2[] mPoints, int i, bool isClosed)
        {
            if (isClosed)
            {
                return mPoints[modulo(i, mPoints.Length)];
            }
            else
            {
                return mPoints[cap(i, 0, mPoints.Length - 1)];
            }
        }

        /// <summary>
        /// Wraps an index into 0..cap-1. Callers in this class pass values no lower than -1; for n
        /// = -1 the negative branch gives cap - 1 - 0, the last index.
        /// </summary>
        private static int modulo(int n, int cap)
        {
            if (n >= 0)
            {
                return n % cap;
            }
            else
            {
                return cap - 1 - (1 + n) % cap;
            }
        }

        /// <summary>
        /// Clamps n into the range min..max, applying the upper bound first.
        /// </summary>
        private static int cap(int n, int min, int max)
        {
            int c = (n > max) ? max : n;
            return (c > min) ? c : min;
        }

        /// <summary>
        /// Unit direction of the segment leaving point i. At the last point of an open path there
        /// is no outgoing segment, so the incoming one is reused; when closed, index i+1 wraps to
        /// the start.
        /// </summary>
        private static Vector3 getDirectionAfter(Vector3[] mPoints, int i, bool isClosed)
        {
            if (!isClosed && i == mPoints.Length - 1 && i > 0)
            {
                return (mPoints[i] - mPoints[i - 1]).normalized;
            }
            else
            {
                return (getPoint(mPoints, i + 1, isClosed) - getPoint(mPoints, i, isClosed)).normalized;
            }
        }

        /// <summary>
        /// Unit direction of the segment arriving at point i. At the first point of an open path
        /// the first segment is reused; when closed, i-1 wraps to the last point. Open sequences
        /// need at least two points here.
        /// </summary>
        private static Vector3 getDirectionBefore(Vector3[] mPoints, int i, bool isClosed)
        {
            if (!isClosed && i == 0)
            {
                return (mPoints[1] - mPoints[0]).normalized;
            }
            else
            {
                return (getPoint(mPoints, i, isClosed) - getPoint(mPoints, i - 1, isClosed)).normalized;
            }
        }

        /// <summary>
        /// 2D counterparts of the two direction helpers above, with the same end-point rules.
        /// </summary>
        private static Vector2 getDirectionAfter(Vector2[] mPoints, int i, bool isClosed)
        {
            if (!isClosed && i == mPoints.Length - 1 && i > 0)
            {
                return (mPoints[i] - mPoints[i - 1]).normalized;
            }
            else
            {
                return (getPoint(mPoints, i + 1, isClosed) - getPoint(mPoints, i, isClosed)).normalized;
            }
        }

        private static Vector2 getDirectionBefore(Vector2[] mPoints, int i, bool isClosed)
        {
            if (!isClosed && i == 0)
            {
                return (mPoints[1] - mPoints[0]).normalized;
            }
            else
            {
                return (getPoint(mPoints, i, isClosed) - getPoint(mPoints, i - 1, isClosed)).normalized;
            }
        }
        #endregion

        #region extruder
        /// <summary>
        /// 平面多边形的面积，假设x-z平面
        /// </summary>
        private static float area_of_polygon(Vector3[] polygon)
        {
            int i;
            float area;
            int len = polygon.Length;

            // Fewer than three points enclose nothing, so the area is 0.
            if (len < 3)
                return 0.0f;

            // Signed shoelace area over x and z: each point's z times the x difference of its two
            // neighbours, halved; the sign follows the winding. For the (x,z) triangle
            // (0,0),(1,0),(0,1) only the last term is non-zero, 1·(1-0), giving 0.5.
            area = polygon[0].z * (polygon[len - 1].x - polygon[1].x);

            for (i = 1; i < len; ++i) area += polygon[i].z * (polygon[i - 1].x - polygon[(i + 1) % len].x);

            return (area / 2.0f);
        }


        /// <summary>
        /// 2D cross product of (sp - op) and (ep - op) in the x-z plane; its sign tells on which
        /// side of the line through op and sp the point ep lies, and zero means the three are
        /// collinear.
        /// </summary>
        private static float multiply(Vector3 sp, Vector3 ep, Vector3 op)
        {
            return ((sp.x - op.x) * (ep.z - op.z) - (ep.x - op.x) * (sp.z - op.z));
        }
        /* 按逆时针顺序判断点q是否被n边形polygon包含，是则返回true，否则返回false */
        /*************************************

        **  Pre:  多边形polygon按逆时针顺序存储各个顶点

        **  Post: 如果点q被polygon包含, 则返回true, 否则, 返回false

        *************************************/
        private static bool InsideConvexPolygon(Vector3[] polygon, Vector3 q)
        {
            Vector3 center;
            center = new Vector3();
            int n = polygon.Length;

            center.x = 0;
            center.y = 0;
            center.z = 0;
            // Only x and z are averaged, since every test here works in the x-z plane.
            for (int i = 0; i < n; i++)
            {
                center.x += polygon[i].x;
                center.z += polygon[i].z;
            }
            center.x = center.x / n;
            center.z = center.z / n;
            // For each edge, q must lie on the same side as the centroid. A product of zero (q on
            // an edge line) counts as inside, so boundary points are not excluded; because the
            // reference is the centroid, winding does not change the result for a convex polygon.
            for (int i = 0; i < n; i++)
            {
                if ((multiply(center, polygon[i], polygon[(i + 1) % n]) * multiply(q, polygon[i], polygon[(i + 1) % n]) < 0))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Stricter segment test: the segments must cross, and no endpoint of either may lie on the
        /// other, so segments that only touch or share an endpoint do not count. Triangulation uses
        /// it so a new diagonal may meet existing edges at vertices but not cut through them.
        /// </summary>
        private static bool intersect_A(Vector3 u_s, Vector3 u_e, Vector3 v_s, Vector3 v_e)
        {
            return (((intersect(u_s, u_e, v_s, v_e)) && (!online(u_s, u_e, v_s)) && (!online(u_s, u_e, v_e)) && (!online(v_s, v_e, u_e)) && (!online(v_s, v_e, u_s))));
        }


        /// <summary>
        /// True when p is exactly collinear with the segment (the cross product is compared to 0
        /// with no tolerance) and lies within its bounding box in x and z.
        /// </summary>
        private static bool online(Vector3 l_s, Vector3 l_e, Vector3 p)
        {
            return ((multiply(l_e, p, l_s) == 0) && (((p.x - l_s.x) * (p.x - l_e.x) <= 0) && ((p.z - l_s.z) * (p.z - l_e.z) <= 0)));
        }

        /// <summary>
        /// Two-step segment test in x-z: the bounding boxes must overlap, then the endpoints of
        /// each segment must not lie strictly on the same side of the other; the &gt;= comparisons
        /// let touching or collinear-overlapping segments count.
        /// </summary>
        private static bool intersect(Vector3 u_s, Vector3 u_e, Vector3 v_s, Vector3 v_e)
        {
            return ((System.Math.Max(u_s.x, u_e.x) >= System.Math.Min(v_s.x, v_e.x)) && (System.Math.Max(v_s.x, v_e.x) >= System.Math.Min(u_s.x, u_e.x))
                && (System.Math.Max(u_s.z, u_e.z) >= System.Math.Min(v_s.z, v_e.z)) && (System.Math.Max(v_s.z, v_e.z) >= System.Math.Min(u_s.z, u_e.z))
                && (multiply(v_s, u_e, u_s) * multiply(u_e, v_e, u_s) >= 0) && (multiply(u_s, v_e, v_s) * multiply(v_e, u_e, v_s) >= 0));
        }

        /// <summary>
        /// Recursive ear clipping over a polygon stored as successor lists: o_i_index_l[k] holds
        /// the vertex that follows k along the current boundary. It looks for a corner i → v → b
        /// whose triangle has the winding sign of the remaining area, contains no other active
        /// vertex, and whose new edge i → b crosses no boundary edge. It then writes triangle b, v,
        /// i into tri at n_i, rewires the lists so v drops out, subtracts the triangle's area and
        /// recurses, stopping when the area reaches zero or below or no corner qualifies.
        /// </summary>
        private static void Triangulation(List<Vector3> vertex_list, float area, List<List<int>> o_i_index_l, ref int[] tri, int n_i)
        {
            // A zero or negative total area ends the work at once, so a polygon whose shoelace
            // area is not positive leaves tri as it was passed in.
            if (area <= 0)
            {
                return;
            }

            for (int index_m = 0; index_m < o_i_index_l.Count; index_m++)
            {
                // The loops start at a list's owner i, take its successor index_v, then index_v's
                // successor index_b, forming the candidate corner.
                for (int i = index_m, i_len = 0; i_len < o_i_index_l[i].Count; i_len++)
                {
                    for (int index_v = o_i_index_l[i][i_len], v_len = 0; v_len < o_i_index_l[index_v].Count; v_len++)
                    {
                        int index_b = o_i_index_l[index_v][v_len];
                        Vector3[] triangle_b = new Vector3[3];
                        triangle_b[0] = vertex_list[i];
                        triangle_b[1] = vertex_list[index_v];
                        triangle_b[2] = vertex_list[index_b];
                        float area_b = area_of_polygon(triangle_b);
                        // The corner must turn the same way as the whole polygon; a reflex corner
                        // has an area of opposite sign and is skipped.
                        bool v_b = ((area_b * area) > 0);
                        if (v_b)
                        {
                            // Any remaining vertex (one whose list is not empty) inside the
                            // candidate triangle rules it out. Vertices are compared by position
                            // with Unity's approximate Vector3 equality, so points at a corner's
                            // position are ignored.
                            for (int j = 0; j < o_i_index_l.Count; j++)
                            {
                                if (o_i_index_l[j].Count > 0)
                                {
                                    int index_j = j;
                                    if (vertex_list[index_j] != vertex_list[i] && vertex_list[index_j] != vertex_list[index_v] && vertex_list[index_j] != vertex_list[index_b])
                                    {
                                        Vector3 point = vertex_list[index_j];
                                        if (InsideConvexPolygon(triangle_b, point))
                                        {
                                            v_b = false;
                                            break;
                                        }
                                    }
                                }

                            }
                        }
                        if (v_b)
                        {
                            // The new diagonal from i to index_b must not properly cross any
                            // boundary edge; edges meeting it only at endpoints are allowed by
                            // intersect_A.
                            for (int n = 0; n < o_i_index_l.Count; n++)
                            {
                                for (int m = 0; m < o_i_index_l[n].Count; m++)
                                {
                                    int index_n = n;
                                    int index_m2 = o_i_index_l[n][m];
                                    if (intersect_A(triangle_b[0], triangle_b[2], vertex_list[index_n], vertex_list[index_m2]))
                                    {
                                        v_b = false;
                                        break;
                                    }
                                }
                            }
                        }
                        if (v_b)
                        {
                            // Rejects the corner when the reverse chain b → v → i already exists
                            // in the lists.
                            for (int i2 = 0; i2 < o_i_index_l.Count; i2++)
                            {
                                for (int i2_len = i2, v2_len = 0; v2_len < o_i_index_l[i2_len].Count; v2_len++)
                                {
                                    for (int index_v2 = o_i_index_l[i2_len][v2_len], v2_len2 = 0; v2_len2 < o_i_index_l[index_v2].Count; v2_len2++)
                                    {
                                        int index_b2 = o_i_index_l[index_v2][v2_len2];
                                        if (triangle_b[0] == vertex_list[index_b2] && triangle_b[1] == vertex_list[index_v2] && triangle_b[2] == vertex_list[i2_len])
                                        {
                                            v_b = false;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        if (v_b)
                        {
                            // Rewire: i now points to b instead of v, and v's link to b is
                            // removed. Each list starts with one successor and an accepted corner
                            // keeps i at one, so v's list becomes empty and v leaves every later
                            // test.
                            o_i_index_l[i].RemoveAt(i_len);
                            o_i_index_l[i].Add(index_b);
                            o_i_index_l[index_v].RemoveAt(v_len);
                            tri[n_i++] = index_b;
                            tri[n_i++] = index_v;
                            tri[n_i++] = i;

                            // The clipped area is taken from the remainder before recursing, and
                            // the method returns right after so the outer loops never continue
                            // over lists that were just changed. Example: a unit square yields two
                            // triangles of 0.5, and the remainder reaches 0 after the second.
                            area -= area_b;
                            Triangulation(vertex_list, area, o_i_index_l, ref tri, n_i);
                            return;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Chooses how the body's u coordinate is measured: Chamfer uses the centreline distance
        /// along the path, shared by a whole ring; NoChamfer uses each ring vertex's own travelled
        /// distance. NoChamfer is the first member, value 0, which extruder compares against.
        /// </summary>
        enum LoftTextureMode
        {
            NoChamfer,
            Chamfer,
        }
        /// <summary>
        /// 添加圆角化点
        /// </summary>
        private static Vector3[] AddChamferPoints(Vector3[] path, bool isClosed, float radius, int segmentsAll)
        {
            List<Vector3> list = new List<Vector3>();
            for (int i = 0; i < path.Length; i++)
            {
                // Both vectors point away from point i: directionBefore back along the incoming
                // leg, directionAfter along the outgoing one.
                Vector3 directionBefore = -getDirectionBefore(path, i, isClosed);
                Vector3 directionAfter = getDirectionAfter(path, i, isClosed);
                //重合
                if (directionAfter == (-directionBefore))
                {
                    list.Add(path[i]);
                    continue;
                }
                // The two ends of an open path have no corner to round and are kept unchanged.
                if (!isClosed)
                {
                    if (i == 0 || i == path.Length - 1)
                    {
                        list.Add(path[i]);
                        continue;
                    }
                }
                // crossNormalize is the axis perpendicular to both legs that the arc turns about,
                // and dirNormalize bisects the corner, pointing between the legs.
                Vector3 crossNormalize = Vector3.Cross(directionAfter, directionBefore);
                Vector3 dirNormalize = (directionBefore + directionAfter).normalized;
                // angle is half the opening angle between the legs. A circle of radius r touching
                // both legs has its centre on the bisector at r / sin(angle) from the corner; for
                // a 90° corner the half angle is 45° and, with r = 1, that is about 1.414.
                float angle = Vector3.Angle(dirNormalize, directionAfter);
                Vector3 center = path[i] + dirNormalize * radius / Mathf.Sin(angle * Mathf.Deg2Rad);
                Vector3 radiusVec = radius * dirNormalize;
                // The radius vector along the bisector is turned by 90° plus the half angle about
                // the corner axis to give the first arc point, measured from the centre.
                radiusVec = Quaternion.AngleAxis(90 + angle, crossNormalize) * radiusVec;
                // The arc spans 180° minus the opening angle, i.e. the path's turning angle. With
                // segmentsAll = 16 a 90° corner gets (int)(90·16/360) = 4 steps of 22.5°, adding 5
                // points including the first; the int cast drops any fraction.
                angle = 180 - angle * 2;
                int segmentsNum = (int)(angle * segmentsAll / 360);
                float smoothAngle = angle / segmentsNum;
                list.Add(center + radiusVec);
                for (int j = 0; j < segmentsNum; j++)
                {
                    radiusVec = Quaternion.AngleAxis(smoothAngle, crossNormalize) * radiusVec;
                    list.Add(center + radiusVec);
                }
            }
            return list.ToArray();
        }
        /// <summary>
        /// extuder
        /// </summary>
        public static void extuder(
            ref Mesh mesh,
            List<Vector2> shapeToExtrude,
            List<Vector3> mExtrusionPath,
            bool isClosedShape,
            bool isClosedPath,
            bool isFlipNormal,
            bool isCapped,
            int indexMaterialBody,
            int indexMaterialCapBegin,
            int indexMaterialCapEnd,
            float texSizeBody_u,
            float texSizeBody_v,
            float texSizeCapBegin_u,
            float texSizeCapBegin_v,
            float texSizeCapEnd_u,
            float texSizeCapEnd_v,
            bool isUsingChamfer,
            float chamferRadius,
            int chamferSegmentsNum)
        {
            // List overload: copies both lists to arrays and forwards every other argument
            // unchanged to extruder.
            extruder(
                ref mesh,
                shapeToExtrude.ToArray(),
                mExtrusionPath.ToArray(),
                isClosedShape,
                isClosedPath,
                isFlipNormal,
                isCapped,
                indexMaterialBody,
                indexMaterialCapBegin,
                indexMaterialCapEnd,
                texSizeBody_u,
                texSizeBody_v,
                texSizeCapBegin_u,
                texSizeCapBegin_v,
                texSizeCapEnd_u,
                texSizeCapEnd_v,
                isUsingChamfer,
                chamferRadius,
                chamferSegmentsNum);
        }
        /// <summary>
        /// extuder
        /// </summary>
        public static void extruder(
            ref Mesh mesh,
            Vector2[] shapeToExtrude,
            Vector3[] mExtrusionPath,
            bool isClosedShape,
            bool isClosedPath,
            bool isFlipNormal,
            bool isCapped,
            int indexMaterialBody,
            int indexMaterialCapBegin,
            int indexMaterialCapEnd,
            float texSizeBody_u,
            float texSizeBody_v,
            float texSizeCapBegin_u,
            float texSizeCapBegin_v,
            float texSizeCapEnd_u,
            float texSizeCapEnd_v,
            bool isUsingChamfer,
            float chamferRadius,
            int chamferSegmentsNum)
        {
            // Consecutive repeated path points are dropped first (by Unity's approximate Vector3
            // equality), since a zero-length segment gives a zero direction, which the rotation
            // and plane projections below cannot use.
            List<Vector3> tmpList = new List<Vector3>();
            for (int i = 0; i < mExtrusionPath.Length; i++)
            {
                if (tmpList.Count > 0 && tmpList[tmpList.Count - 1] == mExtrusionPath[i])
                {
                    continue;
                }
                tmpList.Add(mExtrusionPath[i]);
            }
            mExtrusionPath = tmpList.ToArray();
            // Arc rounding is applied only when requested and when both the radius and the segment
            // count are positive; otherwise the path is used as given and u follows the per-vertex
            // distance mode.
            LoftTextureMode UV_FLAG = LoftTextureMode.NoChamfer;
            if (isUsingChamfer)
            {
                UV_FLAG = LoftTextureMode.Chamfer;
            }
            if (chamferRadius <= 0.0f || chamferSegmentsNum <= 0)
            {
                UV_FLAG = LoftTextureMode.NoChamfer;
            }

            if (UV_FLAG == LoftTextureMode.Chamfer)
            {
                mExtrusionPath = AddChamferPoints(mExtrusionPath, isClosedPath, chamferRadius, chamferSegmentsNum);
            }
            // Deduplicated again because neighbouring arc points, or an arc point and an unchanged
            // path point, can coincide.
            tmpList = new List<Vector3>();
            for (int i = 0; i < mExtrusionPath.Length; i++)
            {
                if (tmpList.Count > 0 && tmpList[tmpList.Count - 1] == mExtrusionPath[i])
                {
                    continue;
                }
                tmpList.Add(mExtrusionPath[i]);
            }
            mExtrusionPath = tmpList.ToArray();
            List<Vector3> vertices = new List<Vector3>();
            List<Vector3> normals = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<int> indices = new List<int>();

            // segCount1 counts path segments and segCount shape segments. Each ring holds segCount
            // + 1 vertices (S below); for a closed shape the last repeats the first point, giving
            // the texture seam its own vertex. Example: a closed square shape has segCount 4 and 5
            // vertices per ring.
            int segCount1 = getSegCount(mExtrusionPath, isClosedPath);
            int segCount = getSegCount(shapeToExtrude, isClosedShape);
            // Centreline distance travelled so far; drives u in Chamfer mode.
            float path_x = 0.0f;

            Vector3[] path_ = mExtrusionPath;
            Vector2[] shape_ = shapeToExtrude;
            // make all sections
            float[] chamferScaleList = new float[segCount + 1];
            //计算缩放系数
            float maxChamferScale = 0.0f;
            // Visits path points 0..segCount1; for a closed path the last index wraps back to
            // point 0, so the final ring lands on the plane of the first. Vertex layout: ring 0,
            // then for each later point a projected ring, followed at interior points by a
            // coincident duplicate ring that starts the next strip.
            for (int i = 0; i <= segCount1; i++)
            {
                if (i > 0)
                {
                    path_x += (getPoint(path_, i, isClosedPath) - getPoint(path_, i - 1, isClosedPath)).magnitude;
                }
                float uv_x = 0.0f;
                if (UV_FLAG == LoftTextureMode.Chamfer)
                {
                    uv_x = path_x / texSizeBody_u;
                }
                float path_y = 0.0f;

                // Counts taken before this iteration adds anything, so count - S addresses the
                // ring that ends the previous iteration.
                int count = vertices.Count;
                int countNor = normals.Count;
                int countUv = uvs.Count;
                if (i == 0)
                {
                    //第一圈，正常操作
                    for (int c = 0; c <= segCount; c++)
                    {
                        chamferScaleList[c] = 0.0f;
                    }

                    List<Vector3> firstVertices = new List<Vector3>();
                    for (int j = 0; j <= segCount; j++)
                    {
                        // LookRotation turns local +z to the first segment's direction, so the
                        // shape's x and y form a cross-section perpendicular to the path, which is
                        // then moved to the first path point. getPoint wraps j = segCount back to
                        // shape point 0 for a closed shape.
                        Vector3 vec = Quaternion.LookRotation(getDirectionAfter(path_, 0, isClosedPath)) * new Vector3(getPoint(shape_, j, isClosedShape).x, getPoint(shape_, j, isClosedShape).y, 0);
                        firstVertices.Add((vec + getPoint(path_, 0, isClosedPath)));
                    }


                    // On a closed path the first ring is slid along the outgoing direction onto
                    // the mitre plane at point 0, the same plane the final wrapped ring reaches,
                    // so the two ends meet.
                    if (isClosedPath)
                    {
                        // Crossing after - before with the corner axis gives a vector along after
                        // + before, so the plane halves the joint; if the legs are parallel the
                        // result is zero and the plane falls back to being perpendicular to the
                        // path.
                        Vector3 dirCros = Vector3.Cross(getDirectionAfter(path_, i, isClosedPath) - getDirectionBefore(path_, i, isClosedPath), Vector3.Cross(getDirectionAfter(path_, i, isClosedPath), getDirectionBefore(path_, i, isClosedPath))).normalized;
                        if (dirCros.magnitude == 0)
                        {
                            dirCros = getDirectionAfter(path_, i, isClosedPath).normalized;
                        }
                        Vector3 rayVec = getDirectionAfter(path_, i, isClosedPath);
                        // The plane is dot(n, x) + bValue = 0 through the path point; num solves
                        // dot(n, p0 + num·ray) + bValue = 0, the distance along the ray from p0 to
                        // the plane.
                        float bValue = -Vector3.Dot(dirCros, getPoint(path_, i, isClosedPath));
                        for (int j = 0; j <= segCount; j++)
                        {
                            Vector3 p0 = firstVertices[j];
                            float num = -(Vector3.Dot(dirCros, p0) + bValue) / (Vector3.Dot(dirCros, rayVec));
                            vertices.Add((p0 + num * rayVec));
                        }
                    }
                    else
                    {
                        for (int j = 0; j < firstVertices.Count; j++)
                        {
                            vertices.Add(firstVertices[j]);
                        }
                    }

                    count = vertices.Count;
                    // Per-vertex normal: both neighbouring ring edges are crossed with the path
                    // direction and summed. For j = 0 the previous neighbour moves from S-1 back
                    // to S-2, and for j = segCount the next one from 0 to 1, skipping the seam
                    // duplicate; e.g. with segCount 4, vertices 0 and 4 both use 3 and 1.
                    for (int j = 0; j <= segCount; j++)
                    {
                        int nv = (count - (segCount + 1));
                        int index0 = nv + j;
                        int indexn1 = nv + ((j - 1 + segCount + 1) % (segCount + 1));
                        int indexn2 = nv + ((j + 1 + segCount + 1) % (segCount + 1));
                        if (j == 0)
                        {
                            indexn1 -= 1;
                        }
                        if (j == segCount)
                        {
                            indexn2 += 1;
                        }

                        Vector3 tempVec0 = new Vector3(vertices[index0].x, vertices[index0].y, vertices[index0].z);
                        Vector3 tempVecN1 = new Vector3(vertices[indexn1].x, vertices[indexn1].y, vertices[indexn1].z);
                        Vector3 tempVecN2 = new Vector3(vertices[indexn2].x, vertices[indexn2].y, vertices[indexn2].z);
                        Vector3 dirVec = getDirectionAfter(path_, i, isClosedPath);
                        if (isUsingChamfer)
                        {
                            if (i != 0 || i != segCount1 || isClosedPath)
                            {
                                dirVec = getDirectionBefore(path_, i, isClosedPath) + getDirectionBefore(path_, i, isClosedPath);
                                dirVec.Normalize();
                            }
                        }
                        Vector3 normalN1 = Vector3.Cross(dirVec, tempVec0 - tempVecN1).normalized;
                        Vector3 normalN2 = Vector3.Cross(dirVec, tempVecN2 - tempVec0).normalized;
                        Vector3 normal = normalN1 + normalN2;
                        // Unflipped output negates the summed normal and isFlipNormal keeps it;
                        // the triangle winding below switches on the same flag.
                        if (isFlipNormal)
                        {
                            normals.Add(normal.normalized);
                        }
                        else
                        {
                            normals.Add(-normal.normalized);
                        }
                        // Within ring 0 the index S entries back is always negative, so this copy
                        // only takes effect in the duplicate rings further down.
                        if (isUsingChamfer)
                        {
                            int i2 = normals.Count - 1;
                            if ((i2 - segCount - 1) >= 0)
                            {
                                normals[i2 - segCount - 1] = normals[i2];
                            }
                        }

                        // path_y is the arc length along the shape up to vertex j, so v runs
                        // around the cross-section in units of texSizeBody_v.
                        if (j > 0)
                        {
                            path_y += (getPoint(shape_, j, isClosedShape) - getPoint(shape_, j - 1, isClosedShape)).magnitude;
                        }
                        float uv_y = path_y / texSizeBody_v;
                        uvs.Add(new Vector2(uv_x, uv_y));

                        // Two triangles per shape segment join ring 0 (vertex ni) to the first
                        // projected ring at ni + S; the order of the three indices sets which side
                        // faces out.
                        if (i < segCount1 && j < segCount)
                        {
                            int ni = j;
                            if (isFlipNormal)
                            {
                                indices.Add(ni + (segCount + 1));
                                indices.Add(ni + (segCount + 1) + 1);
                                indices.Add(ni);

                                indices.Add(ni);
                                indices.Add(ni + (segCount + 1) + 1);
                                indices.Add(ni + 1);
                            }
                            else
                            {
                                indices.Add(ni + (segCount + 1) + 1);
                                indices.Add(ni + (segCount + 1));
                                indices.Add(ni);

                                indices.Add(ni + (segCount + 1) + 1);
                                indices.Add(ni);
                                indices.Add(ni + 1);
                            }
                        }
                    }
                }
                else if (i == segCount1 && !isClosedPath)
                {
                    //最后一圈，纠正顶点位置
                    Vector3 crossNormalize = getDirectionBefore(path_, i, isClosedPath);
                    // The end plane of an open path is perpendicular to the last segment and the
                    // ring slides along that same unit direction, so the divisor in num is 1 and
                    // num is the signed distance to the plane.
                    Vector3 dirNormalize = getDirectionBefore(path_, i, isClosedPath);
                    float bValue = -Vector3.Dot(crossNormalize, getPoint(path_, i, isClosedPath));
                    for (int j = 0; j <= segCount; j++)
                    {
                        Vector3 p0 = vertices[(count - (segCount + 1)) + j];
                        float num = -(Vector3.Dot(crossNormalize, p0) + bValue) / (Vector3.Dot(crossNormalize, dirNormalize));
                        vertices.Add(p0 + num * dirNormalize);
                        // Projected vertices inherit the normals of the ring they were slid from.
                        normals.Add(normals[(countNor - (segCount + 1)) + j]);
                        if (j > 0)
                        {
                            path_y += (getPoint(shape_, j, isClosedShape) - getPoint(shape_, j - 1, isClosedShape)).magnitude;
                        }
                        float uv_y2 = path_y / texSizeBody_v;
                        // Each vertex's running distance grows by how far it moved, and
                        // maxChamferScale keeps the largest seen. In NoChamfer mode u is that
                        // distance over texSizeBody_u, so vertices on the outside of a bend get
                        // larger u than those inside.
                        chamferScaleList[j] += (num * dirNormalize).magnitude;
                        if (UV_FLAG == 0)
                        {
                            uv_x = chamferScaleList[j] / texSizeBody_u;
                        }
                        maxChamferScale = Mathf.Max(maxChamferScale, chamferScaleList[j]);
                        uvs.Add(new Vector2(uv_x, uv_y2));
                    }
                }
                else
                {
                    // Interior or wrapped joint: the ring is cut by the mitre plane whose normal
                    // lies along after + before, falling back to the outgoing direction when the
                    // path runs straight.
                    Vector3 crossNormalize = Vector3.Cross(getDirectionAfter(path_, i, isClosedPath) - getDirectionBefore(path_, i, isClosedPath), Vector3.Cross(getDirectionAfter(path_, i, isClosedPath), getDirectionBefore(path_, i, isClosedPath))).normalized;
                    if (crossNormalize.magnitude == 0)
                    {
                        crossNormalize = getDirectionAfter(path_, i, isClosedPath).normalized;
                    }

                    // The previous ring, ring 0 or the last duplicate, is slid along the incoming
                    // segment's direction onto that plane with the same intersection formula as
                    // ring 0.
                    Vector3 dirNormalize = getDirectionBefore(path_, i, isClosedPath);
                    float bValue2 = -Vector3.Dot(crossNormalize, getPoint(path_, i, isClosedPath));
                    for (int j = 0; j <= segCount; j++)
                    {
                        Vector3 p0 = vertices[(count - (segCount + 1)) + j];
                        float num = -(Vector3.Dot(crossNormalize, p0) + bValue2) / (Vector3.Dot(crossNormalize, dirNormalize));
                        vertices.Add(p0 + num * dirNormalize);
                        normals.Add(normals[(countNor - (segCount + 1)) + j]);
                        if (j > 0)
                        {
                            path_y += (getPoint(shape_, j, isClosedShape) - getPoint(shape_, j - 1, isClosedShape)).magnitude;
                        }
                        float uv_y3 = path_y / texSizeBody_v;
                        chamferScaleList[j] += (num * dirNormalize).magnitude;
                        if (UV_FLAG == 0)
                        {
                            uv_x = chamferScaleList[j] / texSizeBody_u;
                        }
                        maxChamferScale = Mathf.Max(maxChamferScale, chamferScaleList[j]);
                        uvs.Add(new Vector2(uv_x, uv_y3));
                    }
                }

                // Counts refreshed so nv now addresses the projected ring just added.
                count = vertices.Count;
                countNor = normals.Count;
                countUv = uvs.Count;
                // Interior joints only: a coincident duplicate of the projected ring is appended
                // with its own normals and UVs to start the next strip; the last joint needs none
                // because no strip follows it.
                if (i > 0 && i < segCount1)
                {
                    for (int j = 0; j <= segCount; j++)
                    {
                        int nv = count - (segCount + 1);
                        int index0 = nv + j;
                        int indexn1 = nv + ((j - 1 + segCount + 1) % (segCount + 1));
                        int indexn2 = nv + ((j + 1 + segCount + 1) % (segCount + 1));
                        if (j == 0)
                        {
                            indexn1 -= 1;
                        }
                        if (j == segCount)
                        {
                            indexn2 += 1;
                        }

                        Vector3 tempVec0 = new Vector3(vertices[index0].x, vertices[index0].y, vertices[index0].z);
                        Vector3 tempVecN1 = new Vector3(vertices[indexn1].x, vertices[indexn1].y, vertices[indexn1].z);
                        Vector3 tempVecN2 = new Vector3(vertices[indexn2].x, vertices[indexn2].y, vertices[indexn2].z);
                        // The duplicate keeps the projected position; only its normal and UV may
                        // differ.
                        vertices.Add(tempVec0);

                        Vector3 dirVec = getDirectionAfter(path_, i, isClosedPath);
                        if (isUsingChamfer)
                        {
                            if (i != 0 || i != segCount1 || isClosedPath)
                            {
                                dirVec = getDirectionBefore(path_, i, isClosedPath) + getDirectionBefore(path_, i, isClosedPath);
                                dirVec.Normalize();
                            }
                        }

                        Vector3 normalN1 = Vector3.Cross(dirVec, tempVec0 - tempVecN1).normalized;
                        Vector3 normalN2 = Vector3.Cross(dirVec, tempVecN2 - tempVec0).normalized;
                        Vector3 normal = normalN1 + normalN2;
                        if (isFlipNormal)
                        {
                            normals.Add(normal.normalized);
                        }
                        else
                        {
                            normals.Add(-normal.normalized);
                        }
                        // With chamfering on, the new normal also replaces that of the projected
                        // vertex S entries back, so both coincident vertices at this joint shade
                        // alike.
                        if (isUsingChamfer)
                        {
                            int i2 = normals.Count - 1;
                            if ((i2 - segCount - 1) >= 0)
                            {
                                normals[i2 - segCount - 1] = normals[i2];
                            }
                        }
                        // NoChamfer: the running distance is mirrored about the current maximum
                        // (2·max - d) and u restarts from it; e.g. distances 3 and 5 with max 5
                        // become 7 and 5. v comes from the projected vertex, while Chamfer mode
                        // copies that vertex's UV unchanged.
                        if (UV_FLAG == 0)
                        {
                            chamferScaleList[j] = maxChamferScale + maxChamferScale - chamferScaleList[j];
                            uv_x = chamferScaleList[j] / texSizeBody_u;

                            uvs.Add(new Vector2(uv_x, uvs[(countUv - (segCount + 1)) + j].y));
                        }
                        else
                        {
                            uvs.Add(uvs[(countUv - (segCount + 1)) + j]);
                        }


                        // ni2 is the duplicate just added; its strip reaches the next projected
                        // ring at ni2 + S, which the next iteration appends, and ni2 + 1 is the
                        // next duplicate added in this loop.
                        if (i < segCount1 && j < segCount)
                        {
                            int ni2 = vertices.Count - 1;

                            if (isFlipNormal)
                            {
                                indices.Add(ni2 + (segCount + 1));
                                indices.Add(ni2 + (segCount + 1) + 1);
                                indices.Add(ni2);

                                indices.Add(ni2);
                                indices.Add(ni2 + (segCount + 1) + 1);
                                indices.Add(ni2 + 1);
                            }
                            else
                            {
                                indices.Add(ni2 + (segCount + 1) + 1);
                                indices.Add(ni2 + (segCount + 1));
                                indices.Add(ni2);

                                indices.Add(ni2 + (segCount + 1) + 1);
                                indices.Add(ni2);
                                indices.Add(ni2 + 1);
                            }
                        }
                    }
                }
            }

            // Caps are built only for an open path with a closed shape, and only when requested;
            // otherwise a single body submesh is written.
            if (!isClosedPath && isClosedShape && isCapped)
            {
                List<int> isFlipNormalIndices = new List<int>();
                List<int> smoothIndices = new List<int>();


                //封盖
                int vTotalCount = vertices.Count;
                // The cross-section is laid into the x-z plane (its y becomes z) because the area
                // and intersection helpers measure in x and z.
                List<Vector2> shapeToExtrudePolygon = new List<Vector2>();
                for (int shapeI = 0; shapeI < shapeToExtrude.Length; shapeI++)
                {
                    shapeToExtrudePolygon.Add(new Vector2(shapeToExtrude[shapeI].x, shapeToExtrude[shapeI].y));
                }
                List<Vector3> polygon = new List<Vector3>();
                for (int i = 0; i < shapeToExtrudePolygon.Count; i++)
                {
                    polygon.Add(new Vector3(shapeToExtrudePolygon[i].x, 0, shapeToExtrudePolygon[i].y));
                }
                // Each vertex starts with one successor, the next vertex in order, forming the
                // boundary that Triangulation clips.
                List<List<int>> o_i_index_l = new List<List<int>>();
                for (int i = 0; i < polygon.Count; i++)
                {
                    o_i_index_l.Add(new List<int>());
                }
                for (int i = 0; i < polygon.Count; i++)
                {
                    o_i_index_l[(i - 1 + polygon.Count) % polygon.Count].Add(i);
                }
                // An n-gon splits into n - 2 triangles; e.g. a square gives 6 indices.
                int[] tri = new int[3 * (polygon.Count - 2)];

                Triangulation(polygon, area_of_polygon(polygon.ToArray()), o_i_index_l, ref tri, 0);
                // Indices are offset by the current vertex count, where the begin cap's vertices
                // start. Which list, and so which submesh, receives each cap depends on
                // isFlipNormal: unflipped, the begin cap goes in order into the list set at
                // indexMaterialCapBegin; flipped, reversed into the one set at
                // indexMaterialCapEnd. The end cap below mirrors this.
                for (int i = 0; i < tri.Length; i++)
                {

                    if (isFlipNormal)
                    {
                        smoothIndices.Add(tri[tri.Length - 1 - i] + vertices.Count);
                    }
                    else
                    {
                        isFlipNormalIndices.Add(tri[i] + vertices.Count);
                    }


                }
                // The begin cap reuses ring 0's positions (its first shape-count vertices, without
                // the seam duplicate) with a normal facing back along the path and UVs from the
                // raw shape coordinates.
                for (int i = 0; i < shapeToExtrudePolygon.Count; i++)
                {
                    Vector3 normalValue = -getDirectionAfter(path_, 0, isClosedPath);
                    Vector2 uvValue = getPoint(shape_, i, isClosedShape);

                    vertices.Add(vertices[i]);
                    normals.Add(normalValue.normalized);
                    uvs.Add(new Vector2(uvValue.x / texSizeCapBegin_u, uvValue.y / texSizeCapBegin_v));

                }


                // The offset now points at the end cap vertices appended next.
                for (int i = 0; i < tri.Length; i++)
                {
                    if (isFlipNormal)
                    {
                        isFlipNormalIndices.Add(tri[i] + vertices.Count);
                    }
                    else
                    {
                        smoothIndices.Add(tri[tri.Length - 1 - i] + vertices.Count);
                    }

                }

                // The end cap copies the last ring's positions, the final S vertices before the
                // caps, with a normal along the last segment.
                for (int i = 0; i < shapeToExtrudePolygon.Count; i++)
                {
                    Vector3 normalValue = getDirectionBefore(path_, segCount1, isClosedPath);
                    Vector2 uvValue = getPoint(shape_, i, isClosedShape);

                    vertices.Add(vertices[(vTotalCount - (segCount + 1)) + i]);
                    normals.Add(normalValue.normalized);
                    uvs.Add(new Vector2(uvValue.x / texSizeCapEnd_u, uvValue.y / texSizeCapEnd_v));
                }

                // Vertices are assigned before normals and uv because Unity checks those arrays
                // against the vertex count. The material index arguments serve as submesh indices
                // and must be below subMeshCount: 3 here, 1 in the uncapped branch.
                mesh.subMeshCount = 3;
                mesh.vertices = vertices.ToArray();
                mesh.normals = normals.ToArray();
                mesh.uv = uvs.ToArray();

                mesh.SetIndices(indices.ToArray(), MeshTopology.Triangles, indexMaterialBody);
                mesh.SetIndices(isFlipNormalIndices.ToArray(), MeshTopology.Triangles, indexMaterialCapBegin);
                mesh.SetIndices(smoothIndices.ToArray(), MeshTopology.Triangles, indexMaterialCapEnd);
            }
            else
            {
                mesh.subMeshCount = 1;
                mesh.vertices = vertices.ToArray();
                mesh.normals = normals.ToArray();
                mesh.uv = uvs.ToArray();
                mesh.SetIndices(indices.ToArray(), MeshTopology.Triangles, indexMaterialBody);
            }
        }
        #endregion
    }
}
