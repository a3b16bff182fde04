/*
 * Planar geometry on DVector3 points projected onto the x–z plane, where the geometric tests
 * ignore y and most comparisons use the absolute tolerance ERR: segment and point predicates,
 * signed polygon area, point-in-polygon and polygon-in-polygon tests, convex hull, ear-clipping
 * triangulation and largest-inscribed-circle searches. Polygon reconstruction starts in
 * DetectPolygonsFromSingleDirectionLines. Directed lines are bucketed by start point and walked
 * into loops by always taking the most counterclockwise turn, the rule
 * NextSingleDirectionLineDetect applies and CheckIfLeftMost reuses. The loops become vertex lists,
 * are split by the sign of their area, and each counterclockwise outer has its directly nested
 * loops joined in through bridge lines before the lines are walked again. Graham_scan,
 * Triangulation_new and PutOutsideInsidePointTogether_new change the lists they are given. The
 * only static state is the two constants.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GeometricAlgorithm
{
    /// <summary>
    /// Boundary cases have no constant here: the point overload returns 1 when the point lies on an
    /// edge, and the polygon overload returns 1 when every vertex of each polygon lies on the
    /// other's boundary.
    /// </summary>
    public static class RelationType { public const int INSIDE = 0, OUTSIDE = 2; } // the values InsidePolygon returns
    #region utility functions

    /// <summary>
    /// Absolute tolerance behind every comparison helper below; differences of at most 1e-6 count
    /// as equal whatever the size of the coordinates.
    /// </summary>
    private static double ERR = 1e-6;
    private static double PI = 3.141592653589793;
    /// utility comparison functions 
    public static bool IsEqualDouble(double a, double b)
    {
        // Example: a = 2.0000005 and b = 2 differ by 5e-7, so they are equal here and neither
        // IsGreaterDouble nor IsLessDouble holds; for finite inputs exactly one of the three
        // predicates is true.
        return Math.Abs(a - b) <= ERR;
    }

    public static bool IsGreaterDouble(double a, double b)
    {
        return a - b > ERR;
    }

    public static bool IsLessDouble(double a, double b)
    {
        return b - a > ERR;
    }

    public static bool IsZero(double a)
    {
        // Values in [-1e-6, 1e-6] are zero, and so are neither positive nor negative for the two
        // tests below.
        return IsEqualDouble(a, 0);
    }

    public static bool IsPositive(double a)
    {
        return IsGreaterDouble(a, 0);
    }

    public static bool IsNegative(double a)
    {
        return IsLessDouble(a, 0);
    }

    /// Cross product of the xz projection of the vector v_e - v_s and u_e - u_s 
    private static double CrossXZ(DVector3 u_e, DVector3 v_e, DVector3 s)
    {
        // Expands to (u_e − s) × (v_e − s), with x as the first axis and z as the second. It is
        // positive when v_e lies counterclockwise of u_e around s in an x-right, z-up view.
        // Example: s = (0,0), u_e = (1,0), v_e = (0,1) gives 1·1 − 0·0 = 1.
        return (u_e.x - s.x) * (v_e.z - s.z) - (v_e.x - s.x) * (u_e.z - s.z);
    }

    /// check if there is a point v_e that makes s->u_e->v_e counterclockwised
    private static bool IsCCW(DVector3 u_e, DVector3 v_e, DVector3 s)
    {
        // Collinear points give a cross product within tolerance of zero, so they do not count as
        // counterclockwise.
        return IsPositive(CrossXZ(u_e, v_e, s));
    }
    #endregion

    #region relationship check functions for points and lines
    /// Check if two line segment has intersection , of if one of the start end point lies on the 
    /// other line
    public static bool HasCommonPoint(DVector3 u_s, DVector3 u_e, DVector3 v_s, DVector3 v_e)
    {
        // The first four terms reject segments whose x or z extents are apart by more than ERR.
        // Each of the last two multiplies the cross products for the other segment's two endpoints
        // with one sign flipped, so it is non-negative when those endpoints straddle the line or
        // touch it. Touching at an endpoint and collinear overlap therefore both count as a common
        // point. The extent terms matter for collinear segments, where both products are zero.
        return (!IsLessDouble(Math.Max(u_s.x, u_e.x), Math.Min(v_s.x, v_e.x))
                && !IsLessDouble(Math.Max(v_s.x, v_e.x), Math.Min(u_s.x, u_e.x))
                && !IsLessDouble(Math.Max(u_s.z, u_e.z), Math.Min(v_s.z, v_e.z))
                && !IsLessDouble(Math.Max(v_s.z, v_e.z), Math.Min(u_s.z, u_e.z))
                && !IsNegative(CrossXZ(v_s, u_e, u_s) * CrossXZ(u_e, v_e, u_s))
                && !IsNegative(CrossXZ(u_s, v_e, v_s) * CrossXZ(v_e, u_e, v_s))
                );
    }

    /// Check if two line segment has intersection at their interual points
    public static bool HasCommonPointWithDifferentEndpoints(DVector3 u_s, DVector3 u_e, DVector3 v_s, DVector3 v_e)
    {
        // Each of these four checks returns true when an endpoint of one segment lies on the other
        // segment at a point that is not one of that segment's own endpoints, as in a T-junction.
        // Endpoints are matched with DVector3's == and != operators.
        if (v_s != u_s && v_s != u_e && OnSegment(u_s, u_e, v_s))
            return true;
        if (v_e != u_s && v_e != u_e && OnSegment(u_s, u_e, v_e))
            return true;
        if (u_s != v_s && u_s != v_e && OnSegment(v_s, v_e, u_s))
            return true;
        if (u_e != v_s && u_e != v_e && OnSegment(v_s, v_e, u_e))
            return true;
        // Once no endpoint touches the other segment's interior, two segments that share an
        // endpoint can meet only at that endpoint, and that contact is not counted.
        if (u_s == v_s || u_s == v_e || u_e == v_s || u_e == v_e)
            return false;
        // No endpoint of either segment lies on the other here, so any common point found is an
        // interior crossing.
        return false || HasCommonPoint(u_s, u_e, v_s, v_e);
    }
    /// proper intersection where two lines have single internal point in common 
    public static bool ProperIntersection(DVector3 u_s, DVector3 u_e, DVector3 v_s, DVector3 v_e)
    {
        // Every case where an endpoint of one segment lies on the other is excluded, including
        // shared endpoints and collinear overlap. What remains is a crossing at one point interior
        // to both segments.
        return HasCommonPoint(u_s, u_e, v_s, v_e)
            && !OnSegment(u_s, u_e, v_s)
            && !OnSegment(u_s, u_e, v_e)
            && !OnSegment(v_s, v_e, u_e)
            && !OnSegment(v_s, v_e, u_s);
    }

    /// find the intercaction point of two lines if they intersect
    public static bool intersect_point_but_not_on_endpoints(ref DVector3 inter, DVector3 u_s, DVector3 u_e, DVector3 v_s, DVector3 v_e)
    {
        // ProperIntersection already rules out parallel and collinear segments, so the denominator
        // below is nonzero.
        if (ProperIntersection(u_s, u_e, v_s, v_e))
        {
            // Solves u_s + t(u_e − u_s) = v_s + s(v_e − v_s) for t by Cramer's rule, with one row
            // for z and one for x. a is u's direction, b is v's direction negated, and c is the
            // offset between the two starts. Example: u (0,0)→(2,2) and v (0,2)→(2,0) give a_1 =
            // 2, b_1 = 2, c_1 = 2, a_2 = 2, b_2 = −2, c_2 = 0, so t = −4 / −8 = 0.5 and the point
            // is (1, 1).
            double a_1 = u_e.z - u_s.z, b_1 = v_s.z - v_e.z, c_1 = v_s.z - u_s.z;
            double a_2 = u_e.x - u_s.x, b_2 = v_s.x - v_e.x, c_2 = v_s.x - u_s.x;
            double temp = (c_1 * b_2 - c_2 * b_1) / (a_1 * b_2 - a_2 * b_1);
            inter.x = u_s.x + temp * a_2;
            inter.z = u_s.z + temp * a_1;
            // Only x and z are solved; the height is taken from u_s.
            inter.y = u_s.y;
            return true;
        }
        // inter is written only when true is returned.
        return false;
    }
    /// check if a point lies on a line
    public static bool OnLine(DVector3 l_s, DVector3 l_e, DVector3 p)
    {
        // Tests p for collinearity with the infinite line through l_s and l_e; when l_s equals l_e
        // the cross product is zero and every p passes.
        return IsZero(CrossXZ(l_e, p, l_s));
    }
    /// check if a point lies on a line segment
    public static bool OnSegment(DVector3 l_s, DVector3 l_e, DVector3 p)
    {
        // p must be collinear within tolerance and inside the segment's bounding box. On each
        // axis, (p − l_s)(p − l_e) is non-positive exactly when p's coordinate lies between the
        // endpoints' coordinates. Example: l (0,0)→(2,0) and p (3,0) give an x product of 3·1 = 3
        // > 0, so p is off the segment.
        return IsZero(CrossXZ(l_e, p, l_s)) && !IsPositive((p.x - l_s.x) * (p.x - l_e.x)) && !IsPositive((p.z - l_s.z) * (p.z - l_e.z));
    }
    /// calculate the area of a polygon, which is counterclockwise if that is positive
    public static double area_of_polygon(List<DVector3> polygon)
    {
        // Shoelace formula written as the sum of z_i·(x_{i−1} − x_{i+1}) over the cyclic vertex
        // list, then halved. Example: the square (0,0),(1,0),(1,1),(0,1) in (x,z) gives terms 0,
        // 0, 1 and 1, so the area is 1; the reversed order gives −1. Fewer than 3 vertices return
        // 0.
        int n = polygon.Count;
        if (n < 3)
            return 0;
        int i = 0; double sum = 0;
        // The i = 0 term is written separately because its predecessor wraps around to index n −
        // 1.
        sum = polygon[0].z * (polygon[n - 1].x - polygon[1].x);
        for (i = 1; i < n; i++)
        {
            sum += polygon[i].z * (polygon[i - 1].x - polygon[(i + 1) % n].x);
        }
        return sum / 2.0f;
    }
    /// check if a point is in a polygon or not
    public static int InsidePolygon(List<DVector3> poly, DVector3 q)
    {
        // Ray casting in x–z: the ray runs from q toward +x and is modelled as the segment from q
        // to x = double.MaxValue at q's z. The method returns 1 as soon as q lies on an edge;
        // otherwise an odd crossing count gives 0 and an even count gives 2. An empty polygon
        // gives 2.
        int cnt = 0;
        int i = 0;
        int n_vertexs = 0;
        DVector3 inf = new DVector3(q.x, q.y, q.z), sup = new DVector3(double.MaxValue, q.y, q.z);

        n_vertexs = poly.Count;

        for (i = 0; i < n_vertexs; i++)
        {
            DVector3 u_s = poly[i];
            DVector3 u_e = poly[(i + 1) % n_vertexs];
            if (OnSegment(u_s, u_e, q))
                return 1;
            // A crossing strictly inside both the ray and the edge counts once.
            if (ProperIntersection(inf, sup, u_s, u_e))
                cnt++;
            // A vertex lying on the ray is reached by two edges, so it is counted only through an
            // edge whose other end lies strictly below it in z: the edge arriving from below or
            // the edge leaving downward. Neighbours below and above give 1, a real crossing.
            // Neighbours both below give 2 and both above give 0, a tangent that keeps the parity.
            // Edges lying along the ray are counted by neither test.
            if (OnSegment(inf, sup, u_e) && !OnSegment(inf, sup, u_s) && IsGreaterDouble(u_e.z, u_s.z))
                cnt++;
            if (!OnSegment(inf, sup, u_e) && OnSegment(inf, sup, u_s) && IsLessDouble(u_e.z, u_s.z))
                cnt++;
        }
        if (cnt % 2 == 1)
            return (0);
        return (2);


    }
    /// check if a polygon is inside the other or not 
    public static int InsidePolygon(List<DVector3> poly_out, List<DVector3> poly_in)
    {
        // flag stays true only while every vertex tested so far lies on the other polygon's
        // boundary.
        bool flag = true;

        // The method returns 2 as soon as a vertex of poly_in is outside poly_out. Only vertices
        // are tested, not edges.
        for (int i = 0; i < poly_in.Count; i++)
        {
            int relation = InsidePolygon(poly_out, poly_in[i]);
            if (relation == RelationType.OUTSIDE)
                return 2;
            if (relation == RelationType.INSIDE)
                flag = false;
        }
        // When every vertex of poly_in lies on poly_out's boundary, the test is repeated the other
        // way round. Any poly_out vertex strictly inside poly_in gives 2, all of them on poly_in's
        // boundary gives 1, and anything else gives 0. Example: with a square as poly_out and a
        // triangle on three of its corners as poly_in, the result is 0, because the square's
        // fourth corner is outside the triangle.
        if (flag)
        {
            for (int j = 0; j < poly_out.Count; j++)
            {
                int relation = InsidePolygon(poly_in, poly_out[j]);
                if (relation == RelationType.INSIDE)
                    return 2;
                if (relation == RelationType.OUTSIDE) flag = false;
            }
            if (flag)
                return 1;
        }
        // 0 means poly_in is treated as lying inside poly_out.
        return 0;
    }
    /// check if a point is inside a convex polygon or not, only work for convex polygon
    public static bool InsideOrOnConvexPolygon(List<DVector3> polygon, DVector3 q)
    {
        // The vertex average serves as a reference point, which lies inside a convex polygon. q is
        // inside or on the polygon when, for every edge, it is not strictly on the opposite side
        // of that edge's line from the reference point. A zero cross product never rejects, so
        // points on the boundary return true.
        DVector3 center;
        center = new DVector3();
        int n_vertexs = polygon.Count;
        center.x = 0;
        center.y = 0;
        center.z = 0;

        //calculate the inner point
        int i = 0;
        for (; i < n_vertexs; i++)
        {
            center.x += polygon[i].x;
            center.z += polygon[i].z;
        }
        center.x /= n_vertexs;
        center.z /= n_vertexs;

        for (i = 0; i < n_vertexs; i++)
        {
            // CrossXZ(x, p_i, p_{i+1}) gives the side of the edge line that x lies on. A product
            // that is negative beyond tolerance means the reference point and q lie on opposite
            // sides.
            if (IsNegative(CrossXZ(center, polygon[i], polygon[(i + 1) % n_vertexs]) * CrossXZ(q, polygon[i], polygon[(i + 1) % n_vertexs])))
            {
                return false;
            }
        }
        return true;
    }
    /// check the angle between two vectors
    private static double AngleR(DVector3 v1, DVector3 v2)
    {
        // Signed angle from v1 to v2 in the x–z plane, taken from the arccos of the normalised dot
        // product; it is positive when v2 is counterclockwise of v1. Example: v1 = (1,0) and v2 =
        // (0,1) give a dot of 0 and an angle of π/2, and since x1·z2 = 1 > z1·x2 = 0 the result is
        // +π/2; swapping the vectors gives −π/2.
        double result, dot_value, module_vector_muti;
        double x1 = v1.x, z1 = v1.z;
        double x2 = v2.x, z2 = v2.z;
        dot_value = x1 * x2 + z1 * z2;
        module_vector_muti = (x1 * x1 + z1 * z1) * (x2 * x2 + z2 * z2);
        dot_value /= Math.Sqrt(module_vector_muti);
        // Cosines within ERR of 1 snap to 0, which also keeps Math.Acos from seeing values pushed
        // past 1 by rounding. With a zero-length vector the cosine is NaN, every tolerance test
        // fails, and this check returns 0.
        if (!IsLessDouble(dot_value, 1))
            return 0;
        // Antiparallel vectors give −π, so results lie in [−π, π) and a U-turn ranks below every
        // other turn when NextSingleDirectionLineDetect takes the maximum.
        if (!IsGreaterDouble(dot_value, -1))
            return -PI;
        result = Math.Acos(dot_value);
        if (IsGreaterDouble(x1 * z2, z1 * x2))
            return result;
        return (-1 * result);
    }

    #endregion

    #region  construct meaning polygon from lines L_{1~n}

    /// <summary>
    ///  L => {lines with starting points == index of P }, where 1<=P<=N,
    ///  P stands for the index of points set
    /// </summary>
    /// <param name="lines_start_index_list"></param>
    /// <param name="lines_end_index_list"></param>
    /// <param name="point_count"></param>
    ///  the return value is the map from points list's element to lines starting from it's index
    /// <returns></returns>
    private static List<List<int>> GetPointsStartingSingleDirectionLinesList(List<int> lines_start_index_list, List<int> lines_end_index_list, int point_count)
    {
        // Entry k lists, in ascending order, every line that starts at point k, and point indexes
        // must lie in [0, point_count). Example: starts [0, 2, 0] over three points give [[0, 2],
        // [], [1]].
        List<List<int>> result = new List<List<int>>();

        for (int i = 0; i < point_count; i++)
        {
            result.Add(new List<int>());
        }
        // Line i runs from lines_start_index_list[i] to lines_end_index_list[i], so the two lists
        // must have the same length.
        for (int i = 0, length = lines_end_index_list.Count; i < length; i++)
        {
            int ind = lines_start_index_list[i];
            result[ind].Add(i);
        }
        return result;
    }

    /// return the max clockwise angle's line. 
    private static int NextSingleDirectionLineDetect(
        ref int last_p, ref int current_p,
        List<int> next_posible_lines,
        List<int> lines_start_index_list, List<int> lines_end_index_list, List<DVector3> all_points_list)
    {
        // At current_p, picks the outgoing line that turns furthest counterclockwise from the
        // incoming direction last_p → current_p, that is, the one with the largest AngleR; a
        // single candidate is taken without measuring angles. On return, last_p and current_p have
        // moved one step along the chosen line, which is how callers walk a loop.
        int line_return = -1;
        if (next_posible_lines.Count == 0)
        {
            Debug.LogError("ZCDEBUG there must be Errors on the input data, there exists a point with no line start with it!");
        }
        else if (next_posible_lines.Count == 1)
        {
            line_return = next_posible_lines[0];
        }
        else
        {
            // −1000 is below any value AngleR returns, so the first candidate always sets the
            // maximum, and the strict < keeps the earliest candidate on ties. Example: with the
            // incoming direction +x, a line heading +z (+π/2) wins over one heading −z (−π/2).
            double max_angle = -1000;
            DVector3 diff_v = all_points_list[current_p] - all_points_list[last_p];
            foreach (int index in next_posible_lines)
            {
                int next_p = lines_end_index_list[index];
                DVector3 diff_v2 = all_points_list[next_p] - all_points_list[current_p];
                double angle = AngleR(diff_v, diff_v2);
                if (max_angle < angle)
                {
                    line_return = index; max_angle = angle;
                }
            }
        }
        last_p = current_p;

        if (line_return == -1)
        {
            Debug.LogError("ZCDEBUG this should not happen, cause result -1");
            line_return = next_posible_lines[0];
        }
        current_p = lines_end_index_list[line_return];
        return line_return;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="lines_start_index_list"></param>
    /// <param name="lines_end_index_list"></param>
    /// <param name="all_points_list"></param>
    /// <returns>return a vector, in which each element stands for a polygon constructed only by 
    /// all the lines with direction</returns>
    private static List<List<int>> GetEasySingleDirectionLinesList(List<int> lines_start_index_list, List<int> lines_end_index_list,
        List<DVector3> all_points_list, List<List<int>> points_starting_single_dirction_lines_list
    )
    {
        // Splits the directed lines into walks. Each unvisited line starts a walk that follows
        // NextSingleDirectionLineDetect until the line it picks was already visited; that line is
        // not added again. Every line is marked as it is added, so each line ends up in exactly
        // one walk and the inner loop runs at most lines_count steps in total.
        List<List<int>> result = new List<List<int>>();

        int lines_count = lines_end_index_list.Count;
        List<bool> visited_lines_signs = new List<bool>();
        for (int i = 0; i < lines_count; i++)
        {
            visited_lines_signs.Add(false);
        }

        for (int i = 0; i < lines_count; i++)
        {           
            if (!visited_lines_signs[i])
            {
                List<int> each_polygon = new List<int>();

                visited_lines_signs[i] = true;
                int start_index = lines_start_index_list[i];
                int end_index = lines_end_index_list[i];

                each_polygon.Add(i);
                int last_index = start_index;
                int current_index = end_index;

                while (true)
                {
                    List<int> points_starting_single_dirction_lines = new List<int>();

                    foreach (int line in points_starting_single_dirction_lines_list[current_index])
                    {
                        points_starting_single_dirction_lines.Add(line);
                    }
                    int next_line =
                        NextSingleDirectionLineDetect(
                            ref last_index, ref current_index,
                            points_starting_single_dirction_lines,
                            lines_start_index_list, lines_end_index_list, all_points_list
                        );
                    if (visited_lines_signs[next_line])
                        break;
                    each_polygon.Add(next_line);
                    visited_lines_signs[next_line] = true;
                }
                result.Add(each_polygon);
            }
        }
        return result;
    }

    /// <summary>
    ///  turn lines list => points list of the polygon
    /// </summary>
    /// <param name="one_line_list"></param>
    /// <param name="lines_start_index_list"></param>
    /// <param name="lines_end_index_list"></param>
    /// <param name="all_points_lis"></param>
    /// <returns></returns>
    private static List<int> TransferToPointListFromLineList(List<int> one_line_list,
        List<int> lines_start_index_list, List<int> lines_end_index_list, List<DVector3> all_points_lis)
    {
        List<int> result = new List<int>();
        // Takes the first line's start point, then the end point of every line except the last,
        // whose end is taken to close back on the first start. Example: lines a→b, b→c, c→a give
        // [a, b, c].
        result.Add(lines_start_index_list[one_line_list[0]]);
        for (int i = 0; i < one_line_list.Count - 1; i++)
        {
            int line_ind = one_line_list[i];
            result.Add(lines_end_index_list[line_ind]);
        }

        return result;
    }

    private static List<DVector3> TransferToDVectorListFromPointList(List<int> point_list, List<DVector3> all_points_list)
    {
        // Maps point indexes to coordinates, keeping their order and any repeats.
        List<DVector3> result = new List<DVector3>();
        foreach (int index in point_list)
        {
            result.Add(all_points_list[index]);
        }
        return result;
    }

    // spereate the result to different polygons as outside polygons and inside polygons
    private static void DivideByPositiveAreasAndNegativeAreas(List<List<DVector3>> input_vector,
        ref List<List<DVector3>> positive_vector, ref List<List<DVector3>> negative_vector)
    {
        foreach (List<DVector3> one_polygon in input_vector)
        {
            // Loops whose signed area exceeds ERR (counterclockwise in x–z) go to the positive
            // list. Clockwise loops and zero-area loops, such as a there-and-back pair of lines
            // whose two vertices give area 0, go to the negative list.
            double tt = area_of_polygon(one_polygon);
            if (tt > 0 && !IsEqualDouble(tt, 0))
            {
                positive_vector.Add(one_polygon);
            }
            else
            {
                negative_vector.Add(one_polygon);
            }

        }
    }

    private static void GetRelationshipsOfEasyDirectionPolys(List<List<DVector3>> negative_polys, ref int[,] negative_include_relation)
    {
        // Fills an n×n matrix: [i, j] = 1 when loop j lies inside loop i by the vertex test in
        // InsidePolygon, [j, i] = −1 as its mirror, and 0 when neither contains the other. Each
        // unordered pair is tested once because j starts at i, and the i-contains-j test takes
        // precedence.
        for (int i = 0; i < negative_polys.Count; i++)
        {
            for (int j = i; j < negative_polys.Count; j++)
            {
                if (i == j)
                    { negative_include_relation[i, j] = 0; }
                else if (InsidePolygon(negative_polys[i], negative_polys[j]) == 0)
                {
                    negative_include_relation[i, j] = 1;
                    negative_include_relation[j, i] = -1;
                }
                else if (InsidePolygon(negative_polys[j], negative_polys[i]) == 0)
                {
                    negative_include_relation[i, j] = -1;
                    negative_include_relation[j, i] = 1;
                }
                else 
                {
                    negative_include_relation[i, j] = 0;
                    negative_include_relation[j, i] = 0;
                }
            }
        }
    }

    // utilty function
    private static void ConstructPointsSequenceLists_new (List<List<DVector3>> positive_polys,
        List<List<DVector3>> negative_polys, List <DVector3> all_points_list, int[,] negative_include_relation,
        ref List<List<DVector3>> final_polys,
        ref List<List<DVector3>> outside_polys,
        ref List<List<List<DVector3>>> inside_poly_lists)
    {
        // is_in_matrix[i, j] is true when negative loop j lies inside positive loop i.
        bool[,] is_in_matrix = new bool[positive_polys.Count, negative_polys.Count];
        for (int i = 0; i < positive_polys.Count; i++)
        {
            for (int j = 0; j < negative_polys.Count; j++)
            {
                if (InsidePolygon(positive_polys[i], negative_polys[j]) == 0)
                {
                    is_in_matrix[i, j] = true;
                }
                else
                {
                    is_in_matrix[i, j] = false;
                }
            }
        }

        for (int i = 0; i < positive_polys.Count; i++)
        {
            //put the outside polygon as final
            List<DVector3> result_polygon = new List<DVector3>(positive_polys[i]);
            // result_polygon is a separate copy, so hole vertices appended to it while merging do
            // not change the list stored in outside_polys.
            outside_polys.Add(positive_polys[i]);
            List<List<DVector3>> layer_inside_polys = new List<List<DVector3>>();

            // A negative loop is a direct hole of outer i only if no other negative loop that
            // contains it also lies inside i. Example: with B inside A and A inside outer P, A is
            // kept for P and B is skipped, because A contains it and lies inside P.
            for (int j = 0; j < negative_polys.Count; j++)
            {
                if (is_in_matrix[i, j]) //seek for inside polygons
                {
                    bool flag = true;
                    for (int k = 0; k < negative_polys.Count; k++)
                    {
                        if (negative_include_relation[k, j] == 1 && is_in_matrix[i, k])
                        {
                            flag = false; break;
                        }
                    }
                    if (flag) //no other negative ployg include this one then put them into the inside vector;
                    { layer_inside_polys.Add(negative_polys[j]); }
                }
                
            }
            // final_polys, outside_polys and inside_poly_lists each gain exactly one entry per
            // iteration here and in the negative-loop pass below, so an index refers to the same
            // polygon in all three.
            inside_poly_lists.Add(layer_inside_polys);
            if (layer_inside_polys.Count > 0)
            {
                    // put the each output polygon and and input poly together
                    List<int> outside_points_seq = new List<int>();
                    List<int> inside_points_seq = new List<int>();

                    for (int j = 0; j < result_polygon.Count; j++)
                    {
                        DVector3 point_1 = result_polygon[j];
                        DVector3 point_2 = result_polygon[(j + 1) % result_polygon.Count];

                        //find index of point_1 and put it into lines_start_index_list
                        for (int k = 0; k < all_points_list.Count; k++)
                        {
                            if (point_1 == all_points_list[k])
                            {
                                outside_points_seq.Add(k); break;
                            }
                        }

                        //find index of point_2 and put it into lines_end_index_list
                        for (int k = 0; k < all_points_list.Count; k++)
                        {
                            if (point_2 == all_points_list[k])
                            {
                                inside_points_seq.Add(k); break;
                            }
                        }
                    }

                    // turn the input vector => lines start_end_index
                    for (int j = 0; j < layer_inside_polys.Count; j++)
                    {
                        List<DVector3> inside_poly = layer_inside_polys[j];
                        for (int k = 0; k < inside_poly.Count; k++)
                        {
                            DVector3 point_1 = inside_poly[k];
                            DVector3 point_2 = inside_poly[(k + 1) % inside_poly.Count];

                            //find index of point_1 and put it into lines_start_index_list
                            for (int l = 0; l < all_points_list.Count; l++)
                            {
                                if (point_1 == all_points_list[l])
                                {
                                    outside_points_seq.Add(l); break;
                                }
                            }

                            //find index of point_2 and put it into lines_end_index_list
                            for (int l = 0; l < all_points_list.Count; l++)
                            {
                                if (point_2 == all_points_list[l])
                                {
                                    inside_points_seq.Add(l); break;
                                }
                            }
                        }
                    }


                    // put all the holes of negtives into the outside.
                    result_polygon = PutOutsideInsidePointTogether_new(outside_points_seq, inside_points_seq, all_points_list,
                        result_polygon, layer_inside_polys);
            }
            final_polys.Add(result_polygon);
        }
        // cope with the rest negative polygan. 
        for (int i = 0; i < negative_polys.Count; i++)
        {
            bool flag = true;
            for (int j = 0; j < negative_polys.Count; j++)
            {
                if (negative_include_relation[j, i] == 1)
                {
                    flag = false;
                    break;
                }
            }
            if (flag)// no other negative ployg include this one then put them into the final place;
            {
                final_polys.Add(negative_polys[i]);
                outside_polys.Add(null);
                List<List<DVector3>> list_of_one_polygon = new List<List<DVector3>>();
                list_of_one_polygon.Add(negative_polys[i]);
                inside_poly_lists.Add(list_of_one_polygon);
            }
        }
        
    }

    // utlity function, not used
    private static void ConstructPointsSequenceLists(List<List<DVector3>> positive_polys,
        List<List<DVector3>> negative_polys, int[,] negative_include_relation,
        ref List<List<DVector3>> final_polys, 
        ref List<List<DVector3>> outside_polys, 
        ref List<List<List<DVector3>>> inside_poly_lists)
    {
        // Picks direct holes in the same way as ConstructPointsSequenceLists_new, but merges them
        // by geometric splicing in PutOutsideInsidePointTogether, so it needs no point index
        // lists.
        bool[,] is_in_matrix = new bool[positive_polys.Count, negative_polys.Count];
        for (int i = 0; i < positive_polys.Count; i++)
        {
            for (int j = 0; j < negative_polys.Count; j++)
            {
                if (InsidePolygon(positive_polys[i], negative_polys[j]) == 0)
                {
                    is_in_matrix[i, j] = true;
                }
                else
                {
                    is_in_matrix[i, j] = false;
                }
            }
        }

        for (int i = 0; i < positive_polys.Count; i++)
        {
            List<DVector3> result_polygon = new List<DVector3>(positive_polys[i]);
            outside_polys.Add(positive_polys[i]);
            List<List<DVector3>> layer_inside_polys = new List<List<DVector3>>();
            for (int j = 0; j < negative_polys.Count; j++)
            {
                if (is_in_matrix[i, j])
                {
                    bool flag = true;
                    for (int k = 0; k < negative_polys.Count; k++)
                    {
                        if (negative_include_relation[k, j] == 1 && is_in_matrix[i, k])
                        {
                            flag = false; break;
                        }
                    }
                    if (flag) // no other negative ployg include this one then put them into the inside vector;
                    { layer_inside_polys.Add(negative_polys[j]); }
                }
            }
            inside_poly_lists.Add(layer_inside_polys);
            if (layer_inside_polys.Count > 0)
            {
                result_polygon = PutOutsideInsidePointTogether(result_polygon, layer_inside_polys);
            }
            final_polys.Add(result_polygon);
        }
        // cope with the rest negative polygan. 
        for (int i = 0; i < negative_polys.Count; i++)
        {
            bool flag = true;
            for (int j = 0; j < negative_polys.Count; j++)
            {
                if (negative_include_relation[j, i] == 1)
                {
                    flag = false; break;
                }
            }
            if (flag)// no other negative ployg include this one then put them into the final place;
            { 
                final_polys.Add(negative_polys[i]);
                outside_polys.Add(null);
                List<List<DVector3>> list_of_one_polygon = new List<List<DVector3>>();
                list_of_one_polygon.Add(negative_polys[i]);
                inside_poly_lists.Add(list_of_one_polygon);
            }
        }
    }

    // for the one sitution that two line cross on one point. So that the loop may be break. This function linked together...
    private static void LinkDepartsTogether(ref List<int> lines_start_index_list, ref List<int> lines_end_index_list, List<DVector3> all_points_list)
    {
    }

    /// <summary>
    /// used to detect single positive polygon and negative polygon from the single direction lines.
    /// The input vectors should be sequencial identified
    /// </summary>
    /// <param name="lines_start_index_list">single direciton lines start index</param>
    /// <param name="lines_end_index_list">single direciton lines end index</param>
    /// <param name="all_points_list">all points list</param>
    /// <param name="outside_polys">output: relationship between the polygans</param>
    /// <param name="inside_poly_lists">output: relationship between the polygans</param>
    /// <returns>the output should be a list of list of list of DVector3D, represents all recovered polygon 
    /// </returns>
    public static  List<List<DVector3>> DetectPolygonsFromSingleDirectionLines(List<int> lines_start_index_list, List<int> lines_end_index_list,
        List<DVector3> all_points_list, ref List<List<DVector3>> outside_polys, ref List<List<List<DVector3>>> inside_poly_lists)
    {
        List<List<DVector3>> final_polys = new List<List<DVector3>>();
        // Bucketing by start point lets each walk step look up the outgoing lines of its current
        // point directly.
        List<List<int>> points_starting_single_dirction_lines_list =
            GetPointsStartingSingleDirectionLinesList(lines_start_index_list, lines_end_index_list, all_points_list.Count);

        List<List<int>> lines_list =
            GetEasySingleDirectionLinesList(
                lines_start_index_list, lines_end_index_list,
                all_points_list, points_starting_single_dirction_lines_list
                );

        List<List<DVector3>> ans_polynomials = new List<List<DVector3>>();

        // Each walk becomes a loop of coordinates, going from line indexes to point indexes to
        // DVector3 values.
        foreach (List<int> each_polygon_line_list in lines_list)
        {
            ans_polynomials.Add(TransferToDVectorListFromPointList(TransferToPointListFromLineList(each_polygon_line_list, lines_start_index_list, lines_end_index_list, all_points_list), all_points_list));
        }
        List<List<DVector3>> positive_ans_polynomials = new List<List<DVector3>>();
        List<List<DVector3>> negative_ans_polynomials = new List<List<DVector3>>();


        DivideByPositiveAreasAndNegativeAreas(ans_polynomials, ref positive_ans_polynomials, ref negative_ans_polynomials);
        int[,] negative_include_relation = new int[negative_ans_polynomials.Count, negative_ans_polynomials.Count];

        GetRelationshipsOfEasyDirectionPolys(negative_ans_polynomials, ref negative_include_relation);

        // outside_polys and inside_poly_lists are appended to, not cleared, so they line up with
        // the returned list only if they start empty.
        ConstructPointsSequenceLists_new(positive_ans_polynomials, negative_ans_polynomials, all_points_list,
            negative_include_relation, ref final_polys, ref outside_polys, ref inside_poly_lists);

        // Every vertex in all three outputs takes the height of all_points_list[0]: each is read,
        // has its y set, and is stored back at its index. A list that appears in more than one
        // output, such as a free-standing negative loop, is simply set again.
        if (all_points_list.Count > 0)
        {
            double total_height = all_points_list[0].y;

            for (int i = 0; i < final_polys.Count; i++)
            {
                for (int j = 0; j < final_polys[i].Count; j++)
                {
                    DVector3 transform_vector = final_polys[i][j];
                    transform_vector.y = total_height;
                    final_polys[i][j] = transform_vector;
                }
            }

            for (int i = 0; i < outside_polys.Count; i++)
            {
                // Null entries mark negative loops that have no outer polygon.
                if (outside_polys[i] != null)
                {
                    for (int j = 0; j < outside_polys[i].Count; j++)
                    {
                        DVector3 transform_vector = outside_polys[i][j];
                        transform_vector.y = total_height;
                        outside_polys[i][j] = transform_vector;
                    }
                }
            }

            for (int i = 0; i < inside_poly_lists.Count; i++)
            {
                for (int j = 0; j < inside_poly_lists[i].Count; j++)
                {
                    for (int k = 0; k < inside_poly_lists[i][j].Count; k++)
                    {
                        DVector3 transform_vector = inside_poly_lists[i][j][k];
                        transform_vector.y = total_height;
                        inside_poly_lists[i][j][k] = transform_vector;
                    }
                }
            }
        }


        return final_polys;
    }

    /// utility function: check whether target_point is the point chosen next when walking last_point -> current_point
    private static bool CheckIfLeftMost(DVector3 last_point, DVector3 current_point, DVector3 target_point, List<DVector3> current_link_points)
    {
        List<DVector3> all_points_list = new List<DVector3>();
        List<int> lines_start_index_list = new List<int>();
        List<int> lines_end_index_list = new List<int>();
        List<int> point_list = new List<int>();

        int target_point_index = -1;

        all_points_list.Add(current_point);
        int last_point_index = 0;
        all_points_list.Add(last_point);
        lines_start_index_list.Add(1);
        lines_end_index_list.Add(0);

        int point_last_index = 1;
        int point_current_index = 2;

        foreach (DVector3 link_point in current_link_points)
        {
            all_points_list.Add(link_point);

            lines_start_index_list.Add(0);
            lines_end_index_list.Add(point_current_index);

            point_list.Add(point_current_index - 1);

            if (link_point == target_point)
                target_point_index = point_current_index - 1;
            point_current_index++;
        }

        return target_point_index == NextSingleDirectionLineDetect(ref point_last_index, ref last_point_index, point_list, lines_start_index_list, lines_end_index_list, all_points_list);

    }

    /// <summary>
    /// put the holes together with the outside polygon gently. 
    /// </summary>
    /// <param name="lines_start_index_list"></param>
    /// <param name="lines_end_index_list"></param>
    /// <param name="all_points_list"></param>
    /// <param name="outside_poly"></param>
    /// <param name="inside_polys_list"></param>
    /// <returns></returns>
    private static List<DVector3> PutOutsideInsidePointTogether_new(List<int> lines_start_index_list, List<int> lines_end_index_list, List<DVector3> all_points_list, List<DVector3> outside_poly, List<List<DVector3>> inside_polys_list)
    {
        // Modifies its arguments in place: bridge lines are appended to the two line lists, and
        // hole vertices are appended to outside_poly.
        bool[] visited_list = new bool[inside_polys_list.Count];
        for (int i = 0; i < visited_list.Length; i++)
        { visited_list[i] = false; }
        int polys_count = inside_polys_list.Count;

        // Each round merges one hole: the unvisited hole holding the largest vertex x, where on
        // ties within tolerance the first such vertex wins. That vertex is joined to the first
        // outside_poly vertex whose connecting segment meets no existing line except at shared
        // endpoints.
        while (polys_count-- > 0)
        {
            //1. find the gentest inside polygon
            double max_x = double.MinValue;

            DVector3 inside_point;
            inside_point = new DVector3();
            int gentest_point_index = 0;
            int gentest_poly_index =-1;
            int current_link_index = 0;

            for (int i = 0; i < inside_polys_list.Count; i++)
            {
                if (!visited_list[i])
                {
                    List<DVector3> each_polygon = inside_polys_list[i];
                    for (int j = 0; j < each_polygon.Count; j++)
                    {
                        DVector3 tmp = each_polygon[j];
                        if (IsGreaterDouble(tmp.x, max_x))
                        {
                            max_x = tmp.x;
                            gentest_poly_index = i;
                            inside_point = tmp;                            
                        }
                    }
                }
            }

            visited_list[gentest_poly_index] = true;

            //transfer from DVector3 -> int
            for(int i=0;i<all_points_list.Count;i++)
            {
                if(all_points_list[i] == inside_point)
                {
                    gentest_point_index = i; break;
                }
            }

            for (int i = 0; i < outside_poly.Count; i++)
            {
                bool find_next_virtual_line = true;
                DVector3 point_1 = outside_poly[i];
                DVector3 point_2 = inside_point;

                // The test covers every line, including bridges added in earlier rounds, so a new
                // bridge crosses no edge and no earlier bridge.
                for (int j = 0; j < lines_start_index_list.Count; j++)
                {
                    DVector3 start_point = all_points_list[lines_start_index_list[j]];
                    DVector3 end_point = all_points_list[lines_end_index_list[j]];
                    if (HasCommonPointWithDifferentEndpoints(point_1, point_2, start_point, end_point))
                    {
                        find_next_virtual_line = false; break;
                    }
                }

                if (find_next_virtual_line)
                {
                    for (int j = 0; j < all_points_list.Count; j++)
                    {
                        if (all_points_list[j] == outside_poly[i])
                        {
                            current_link_index = j;
                            break;
                        }
                    }
                    // Adding both directions gives each endpoint one extra incoming and one extra
                    // outgoing line, so a walk can cross the bridge to the hole and return along
                    // it.
                    lines_start_index_list.Add(gentest_point_index);
                    lines_end_index_list.Add(current_link_index);
                    lines_start_index_list.Add(current_link_index);
                    lines_end_index_list.Add(gentest_point_index);
                    break;
                }
            }

            // The appended hole vertices become possible bridge ends for the holes merged later.
            for (int i = 0; i < inside_polys_list[gentest_poly_index].Count; i++)
            {
                outside_poly.Add(inside_polys_list[gentest_poly_index][i]);
            }

            
            
        }

        // Walks the enlarged line set in the same way as DetectPolygonsFromSingleDirectionLines;
        // once every hole is bridged, the walk is expected to form a single loop.
        List<List<int>> points_starting_single_dirction_lines_list =
            GetPointsStartingSingleDirectionLinesList(lines_start_index_list, lines_end_index_list, all_points_list.Count);

        List<List<int>> lines_list =
            GetEasySingleDirectionLinesList(
                lines_start_index_list, lines_end_index_list,
                all_points_list, points_starting_single_dirction_lines_list
            );

        List<List<DVector3>> ans_polynomials = new List<List<DVector3>>();

        foreach (List<int> each_polygon_line_list in lines_list)
        {
            ans_polynomials.Add(TransferToDVectorListFromPointList(TransferToPointListFromLineList(each_polygon_line_list, lines_start_index_list, lines_end_index_list, all_points_list), all_points_list));
        }

        // If more than one loop is found, the counts are logged and only the first loop is
        // returned.
        if (ans_polynomials.Count > 1)
        {
            Debug.LogError("WRONG! find many polys, should not happen");
            Debug.LogError("polys_count: " + ans_polynomials.Count);
            Debug.LogError("line_start count: " + lines_start_index_list.Count);
            Debug.LogError("line_end count: " + lines_end_index_list.Count);
        }
        return ans_polynomials[0]; // the first
    }

    private static List<DVector3> PutOutsideInsidePointTogether (List<DVector3> outside_poly, List<List<DVector3>> inside_polys_list)
    {
        // Copies the outline with every y set to 0; the holes are then spliced into this copy one
        // at a time.
        List<DVector3> result = new List<DVector3>();        

        foreach (DVector3 each_point in outside_poly)
        {
            result.Add(new DVector3(each_point.x, 0, each_point.z));
        }

        bool[] visited_list = new bool[inside_polys_list.Count];
        for (int i = 0; i < visited_list.Length; i++)
        { visited_list[i] = false; }
        int polys_count = inside_polys_list.Count;

        // Holes are taken in order of their largest qualifying vertex x, rightmost first.
        while (polys_count-- > 0)
        {
            
            //1. find the gentest inside polygon
            double max_x = double.MinValue;
            double max_z = 0;
            int max_x_index = 0;
            int max_poly_index = -1;

            for (int i = 0; i < inside_polys_list.Count; i++)
            {
                if (!visited_list[i])
                {
                    List<DVector3> each_polygon = inside_polys_list[i];
                    for (int j = 0; j < each_polygon.Count; j++)
                    {
                        DVector3 tmp = each_polygon[j];
                        // Ties within tolerance replace the candidate, so among equal x values the
                        // last qualifying vertex wins. A vertex qualifies only if, when it is
                        // reached from a point 20 units further toward +x, the leftmost-turn rule
                        // over every edge leaving that position in the hole picks this
                        // occurrence's own next vertex. This picks the right occurrence when a
                        // hole passes through the same point more than once.
                        if (IsEqualDouble(tmp.x, max_x) || IsGreaterDouble(tmp.x, max_x))
                        {


                            List<DVector3> check_list = new List<DVector3>();
                            for (int k = 0; k < each_polygon.Count; k++)
                            {
                                if (each_polygon[k] == each_polygon[j])
                                {
                                    check_list.Add(each_polygon[(k + 1) % each_polygon.Count]);
                                }
                            }
                            if (!CheckIfLeftMost(new DVector3(each_polygon[j].x + 20, each_polygon[j].y, each_polygon[j].z), each_polygon[j], each_polygon[(j + 1 + each_polygon.Count) % each_polygon.Count], check_list))
                                continue;

                            max_x = tmp.x;
                            max_z = tmp.z;
                            max_poly_index = i;
                            max_x_index = j;
                        }
                    }
                }
            }

            visited_list[max_poly_index] = true;

            List<DVector3> current_poly = inside_polys_list[max_poly_index];

            //2. pick the nearest outside edge crossed by the ray to the right
            int point_index_j = 0;
            // Step 2 casts a ray from the chosen vertex toward +x and keeps, among the outline
            // edges it touches, the one with the smallest hit x.
            double min_x = double.MaxValue;
            for (int i = 0; i < result.Count; i++)
            {
                if (HasCommonPoint(new DVector3(max_x, 0, max_z), new DVector3(double.MaxValue, 0, max_z), result[i], result[(i + 1) % result.Count]))
                {
                    double x_1 = result[i].x, z_1 = result[i].z;
                    double x_2 = result[(i + 1) % result.Count].x, z_2 = result[(i + 1) % result.Count].z;
                    double y = max_z;
                    double calculated_x;
                    // Hit x for the ray at z = max_z: a vertical edge gives its own x. An edge
                    // along the ray gives its nearer end, or the ray's start if the edge already
                    // covers it. Otherwise x is interpolated; e.g. the edge (4,0)→(6,4) at z = 1
                    // gives (1·2)/4 + 4 = 4.5.
                    if (x_1 == x_2)
                        calculated_x = x_1;
                    else if (z_1 == z_2)
                    {
                        if (Math.Min(x_2, x_1) >= max_x)
                        {
                            calculated_x = Math.Min(x_2, x_1);
                        }
                        else
                        {
                            calculated_x = max_x;
                        }
                    }
                    else
                        calculated_x = (((y - z_1) * (x_2 - x_1)) / (z_2 - z_1) + x_1);

                   
                    List<DVector3> check_list = new List<DVector3>();
                    check_list.Add(result[(i + 1) % result.Count]);
                    check_list.Add(new DVector3(calculated_x - 20,0,max_z));

                    // The hit is kept only if, walking the edge from result[i] to the hit point,
                    // the leftmost-turn rule would turn back toward −x rather than continue to the
                    // edge's end.
                    if (!CheckIfLeftMost(result[i], new DVector3(calculated_x, 0, max_z), new DVector3(calculated_x - 20, 0, max_z), check_list))
                    {
                         continue;
                    }
                    if (calculated_x < min_x)
                    {
                        min_x = calculated_x;
                        point_index_j = i;
                    }
                }
            }

            // 3. find the closest temporary link. 
            DVector3 inside_point;
            inside_point = new DVector3();
            // Step 3 walks the outline onward from the end of the hit edge and takes the first
            // vertex the hole vertex can link to. Arriving at that vertex along the outline, the
            // leftmost-turn rule over its outgoing edges plus the hole vertex must pick the hole
            // vertex, and the link must not properly cross any outline edge.
            for (int i = point_index_j + 1; i <= result.Count + point_index_j; i++)
            {
                bool is_closest_point = true;

                DVector3 original_inside_point = current_poly[max_x_index];
                DVector3 outside_point = result[i % result.Count];                

                List<DVector3> checked_list = new List<DVector3>();
                for (int j = 0; j < result.Count; j++)
                {
                    if (result[j] == outside_point)
                    {
                        checked_list.Add(result[(j + 1) % result.Count]);
                    }
                }
                checked_list.Add(original_inside_point);

                // i starts at point_index_j + 1 ≥ 1, so (i − 1) % result.Count is never negative.
                if (!CheckIfLeftMost(result[(i - 1) % result.Count], outside_point, original_inside_point, checked_list))
                {
                    is_closest_point = false;
                }
                else
                {
                    // When the hole vertex coincides with the outline vertex, no link segment
                    // exists, so the crossing test is skipped.
                    if (original_inside_point != outside_point)
                    {
                        for (int j = 0; j < result.Count; j++)
                        {
                            DVector3 outside_point_cp = result[j];
                            DVector3 outside_point_cp_n = result[(j + 1) % result.Count];

                            if (ProperIntersection(outside_point_cp, outside_point_cp_n, original_inside_point, outside_point))
                            {
                                is_closest_point = false;
                                break;
                            }
                        }
                    }

                    if (is_closest_point)
                    {
                        point_index_j = i % result.Count;
                        inside_point = result[point_index_j];                        
                        break;
                    }
                }
            }

            // Step 4 inserts, right after the chosen outline vertex, the hole's vertices from the
            // chosen one around and back to it, then the outline vertex again. Example: outline
            // [A, B, C, D] linked at B with hole [h0, h1, h2] entered at h1 gives [A, B, h1, h2,
            // h0, h1, B, C, D]. Later holes treat the spliced vertices as ordinary outline points.
            int point_index = point_index_j + 1;
            for (int i = 0; i < current_poly.Count + 1; i++)
            {
                int current_inside_poly_index = max_x_index + i;
                result.Insert(point_index, current_poly[current_inside_poly_index % current_poly.Count]);
                point_index++;
            }
            result.Insert(point_index, inside_point);
            point_index++;
        }
        return result;
    }

    #endregion
    /// <summary>
    /// check if two convex polygons insert with each other...
    /// </summary>
    /// <param name="gs1"></param>
    /// <param name="gs2"></param>
    /// <returns></returns>
    public static bool isCovexPolygonInsert(List<DVector3> gs1, List<DVector3> gs2)
    {
        // The polygons overlap or touch when a vertex of one lies inside or on the other, or
        // failing that, when any pair of edges shares a point. The edge test catches crossings
        // such as two thin rectangles forming a plus sign, where no vertex lies inside the other
        // polygon. Both polygons must be convex for the vertex test.
        for (int i = 0; i < gs1.Count; i++)
        {
            if (InsideOrOnConvexPolygon(gs2, gs1[i])) return true;
        }
        for (int j = 0; j < gs2.Count; j++)
        {
            if (InsideOrOnConvexPolygon(gs1, gs2[j])) return true;
        }
        for (int i = 0; i < gs1.Count; i++)
        {
            for (int j = 0; j < gs2.Count; j++)
            {
                if (HasCommonPoint(gs1[i], gs1[(i + 1) % gs1.Count], gs2[j], gs2[(j + 1) % gs2.Count]))
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Detect the Convex hull from a polygon
    /// </summary>
    /// <param name="PointSet"></param>
    /// <returns></returns>
    public static List<DVector3> Graham_scan(List<DVector3> PointSet)
    {

        int i, lowIndex, N = PointSet.Count, topStackIndex;
        List<DVector3> stack = new List<DVector3>();


        DVector3 temp;

        // Two or fewer points are copied unchanged.
        if (N <= 2)
        {
            for (i = 0; i < N; i++)
            {
                stack.Add(PointSet[i]);
            }
        }
        else
        {
            //find the lowest point
            lowIndex = 0;
            // The pivot is the point with the smallest z, then the smallest x, compared exactly.
            // It is swapped into index 0 of the caller's list, and the sort below reorders that
            // list in place as well.
            for (i = 1; i < N; i++)
            {
                if (PointSet[i].z < PointSet[lowIndex].z || (PointSet[i].z == PointSet[lowIndex].z && PointSet[i].x < PointSet[lowIndex].x))
                {
                    lowIndex = i;
                }
            }
            //lowest point is the first one 
            temp = PointSet[0];
            PointSet[0] = PointSet[lowIndex];
            PointSet[lowIndex] = temp;

            // Selection sort by polar angle around the pivot. A positive CrossXZ(P[j], P[low],
            // P[0]) means P[low] lies counterclockwise of P[j], so P[j] has the smaller angle and
            // is taken. Collinear points come nearest first, giving counterclockwise order from
            // the pivot.
            for (i = 1; i < N - 1; i++)
            {
                lowIndex = i;
                int j;
                for (j = i + 1; j < N; j++)
                {
                    if (IsGreaterDouble(CrossXZ(PointSet[j], PointSet[lowIndex], PointSet[0]), 0) ||
                        (IsEqualDouble(CrossXZ(PointSet[j], PointSet[lowIndex], PointSet[0]), 0) &&
                         IsLessDouble(doubleDistance(PointSet[0], PointSet[j]), doubleDistance(PointSet[0], PointSet[lowIndex]))))
                        lowIndex = j;
                }
                temp = PointSet[i];
                PointSet[i] = PointSet[lowIndex];
                PointSet[lowIndex] = temp;
            }
            stack.Add(PointSet[0]);
            stack.Add(PointSet[1]);
            stack.Add(PointSet[2]);

            // topStackIndex always equals stack.Count − 1.
            topStackIndex = 2;
            i = 3;
            for (; i < N; i++)
            {
                // Pops while the turn from stack[top − 1] through stack[top] to P[i] is clockwise
                // or straight, tested exactly with no tolerance, so only strict left turns remain
                // and collinear boundary points are dropped. Example: sorted
                // (0,0),(2,0),(1,1),(2,2),(0,2): (1,1) is popped when (2,2) arrives, and the hull
                // is (0,0),(2,0),(2,2),(0,2).
                while (topStackIndex > 0 && CrossXZ(PointSet[i], stack[topStackIndex], stack[topStackIndex - 1]) >= 0)
                {
                    stack.RemoveAt(topStackIndex);
                    topStackIndex--;
                }
                stack.Add(PointSet[i]);
                topStackIndex++;
            }
        }
        return stack;
    }

    private static List<DVector3> SimplyPoly(List<DVector3> dv_list)
    {
        // Builds an undirected neighbour set for each distinct point from the cyclic edge list. It
        // then deletes, one at a time, a point with exactly one remaining neighbour, removing it
        // from every set, until a full pass deletes nothing. This trims dead-end spurs that go out
        // and come back along the same edges. Points are matched by DVector3's equality and hash
        // code.
        Dictionary<DVector3, HashSet<DVector3>> map = new Dictionary<DVector3, HashSet<DVector3>>();

        for(int i = 0; i < dv_list.Count; i++)
        {
            int start_index = i;
            int end_index = (i + 1) % dv_list.Count;

            if (!map.ContainsKey(dv_list[start_index]))
            {
                map.Add(dv_list[start_index], new HashSet<DVector3>());
            }

            if (!map.ContainsKey(dv_list[end_index]))
            {
                map.Add(dv_list[end_index], new HashSet<DVector3>());
            }

            map[dv_list[start_index]].Add(dv_list[end_index]);
            map[dv_list[end_index]].Add(dv_list[start_index]);
        }

        HashSet<DVector3> deleted_set = new HashSet<DVector3>();

        bool deleted_flag = true;
        while(deleted_flag)
        {
            deleted_flag = false;
            foreach (var key in map.Keys)
            {
                if (deleted_set.Contains(key))
                    continue;
                // Points left with no neighbours have count 0 and are not deleted.
                if(map[key].Count == 1)
                {
                    deleted_flag = true;
                    deleted_set.Add(key);

                    foreach (var tt in map.Keys)
                    {
                        map[tt].Remove(key);
                    }

                    break;
                }

            }
        }

        List<DVector3> ans = new List<DVector3>();

        // Keeps the input order and drops every occurrence of a deleted point. Example: [A, B, C,
        // D, E, D] loses E, whose only neighbour is D, and gives [A, B, C, D, D].
        for(int i = 0; i < dv_list.Count; i++)
        {
            if(!deleted_set.Contains(dv_list[i]))
            {
                ans.Add(dv_list[i]);
            }
        }

        return ans;
    }

    /// <summary>
    /// Give a evaluate if two polygons are the same...
    /// </summary>
    /// <param name="dv3_list_a"></param>
    /// <param name="dv3_list_b"></param>
    /// <returns></returns>
    public static bool IsTheSamePoly(List<DVector3> dv3_list_a, List<DVector3> dv3_list_b)
    {
        dv3_list_a = SimplyPoly(dv3_list_a);
        dv3_list_b = SimplyPoly(dv3_list_b);

        // Both pruned outlines are tested each way with the vertex-based InsidePolygon; they count
        // as the same unless either direction returns 2.
        if (InsidePolygon(dv3_list_a, dv3_list_b) == 2 || InsidePolygon(dv3_list_b, dv3_list_a) == 2)
            return false;

        return true;
    }

    /// <summary>
    /// triangulate a polygon, without considering the whether polygon has hole
    /// </summary>
    /// <param name="vertex_list">the ausemed and per vertex number of the polygon is 3, the number of vertices should be vertex_list.count * 3
    /// cause each vertex is possible to be shared by many polygons
    /// </param>
    /// <param name="area">the area of the polygon</param>
    /// <param name="vertex_index"> the index of vertex for each polygon, in which the number is vertex_list.count</param>
    /// <param name="tri">the point array of the triangelation, which is assumed to be in the shape of counter clockwise</param>
    public static void Triangulation_new(List<DVector3> vertex_list, double area, List<int> vertex_index, ref int[] tri, int n_i = 0)
    {
        // Ear clipping by recursion. area must be the positive, counterclockwise signed area of
        // the polygon formed by vertex_index, and recursion stops once it falls to within ERR of
        // zero. Each level removes one ear's middle vertex from the caller's vertex_index, writes
        // three indexes into tri at n_i, and recurses with n_i advanced. tri therefore needs 3·(n
        // − 2) slots for n vertices.
        if (IsEqualDouble(area, 0) || IsLessDouble(area, 0))
            return;

        // Tries each consecutive triple (ii, next, afterNext) as a candidate ear: the triangle cut
        // off by the diagonal from ii to afterNext.
        for (int i = 0; i < vertex_index.Count * 3; i++)
        {
            int ii = i % (vertex_index.Count);
            int next = (ii + 1) % (vertex_index.Count);
            int afterNext = (ii + 2) % (vertex_index.Count);

            int i_index = vertex_index[ii];
            int ii_index = vertex_index[next];
            int iii_index = vertex_index[afterNext];
            List<DVector3> subArea = new List<DVector3>();
            for (int j = 0; j < 3; j++)
            {
                subArea.Add(new DVector3());
            }
            subArea[0] = vertex_list[i_index];
            subArea[1] = vertex_list[ii_index];
            subArea[2] = vertex_list[iii_index];

            double tempArea = area_of_polygon(subArea);

            // The corner is convex when the triangle's signed area has the same sign as the
            // polygon's.
            bool isInsideArc = IsGreaterDouble(tempArea * area, 0);
            if (isInsideArc)
            {
                // The ear is rejected if any other vertex, compared by position, lies inside or on
                // the triangle; a triangle is convex, so the convex test applies.
                for (int j = 0; j < vertex_index.Count; j++ )
                {
                    int j_index = vertex_index[j];
                    if (vertex_list[j_index] != vertex_list[i_index]
                        && vertex_list[j_index] != vertex_list[ii_index]
                        && vertex_list[j_index] != vertex_list[iii_index])
                    {
                        DVector3 temp = vertex_list[j_index];
                        if (InsideOrOnConvexPolygon(subArea, temp))
                        {
                            isInsideArc = false;
                            break;
                        }
                    }
                }
            }
            if (isInsideArc)
            {
                for (int j = 0; j < vertex_index.Count; j++)
                {
                    int j_index = vertex_index[j];
                    int jj_index = vertex_index[(j + 1) % vertex_index.Count];

                    // The diagonal must not properly cross any polygon edge. An edge that touches
                    // the diagonal away from shared endpoints also rejects the ear when its
                    // midpoint falls inside or on the triangle.
                    if (ProperIntersection(subArea[0], subArea[2], vertex_list[j_index], vertex_list[jj_index]))
                    { isInsideArc = false; break; }
                    
                    if (HasCommonPointWithDifferentEndpoints(subArea[0], subArea[2], vertex_list[j_index],vertex_list[jj_index]))
                    {
                        if (InsideOrOnConvexPolygon(subArea, new DVector3(((vertex_list[j_index].x / 2.0f + vertex_list[jj_index].x / 2.0f)), 0,
                             (vertex_list[j_index].z / 2.0f + vertex_list[jj_index].z / 2.0f))))
                        {
                            isInsideArc = false;
                            break;
                        }
                    }
                }
            }
            if (isInsideArc)
            {
                vertex_index.RemoveAt(next);
                // Indexes are stored as afterNext, next, ii. Example: square
                // (0,0),(1,0),(1,1),(0,1) as [0,1,2,3] with area 1: the first ear writes 2,1,0 and
                // leaves [0,2,3] with area 0.5, and the second writes 3,2,0, bringing the area to
                // 0.
                tri[n_i++] = iii_index;
                tri[n_i++] = ii_index;
                tri[n_i++] = i_index;

                area -= tempArea;
                Triangulation_new(vertex_list, area, vertex_index, ref tri, n_i);
                return;
            }
        }

        // When no candidate qualifies, the method returns leaving the remaining vertices in
        // vertex_index and the rest of tri unwritten.
        return;
    }


    /// <summary>
    /// calculate the double precision distance between two points
    /// </summary>
    /// <param name="s"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    private static double doubleDistance(DVector3 s, DVector3 e)
    {
        // Planar distance in x–z; y is ignored.
        return Math.Sqrt((s.x - e.x) * (s.x - e.x) + (s.z - e.z) * (s.z - e.z));
    }

    /// <summary>
    /// calculate the distance between p and line segment l_s->l_e, return min distance in r and 
    /// the projection point of p to the line segment in ret_p
    /// </summary>
    /// <param name="s">the start point of the line,in the shape of DVector3, with (...,y,...) as 0 </param>
    /// <param name="e">the end point of the line,in the shape of DVector3, with (...,y,...) as 0 </param>
    /// <param name="p">the target point to calculate the distance </param>
    /// <param name="r">the min distance determined, return this value</param>
    /// <param name="ret_p">the project vertex, in the shape of DVector3, with (....,0,...) as 0 </param>
    private static void minDistanceAndPoint(DVector3 s, DVector3 e, DVector3 p, ref double r, ref DVector3 ret_p)
    {
        // s and e are the same point
        if (s.x == e.x && s.z == e.z)
        {
            // Only ret_p.x and ret_p.z are written; ret_p.y keeps the caller's value.
            double temp = doubleDistance(s, p);
            ret_p.x = s.x;
            ret_p.z = s.z;
            r = temp;
        }
        // on line segments
        else if (OnSegment(s, e, p))
        {
            r = 0;
            ret_p.x = p.x;
            ret_p.z = p.z;
        }
        // on the line with e,p,s but outside the segment
        else if (IsEqualDouble(CrossXZ(e, p, s), 0))
        {
            // Collinear but outside the segment: the nearer endpoint wins, and ties go to s.
            double tdis1, tdis2;
            tdis1 = doubleDistance(s, p);
            tdis2 = doubleDistance(e, p);
            if (tdis1 > tdis2)
            {
                r = tdis2;
                ret_p.x = e.x;
                ret_p.z = e.z;
            }
            else
            {
                r = tdis1;
                ret_p.x = s.x;
                ret_p.z = s.z;
            }
        }
        else
        {
            // Finds the foot of the perpendicular from p with dx = e.x − s.x and dz = e.z − s.z.
            // It solves the segment's line dx·z − dz·x = dx·s.z − dz·s.x together with the
            // perpendicular through p, dz·z + dx·x = c, by Cramer's rule with determinant −(dx² +
            // dz²). Example: s (0,0), e (2,0), p (1,1) give c = 2, determinant −4, foot (1, 0) and
            // distance 1.
            double a, b, c, Temp_x, Temp_d, tt, tt2;
            a = e.z - s.z;
            tt = e.x - s.x;
            b = e.x - s.x;
            tt2 = s.z - e.z;
            c = p.z * (e.z - s.z) + p.x * (e.x - s.x);
            Temp_x = (e.x - s.x) * s.z - (e.z - s.z) * s.x;
            Temp_d = a * tt2 - tt * b;
            ret_p.x = (a * Temp_x - tt * c) / Temp_d;
            ret_p.z = (c * tt2 - Temp_x * b) / Temp_d;
            
            // A foot outside the segment means the nearest point is an endpoint; ties go to s.
            if (OnSegment(s, e, ret_p))
            {
                r = doubleDistance(ret_p, p);
            }
            else
            {
                double tdis1, tdis2;
                tdis1 = doubleDistance(s, p);
                tdis2 = doubleDistance(e, p);
                if (tdis1 > tdis2)
                {
                    r = tdis2;
                    ret_p.x = e.x;
                    ret_p.z = e.z;
                }
                else
                {
                    r = tdis1;
                    ret_p.x = s.x;
                    ret_p.z = s.z;
                }
            }

        }
    }

    /// <summary>
    /// description in paper.
    /// </summary>
    /// <param name="poly"></param>
    /// <returns></returns>
    public static DVector3 detectMaxInscribedCircle(List<DVector3> poly)
    {
        Debug.Log(poly.Count);
        // Grid search: samples the bounding box in steps of one fiftieth of its width and depth
        // and keeps samples strictly inside the polygon. It returns the sample whose smallest
        // distance to any edge is largest, setting only x and z of the result. Accuracy is limited
        // to the grid spacing, and if no sample is inside, the initial new DVector3() is returned.
        double min_x = double.MaxValue, max_x = double.MinValue, min_z = double.MaxValue, max_z = double.MinValue;
        foreach (var vect in poly)
        {
            Debug.Log(vect);
            min_x = (vect.x < min_x) ? vect.x : min_x;
            max_x = (vect.x > max_x) ? vect.x : max_x;
            min_z = (vect.z < min_z) ? vect.z : min_z;
            max_z = (vect.z > max_z) ? vect.z : max_z;
        }
        double step_x = (max_x - min_x) / 50;
        double step_z = (max_z - min_z) / 50;
        
        DVector3 current;
        current = new DVector3(min_x, 0, min_z);
        DVector3 result;
        result = new DVector3();
        double rr = 0;
        for (current.x = min_x; current.x <= max_x; current.x += step_x)
        {
            for (current.z = min_z; current.z <= max_z; current.z += step_z)
            {
                if (InsidePolygon(poly, current) == RelationType.INSIDE)
                {
                    double rToS = double.MaxValue;
                    for (int j = 0; j < poly.Count; j++)
                    {
                        DVector3 projectVert;
                        projectVert = new DVector3();
                        double tempD = 0;
                        minDistanceAndPoint(poly[j], poly[(j + 1) % poly.Count], current, ref tempD, ref projectVert);
                        if (tempD < rToS)
                        {
                            rToS = tempD;
                        }
                    }
                    if (rToS > rr)
                    {
                        result.x = current.x;
                        result.z = current.z;
                        rr = rToS;
                    }

                }

            }
        }

        Debug.Log(rr);
        Debug.Log(result);
        return result;
        
    }
    public static DVector3 detectMaxInscribedCircleApprox(List<DVector3> poly)
    {
        // Uses 0.01 as the step size at which each local search stops.
        return detectMaxInscribedCircleApprox(poly, 0.01);
    }
    public static DVector3 detectMaxInscribedCircleApprox(List<DVector3> poly, double error)
    {
        DVector3 result;
        result = new DVector3();
        double max_r = 0;
        // Seeds a local search from the centroid of every three consecutive vertices, without
        // wrapping past the end, whose centroid lies strictly inside the polygon. It keeps the end
        // point with the largest radius, and returns new DVector3() if no seed qualifies.
        for (int i = 0; i < poly.Count - 2; i++)
        {
            DVector3 tempVect = poly[i] + poly[i + 1] + poly[i + 2];
            tempVect.x /= 3;
            tempVect.z /= 3;
            if (InsidePolygon(poly, tempVect) == RelationType.INSIDE)
            {
                double radius = 0;
                DVector3 tResult;
                tResult = new DVector3();
                tResult = detectMaxInscribedCircleRegionly(poly, tempVect, ref radius, error);
                if (radius > max_r)
                {
                    result = new DVector3(tResult.x, tResult.y, tResult.z);
                    max_r = radius;
                    Debug.Log(radius);
                }
            }
        }
        return result;
    }
    public static DVector3 detectMaxInscribedCircleRegionly(List<DVector3> poly, DVector3 start_origin, ref double radius, double error)
    {
        DVector3 result;
        result = new DVector3();

        // Local search that pushes the centre away from its two nearest edges. Each round finds
        // the nearest and second-nearest edge points, blends them into vertexV2, and moves the
        // centre straight away from vertexV2. The step shrinks by 0.618 per try until the moved
        // centre is strictly inside and, unless the step has reached error, its clearance is at
        // least the current one. The search ends once the step is at most error, and radius
        // receives the last accepted clearance.
        DVector3 current_ori = start_origin;
        double step = 10;
        while (step > error)
        {
            DVector3 vertexV1V2;
            vertexV1V2 = new DVector3();
            DVector3 candidate;
            candidate = new DVector3();
                        
            double min_d = double.MaxValue;
            double sec_d = double.MaxValue;
            // A new minimum, including a tie through <=, pushes the previous nearest projection
            // into candidate and its distance into sec_d.
            for (int i = 0; i < poly.Count; i++)
            {
                DVector3 tempVertex;
                tempVertex = new DVector3();
                double tempR = 0;

                minDistanceAndPoint(poly[i], poly[(i + 1) % poly.Count], current_ori, ref tempR, ref tempVertex);
                if (tempR <= min_d)
                {
                    sec_d = min_d;
                    candidate = new DVector3(vertexV1V2.x, vertexV1V2.y, vertexV1V2.z);
                    vertexV1V2 = new DVector3(tempVertex.x, tempVertex.y, tempVertex.z);
                    min_d = tempR;
                }
                else if (tempR <= sec_d)
                {
                    sec_d = tempR;
                    candidate = new DVector3(tempVertex.x, tempVertex.y, tempVertex.z);

                }

            }
            DVector3 vertexV2;
            vertexV2 = new DVector3();
            // vertexV2 lies on the segment from the nearest projection toward the second, at the
            // fraction min_d/(min_d + sec_d); e.g. min_d = 1 and sec_d = 3 place it a quarter of
            // the way along.
            vertexV2.x = vertexV1V2.x + min_d / (min_d + sec_d) * (candidate.x - vertexV1V2.x);
            vertexV2.z = vertexV1V2.z + min_d / (min_d + sec_d) * (candidate.z - vertexV1V2.z);

            DVector3 new_ori;
            new_ori = new DVector3();


            double cal_d = doubleDistance(current_ori, vertexV2);
            double min_r = double.MaxValue;
            double tempR2 = 0;

            do
            {
                // shrink the step until the moved origin lies inside the polygon
                do
                {
                    // The step shrinks before the first try, so starting from 10 the first move is
                    // 6.18 coordinate units; it keeps shrinking across rounds and is never
                    // enlarged.
                    step *= 0.618;
                    min_r = double.MaxValue;


                    new_ori.x = current_ori.x + step * (current_ori.x - vertexV2.x) / cal_d;
                    new_ori.z = current_ori.z + step * (current_ori.z - vertexV2.z) / cal_d;

                    for (int i = 0; i < poly.Count; i++)
                    {
                        DVector3 tempVertex2;
                        tempVertex2 = new DVector3();
                        minDistanceAndPoint(poly[i], poly[(i + 1) % poly.Count], new_ori, ref tempR2, ref tempVertex2);
                        if (tempR2 < min_r)
                        {
                            min_r = tempR2;
                        }
                    }
                } while (InsidePolygon(poly, new_ori) != RelationType.INSIDE);
            } while (min_r < min_d && step > error);

            current_ori = new_ori;
            radius = min_r;

        }
        result = current_ori;
        return result;
    }
}
