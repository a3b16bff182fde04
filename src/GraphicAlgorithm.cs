/*
 * Plane geometry helpers for Unity vectors that use X and Z as the working plane and mostly ignore
 * Y or carry it through. The intersection tests build on each other. An inclusive XZ bounding-box
 * test rejects distant pairs, and a cross-product straddle test decides whether two segments
 * cross. Edge loops then test segments and polygons against each other, and a quadrant-winding
 * count decides whether a point is inside a polygon. Polygons are vertex arrays whose last vertex
 * joins back to the first. Other methods compute line intersections, circle centers, sector
 * outlines, clockwise angles and stepped connection paths; every method is static and works only
 * on its arguments.
 */
using UnityEngine;

namespace Dranonor
{
    public class GraphicAlgorithm
    {
        /// <summary>
        /// 是否两个向量dir_1与dir_2共线
        /// </summary>
        /// <param name="dir_1"></param>
        /// <param name="dir_2"></param>
        /// <returns></returns>
        public static bool IsParallel(Vector3 dir_1, Vector3 dir_2)
        {
            // Normalizing local copies makes the dot product the cosine of the angle, so an
            // absolute dot near 1 means the same or opposite direction. The caller's vectors are
            // unchanged because Vector3 is a struct passed by value. A zero vector normalizes to
            // zero in Unity, which gives dot 0 and a false result.
            dir_1.Normalize();
            dir_2.Normalize();

            return Util.IsFloat3ApproximatelyEqual(Mathf.Abs(Vector3.Dot(dir_1, dir_2)), 1);
        }

        public static bool IsContain(Rect rectA, Rect rectB)
        {
            // Containment is inclusive on every edge, so equal rectangles, or B touching A's
            // border from inside, still count. If B extends past A on any one side, the result is
            // false.
            if (
                rectA.xMax >= rectB.xMax &&
                rectA.xMin <= rectB.xMin &&
                rectA.yMax >= rectB.yMax &&
                rectA.yMin <= rectB.yMin
                )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 在平面上用参考点posA与其方向向量dir ,posC与其方向向量dir2 求两个向量的交点
        /// </summary>
        /// <param name="posA">参考点A</param>
        /// <param name="dir">方向向量</param>
        /// <param name="posC">参考点C</param>
        /// <param name="dir2">方向向量</param>
        /// <returns></returns>
        public static Vector3 GetIntersectPos(Vector3 posA, Vector3 dir, Vector3 posC, Vector3 dir2)
        {
            // Works in the XZ plane: each line runs through its point along its direction, and the
            // answer takes Y from posA. Identical start points return posA at once. Example: posA
            // (0,5,0) with dir (1,0,0) and posC (2,0,-1) with dir2 (0,0,1) give dx = -1, x = -2/-1
            // = 2 and z = 0, so the result is (2,5,0).
            if (Util.IsVector3ApproximatelyEqual(posA, posC)) return posA;
            float constY = posA.y;
            // The exception fires only when the raw, un-normalized dot product is exactly 1, for
            // example when both directions are (1,0,0). Opposite or differently scaled parallel
            // directions pass here and reach the dx test below.
            if (Vector3.Dot(dir, dir2).Equals(1))
            {
                throw new System.Exception("two line in same direction ,can not cal intersected position!");
            }
            Vector3 posB = posA + dir;
            Vector3 posD = posC + dir2;

            Vector2 p1 = new Vector2(posA.x, posA.z);
            Vector2 p2 = new Vector2(posB.x, posB.z);
            Vector2 q1 = new Vector2(posC.x, posC.z);
            Vector2 q2 = new Vector2(posD.x, posD.z);

            // dx is the 2D cross product of the two directions (dz1*dx2 - dx1*dz2, with Vector2.y
            // holding Z). It is zero when the lines are parallel in XZ, and then Vector3.zero is
            // returned instead of a point.
            float dx = (p2.y - p1.y) * (q2.x - q1.x) - (p1.x - p2.x) * (q1.y - q2.y);
            if (dx == 0)
            {
                return Vector3.zero;
            }
            float x = ((p2.x - p1.x)
                           * (q2.x - q1.x) * (q1.y - p1.y)
                           + (p2.y - p1.y) * (q2.x - q1.x) * p1.x
                           - (q2.y - q1.y) * (p2.x - p1.x) * q1.x)
                              / dx;
            float z = -((p2.y - p1.y)
                        * (q2.y - q1.y) * (q1.x - p1.x)
                        + (p2.x - p1.x) * (q2.y - q1.y) * p1.y
                        - (q2.x - q1.x) * (p2.y - p1.y) * q1.y)
                              / dx;

            return new Vector3(x, constY, z);
        }

        /// <summary>
        /// 矩形相交的检测
        /// </summary>
        /// <param name="rect_one"></param>
        /// <param name="rect_two"></param>
        /// <returns></returns>
        public static bool CheckRectIntersect(Vector3[] rect_one, Vector3[] rect_two)
        {
            // Each array holds one segment's two endpoints, and the test compares their XZ
            // bounding boxes inclusively. Boxes that share only an edge or a corner, such as
            // (0,0)-(1,1) and (1,1)-(2,3) in X,Z, still count as intersecting. An array of any
            // other length throws.
            if (rect_one.Length != 2 || rect_two.Length != 2)
            {
                throw new System.Exception("参数长度不符合要求,矩形的长度应该是4!");
            }

            return Mathf.Max(rect_one[0].x, rect_one[1].x) >= Mathf.Min(rect_two[0].x, rect_two[1].x) &&
                Mathf.Max(rect_two[0].x, rect_two[1].x) >= Mathf.Min(rect_one[0].x, rect_one[1].x) &&
                Mathf.Max(rect_one[0].z, rect_one[1].z) >= Mathf.Min(rect_two[0].z, rect_two[1].z) &&
                Mathf.Max(rect_two[0].z, rect_two[1].z) >= Mathf.Min(rect_one[0].z, rect_one[1].z);
        }

        public static bool CheckRectIntersect(Vector3 rect_one_1, Vector3 rect_one_2, Vector3 rect_two_1, Vector3 rect_two_2)
        {
            // Same inclusive XZ box test as the array version, with no length check because the
            // four corners are passed in directly.
            return Mathf.Max(rect_one_1.x, rect_one_2.x) >= Mathf.Min(rect_two_1.x, rect_two_2.x) &&
                Mathf.Max(rect_two_1.x, rect_two_2.x) >= Mathf.Min(rect_one_1.x, rect_one_2.x) &&
                Mathf.Max(rect_one_1.z, rect_one_2.z) >= Mathf.Min(rect_two_1.z, rect_two_2.z) &&
                Mathf.Max(rect_two_1.z, rect_two_2.z) >= Mathf.Min(rect_one_1.z, rect_one_2.z);
        }

        /// <summary>
        /// 多变形包含线段的检测
        /// </summary>
        /// <param name="seg_1">线段的起点</param>
        /// <param name="seg_2">线段的终点</param>
        /// <param name="polygon">多边形</param>
        /// <returns></returns>
        public static bool IsPolygonContainSegment(Vector3 seg_1, Vector3 seg_2, Vector3[] polygon)
        {
            // Both endpoints must be inside or on the polygon according to PtInPolygon; only the
            // endpoints are tested, not the points between them. PtInPolygon indexes polygon[0],
            // so an empty polygon throws.
            if (!PtInPolygon(seg_1, polygon) || !PtInPolygon(seg_2, polygon))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 两线段重合检测 -- 两个线段首位相连的情况视为两线段重合
        /// </summary>
        /// <param name="seg_one"></param>
        /// <param name="seg_two"></param>
        /// <returns></returns>
        public static bool IsSegmentsOverlap(Vector3[] seg_one, Vector3[] seg_two)
        {
            //线段相交的情况下
            if (CheckLineSegmentIntersect(seg_one, seg_two))
            {
                // Overlap first needs a hit from CheckLineSegmentIntersect. Segments with the same
                // two endpoints, in the same or reversed order, return true at once. Otherwise the
                // XZ directions must be parallel and an endpoint of one segment must lie strictly
                // inside the other. Example: (0,0,0)-(2,0,0) and (1,0,0)-(3,0,0) take the
                // seg_one[1] branch and return true. (0,0,0)-(1,0,0) and (1,0,0)-(2,0,0), which
                // share only a point, match no branch and return false.
                if (Util.IsVector3ApproximatelyEqual(seg_one[0], seg_two[0]) && Util.IsVector3ApproximatelyEqual(seg_one[1], seg_two[1])
                    || (Util.IsVector3ApproximatelyEqual(seg_one[1], seg_two[0]) && Util.IsVector3ApproximatelyEqual(seg_one[0], seg_two[1])))
                {
                    //首尾相连的线段
                    return true;
                }

                //首尾不连接的情况
                Vector3 vecSegOne = new Vector3(seg_one[1].x, 0, seg_one[1].z) - new Vector3(seg_one[0].x, 0, seg_one[0].z);
                // Y is dropped from both directions, so segments at different heights that line up
                // when seen from above count as parallel.
                Vector3 vecSegTwo = new Vector3(seg_two[1].x, 0, seg_two[1].z) - new Vector3(seg_two[0].x, 0, seg_two[0].z);

                vecSegOne.Normalize();
                vecSegTwo.Normalize();

                float dotRes = Vector3.Dot(vecSegOne, vecSegTwo);
                dotRes = Mathf.Abs(dotRes);

                // Only parallel pairs go on from here; non-parallel segments that cross at a
                // single point fall through to the final false.
                if (Mathf.Abs((dotRes - 1)) < 0.0001f)
                {
                    //平行条件下  才有可能重合
                    if (IsPointOnSegmentNotEndpoint(seg_one[0], seg_two))
                    {
                        // Inside each branch, the result is overlap when the other end of this
                        // segment, or both ends of the other segment, also lie on the other
                        // segment. Failing that, the shared-endpoint test decides between a point
                        // contact (false) and a partial overlap (true).
                        if (IsPointOnSegmentNotEndpoint(seg_one[1], seg_two) || IsPointOnSegmentNotEndpoint(seg_two[0], seg_one) && IsPointOnSegment(seg_two[1], seg_one))
                        {
                            return true;
                        }
                        else
                        {
                            if (Util.IsVector3ApproximatelyEqual(seg_two[0], seg_one[0]) || Util.IsVector3ApproximatelyEqual(seg_two[1], seg_one[0]))
                            {
                                return false;
                            }
                            else
                            {
                                return true;
                            }
                        }
                    }
                    else if (IsPointOnSegmentNotEndpoint(seg_one[1], seg_two))
                    {
                        if (IsPointOnSegmentNotEndpoint(seg_one[0], seg_two) || IsPointOnSegmentNotEndpoint(seg_two[0], seg_one) && IsPointOnSegmentNotEndpoint(seg_two[1], seg_one))
                        {
                            return true;
                        }
                        else
                        {
                            if (Util.IsVector3ApproximatelyEqual(seg_two[0], seg_one[1]) || Util.IsVector3ApproximatelyEqual(seg_two[1], seg_one[1]))
                            {
                                return false;
                            }
                            else
                            {
                                return true;
                            }
                        }
                    }
                    else if (IsPointOnSegmentNotEndpoint(seg_two[0], seg_one))
                    {
                        if (IsPointOnSegmentNotEndpoint(seg_two[1], seg_one) || IsPointOnSegmentNotEndpoint(seg_one[0], seg_two) && IsPointOnSegment(seg_one[1], seg_two))
                        {
                            return true;
                        }
                        else
                        {
                            if (Util.IsVector3ApproximatelyEqual(seg_two[0], seg_one[0]) || Util.IsVector3ApproximatelyEqual(seg_two[0], seg_one[1]))
                            {
                                return false;
                            }
                            else
                            {
                                return true;
                            }
                        }
                    }
                    else if (IsPointOnSegmentNotEndpoint(seg_two[1], seg_one))
                    {
                        if (IsPointOnSegmentNotEndpoint(seg_two[0], seg_one) || IsPointOnSegmentNotEndpoint(seg_one[0], seg_two) && IsPointOnSegmentNotEndpoint(seg_one[1], seg_two))
                        {
                            return true;
                        }
                        else
                        {
                            if (Util.IsVector3ApproximatelyEqual(seg_two[1], seg_one[0]) || Util.IsVector3ApproximatelyEqual(seg_two[1], seg_one[1]))
                            {
                                return false;
                            }
                            else
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        public static bool IsSegmentsOverlap(Vector3 seg1_Start, Vector3 seg1_End, Vector3 seg2_Start, Vector3 seg2_End)
        {
            //线段相交的情况下
            if (CheckLineSegmentIntersect(seg1_Start, seg1_End, seg2_Start, seg2_End))
            {
                // Same case analysis as the array version, but every membership test includes the
                // endpoints. Because of that, collinear segments that meet at one end reach the
                // shared-endpoint checks. (0,0,0)-(1,0,0) and (1,0,0)-(3,0,0) enter the seg1_End
                // branch, fail its first test and return false at the endpoint check.
                // (0,0,0)-(2,0,0) and (1,0,0)-(3,0,0) return true at the same spot.
                if (Util.IsVector3ApproximatelyEqual(seg1_Start, seg2_Start) && Util.IsVector3ApproximatelyEqual(seg1_End, seg2_End)
                    || (Util.IsVector3ApproximatelyEqual(seg1_End, seg2_Start) && Util.IsVector3ApproximatelyEqual(seg1_Start, seg2_End)))
                {
                    //首尾相连的线段
                    return true;
                }

                //首尾不连接的情况
                Vector3 vecSegOne = seg1_End - seg1_Start;
                // Unlike the array version, these directions keep Y, so segments that look
                // collinear from above but slope differently fail the parallel test.
                Vector3 vecSegTwo = seg2_End - seg2_Start;

                vecSegOne.Normalize();
                vecSegTwo.Normalize();

                float dotRes = Vector3.Dot(vecSegOne, vecSegTwo);
                dotRes = Mathf.Abs(dotRes);

                if (Mathf.Abs((dotRes - 1)) < 0.0001f)
                {
                    //平行条件下  才有可能重合
                    if (IsPointOnSegment(seg1_Start, seg2_Start, seg2_End))
                    {
                        if (IsPointOnSegment(seg1_End, seg2_Start, seg2_End) ||
                            IsPointOnSegment(seg2_Start, seg1_Start, seg1_End) && IsPointOnSegment(seg2_End, seg1_Start, seg1_End)) // 可以 包含
                        {
                            return true;
                        }
                        else
                        {
                            if (Util.IsVector3ApproximatelyEqual(seg2_Start, seg1_Start) || Util.IsVector3ApproximatelyEqual(seg2_End, seg1_Start)) // 端点重合
                            {
                                return false;
                            }
                            else
                            {
                                return true;
                            }
                        }
                    }
                    else if (IsPointOnSegment(seg1_End, seg2_Start, seg2_End))
                    {
                        if (IsPointOnSegment(seg1_Start, seg2_Start, seg2_End) ||
                            IsPointOnSegment(seg2_Start, seg1_Start, seg1_End) && IsPointOnSegment(seg2_End, seg1_Start, seg1_End))
                        {
                            return true;
                        }
                        else
                        {
                            if (Util.IsVector3ApproximatelyEqual(seg2_Start, seg1_End) || Util.IsVector3ApproximatelyEqual(seg2_End, seg1_End)) // 端点重合
                            {
                                return false;
                            }
                            else
                            {
                                return true;
                            }
                        }
                    }
                    else if (IsPointOnSegment(seg2_Start, seg1_Start, seg1_End))
                    {
                        if (IsPointOnSegment(seg2_End, seg1_Start, seg1_End) ||
                            IsPointOnSegment(seg1_Start, seg2_Start, seg2_End) && IsPointOnSegment(seg1_End, seg2_Start, seg2_End))
                        {
                            return true;
                        }
                        else
                        {
                            if (Util.IsVector3ApproximatelyEqual(seg2_Start, seg1_Start) || Util.IsVector3ApproximatelyEqual(seg2_Start, seg1_End)) // 端点重合
                            {
                                return false;
                            }
                            else
                            {
                                return true;
                            }
                        }
                    }
                    else if (IsPointOnSegment(seg2_End, seg1_Start, seg1_End))
                    {
                        if (IsPointOnSegment(seg2_Start, seg1_Start, seg1_End) ||
                            IsPointOnSegment(seg1_Start, seg2_Start, seg2_End) && IsPointOnSegment(seg1_End, seg2_Start, seg2_End))
                        {
                            return true;
                        }
                        else
                        {
                            if (Util.IsVector3ApproximatelyEqual(seg2_End, seg1_Start) || Util.IsVector3ApproximatelyEqual(seg2_End, seg1_End)) // 端点重合
                            {
                                return false;
                            }
                            else
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 点在线段上,包括两个端点
        /// </summary>
        /// <param name="point"></param>
        /// <param name="segment"></param>
        /// <returns></returns>
        public static bool IsPointOnSegment(Vector3 point, Vector3[] segment)
        {
            //点必须与线段端点构成的距离相等。
            float distA = Vector3.Distance(point, segment[0]);
            // A point is on the segment when its distances to the two ends add up to the segment
            // length within an absolute 0.01. The distances are full 3D, so Y counts. Example on
            // segment (0,0,0)-(4,0,0): point (2,0,0.1) gives 2.0025 + 2.0025 and diff -0.005, so
            // true; point (2,0,0.2) gives diff about -0.02, so false.
            float distB = Vector3.Distance(point, segment[1]);
            float distC = Vector3.Distance(segment[0], segment[1]);

            float diff = distC - distA - distB;

            if (Mathf.Abs(diff) < 0.01f)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 点在线段上,不包括线段的两个端点
        /// </summary>
        /// <param name="point"></param>
        /// <param name="segment"></param>
        /// <returns></returns>
        public static bool IsPointOnSegmentNotEndpoint(Vector3 point, Vector3[] segment)
        {
            //点必须与线段端点构成的距离相等。
            float distA = Vector3.Distance(point, segment[0]);
            // Uses the same distance-sum test, then rejects points that sit on either end, judged
            // by Util.IsFloat3ApproximatelyEqual on each end distance.
            float distB = Vector3.Distance(point, segment[1]);
            float distC = Vector3.Distance(segment[0], segment[1]);

            float diff = distC - distA - distB;

            if (Mathf.Abs(diff) < 0.01f)
            {
                if (Util.IsFloat3ApproximatelyEqual(distA, 0) || Util.IsFloat3ApproximatelyEqual(distB, 0))
                {
                    return false;
                }
                return true;
            }

            return false;
        }

        public static bool IsPointOnSegment(Vector3 point, Vector3 segStart, Vector3 segEnd)
        {
            //点必须与线段端点构成的距离相等。
            float distA = Vector3.Distance(point, segStart);
            float distB = Vector3.Distance(point, segEnd);
            // Point-and-endpoints version of the inclusive test. An endpoint itself gives distA or
            // distB of 0 and diff 0, so the ends count as on the segment.
            float distC = Vector3.Distance(segStart, segEnd);

            float diff = distC - distA - distB;

            if (Mathf.Abs(diff) < 0.01f)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 多边形相交检测
        /// </summary>
        /// <param name="polygonA">多边形A的顶点集合</param>
        /// <param name="polygonB">多边形B的顶点集合</param>
        /// <returns></returns>
        public static bool IsPolygonIntersectPolygon(Vector3[] polygonA, Vector3[] polygonB)
        {
            // Each edge of A, including the closing edge from the last vertex back to the first,
            // is tested for crossing B's boundary or lying inside B; B's edges are then tested
            // against A the same way. The containment test catches one polygon lying wholly inside
            // the other, where no edges cross. interset is never set, so reaching the end returns
            // false. An empty polygon paired with a non-empty one throws inside PtInPolygon; two
            // empty arrays return false.
            bool interset = false;
            for (int i = 0; i < polygonA.Length; i++)
            {
                Vector3 seg_1 = polygonA[i];
                Vector3 seg_2;
                if (i == polygonA.Length - 1)
                {
                    seg_2 = polygonA[0];
                }
                else
                {
                    seg_2 = polygonA[i + 1];
                }

                if (IsSegmentIntersectPolygon(seg_1, seg_2, polygonB))
                {
                    return true;
                }
                if (IsPolygonContainSegment(seg_1, seg_2, polygonB))
                {
                    return true;
                }
            }

            for (int j = 0; j < polygonB.Length; j++)
            {
                Vector3 seg_1 = polygonB[j];
                Vector3 seg_2;
                if (j == polygonB.Length - 1)
                {
                    seg_2 = polygonB[0];
                }
                else
                {
                    seg_2 = polygonB[j + 1];
                }

                if (IsSegmentIntersectPolygon(seg_1, seg_2, polygonA))
                {
                    return true;
                }
                if (IsPolygonContainSegment(seg_1, seg_2, polygonA))
                {
                    return true;
                }
            }

            return interset;
        }

        public static bool IsSegmentIntersectPolygon(Vector3[] seg, Vector3[] polygon)
        {
            // Walks the polygon's edges with wraparound and returns on the first edge that crosses
            // or touches the segment. Only seg[0] and seg[1] are read, and an empty polygon gives
            // false.
            for (int i = 0; i < polygon.Length; i++)
            {
                Vector3 lineSeg_1 = polygon[i];
                Vector3 lineSeg_2;
                if (i == polygon.Length - 1)
                {
                    lineSeg_2 = polygon[0];
                }
                else
                {
                    lineSeg_2 = polygon[i + 1];
                }
                if (IsLineSegmentIntersected(seg[0], seg[1], lineSeg_1, lineSeg_2))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsSegmentIntersectPolygon(Vector3 seg_1, Vector3 seg_2, Vector3[] polygon)
        {

            // Two-point version of the same edge walk; a one-vertex polygon yields a single
            // zero-length edge from that vertex to itself.
            for (int i = 0; i < polygon.Length; i++)
            {
                Vector3 lineSeg_1 = polygon[i];
                Vector3 lineSeg_2;
                if (i == polygon.Length - 1)
                {
                    lineSeg_2 = polygon[0];
                }
                else
                {
                    lineSeg_2 = polygon[i + 1];
                }
                if (IsLineSegmentIntersected(seg_1, seg_2, lineSeg_1, lineSeg_2))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Array wrapper that passes on the result of the array CheckLineSegmentIntersect,
        /// including its exception for arrays whose length is not 2.
        /// </summary>
        public static bool IsLineSegmentIntersected(Vector3[] seg_one_V3, Vector3[] seg_two_V3)
        {
            //判断联通
            if (CheckLineSegmentIntersect(seg_one_V3, seg_two_V3))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Four-point wrapper around the CheckLineSegmentIntersect version that flattens Y; the
        /// polygon edge walks above call this one.
        /// </summary>
        public static bool IsLineSegmentIntersected(Vector3 seg_one_0, Vector3 seg_one_1, Vector3 seg_two_0, Vector3 seg_two_1)
        {
            //判断联通
            if (CheckLineSegmentIntersect(seg_one_0, seg_one_1, seg_two_0, seg_two_1))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 线段相交的检测
        /// </summary>
        /// <param name="seg_one"></param>
        /// <param name="seg_two"></param>
        /// <returns></returns>
        public static bool CheckLineSegmentIntersect(Vector3[] seg_one, Vector3[] seg_two)
        {
            // Let A and B be seg_one and C and D be seg_two. Cross(A-C, D-C) and Cross(D-C, B-C)
            // point the same way (dot ≥ 0) when A and B lie on opposite sides of line CD or on it;
            // the second pair tests C and D against line AB in the same way. Example: A (0,0,-1),
            // B (0,0,1), C (-1,0,0), D (1,0,0) give (0,-2,0) for both first crosses and dot 4, so
            // the segments cross. The differences here keep Y.
            if (seg_one.Length != 2 || seg_two.Length != 2)
            {
                throw new System.Exception("参数长度不符合要求,线段的长度应该是2!");
            }
            // The box test must come first. Collinear segments make every cross product zero and
            // both dots 0, so only the box overlap separates collinear segments that overlap or
            // touch from disjoint ones.
            if (!CheckRectIntersect(seg_one, seg_two))
            {
                return false;
            }

            Vector3 fABa = seg_one[0] - seg_two[0];
            Vector3 fABc = seg_two[1] - seg_two[0];
            Vector3 fABq = seg_one[1] - seg_two[0];
            Vector3 fCDa = -fABa;
            Vector3 fCDb = seg_one[1] - seg_one[0];
            Vector3 fCDc = seg_two[1] - seg_one[0];
            Vector3 fABaXfABc = Vector3.Cross(fABa, fABc);
            Vector3 fABcXfABq = Vector3.Cross(fABc, fABq);

            Vector3 fCDaXfCDb = Vector3.Cross(fCDa, fCDb);
            Vector3 fCDbXfCDc = Vector3.Cross(fCDb, fCDc);

            // A cross product's length is the edge length times the point's distance from that
            // line. Zeroing values below 0.01 therefore counts near-collinear points as on the
            // line: with an edge of length 10, a point within 0.001 of it counts. A zeroed vector
            // makes its dot 0, which passes.
            fABaXfABc = fABaXfABc.magnitude < 0.01f ? Vector3.zero : fABaXfABc;
            fABcXfABq = fABcXfABq.magnitude < 0.01f ? Vector3.zero : fABcXfABq;
            fCDaXfCDb = fCDaXfCDb.magnitude < 0.01f ? Vector3.zero : fCDaXfCDb;
            fCDbXfCDc = fCDbXfCDc.magnitude < 0.01f ? Vector3.zero : fCDbXfCDc;

            float dotRes_ABC_ABQ = Vector3.Dot(fABaXfABc, fABcXfABq);
            float dotRes_CDA_CDC = Vector3.Dot(fCDaXfCDb, fCDbXfCDc);

            if (dotRes_ABC_ABQ >= 0 && dotRes_CDA_CDC >= 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 线段相交的检测
        /// </summary>
        /// <param name="seg_one"></param>
        /// <param name="seg_two"></param>
        /// <returns></returns>
        public static bool CheckLineSegmentIntersect(Vector3 seg_one_0, Vector3 seg_one_1, Vector3 seg_two_0, Vector3 seg_two_1)
        {
            // Same box and straddle test as the array version, but Y is cleared from every
            // difference vector. The crosses then lie along Y, and the segments are compared as
            // seen from above. fCDa negates fABa after its Y is cleared, so it is flat as well.
            if (!CheckRectIntersect(seg_one_0, seg_one_1, seg_two_0, seg_two_1))
            {
                return false;
            }

            Vector3 fABa = seg_one_0 - seg_two_0;
            Vector3 fABc = seg_two_1 - seg_two_0;
            Vector3 fABq = seg_one_1 - seg_two_0;

            fABa.y = 0;
            fABc.y = 0;
            fABq.y = 0;

            Vector3 fCDa = -fABa;
            Vector3 fCDb = seg_one_1 - seg_one_0;
            Vector3 fCDc = seg_two_1 - seg_one_0;


            fCDb.y = 0;
            fCDc.y = 0;

            Vector3 fABaXfABc = Vector3.Cross(fABa, fABc);
            Vector3 fABcXfABq = Vector3.Cross(fABc, fABq);

            Vector3 fCDaXfCDb = Vector3.Cross(fCDa, fCDb);
            Vector3 fCDbXfCDc = Vector3.Cross(fCDb, fCDc);

            fABaXfABc = fABaXfABc.magnitude < 0.01f ? Vector3.zero : fABaXfABc;
            fABcXfABq = fABcXfABq.magnitude < 0.01f ? Vector3.zero : fABcXfABq;
            fCDaXfCDb = fCDaXfCDb.magnitude < 0.01f ? Vector3.zero : fCDaXfCDb;
            fCDbXfCDc = fCDbXfCDc.magnitude < 0.01f ? Vector3.zero : fCDbXfCDc;

            float dotRes_ABC_ABQ = Vector3.Dot(fABaXfABc, fABcXfABq);
            float dotRes_CDA_CDC = Vector3.Dot(fCDaXfCDb, fCDbXfCDc);

            if (dotRes_ABC_ABQ >= 0 && dotRes_CDA_CDC >= 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 生成扇形
        /// </summary>
        /// <param name="startAngle"></param>
        /// <param name="totalAngle"></param>
        /// <param name="r"></param>
        /// <param name="seg"></param>
        /// <returns></returns>
        public static Vector3[] GenerateSector(float startAngle, float totalAngle, float r, int seg)
        {
            // Returns seg + 1 points on a circle of radius r around the origin in the XZ plane at
            // y = 0. The points run from startAngle to startAngle + totalAngle in radians, because
            // Mathf.Cos and Mathf.Sin take radians. Example: 0, π/2, 2, 2 gives (2,0,0),
            // (1.414,0,1.414) and (0,0,2). A seg of 0 makes len infinite or NaN, so the single
            // point is NaN.
            Vector3[] pointList = new Vector3[seg + 1];
            float len = totalAngle / seg;
            for (int i = 0; i < (seg + 1); i++)
            {
                Vector3 point = new Vector3(r * Mathf.Cos(startAngle + i * len), 0, r * Mathf.Sin(startAngle + i * len));
                pointList[i] = point;
            }

            return pointList;
        }

        /// <summary>
        /// 计算两个方向向量的夹角，范围 [0 -- 360]
        /// </summary>
        /// <param name="fromDir"></param>
        /// <param name="toDir"></param>
        /// <returns></returns>
        public static float CalAngle(Vector3 fromDir, Vector3 toDir)
        {
            // Vector3.Angle gives the unsigned angle in degrees, 0 to 180. When the cross
            // product's Y is negative, the turn goes the other way round the Y axis and the angle
            // becomes 360 minus it. Example: from (0,0,1) to (1,0,0) the cross is (0,1,0), giving
            // 90; from (1,0,0) to (0,0,1) it is (0,-1,0), giving 270. Opposite directions give a
            // zero cross and 180.
            fromDir.Normalize();
            toDir.Normalize();

            float angle = Vector3.Angle(fromDir, toDir);

            Vector3 crossRes = Vector3.Cross(fromDir, toDir);

            if (crossRes.y < 0)
            {
                angle = 360f - angle;
            }

            return angle;
        }

                
        /// <summary>
        /// Finds the circumcenter of the three points in the XZ plane by solving the two linear
        /// equations that equate squared distances to the center; Y comes from pt1. Example:
        /// (2,0,0), (0,0,2), (0,0,0) give A = 16, B = 16 and C = 16, so the center is (1,0,1). C is
        /// zero for collinear points, and the divisions then yield infinities or NaN.
        /// </summary>
        public static Vector3 GetCircleCenterBy3Points(Vector3 pt1, Vector3 pt2, Vector3 pt3)
        {
            float A1 = pt1.x * pt1.x + pt1.z * pt1.z;
            float B1 = pt2.x * pt2.x + pt2.z * pt2.z;
            float C1 = pt3.x * pt3.x + pt3.z * pt3.z;

            float A = 2 * (pt3.z - pt1.z) * (B1 - A1) - 2 * (pt2.z - pt1.z) * (C1 - A1);
            float B = 2 * (pt2.x - pt1.x) * (C1 - A1) - 2 * (pt3.x - pt1.x) * (B1 - A1);
            float C = 4 * ((pt2.x - pt1.x) * (pt3.z - pt1.z) - (pt3.x - pt1.x) * (pt2.z - pt1.z));

            return new Vector3
            {
                x = A / C,
                y = pt1.y,
                z = B / C
            };
        }

        #region 判断点P是否在多边形内部
        /// <summary>
        /// Three-way sign with a dead zone: after the cast to float, any value within 1e-5 of zero
        /// counts as zero. The point-in-polygon tests use it for coordinates, products and cross
        /// products alike.
        /// </summary>
        private static int DblCmp(double num)
        {
            if (Mathf.Abs((float)num) < 1e-5)
                return 0;
            return (num > 0) ? 1 : -1;
        }

        //以点point为原点重建坐标系  得到多边形每个顶点所在的象限
        private static int GetQuadrant(Vector3 p)
        {
            // Quadrants are numbered counterclockwise with X to the right and Z up. Quadrant 0 is
            // x ≥ 0, z ≥ 0; 1 is x < 0, z ≥ 0; 2 is both negative; 3 is x ≥ 0, z < 0. Near-zero
            // values count as non-negative, so points on an axis fall into quadrant 0, 1 or 3.
            return (DblCmp(p.x) >= 0) ? ((DblCmp(p.z) >= 0) ? 0 : 3) : ((DblCmp(p.z) >= 0) ? 1 : 2);
        }

        /// <summary>
        /// Same numbering for a DVector3, reading its x and z.
        /// </summary>
        private static int GetQuadrant(DVector3 p)
        {
            return (DblCmp(p.x) >= 0) ? ((DblCmp(p.z) >= 0) ? 0 : 3) : ((DblCmp(p.z) >= 0) ? 1 : 2);
        }

        //叉积
        private static double Det(double fX1, double fY1, double fX2, double fY2)
        {
            // 2D cross product of (fX1, fY1) and (fX2, fY2). Callers pass x and z, and a positive
            // result means the second vector turns counterclockwise from the first.
            return fX1 * fY2 - fX2 * fY1;
        }

        /// <summary>
        /// Winding test in the XZ plane. Each vertex is shifted so the query point is the origin,
        /// and the edge walk adds +1 for a step into the next quadrant counterclockwise and -1 for
        /// a step clockwise. A jump to the opposite quadrant adds +2 or -2 by the sign of the cross
        /// product. A closed loop around the point totals +4 or -4 depending on vertex order.
        /// Example: the square (1,1), (-1,1), (-1,-1), (1,-1) around the origin steps 0→1→2→3→0,
        /// giving sum 4, inside.
        /// </summary>
        public static bool PtInPolygon(DVector3 point, System.Collections.Generic.List<DVector3> pointsList)
        {
            int i, j, k, d;
            int sum = 0;
            k = GetQuadrant(pointsList[0] - point);

            for (i = 0; i < pointsList.Count; i++)
            {
                j = (i + 1) % pointsList.Count;
                DVector3 p2 = pointsList[j] - point;
                DVector3 p1 = pointsList[i] - point;
                // Only p2 is checked against the point, but j takes every index once as i wraps,
                // so every vertex is covered. Breaking leaves i below Count, which reports the
                // point as inside.
                if ((DblCmp(p2.x) == 0) && (DblCmp(p2.z) == 0)) //多边形的顶点就是选定的点
                {
                    break;
                }

                int cmpDet = DblCmp(Det(p1.x, p1.z, p2.x, p2.z));
                // When p1 and p2 are collinear with the origin and have opposite or zero signs on
                // both axes, the origin lies between them, so the point is on this edge.
                if ((cmpDet == 0) && (DblCmp(p1.x * p2.x) <= 0) && (DblCmp(p1.z * p2.z) <= 0)) //多边形的边在选定的点上
                {
                    break;
                }

                d = GetQuadrant(p2);
                if (((k + 1) % 4) == d)
                {
                    sum++;
                }
                else if (((k + 2) % 4) == d)
                {
                    if (cmpDet > 0)
                    {
                        sum += 2;
                    }
                    else
                    {
                        sum -= 2;
                    }
                }
                else if (((k + 3) % 4) == d)
                {
                    sum--;
                }
                // A step within the same quadrant adds nothing; k follows the quadrant of the
                // latest vertex so the next step is measured from it.
                k = d;
            }
            if (i < pointsList.Count)
            {
                return true; //选定的点在多边形的顶点或者边上
            }
            if (Mathf.Abs(sum) == 4)
            {
                return true; //选定的点在多边形内部
            }

            return false; //选定的点在多边形外部
        }

        /// <summary>
        /// Array version of the same winding count; an empty array throws at index 0, just as the
        /// list version does for an empty list.
        /// </summary>
        public static bool PtInPolygon(DVector3 point, DVector3[] pointsList)
        {
            int i, j, k, d;
            int sum = 0;
            k = GetQuadrant(pointsList[0] - point);

            for (i = 0; i < pointsList.Length; i++)
            {
                j = (i + 1) % pointsList.Length;
                DVector3 p2 = pointsList[j] - point;
                DVector3 p1 = pointsList[i] - point;
                if ((DblCmp(p2.x) == 0) && (DblCmp(p2.z) == 0)) //多边形的顶点就是选定的点
                {
                    break;
                }
                int cmpDet = DblCmp(Det(p1.x, p1.z, p2.x, p2.z));
                if ((cmpDet == 0) && (DblCmp(p1.x * p2.x) <= 0) && (DblCmp(p1.z * p2.z) <= 0)) //多边形的边在选定的点上
                {
                    break;
                }

                d = GetQuadrant(p2);
                if (((k + 1) % 4) == d)
                {
                    sum++;
                }
                else if (((k + 2) % 4) == d)
                {
                    if (cmpDet > 0)
                    {
                        sum += 2;
                    }
                    else
                    {
                        sum -= 2;
                    }
                }
                else if (((k + 3) % 4) == d)
                {
                    sum--;
                }
                k = d;
            }

            if (i < pointsList.Length)
            {
                return true; //选定的点在多边形的顶点或者边上
            }
            if (Mathf.Abs(sum) == 4)
            {
                return true; //选定的点在多边形内部
            }

            return false; //选定的点在多边形外部
        }

        /// <summary>
        /// Converts the point and vertices with ToVector3 and hands them to the Vector3 version, so
        /// the test runs on the converted values.
        /// </summary>
        public static bool PtInPolygonNotOnEdge(DVector3 point, System.Collections.Generic.List<DVector3> pointsList)
        {
            Vector3[] points = new Vector3[pointsList.Count];
            for (int i = 0; i < pointsList.Count; i++)
            {
                points[i] = pointsList[i].ToVector3();
            }
            return PtInPolygonNotOnEdge(point.ToVector3(), points);
        }

        /// <summary>
        /// Vector3 version of the winding count, read in X and Z. IsPolygonContainSegment relies on
        /// it treating boundary points as inside.
        /// </summary>
        public static bool PtInPolygon(Vector3 point, Vector3[] pointsList)
        {
            int i, j, k, d;
            int sum = 0;
            k = GetQuadrant(pointsList[0] - point);

            for (i = 0; i < pointsList.Length; i++)
            {
                j = (i + 1) % pointsList.Length;
                Vector3 p2 = pointsList[j] - point;
                Vector3 p1 = pointsList[i] - point;
                if ((DblCmp(p2.x) == 0) && (DblCmp(p2.z) == 0)) //多边形的顶点就是选定的点
                {
                    break;
                }

                int cmpDet = DblCmp(Det(p1.x, p1.z, p2.x, p2.z));
                if ((cmpDet == 0) && (DblCmp(p1.x * p2.x) <= 0) && (DblCmp(p1.z * p2.z) <= 0)) //多边形的边在选定的点上
                {
                    break;
                }

                d = GetQuadrant(p2);
                if (((k + 1) % 4) == d)
                {
                    sum++;
                }
                else if (((k + 2) % 4) == d)
                {
                    if (cmpDet > 0)
                    {
                        sum += 2;
                    }
                    else
                    {
                        sum -= 2;
                    }
                }
                else if (((k + 3) % 4) == d)
                {
                    sum--;
                }
                k = d;
            }

            if (i < pointsList.Length)
            {
                return true; //选定的点在多边形的顶点或者边上
            }
            if (Mathf.Abs(sum) == 4)
            {
                return true; //选定的点在多边形内部
            }

            return false; //选定的点在多边形外部
        }

        /// <summary>
        /// Same walk as PtInPolygon, but a point on a vertex or edge breaks out and returns false,
        /// so only strictly interior points pass. Closeness to the boundary is judged by DblCmp's
        /// 1e-5 window on the shifted coordinates and their cross product.
        /// </summary>
        public static bool PtInPolygonNotOnEdge(Vector3 point, Vector3[] pointsList)
        {
            int i, j, k, d;
            int sum = 0;
            k = GetQuadrant(pointsList[0] - point);

            for (i = 0; i < pointsList.Length; i++)
            {
                j = (i + 1) % pointsList.Length;
                Vector3 p2 = pointsList[j] - point;
                Vector3 p1 = pointsList[i] - point;
                if ((DblCmp(p2.x) == 0) && (DblCmp(p2.z) == 0)) //多边形的顶点就是选定的点
                {
                    break;
                }

                int cmpDet = DblCmp(Det(p1.x, p1.z, p2.x, p2.z));
                if ((cmpDet == 0) && (DblCmp(p1.x * p2.x) <= 0) && (DblCmp(p1.z * p2.z) <= 0)) //多边形的边在选定的点上
                {
                    break;
                }

                d = GetQuadrant(p2);
                if (((k + 1) % 4) == d)
                {
                    sum++;
                }
                else if (((k + 2) % 4) == d)
                {
                    if (cmpDet > 0)
                    {
                        sum += 2;
                    }
                    else
                    {
                        sum -= 2;
                    }
                }
                else if (((k + 3) % 4) == d)
                {
                    sum--;
                }
                k = d;
            }

            if (i < pointsList.Length)
            {
                return false; //选定的点在多边形的顶点或者边上
            }
            if (Mathf.Abs(sum) == 4)
            {
                return true; //选定的点在多边形内部
            }

            return false; //选定的点在多边形外部
        }
        #endregion 
        
        /// <summary>
        /// 生成2个对象的间折线路径
        /// 最短距离计算 板卡 和 板卡  板卡 和 垫板  垫板 和 垫板           
        /// </summary>
        /// <returns></returns>
        public static Vector3[] GenerateLinePath(BaseObject objA, BaseObject objB)
        {
            // The swap makes objA the object whose transform is lower, so the path starts at the
            // lower object. Example with a shared parent of Height 2: posA (0,1,0) and posB
            // (4,3,2) give maxHeight 4 and the path (0,1,0), (0,4,0), (0,4,2), (4,4,2), (4,3,2).
            // The path goes up, along Z, along X and down.
            if (objA.transform.position.y > objB.transform.position.y)
            {
                var temp = objB;
                objB = objA;
                objA = temp;
            }

            Vector3 posA = objA.transform.position;
            Vector3 posB = objB.transform.position;
            // Objects tagged Placement must be Placement instances, because the result of the
            // as-cast is used without a check. Their end point is raised by BodySize.y. After this
            // lift posA can end up above posB, which is why both heights are compared below.
            if (objA.CompareTag("Placement"))
            {
                Placement obj = objA as Placement;
                posA = obj.transform.position;
                posA.y += obj.BodySize.y;
            }
            if (objB.CompareTag("Placement"))
            {
                Placement obj = objB as Placement;
                posB = obj.transform.position;
                posB.y += obj.BodySize.y;
            }
            Vector3[] desPath = null;

            ////相同的基板
            if ((objA.ParentObject.ID.Equals(objB.ParentObject.ID)))
            {
                float maxHeight = posB.y > posA.y ? posB.y : posA.y;
                // The floor plan is taken from objA alone; both objects share the same parent in
                // this branch.
                FloorPlan parent = Util.GetFloorPlanFromParent(objA);
                maxHeight += parent.Height / 2;

                //生成线的初始pos
                desPath = new Vector3[5];
                desPath[0] = posA;
                desPath[1] = new Vector3(desPath[0].x, maxHeight, desPath[0].z);
                desPath[2] = new Vector3(desPath[1].x, desPath[1].y, posB.z);
                desPath[3] = new Vector3(posB.x, desPath[2].y, posB.z);
                desPath[4] = new Vector3(posB.x, posB.y, posB.z);
            }
            ////不同的基板
            else
            {
                // Across parents, the path rises by half of objA's floor-plan Height and runs
                // along Z. It then climbs to posB.y plus half of objB's floor-plan Height, unless
                // it is already higher, runs along X and drops to posB. Example: posA (0,1,0) with
                // Height A 4 and posB (5,2,6) with Height B 2 give (0,1,0), (0,3,0), (0,3,6),
                // (0,3,6), (5,3,6), (5,2,6). When the heights are equal, a point repeats as a
                // zero-length step.
                FloorPlan parentA = Util.GetFloorPlanFromParent(objA);
                FloorPlan parentB = Util.GetFloorPlanFromParent(objB);

                float maxHeight = posB.y + parentB.Height / 2;
                desPath = new Vector3[6];
                desPath[0] = posA;
                desPath[1] = desPath[0] + new Vector3(0, parentA.Height / 2, 0);
                desPath[2] = new Vector3(desPath[1].x, desPath[1].y, posB.z);
                if (maxHeight < desPath[1].y)
                    maxHeight = desPath[1].y;
                desPath[3] = new Vector3(desPath[2].x, maxHeight, posB.z);

                desPath[4] = new Vector3(posB.x, maxHeight, posB.z);
                desPath[5] = new Vector3(posB.x, posB.y, posB.z);
                desPath[5].y = posB.y;
            }

            return desPath;
        }
    }
}
